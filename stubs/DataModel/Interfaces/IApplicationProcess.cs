// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IApplicationProcess : IVpu, IPortContainer, IBusConnectorContainer
    {
        IExecutableApplication Parent { get; }

        IExperimentationConfiguration ExperimentConfiguration { get; }

        ITargetSoftware TargetSoftware { get; }

        ITargetSimulationModule TargetSimulationModule { get; }

        IApplicationProcessFileReferences FileReferences { get; }

        ApplicationProcessKind ApplicationProcessKind { get; }

        ISimulationObjectNullable<IRuntimeConfiguration> RuntimeConfiguration { get; }

        ISimulationObjectNullable<ISourceContainer> SourceContainer { get; }

        bool CodeCoverageSupported { get; }

        string ApplicationProcessSimulationDenialReason { get; }
    }
}
