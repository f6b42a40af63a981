// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public enum FileType
    {
        Application,
        MachineApplication,
        TRZ,
        InitialisationData,
        MapFile,
        DataDictionary,
        TraceDefinition,
        Description,
        StateMachine,
        XilApiMappings,
        DebugSymbolInformation,
        Map32Bit,
        CodeCoverageSpecification,
    }
}
