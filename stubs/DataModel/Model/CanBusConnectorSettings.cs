// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class CanBusConnectorSettings : BusConnectorSettings, ICanBusConnectorSettings
    {
        public CanBusOperationMode OperationMode { get; set; }

        public ulong DataPhaseBaudRate { get; set; }
    }
}
