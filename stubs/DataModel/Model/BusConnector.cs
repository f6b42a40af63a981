// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class BusConnector : NamedSimulationEntity, IBusConnector
    {
        public BusConnector(IBusConnectorContainer parent, string name, BusProtocol protocol, BusConnectorSettings settings)
            : base(name)
        {
            Parent = parent as IVpu;
            parent.BusConnectors.Add(this);
            Protocol = protocol;
            settings.Parent = this;
            BusConnectorSettings = settings;
        }

        public IVpu Parent { get; }

        public BusProtocol Protocol { get; set; }

        public int HandleId { get; set; }

        public string Origin { get; set; }

        public ISimulationObjectNullable<IBusChannel> ChannelReference { get; set; } = new SimulationObjectNullable<IBusChannel>();

        public IBusConnectorSettings BusConnectorSettings { get; }
    }
}
