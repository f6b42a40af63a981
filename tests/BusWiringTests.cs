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
            var connector = new BusConnector(process, "CAN1", BusProtocol.CAN, new CanBusConnectorSettings { DefaultBaudRate = 500000 }) { Origin = "P1/CAN1" };
            var channel = new BusChannel(new BusCluster(application, "Cluster", BusProtocol.CAN), "Channel");

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "ValidateBussesAreConnected").Single().Level);
            Assert.Empty(Host.Rules(result, "ValidateSameProtocolAsChannel"));
            Assert.Equal(ValidationResultLevelsEnum.OK, controller.GetBusConnectorValidator().ValidateNewChannelConnection(connector, channel).Level);
        }

        [Fact]
        public void EthernetInterfacesSharingAHandleIdGiveAWarning()
        {
            var controller = Host.Start();
            Host.Application(out var process);
            var settings = new EthStackConnectorSettings();
            settings.NetworkInterfaces.Add(new EthNetworkInterface { HandleId = 7, MacAddress = new byte[6] });
            settings.NetworkInterfaces.Add(new EthNetworkInterface { HandleId = 7, MacAddress = new byte[] { 0, 0, 0, 0, 0, 1 } });
            new BusConnector(process, "ETH1", BusProtocol.ETH, settings) { Origin = "P1/ETH1" };

            var result = controller.GetApplicationProcessValidator().Validate(process, ValidationPhasesEnum.Configure);

            var handleIds = Host.Rules(result, "EthStackConnector.CollectionUnique.HandleIds").Single();
            Assert.Equal(ValidationResultLevelsEnum.Warning, handleIds.Level);
        }
    }
}
