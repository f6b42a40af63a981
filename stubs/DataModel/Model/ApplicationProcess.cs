// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class ApplicationProcess : PortContainer, IApplicationProcess
    {
        public ApplicationProcess(IExecutableApplication parent, string name)
            : base(name)
        {
            Parent = parent;
            parent?.ApplicationProcesses.Add(this);
            FileReferences = new ApplicationProcessFileReferences(this);
        }

        public IExecutableApplication Parent { get; }

        public string FileSystemIdentifier { get; set; }

        public string Version { get; set; }

        public IList<IBusConnector> BusConnectors { get; } = new List<IBusConnector>();

        public IExperimentationConfiguration ExperimentConfiguration { get; set; } = new ExperimentationConfiguration();

        public ITargetSoftware TargetSoftware { get; set; } = new TargetSoftware();

        public ITargetSimulationModule TargetSimulationModule { get; set; } = new TargetSimulationModule();

        public IApplicationProcessFileReferences FileReferences { get; set; }

        public ApplicationProcessKind ApplicationProcessKind { get; set; }

        public ISimulationObjectNullable<IRuntimeConfiguration> RuntimeConfiguration { get; set; } = new SimulationObjectNullable<IRuntimeConfiguration>();

        public ISimulationObjectNullable<ISourceContainer> SourceContainer { get; set; } = new SimulationObjectNullable<ISourceContainer>();

        public bool CodeCoverageSupported { get; set; }

        public string ApplicationProcessSimulationDenialReason { get; set; }
    }
}
