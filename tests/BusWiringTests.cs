/*
 * Exercises the bus validators of the validation controller: each test starts the component with
 * Host.Start, builds a small application with Host.Application, wires clusters, channels and
 * connectors, and asserts the level a check returns. Some checks are single proposed-change calls
 * on a validator (connect, disconnect, new settings, new protocol), which return one result.
 * Others validate a whole tree, whose results are searched by rule name with Host.Rules, so
 * Single() also asserts that the rule reported exactly once. The Can and Lin helpers build
 * connectors whose Origin is "process/name", and connectors created without keeping the reference
 * still take part, since validating their process reports them.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class BusWiringTests
    {
        [Fact]
        public void UnconnectedBusConnectorIsReportedAndCanBeConnected()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            // The connector is never connected to the channel, so the full validation below
            // reports it under ValidateBussesAreConnected.
            var connector = new BusConnector(process, "CAN1", BusProtocol.CAN, new CanBusConnectorSettings { DefaultBaudRate = 500000 }) { Origin = "P1/CAN1" };
            var channel = new BusChannel(new BusCluster(application, "Cluster", BusProtocol.CAN), "Channel");

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "ValidateBussesAreConnected").Single().Level);
            // With no connection there is nothing to compare, so the protocol rule gives no result
            // at all rather than an OK one.
            Assert.Empty(Host.Rules(result, "ValidateSameProtocolAsChannel"));
            // Both sides are CAN, so the proposed connection passes even though the full
            // validation flagged the connector as unconnected.
            Assert.Equal(ValidationResultLevelsEnum.OK, controller.GetBusConnectorValidator().ValidateNewChannelConnection(connector, channel).Level);
        }

        [Fact]
        public void EthernetInterfacesSharingAHandleIdGiveAWarning()
        {
            var controller = Host.Start();
            Host.Application(out var process);
            var settings = new EthStackConnectorSettings();
            // The first interface carries a VLAN interface that has only a name and a handle id;
            // the full validation reports its IP configuration count as an error.
            settings.NetworkInterfaces.Add(new EthNetworkInterface { HandleId = 7, MacAddress = new byte[6], VLanInterfaces = { new EthVLanInterface { Name = "V", HandleId = 8 } } });
            // The second interface repeats handle id 7 with a different MAC address, so only the
            // handle ids collide.
            settings.NetworkInterfaces.Add(new EthNetworkInterface { HandleId = 7, MacAddress = new byte[] { 0, 0, 0, 0, 0, 1 } });
            new BusConnector(process, "ETH1", BusProtocol.ETH, settings) { Origin = "P1/ETH1" };

            // Only the process is validated, in the Configure phase, rather than the whole
            // application.
            var result = controller.GetApplicationProcessValidator().Validate(process, ValidationPhasesEnum.Configure);

            var handleIds = Host.Rules(result, "EthStackConnector.CollectionUnique.HandleIds").Single();
            // A repeated handle id is a warning, not an error.
            Assert.Equal(ValidationResultLevelsEnum.Warning, handleIds.Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "ValidateNumberOfIpConfigurationsForVlan").Single().Level);
        }

        /// <summary>
        /// Builds a CAN connector on the process with the given default baud rate, Classic mode
        /// unless a mode is passed.
        /// </summary>
        private static BusConnector Can(ApplicationProcess process, string name, ulong baudRate, CanBusOperationMode mode = CanBusOperationMode.Classic)
        {
            var settings = new CanBusConnectorSettings { DefaultBaudRate = baudRate, OperationMode = mode };
            return new BusConnector(process, name, BusProtocol.CAN, settings) { Origin = process.Name + "/" + name };
        }

        /// <summary>
        /// Builds a LIN connector at a fixed 19200 baud in the given master or slave mode.
        /// </summary>
        private static BusConnector Lin(ApplicationProcess process, string name, LinBusOperationMode mode)
        {
            var settings = new LinBusConnectorSettings { DefaultBaudRate = 19200, OperationMode = mode };
            return new BusConnector(process, name, BusProtocol.LIN, settings) { Origin = process.Name + "/" + name };
        }

        [Fact]
        public void ConnectorAndChannelWiring()
        {
            var controller = Host.Start();
            var connectors = controller.GetBusConnectorValidator();
            var channels = controller.GetBusChannelValidator();
            var application = Host.Application(out var process);
            var canChannel = new BusChannel(new BusCluster(application, "CAN", BusProtocol.CAN), "CAN1");
            var otherChannel = new BusChannel(canChannel.Parent, "CAN2");
            var linChannel = new BusChannel(new BusCluster(application, "LIN", BusProtocol.LIN), "LIN1");
            var connected = Can(process, "c1", 500000);
            canChannel.Connect(connected);
            var fresh = Can(process, "c2", 500000);

            // fresh has the same 500000 baud as the connector already on canChannel, so OK; c3 at
            // 250000 differs and only warns.
            Assert.Equal(ValidationResultLevelsEnum.OK, connectors.ValidateNewChannelConnection(fresh, canChannel).Level);
            Assert.Equal(ValidationResultLevelsEnum.Warning, connectors.ValidateNewChannelConnection(Can(process, "c3", 250000), canChannel).Level);
            // A CAN connector offered to a LIN channel is an error.
            Assert.Equal(ValidationResultLevelsEnum.Error, connectors.ValidateNewChannelConnection(fresh, linChannel).Level);
            // connected already sits on canChannel, so adding it to a second channel is refused.
            Assert.Equal(ValidationResultLevelsEnum.Error, channels.ValidateNewConnectorConnection(otherChannel, connected).Level);

            linChannel.Connect(Lin(process, "master", LinBusOperationMode.Master));
            // With m already a master on the LIN channel, a second master only warns, while a
            // slave is accepted.
            Assert.Equal(ValidationResultLevelsEnum.Warning, channels.ValidateNewConnectorConnection(linChannel, Lin(process, "master2", LinBusOperationMode.Master)).Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, channels.ValidateNewConnectorConnection(linChannel, Lin(process, "slave", LinBusOperationMode.Slave)).Level);

            // Disconnecting is OK only for a pair that is really connected: otherChannel never
            // held connected, and fresh was never connected to canChannel.
            Assert.Equal(ValidationResultLevelsEnum.OK, connectors.ValidateDisconnectingChannel(connected, canChannel).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, channels.ValidateDisconnectingConnector(otherChannel, connected).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, connectors.ValidateDisconnectingChannel(fresh, canChannel).Level);
        }

        [Fact]
        public void CanBusConnectorSettings()
        {
            var validator = Host.Start().GetBusConnectorValidator();
            Host.Application(out var process);
            var connector = Can(process, "c1", 500000);

            // Default settings pass for a CAN connector at 500000 baud.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateCanBusConnectorSettings(connector, new CanBusConnectorSettings()).Level);
            var canFd = new CanBusConnectorSettings { OperationMode = CanBusOperationMode.CAN_FD };
            // CAN FD without a DataPhaseBaudRate warns; setting 2000000 clears the warning.
            Assert.Equal(ValidationResultLevelsEnum.Warning, validator.ValidateCanBusConnectorSettings(connector, canFd).Level);
            canFd.DataPhaseBaudRate = 2000000;
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateCanBusConnectorSettings(connector, canFd).Level);
            // A connector whose default baud rate is 0 warns even with complete FD settings.
            Assert.Equal(ValidationResultLevelsEnum.Warning, validator.ValidateCanBusConnectorSettings(Can(process, "c2", 0), canFd).Level);
            // CAN settings checked against a LIN connector are an error.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateCanBusConnectorSettings(Lin(process, "l", LinBusOperationMode.Slave), canFd).Level);
        }

        [Fact]
        public void ChannelRulesDependOnThePhase()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var linChannel = new BusChannel(new BusCluster(application, "LIN", BusProtocol.LIN), "LIN1");
            linChannel.Connect(Lin(process, "m1", LinBusOperationMode.Master));
            linChannel.Connect(Lin(process, "m2", LinBusOperationMode.Master));
            var canChannel = new BusChannel(new BusCluster(application, "CAN", BusProtocol.CAN), "CAN1");
            canChannel.Connect(Can(process, "c1", 500000, CanBusOperationMode.CAN_FD));
            canChannel.Connect(Can(process, "c2", 250000));

            // The same model is validated twice: the whole application in Both, and single objects
            // in Configure or RtImport, to show that the phase decides the level.
            var both = controller.StartValidation(application, ValidationPhasesEnum.Both);
            var configure = controller.GetBusChannelValidator().Validate(linChannel, ValidationPhasesEnum.Configure);

            // Two LIN masters pass under Both but are an error under Configure; the rule name is
            // spelled as the validator reports it.
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(both, "ValidateLinChannelSinglMaster").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(configure, "ValidateLinChannelSinglMaster").Single().Level);
            // The baud rate rule can report more than once in the Both tree, so only its last
            // result is checked; the 500000 and 250000 connectors are an error under Configure.
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(both, "ValidateSameDefaultBaudRate").Last().Level);
            configure = controller.GetBusChannelValidator().Validate(canChannel, ValidationPhasesEnum.Configure);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(configure, "ValidateSameDefaultBaudRate").Single().Level);
            // c1 is CAN FD without a data phase baud rate: a warning under Both and an error when
            // its connector is validated in RtImport.
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(both, "ValidateDataPhaseBaudRate").First().Level);
            var rtImport = controller.GetBusConnectorValidator().Validate(canChannel.ConnectorReferences[0], ValidationPhasesEnum.RtImport);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(rtImport, "ValidateDataPhaseBaudRate").Single().Level);
        }

        [Fact]
        public void DuplicateMacAddressesInAnEthernetCluster()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var cluster = new BusCluster(application, "ETH", BusProtocol.ETH);
            var channel = new BusChannel(cluster, "ETH1");
            var settings = new[] { new EthRawConnectorSettings(), new EthRawConnectorSettings() };
            foreach (var connectorSettings in settings)
            {
                connectorSettings.MacAddress = new byte[] { 2, 0, 0, 0, 0, 1 };
                connectorSettings.OperationMode = EthOperationMode.Standard;
                // Names come out as eth0 and eth1, because the connector count grows after each
                // Connect.
                channel.Connect(new BusConnector(process, "eth" + channel.ConnectorReferences.Count, BusProtocol.ETH, connectorSettings));
            }

            // Cluster rule names carry the "bus cluster." prefix.
            var rule = "bus cluster.ValidateEthernetClusterUniqueMacAddresses";
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(controller.GetBusClusterValidator().Validate(cluster), rule).Single().Level);
            // The next validation sees this change to the settings object that is already
            // connected, so the MAC addresses become unique.
            settings[1].MacAddress = new byte[] { 2, 0, 0, 0, 0, 2 };
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(controller.GetBusClusterValidator().Validate(cluster), rule).Single().Level);
        }

        [Fact]
        public void ClusterProtocolChangesAndChannelNames()
        {
            var validator = Host.Start().GetBusClusterValidator();
            var application = Host.Application(out var process);
            var cluster = new BusCluster(application, "Cluster", BusProtocol.CAN);
            new BusChannel(cluster, "CANChannel_1").Connect(Can(process, "c", 500000));
            new BusChannel(cluster, "CANChannel_2");
            // Moving a cluster to another protocol is refused both when one of its channels has a
            // connector and when none has, and the two results give different reasons.
            var connected = validator.ValidateNewProtocol(cluster, BusProtocol.LIN);
            var unconnected = validator.ValidateNewProtocol(new BusChannel(new BusCluster(application, "Other", BusProtocol.CAN), "c").Parent, BusProtocol.LIN);

            // Keeping the current protocol is OK.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateNewProtocol(cluster, BusProtocol.CAN).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, unconnected.Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, connected.Level);
            Assert.NotEqual(unconnected.Reason, connected.Reason);
            // With CANChannel_1 and CANChannel_2 present, the next automatic name is CANChannel_3.
            Assert.Equal("CANChannel_3", validator.GetNextAutoChannelName(cluster));
        }
    }
}
