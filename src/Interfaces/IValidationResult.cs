using torneTec.Veos.Components.ValidationController.Enums;

namespace torneTec.Veos.Components.ValidationController.Interfaces
{
    /// <summary>
    /// The result of one validation rule.
    /// </summary>
    public interface IValidationResult
    {
        ValidationResultLevelsEnum Level { get; }

        string Reason { get; }

        string ValidationRuleName { get; }
    }
}
