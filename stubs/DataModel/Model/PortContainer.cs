// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// Holds ports and port groups; the recursive methods walk the port groups.
    /// </summary>
    public abstract class PortContainer : NamedSimulationEntity, IPortContainer
    {
        protected PortContainer(string name)
            : base(name)
        {
        }

        public IList<IPortGroup> PortGroups { get; } = new List<IPortGroup>();

        public IList<IPort> Ports { get; } = new List<IPort>();

        public IEnumerable<IPort> GetPortsRecursively()
        {
            return Ports.Concat(PortGroups.SelectMany(group => group.GetPortsRecursively()));
        }

        public IEnumerable<IInSignal> GetInSignalsRecursively()
        {
            return GetPortsRecursively().SelectMany(port => port.GetInSignalsRecursively());
        }

        public IEnumerable<IOutSignal> GetOutSignalsRecursively()
        {
            return GetPortsRecursively().SelectMany(port => port.GetOutSignalsRecursively());
        }
    }
}
