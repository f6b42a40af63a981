// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class ExperimentationConfiguration : IExperimentationConfiguration
    {
        public ISimulationObjectNullable<IXcpService> XcpService { get; set; } = new SimulationObjectNullable<IXcpService>();

        public ISimulationObjectNullable<IBypassService> BypassService { get; set; } = new SimulationObjectNullable<IBypassService>();

        public ISimulationObjectNullable<IRttService> RttService { get; set; } = new SimulationObjectNullable<IRttService>();

        public ISimulationObjectNullable<IDsDaqService> DsDaqService { get; set; } = new SimulationObjectNullable<IDsDaqService>();
    }
}
