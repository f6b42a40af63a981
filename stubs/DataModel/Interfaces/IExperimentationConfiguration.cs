// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IExperimentationConfiguration
    {
        ISimulationObjectNullable<IXcpService> XcpService { get; }

        ISimulationObjectNullable<IBypassService> BypassService { get; }

        ISimulationObjectNullable<IRttService> RttService { get; }

        ISimulationObjectNullable<IDsDaqService> DsDaqService { get; }
    }
}
