/*
 * Tests the executable application validator: TCP and UDP ports must be unique across processes,
 * the file system identifier and standard communication package are checked, and automatic cluster
 * names are numbered per protocol. SetPorts gives a process its XCP and bypass ports, which feed
 * the uniqueness checks. The last test shows that an application with no processes passes, warns
 * or fails depending on the phase.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class ExecutableApplicationTests
    {
        /// <summary>
        /// Sets XCP over TCP on tcpPort, an optional UDP port and the bypass port; the tests show
        /// the bypass port counts among the TCP ports checked for uniqueness.
        /// </summary>
        private static void SetPorts(ApplicationProcess process, ushort tcpPort, ushort? udpPort, ushort bypassPort)
        {
            process.ExperimentConfiguration = new ExperimentationConfiguration
            {
                XcpService = new SimulationObjectNullable<IXcpService>(new XcpService { BackendTcpEnabled = true, TcpPort = tcpPort, UdpPort = udpPort }),
                BypassService = new SimulationObjectNullable<IBypassService>(new BypassService { BypassServicePort = bypassPort }),
            };
        }

        [Fact]
        public void ExecutableApplicationChecks()
        {
            var validator = Host.Start().GetExecutableApplicationValidator();
            var application = Host.Application(out var first);
            SetPorts(first, 5000, 6000, 5001);
            SetPorts(Host.Process(application, "P2"), 5002, 6001, 5003);

            // Without a candidate port only the existing ports are compared; 6002 is unused.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateUniqueTcpPorts(application).Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateUniqueUdpPorts(application, 6002).Level);
            // 5003 is P2's bypass port and 6001 its UDP port, so offering them again clashes.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateUniqueTcpPorts(application, 5003).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateUniqueUdpPorts(application, 6001).Level);
            // Passing "P2" leaves that process out of the comparison, so offering P2 its own ports
            // is OK.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateUniqueTcpPorts(application, 5003, "P2").Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateUniqueUdpPorts(application, 6001, "P2").Level);

            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateFileSystemIdentifier(application).Level);
            // The identifier "App|1" is refused as a new file system identifier.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewFileSystemIdentifier(application, "App|1").Level);

            // The package the application starts with passes; replacing it with a user package
            // named "Other" is an error.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateStandardCommunicationPackage(application).Level);
            application.StandardCommunicationPackage = new SimulationObjectNullable<ICommunicationPackage>(new CommunicationPackage(application, "Other"));
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateStandardCommunicationPackage(application).Level);

            new BusCluster(application, "CANCluster_1", BusProtocol.CAN);
            // Numbering is per protocol: CANCluster_1 exists, giving CANCluster_2, while LIN
            // starts at LINCluster_1.
            Assert.Equal("CANCluster_2", validator.GetNextAutoClusterName(application, BusProtocol.CAN));
            Assert.Equal("LINCluster_1", validator.GetNextAutoClusterName(application, BusProtocol.LIN));
        }

        [Fact]
        public void PortUsedTwiceAcrossProcessesIsAnError()
        {
            var validator = Host.Start().GetExecutableApplicationValidator();
            var application = Host.Application(out var first);
            SetPorts(first, 5000, 6000, 5001);
            // P2's TCP port 5001 equals P1's bypass port, and both processes use UDP 6000, so each
            // check fails and the full validation's GlobalLevel is Error.
            SetPorts(Host.Process(application, "P2"), 5001, 6000, 5002);

            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateUniqueTcpPorts(application).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateUniqueUdpPorts(application).Level);
            var result = validator.Validate(application, ValidationPhasesEnum.Both);
            Assert.Equal(ValidationResultLevelsEnum.Error, result.GlobalLevel);
        }

        [Fact]
        public void ApplicationWithoutVpusDependsOnThePhase()
        {
            var controller = Host.Start();
            // Built directly, without Host.Application, so it has no process at all.
            var application = new ExecutableApplication("Empty") { FileSystemIdentifier = "Empty" };

            // The same empty application is OK under Both, a warning under Start and an error
            // under Build.
            Assert.Equal(ValidationResultLevelsEnum.OK, controller.StartValidation(application, ValidationPhasesEnum.Both).GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.Warning, controller.StartValidation(application, ValidationPhasesEnum.Start).GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.Error, controller.StartValidation(application, ValidationPhasesEnum.Build).GlobalLevel);
        }
    }
}
