namespace torneTec.Veos.Components.ValidationController.Enums
{
    /// <summary>
    /// The level of a validation result; a higher value is a worse result.
    /// Files from other versions name the same levels differently: those names are aliases.
    /// </summary>
    public enum ValidationResultLevelsEnum
    {
        OK,
        Warning,
        Error,

        Valid = OK,
        Success = OK,
        Info = OK,
        Passed = OK,
        AtLeastOnceInvalid = Warning,
        Invalid = Error,
        NotValid = Error,
        InvalidDefault = Error,
        Emergency = Error,
    }
}
