namespace torneTec.Veos.Components.ValidationController.Enums
{
    /// <summary>
    /// The phase in which a validation runs.
    /// Files from other versions name the same phases differently: those names are aliases.
    /// </summary>
    public enum ValidationPhasesEnum
    {
        Both,
        Build,
        Start,
        Running,
        Rebuild,

        Manual = Both,
        Consistency = Both,
        InitialConfiguration = Both,
        Internal = Both,

        Setup = Build,
        Config = Build,
        Configure = Build,
        Backend = Build,
        Terminated = Build,
        AfterSimulationGenerationFinished = Build,
        RtImport = Build,

        Application = Start,
        Export = Start,
        Compile = Start,
        Deploy = Start,
        Ready = Start,
        BeforeSimulationStart = Start,

        Runtime = Running,
        Ignore = Running,
        Execute = Running,
        Sleep = Running,

        Online = Rebuild,
        Streams = Rebuild,
        StoreModel = Rebuild,
        Cdm = Rebuild,
        Save = Rebuild,
    }
}
