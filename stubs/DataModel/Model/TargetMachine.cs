// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class TargetMachine : NamedSimulationEntity, ITargetMachine
    {
        public TargetMachine(IExecutableApplication parent, string name)
            : base(name)
        {
            parent?.TargetMachines.Add(this);
            FileReferences = new TargetMachineFileReferences(this);
        }

        public string FileSystemIdentifier { get; set; }

        public string Version { get; set; }

        public IList<IBusConnector> BusConnectors { get; } = new List<IBusConnector>();

        public ITargetMachineFileReferences FileReferences { get; set; }

        public int NumberOfCpuCores { get; set; }

        public IHypervisorConnectionSettings HypervisorConnectionSettings { get; set; } = new HypervisorConnectionSettings();
    }
}
