// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class SimulatorExtension : PortContainer, ISimulatorExtension
    {
        public SimulatorExtension(IExecutableApplication parent, string name)
            : base(name)
        {
            parent?.SimulatorExtensions.Add(this);
        }

        public string FileSystemIdentifier { get; set; }

        public string Version { get; set; }

        public IList<IBusConnector> BusConnectors { get; } = new List<IBusConnector>();

        public double? StepSize { get; set; }

        public string ExtensionType { get; set; }
    }
}
