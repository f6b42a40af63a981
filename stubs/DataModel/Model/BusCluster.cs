// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class BusCluster : NamedSimulationEntity, IBusCluster
    {
        public BusCluster(IExecutableApplication parent, string name, BusProtocol protocol)
            : base(name)
        {
            Parent = parent;
            parent?.BusClusters.Add(this);
            Protocol = protocol;
        }

        public IExecutableApplication Parent { get; }

        public BusProtocol Protocol { get; set; }

        public IList<IBusChannel> Channels { get; } = new List<IBusChannel>();
    }
}
