// Stand-in for the data model of the tool this component runs in.
using torneTec.Veos.Libraries.DataModel.CoreConfiguration;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface ITargetSimulationModule
    {
        InstructionSetArchitecture InstructionSetArchitecture { get; }

        OsType OsType { get; }
    }
}
