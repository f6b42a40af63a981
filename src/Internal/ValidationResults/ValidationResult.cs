/*
 * Holds one rule's outcome as a level, a rule name and a reason text, which ToString joins into
 * one line.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;

namespace torneTec.Veos.Components.ValidationController.Internal.ValidationResults
{
    internal class ValidationResult : IValidationResult
    {
        public override string ToString()
        {
            return $"Validation result: {Level}, Validation rule: '{ValidationRuleName}', Reason: {Reason}";
        }
        public ValidationResultLevelsEnum Level { get; set; }

        public string Reason { get; set; }

        public string ValidationRuleName { get; set; }
    }
}
