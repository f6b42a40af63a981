// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class Port : NamedSimulationEntity, IPort
    {
        public Port(IPortContainer parent, string name)
            : base(name)
        {
            Parent = parent;
            parent.Ports.Add(this);
        }

        public IPortContainer Parent { get; }

        public IList<IInSignal> InSignals { get; } = new List<IInSignal>();

        public IList<IOutSignal> OutSignals { get; } = new List<IOutSignal>();

        /// <summary>
        /// The application process the port belongs to, through its port groups; null elsewhere.
        /// </summary>
        public IApplicationProcess ParentProcess
        {
            get
            {
                IPortContainer container = Parent;
                while (container is PortGroup group)
                {
                    container = group.Parent;
                }

                return container as IApplicationProcess;
            }
        }

        public IEnumerable<IInSignal> GetInSignalsRecursively()
        {
            return InSignals;
        }

        public IEnumerable<IOutSignal> GetOutSignalsRecursively()
        {
            return OutSignals;
        }
    }
}
