// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IPortContainer : INamedSimulationEntity
    {
        IList<IPortGroup> PortGroups { get; }

        IList<IPort> Ports { get; }

        IEnumerable<IPort> GetPortsRecursively();

        IEnumerable<IInSignal> GetInSignalsRecursively();

        IEnumerable<IOutSignal> GetOutSignalsRecursively();
    }
}
