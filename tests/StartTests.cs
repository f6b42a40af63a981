/*
 * Starts the validation controller, mostly through Host.Start and once through
 * ValidationControllerComponent with its own core services, and validates whole applications. The
 * tests check the root result's UI name, its rule names and the order of its children. They also
 * check that the worst level of a child reaches the root.
 */
using System.Linq;
using System.Security.Cryptography;
using torneTec.Veos.Components.Foundation.Contracts;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartedComponentValidatesAnApplication()
        {
            var controller = Host.Start();
            var application = Host.Application(out _);

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.OK, result.GlobalLevel);
            // The root is named "simulation system" plus the application name, and its only child
            // is "VPU" plus the process name.
            Assert.Equal("simulation system App", result.ValidatedObjectUiName);
            Assert.Contains(result.PropertyResults, r => r.ValidationRuleName == "ApplicationProcessCollectionNotEmpty");
            Assert.Equal("VPU P1", result.ChildrenResults.Single().ValidatedObjectUiName);

            // Emptying the name turns the root to Error through the simulation system.NameNotEmpty
            // rule.
            application.Name = "";
            result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.Error, result.GlobalLevel);
            Assert.Contains(result.PropertyResults, r => r.ValidationRuleName == "simulation system.NameNotEmpty" && r.Level == ValidationResultLevelsEnum.Error);
        }

        [Fact]
        public void StartHandsTheCoreServicesOnAndOffersTheController()
        {
            using RSA signingKey = RSA.Create(2048);
            var cryptography = new ApplicationCoreServices.CryptographyService.CryptographyServiceAccessor();
            cryptography.SetPublicKey("1.0", signingKey.ExportSubjectPublicKeyInfo());
            // The core services are set through RpApplicationCoreServices before Start is called.
            var component = new ValidationControllerComponent { RpApplicationCoreServices = new StandInApplicationCoreServices(cryptography) };

            component.Start();
            var controller = component.GetOfferedComponentPart<IValidationController>();
            // The controller taken before Shutdown is still used for validation afterwards.
            component.Shutdown();

            Assert.Equal(ComponentPartLifeCycleModel.MultipleSession, component.OfferedLifeCycleModel);
            var application = Host.Application(out var process);
            var downloadFile = (FileReference)process.FileReferences.DownloadFile;
            // The checksum is a signature over the file's full name made with the key, which the
            // Start phase accepts for the DownloadFile rule.
            downloadFile.Checksum = Host.Signature(signingKey, downloadFile.FullName);
            var result = controller.StartValidation(application, ValidationPhasesEnum.Start);
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(result, "ValidateFileReferenceTypeAndChecksum.DownloadFile").Single().Level);
        }

        [Fact]
        public void WholeApplicationTreeHoldsEveryKindOfChild()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var machine = new TargetMachine(application, "TM") { FileSystemIdentifier = "TM", NumberOfCpuCores = 2 };
            // The empty ExtensionType is what makes the simulator extension result fail.
            new SimulatorExtension(application, "SE") { FileSystemIdentifier = "SE", ExtensionType = "" };
            var package = new CommunicationPackage(application, "Pkg");
            var source = Host.Process(application, "P2");
            new SignalConnection(package, Host.Out<double>(new Port(source, "Out"), "a", SignalDataType.@double), Host.In<double>(new Port(process, "In"), "a", SignalDataType.@double));
            var channel = new BusChannel(new BusCluster(application, "Cluster", BusProtocol.ETH), "Channel");
            // The Ethernet connector on the target machine joins the channel, so the cluster
            // result holds that channel as its one child.
            channel.Connect(new BusConnector(machine, "ETH", BusProtocol.ETH, new EthRawConnectorSettings { MacAddress = new byte[6], DefaultBaudRate = 1 }) { Origin = "TM/ETH" });

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            // Children come grouped by kind: processes, then target machines, simulator
            // extensions, communication packages and bus clusters.
            Assert.Equal(
                new[] { "VPU P1", "VPU P2", "target machine TM", "simulator extension SE", "communication package Pkg", "bus cluster Cluster" },
                result.ChildrenResults.Select(c => c.ValidatedObjectUiName));
            // The package at position 4 holds the connection's result, which is named
            // "SignalConnection" without an object name.
            Assert.Equal("SignalConnection", result.ChildrenResults.ElementAt(4).ChildrenResults.Single().ValidatedObjectUiName);
            Assert.Equal("bus channel Channel", result.ChildrenResults.Last().ChildrenResults.Single().ValidatedObjectUiName);
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(result, "AdaptiveVecusNotSupported").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(result, "OnlyOneConnectedTargetMachineHypervisor").Single().Level);

            // The empty extension type is an error of the simulator extension, and the worst level reaches the root.
            var extension = result.ChildrenResults.ElementAt(3);
            Assert.Equal(ValidationResultLevelsEnum.Error, extension.GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.Error, result.GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.OK, result.ChildrenResults.First().GlobalLevel);
        }
    }
}
