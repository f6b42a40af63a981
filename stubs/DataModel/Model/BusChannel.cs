// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class BusChannel : NamedSimulationEntity, IBusChannel
    {
        /// <summary>
        /// Creates a channel of <paramref name="parent"/> with the cluster's protocol.
        /// </summary>
        public BusChannel(IBusCluster parent, string name)
            : base(name)
        {
            Parent = parent;
            parent.Channels.Add(this);
            Protocol = parent.Protocol;
        }

        public IBusCluster Parent { get; }

        public BusProtocol Protocol { get; set; }

        public IList<IBusConnector> ConnectorReferences { get; } = new List<IBusConnector>();

        /// <summary>
        /// Connects <paramref name="connector"/> to this channel.
        /// </summary>
        public void Connect(BusConnector connector)
        {
            ConnectorReferences.Add(connector);
            connector.ChannelReference = new SimulationObjectNullable<IBusChannel>(this);
        }
    }
}
