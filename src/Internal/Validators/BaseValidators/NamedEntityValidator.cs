using System;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.VeosCore.FileSystem;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators
{
    /// <summary>
    /// Implements <see cref="INamedEntityValidator{TI}"/> for model and fileobject classes.
    /// </summary>
    /// <typeparam name="T">Model or fileobject class that is INamedEntity.</typeparam>
    internal abstract class NamedEntityValidator<T> : BaseValidator<T>, INamedEntityValidator<T>
        where T : INamedSimulationEntity
    {
        /// <summary>
        /// Validates the name of the given <paramref name="namedEntity"/>.
        /// </summary>
        /// <param name="namedEntity">Entity with name.</param>
        /// <param name="phase">Validation phase.</param>
        /// <returns>Validation result.</returns>
        public override ObjectValidationResult ValidateProperties(T namedEntity, ValidationPhasesEnum phase)
        {
            // namedEntity is dereferenced for its Id, so it must be non-null.
            // BaseValidator.Validate returns the null error before this point.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(namedEntity, typeof(T)),
                Id = namedEntity.Id.ToString(),
            };

            // Only the name rule is applied here. The phase argument is ignored.
            result.AddResult(this.ValidateName(namedEntity));

            return result;
        }

        /// <summary>
        /// A named entity has no children of its own.
        /// </summary>
        /// <param name="namedEntity">Entity with name.</param>
        /// <param name="phase">Validation phase.</param>
        /// <returns>Validation result without children.</returns>
        public override ObjectValidationResult ValidateChildren(T namedEntity, ValidationPhasesEnum phase)
        {
            // An empty result, so Validate has no children to merge.
            return new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(namedEntity, typeof(T)),
                Id = namedEntity.Id.ToString(),
            };
        }

        /// <inheritdoc/>
        public virtual IValidationResult ValidateName(T namedEntity)
        {
            // The cast requires ValidateNewName, including any override, to return the concrete
            // ValidationResult, or it throws InvalidCastException.
            var result = (ValidationResult)this.ValidateNewName(namedEntity, namedEntity?.Name);

            // This overwrites the rule name, including "NotNull" when the entity is null.
            result.ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".NameNotEmpty";

            return result;
        }

        /// <inheritdoc/>
        public virtual IValidationResult ValidateNewName(T namedEntity, string newName)
        {
            if (namedEntity == null)
            {
                // Only the single NotNull result is taken from the object-level null error.
                return this.ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            ValidationResult result = new ValidationResult
            {
                ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".ValidateNewName",
            };

            // Whitespace-only names count as empty, so "  " gives an Error.
            if (!string.IsNullOrWhiteSpace(newName))
            {
                result.Level = ValidationResultLevelsEnum.OK;
                result.Reason = string.Format(
                    Resources.ValidNameString,
                    newName);
                return result;
            }

            result.Level = ValidationResultLevelsEnum.Error;
            result.Reason = string.Format(
                Resources.EmptyNameString,
                ValidationControllerPart.userInterfaceTypeNames[typeof(T)]);
            return result;
        }

        /// <summary>
        /// Validates that the given string is a valid file system identifier.
        /// </summary>
        /// <param name="fileSystemObject">FileSystemObject to check validity.</param>
        /// <param name="newFileSystemIdentifier">String to check.</param>
        /// <param name="alowWhitespaces">Whether whitespace characters are allowed or not.</param>
        /// <returns>Validation result.</returns>
        protected IValidationResult ValidateNewFileSystemIdentifier(IFileSystemObject fileSystemObject, string newFileSystemIdentifier, bool alowWhitespaces)
        {
            if (fileSystemObject == null)
            {
                // The null error names the validator's type T, not the file system object's type.
                return this.ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            // A null identifier is passed on to FileSystemHelper as is. The failure message then
            // shows "null" in its place.
            if (!FileSystemHelper.IsValidFileSystemIdentifier(newFileSystemIdentifier, alowWhitespaces))
            {
                return new ValidationResult
                {
                    Level = ValidationResultLevelsEnum.Error,
                    ValidationRuleName = "ValidateFileSystemIdentifier",
                    Reason = string.Format(Resources.InvalidFileSystemIdentifierString, newFileSystemIdentifier ?? "null"),
                };
            }

            return new ValidationResult
            {
                ValidationRuleName = "ValidateFileSystemIdentifier",
                Level = ValidationResultLevelsEnum.OK,
                Reason = string.Format(Resources.ValidFileSystemIdentifierString, newFileSystemIdentifier),
            };
        }

        /// <summary>
        /// Validates that the name of the <paramref name="namedEntity"/> can be changed.
        /// </summary>
        /// <param name="namedEntity">Entity with name.</param>
        /// <returns>Validation result.</returns>
        public virtual IValidationResult CanChangeName(T namedEntity)
        {
            // The base rule always allows the change. Subclasses override this to restrict it.
            return new ValidationResult
            {
                Level = ValidationResultLevelsEnum.OK,
                ValidationRuleName = "CanChangeName",
                Reason = "It is possible to change the name of named entities, except from some communication pacages.",
            };
        }

        /// <summary>
        /// Validates the source container referenced by <paramref name="sourceContainer"/>.
        /// If a sourceContainer was defined, it is validated to check if it has an UriPart or a FilePath (at least one of them).
        /// </summary>
        /// <param name="sourceContainer">Source container to validate.</param>
        /// <returns>Validation result.</returns>
        protected IValidationResult ValidateSourceContainer(ISimulationObjectNullable<ISourceContainer> sourceContainer)
        {
            ValidationResult result = new ValidationResult
            {
                ValidationRuleName = "ValidateSourceContainer",
            };

            // sourceContainer itself is dereferenced and must be non-null. Only its HasValue may
            // be false, which counts as OK.
            if (sourceContainer.HasValue)
            {
                // A null FilePath yields null and counts as empty. Leading slashes are trimmed, so
                // a path of only "/" also counts as empty. The result is an Error only when both
                // FilePath and UriPart are empty.
                if (string.IsNullOrEmpty(sourceContainer.Value.FilePath?.LocalPath.TrimStart('/')) && string.IsNullOrEmpty(sourceContainer.Value.UriPart))
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = "The FilePath and the UriPart are both null or empty strings.";
                }
                else
                {
                    result.Level = ValidationResultLevelsEnum.OK;
                    result.Reason = "At least one of the UriPart and the FilePath is not empty.";
                }
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.OK;
                result.Reason = "No source container were defined.";
            }

            return result;
        }
    }
}
