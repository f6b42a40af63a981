// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel.CoreConfiguration
{
    public enum InstructionSetArchitecture
    {
        Target64Bit,
        Target32Bit,
    }
}
