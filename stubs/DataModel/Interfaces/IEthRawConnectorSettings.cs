// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IEthRawConnectorSettings : IEthBusConnectorSettings
    {
        byte[] MacAddress { get; }
    }
}
