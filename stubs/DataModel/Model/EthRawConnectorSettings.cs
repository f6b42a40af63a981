// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class EthRawConnectorSettings : BusConnectorSettings, IEthRawConnectorSettings
    {
        public EthOperationMode OperationMode { get; set; }

        public byte[] MacAddress { get; set; }
    }
}
