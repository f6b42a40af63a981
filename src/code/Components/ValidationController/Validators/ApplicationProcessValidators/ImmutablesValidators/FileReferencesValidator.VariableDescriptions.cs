/*
 * Checks an application process's variable description file references, gathering one rule result
 * per reference under one object result, and hands custom references to the XIL API mapping check.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Libraries.DataModel;

namespace
    torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators.ImmutablesValidators
{
    internal partial class FileReferencesValidator
    {
        private ObjectValidationResult ValidateVariableDescriptionReferences(
            IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            // The result is named after the owning process plus ".FileReferences" and takes the
            // process's Id, not an Id of its own.
            var result = new ObjectValidationResult()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // An empty list yields an object result with no rule results.
            foreach (var fileReference in fileReferences.VariableDescriptions)
            {
                // Five file types are allowed here. The cast to the concrete ValidationResult lets
                // the rule name be changed and throws if another implementation is returned.
                var variableDescriptionResult =
                    (ValidationResult) ValidateFileReferenceTypeAndChecksum(fileReference, phase,
                        FileType.MapFile, FileType.DataDictionary, FileType.TraceDefinition,
                        FileType.InitialisationData, FileType.TRZ);
                // The suffix marks which reference list produced the result.
                variableDescriptionResult.ValidationRuleName += ".VariableDescription";
                result.AddResult(variableDescriptionResult);
            }

            return result;
        }

        /// <summary>
        /// The custom files of an application process are its XIL API mapping files.
        /// </summary>
        private ObjectValidationResult ValidateCustomFileReferences(
            IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            return ValidateXilApiMappingReferences(fileReferences, phase);
        }
    }
}
