/*
 * Sets up the validation controller component the way a host would, builds a small two-process
 * model in a temporary folder, validates it and prints the result tree. An RSA key pair connects
 * the parts: its public half is registered with the cryptography accessor under VpuVersion, and
 * its private half signs the Controller binary. The phase comes from the first argument, or Both
 * if there is none. Calls run in a fixed order: the component is started, then its controller is
 * fetched, then the model is built and validated, and the folder is deleted last.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using torneTec.Veos.Components;
using torneTec.Veos.Components.ApplicationCoreServices.CryptographyService;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.DataModel.CoreConfiguration;

namespace torneTec.Veos.Examples
{
    /// <summary>
    /// Does the host's part: starts the component, builds a small model, validates it in the phase named by the
    /// first argument (default Both) and prints the result tree.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The same string keys the registered public key and is set as every process's Version, so
        /// the two always agree.
        /// </summary>
        private const string VpuVersion = "1.0";

        private static int Main(string[] args)
        {
            // Parsing ignores case and accepts alias names, so "setup" yields the same value as
            // Build; an unknown name throws before anything is created.
            ValidationPhasesEnum phase = args.Length > 0 ? Enum.Parse<ValidationPhasesEnum>(args[0], true) : ValidationPhasesEnum.Both;

            using RSA signingKey = RSA.Create(2048);
            // The key is exported as SubjectPublicKeyInfo, so only the public half leaves the RSA
            // object; the private half stays for signing in BuildModel.
            var cryptography = new CryptographyServiceAccessor();
            cryptography.SetPublicKey(VpuVersion, signingKey.ExportSubjectPublicKeyInfo());

            // Core services are assigned in the initializer, so they are in place before Start
            // runs.
            var component = new ValidationControllerComponent
            {
                RpApplicationCoreServices = new StandInApplicationCoreServices(cryptography),
            };
            component.Start();
            // The offered part is fetched only after Start.
            IValidationController controller = component.GetOfferedComponentPart<IValidationController>();

            // CreateTempSubdirectory makes a new, uniquely named folder with this prefix.
            string folder = Directory.CreateTempSubdirectory("validation-example-").FullName;
            IExecutableApplication application = BuildModel(folder, signingKey);

            Print(controller.StartValidation(application, phase), 0);
            // The folder and the binaries in it are deleted only after the result is printed; if
            // validation or printing throws, the folder is left behind.
            Directory.Delete(folder, true);
            // Returns 0 whatever GlobalLevel the result carries.
            return 0;
        }

        /// <summary>
        /// Builds an application with two processes, Controller and Plant. It adds one Speed signal
        /// from Plant's output port to Controller's input port in a Pwf package, and a CAN cluster
        /// with one channel that both processes connect to.
        /// </summary>
        private static IExecutableApplication BuildModel(string folder, RSA signingKey)
        {
            var application = new ExecutableApplication("Demo") { FileSystemIdentifier = "Demo" };
            // The OS type follows the host, so the process targets match the machine running the
            // example.
            OsType osType = OperatingSystem.IsWindows() ? OsType.WindowsX86_64 : OsType.Linux64Ubuntu22;

            var controllerProcess = NewProcess(application, "Controller", osType);
            FileReference controllerBinary = WriteDownloadFile(folder, controllerProcess);
            // The signature is computed over the file bytes, so the file must already be written;
            // it is RSASSA-PSS with SHA-512 and stored as Base64.
            controllerBinary.Checksum = new Checksum
            {
                Algorithm = ChecksumAlgorithm.RSASSAPSSwithSHA512,
                Value = Convert.ToBase64String(signingKey.SignData(File.ReadAllBytes(controllerBinary.FullName), HashAlgorithmName.SHA512, RSASignaturePadding.Pss)),
            };

            var plantProcess = NewProcess(application, "Plant", osType);
            FileReference plantBinary = WriteDownloadFile(folder, plantProcess);
            // Plant carries a plain SHA-512 hash instead, stored as uppercase hex, so both
            // checksum kinds are exercised.
            plantBinary.Checksum = new Checksum
            {
                Algorithm = ChecksumAlgorithm.SHA512,
                Value = Convert.ToHexString(SHA512.HashData(File.ReadAllBytes(plantBinary.FullName))),
            };

            var speed = new OutSignal<double>(new Port(plantProcess, "Outputs"), "Speed") { DataType = SignalDataType.@double, Origin = "Plant/Speed", ShortElementPath = "Speed" };
            var speedInput = new InSignal<double>(new Port(controllerProcess, "Inputs"), "Speed") { DataType = SignalDataType.@double, Origin = "Controller/Speed", ShortElementPath = "Speed" };
            var package = new CommunicationPackage(application, "Signals") { Protocol = CommunicationProtocol.Pwf };
            new SignalConnection(package, speed, speedInput);

            var cluster = new BusCluster(application, "CAN_Cluster", BusProtocol.CAN);
            var channel = new BusChannel(cluster, "CAN_Channel");
            // Each process gets its own connector and its own settings object, for example
            // "Controller_CAN" with origin "Controller/CAN", at 500000 baud in classic mode.
            foreach (var process in new[] { controllerProcess, plantProcess })
            {
                var settings = new CanBusConnectorSettings { DefaultBaudRate = 500000, OperationMode = CanBusOperationMode.Classic };
                channel.Connect(new BusConnector(process, process.Name + "_CAN", BusProtocol.CAN, settings) { Origin = process.Name + "/CAN" });
            }

            return application;
        }

        private static ApplicationProcess NewProcess(ExecutableApplication application, string name, OsType osType)
        {
            // BaseStepSize 0.001 is a 1 ms step.
            return new ApplicationProcess(application, name)
            {
                FileSystemIdentifier = name,
                Version = VpuVersion,
                TargetSoftware = new TargetSoftware { BaseStepSize = 0.001 },
                TargetSimulationModule = new TargetSimulationModule { OsType = osType },
            };
        }

        /// <summary>
        /// Writes the text "binary of Controller" to Controller.bin, for example, and sets it as
        /// the process's download file.
        /// </summary>
        private static FileReference WriteDownloadFile(string folder, ApplicationProcess process)
        {
            string path = Path.Combine(folder, process.Name + ".bin");
            File.WriteAllText(path, "binary of " + process.Name);
            // The cast to the concrete ApplicationProcessFileReferences throws
            // InvalidCastException if FileReferences has another type.
            var downloadFile = new FileReference(process, path, FileType.Application);
            ((ApplicationProcessFileReferences)process.FileReferences).DownloadFile = downloadFile;
            return downloadFile;
        }

        private static void Print(IObjectValidationResult result, int depth)
        {
            // Indents depth-first, two spaces per level; each rule line sits two spaces deeper
            // than its object.
            string indent = new string(' ', 2 * depth);
            Console.WriteLine($"{indent}{result.ValidatedObjectUiName}: {result.GlobalLevel}");
            foreach (IValidationResult rule in result.PropertyResults)
            {
                // Continuation lines of a multi-line reason get four extra spaces, so at depth 1
                // they start at column 6; a null reason prints as empty.
                Console.WriteLine($"{indent}  [{rule.Level}] {rule.ValidationRuleName}: {rule.Reason?.Replace("\n", "\n" + indent + "    ")}");
            }

            foreach (IObjectValidationResult child in result.ChildrenResults)
            {
                // Children print after their parent's rule lines, giving a pre-order tree.
                Print(child, depth + 1);
            }
        }
    }
}
