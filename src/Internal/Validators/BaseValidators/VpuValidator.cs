/*
 * Validates VPUs one at a time and, through ValidateGlobalProperties, the VPU collection of an
 * executable application. The per-VPU ValidateProperties override replaces the name check
 * inherited from NamedEntityValidator, so the only per-VPU check is the file system identifier
 * check. The base Validate first rejects a null VPU, then merges the property and child results.
 * The global checks each return one result and run against executableApplication.Vpus; three of
 * them share the CollectionUniquePropertyValidator singleton, which stops at the first duplicate
 * it finds.
 */
using System;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators
{
    /// <summary>
    /// Validator for <see cref="IVpu"/>.
    /// </summary>
    /// <typeparam name="T">Represents the VPU.</typeparam>
    internal class VpuValidator<T> : NamedEntityValidator<T>
        where T : IVpu
    {
        /// <summary>
        /// The class holds no state, so a single instance for each T can serve every caller.
        /// </summary>
        internal static readonly VpuValidator<T> Instance = new VpuValidator<T>();

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateChildren(T vpu, ValidationPhasesEnum phase)
        {
            // A VPU has no validated children, so this result stays empty and the base Validate
            // adds nothing from it.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(vpu, typeof(T)),
                Id = vpu.Id.ToString(),
            };

            return result;
        }

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateProperties(T vpu, ValidationPhasesEnum phase)
        {
            // The VPU must not be null here; the base Validate returns its NotNull error before it
            // ever calls this method.
            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(vpu, typeof(T)),
                Id = vpu.Id.ToString(),
            };

            // FileSystemIdentifier must be valid IFF the simulation starts
            if (phase == ValidationPhasesEnum.Start || phase == ValidationPhasesEnum.Running)
            {
                // Read-only VPUs are skipped, so in the Start and Running phases the result holds
                // one entry or none, and in the other phases it is always empty.
                if (!vpu.IsReadOnly)
                {
                    var validationResult = this.ValidateFileSystemIdentifier(vpu);
                    result.AddResult(validationResult);
                }
            }

            return result;
        }

        private IValidationResult ValidateNewFileSystemIdentifier(T vpu, string newFileSystemIdentifier)
        {
            // Passing true allows whitespace in the identifier. A null VPU makes the base helper
            // return the NotNull property result.
            return this.ValidateNewFileSystemIdentifier(vpu, newFileSystemIdentifier, true);
        }

        private IValidationResult ValidateFileSystemIdentifier(T vpu)
        {
            // The null-conditional access lets a null VPU reach the helper's null check instead of
            // throwing here.
            return this.ValidateNewFileSystemIdentifier(vpu, vpu?.FileSystemIdentifier);
        }

        /// <summary>
        /// Validates IExecutableApplication simulation object hierarchy by accessing all of its detail related simulation objects.
        /// </summary>
        /// <param name="executableApplication">IExecutableApplication to validate globally.</param>
        /// <param name="phase">Validation phase.</param>
        /// <returns>Validation result in form of <see cref="IObjectValidationResult"/>.</returns>
        internal ObjectValidationResult ValidateGlobalProperties(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            // executableApplication must not be null, because its Id is read here.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(executableApplication, typeof(IExecutableApplication)),
                Id = executableApplication.Id.ToString(),
            };

            // check if there are any vpus
            IValidationResult validation = this.ValidateVpusNotEmpty(executableApplication, phase);
            // All four checks always run and are added in a fixed order, even if an earlier one
            // fails.
            result.AddResult(validation);

            // check if vpu ids are unique
            validation = this.ValidateVpuUniqueIds(executableApplication);
            result.AddResult(validation);

            // check if vpu names are unique
            validation = this.ValidateVpuUniqueNames(executableApplication);
            result.AddResult(validation);

            // check if vpu file system ids are unique
            validation = this.ValidateVpuUniqueFileSystemIds(executableApplication);
            result.AddResult(validation);

            return result;
        }

        private IValidationResult ValidateVpuUniqueFileSystemIds(IExecutableApplication executableApplication)
        {
            // Duplicates are detected through Equals and GetHashCode in a HashSet; the first
            // repeated identifier ends the scan with an Error.
            return CollectionUniquePropertyValidator<IVpu>.Instance.Validate<IExecutableApplication>(executableApplication.Vpus, o => o.FileSystemIdentifier, "FileSystemIdentifier");
        }

        private IValidationResult ValidateVpuUniqueIds(IExecutableApplication executableApplication)
        {
            return CollectionUniquePropertyValidator<IVpu>.Instance.Validate<IExecutableApplication>(executableApplication.Vpus, o => o.Id, "Id");
        }

        private IValidationResult ValidateVpusNotEmpty(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            var result = new ValidationResult
            {
                ValidationRuleName = "ApplicationProcessCollectionNotEmpty",
            };

            // Any non-zero count is OK, and the message reports the count, for example 3.
            if (executableApplication.Vpus.Count > 0)
            {
                result.Level = ValidationResultLevelsEnum.OK;
                result.Reason = string.Format(
                    Properties.Resources.NumberOfElementsString,
                    executableApplication.Vpus.Count);
                return result;
            }

            // For an empty collection, Both gives OK, Running, Rebuild and Start give Warning, and
            // Build gives Error. Any other enum value throws. For example, zero VPUs in the Build
            // phase gives an Error.
            switch (phase)
            {
                case ValidationPhasesEnum.Both:
                    result.Level = ValidationResultLevelsEnum.OK;
                    break;
                case ValidationPhasesEnum.Running:
                case ValidationPhasesEnum.Rebuild:
                case ValidationPhasesEnum.Start:
                    result.Level = ValidationResultLevelsEnum.Warning;
                    break;
                case ValidationPhasesEnum.Build:
                    result.Level = ValidationResultLevelsEnum.Error;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(phase), phase, null);
            }

            // The message joins three UI type names with "nor" and names the application type as
            // the container.
            result.Reason = string.Format(
                Properties.Resources.NoElementExistsString,
                $"{ValidationControllerPart.userInterfaceTypeNames[typeof(IApplicationProcess)]} nor {ValidationControllerPart.userInterfaceTypeNames[typeof(ITargetMachine)]} nor {ValidationControllerPart.userInterfaceTypeNames[typeof(ISimulatorExtension)]}",
                ValidationControllerPart.userInterfaceTypeNames[typeof(IExecutableApplication)]);

            return result;
        }

        private IValidationResult ValidateVpuUniqueNames(IExecutableApplication executableApplication)
        {
            return CollectionUniquePropertyValidator<IVpu>.Instance.Validate<IExecutableApplication>(executableApplication.Vpus, o => o.Name, "Name");
        }
    }
}
