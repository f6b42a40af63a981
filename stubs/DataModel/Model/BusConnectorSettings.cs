// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class BusConnectorSettings : IBusConnectorSettings
    {
        public IBusConnector Parent { get; internal set; }

        public ulong DefaultBaudRate { get; set; }
    }
}
