/*
 * Checks the file references that belong to a target machine and reports the results under the
 * machine's UI name with ".FileReferences" appended and the machine's Id. ValidateProperties
 * passes each machine application file to FileReferencesValidator's type-and-checksum check with
 * FileType.MachineApplication. It then nests those per-file results inside its own result.
 * ValidateChildren only null-checks and returns an empty labelled result, so all real checking
 * happens on the properties path. The type is used through its static Instance, because the
 * constructor is private.
 */
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators.ImmutablesValidators;
using torneTec.Veos.Libraries.VeosCore.FileVerification;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.TargetMachineValidators.ImmutablesValidators
{
    /// <summary>
    /// Validator class for a <see cref="ITargetMachineFileReferences"/> instance.
    /// </summary>
    /// <seealso cref="torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators.BaseValidator{torneTec.Veos.Libraries.DataModel.ITargetMachineFileReferences}" />
    internal class TargetMachineFileReferencesValidator : BaseValidator<ITargetMachineFileReferences>
    {
        /// <summary>
        /// Single shared instance that TargetMachineValidator calls through Validate; the private
        /// constructor leaves this field as the only way to obtain one.
        /// </summary>
        internal static TargetMachineFileReferencesValidator Instance = new TargetMachineFileReferencesValidator();

        /// <summary>
        ///  Service for file verification (checksum).
        /// </summary>
        private readonly IFileVerificationService verificationServiceSha512 = FileVerificationService.CreateNewFileVerificationService(HashType.Sha512);

        private TargetMachineFileReferencesValidator()
        {
        }

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateChildren(ITargetMachineFileReferences targetMachineFileReferences, ValidationPhasesEnum phase)
        {
            // Guard comes before building the label, because the label dereferences Parent.
            if (targetMachineFileReferences == null)
            {
                return this.ReturnIsNullError();
            }

            // Labelled with the parent machine's name and Id, so file-reference findings show up
            // under the owning target machine rather than as a separate object.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(targetMachineFileReferences.Parent, typeof(ITargetMachine)) + ".FileReferences",
                Id = targetMachineFileReferences.Parent.Id.ToString()
            };
            return result;
        }

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateProperties(ITargetMachineFileReferences fileReferences, ValidationPhasesEnum phase)
        {
            // Returns early on null input, for the same reason as ValidateChildren: both Parent
            // lookups below need a non-null instance.
            if (fileReferences == null)
            {
                return this.ReturnIsNullError();
            }

            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent, typeof(ITargetMachine)) + ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // The per-file results come back already wrapped in an object result and are merged
            // here; AddResults takes a whole result rather than a single entry.
            ObjectValidationResult resultChildValidation = this.ValidateMachineApplicationFiles(fileReferences, phase);
            result.AddResults(resultChildValidation);

            return result;
        }

        private ObjectValidationResult ValidateMachineApplicationFiles(ITargetMachineFileReferences fileReferences, ValidationPhasesEnum phase)
        {
            // Uses the same label and Id as the outer result, so the merged entries keep pointing
            // at the same machine.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent, typeof(ITargetMachine)) + ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // validate Machine Application Files
            foreach (IFileReference machineApplicationFile in fileReferences.MachineApplicationFiles)
            {
                // Casts to the concrete ValidationResult so the rule name can be rewritten below;
                // every file is checked as FileType.MachineApplication.
                var validationResult = (ValidationResult)FileReferencesValidator.Instance.ValidateFileReferenceTypeAndChecksum(machineApplicationFile, phase, FileType.MachineApplication);
                // Suffixes the rule name so that these entries can be told apart from other file
                // checks, e.g. a rule named "R" becomes "R.machineApplicationFile".
                validationResult.ValidationRuleName = validationResult.ValidationRuleName + ".machineApplicationFile";
                result.AddResult(validationResult);
            }

            // With no machine application files the loop does not run, and the returned result
            // holds no entries.
            return result;
        }
    }
}
