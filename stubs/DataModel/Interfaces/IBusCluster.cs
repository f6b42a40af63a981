// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IBusCluster : INamedSimulationEntity
    {
        IExecutableApplication Parent { get; }

        BusProtocol Protocol { get; }

        IList<IBusChannel> Channels { get; }
    }
}
