// Stand-in for the data model of the tool this component runs in.
using torneTec.Veos.Libraries.DataModel.CoreConfiguration;

namespace torneTec.Veos.Libraries.DataModel
{
    public class TargetSimulationModule : ITargetSimulationModule
    {
        public InstructionSetArchitecture InstructionSetArchitecture { get; set; }

        public OsType OsType { get; set; }
    }
}
