// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IBusConnector : INamedSimulationEntity
    {
        IVpu Parent { get; }

        BusProtocol Protocol { get; }

        int HandleId { get; }

        string Origin { get; }

        ISimulationObjectNullable<IBusChannel> ChannelReference { get; }

        IBusConnectorSettings BusConnectorSettings { get; }
    }
}
