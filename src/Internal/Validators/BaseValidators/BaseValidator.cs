using System;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators
{
    /// <summary>
    /// Implements <see cref="IBaseValidator{T}"/> for model and fileobject classes.
    /// </summary>
    /// <typeparam name="T">The model or fileobject class.</typeparam>
    internal abstract class BaseValidator<T> : IBaseValidator<T>
        where T : ISimulationObject
    {
        /// <summary>
        /// Always full validation.
        /// </summary>
        public IObjectValidationResult ValidateChildren(T simulationObject)
        {
            // The one-argument overloads always run both phases, so callers that need a single
            // phase must use the overload that takes a phase.
            return this.ValidateChildren(simulationObject, ValidationPhasesEnum.Both);
        }

        /// <summary>
        /// Always full validation.
        /// </summary>
        public IObjectValidationResult Validate(T simulationObject)
        {
            return this.Validate(simulationObject, ValidationPhasesEnum.Both);
        }

        /// <inheritdoc/>
        public IObjectValidationResult Validate(T simulationObject, ValidationPhasesEnum phase)
        {
            // A null object is reported here, before the abstract validators run. The derived
            // validators read the object's Id, so they cannot take null.
            if (simulationObject == null)
            {
                return this.ReturnIsNullError();
            }

            ObjectValidationResult result = this.ValidateProperties(simulationObject, phase);
            // Only the ChildrenResults of the children result are copied into the property result.
            // Its own name, Id and property results are dropped.
            ObjectValidationResult children = this.ValidateChildren(simulationObject, phase);

            foreach (var child in children.ChildrenResults)
            {
                result.AddChildResults(child);
            }

            return result;
        }

        /// <summary>
        /// Validates the Properties of the given <paramref name="simulationObject"/>.
        /// Always full validation.
        /// </summary>
        /// <param name="simulationObject">Object with properties.</param>
        /// <returns>Validation result.</returns>
        public IObjectValidationResult ValidateProperties(T simulationObject)
        {
            return this.ValidateProperties(simulationObject, ValidationPhasesEnum.Both);
        }

        /// <summary>
        /// Return a IObjectValidationResult for a null reference error
        /// in a <see cref="PropertyValidator{TI,TP}"/>.
        /// </summary>
        /// <returns>An IObjectValidationResult containing a null reference error.</returns>
        protected ObjectValidationResult ReturnIsNullError()
        {
            // Id "null" marks the missing object. T must have an entry in userInterfaceTypeNames,
            // because the Reason lookup below has no fallback.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = typeof(T).Name,
                Id = "null",
            };

            ValidationResult validation = new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Error,
                ValidationRuleName = "NotNull",
                Reason = string.Format(Resources.NullReferenceDetectedString, ValidationControllerPart.userInterfaceTypeNames[typeof(T)]),
            };

            result.AddResult(validation);

            return result;
        }

        /// <summary>
        /// Return a IObjectValidationResult for a null reference error
        /// in a <see cref="CollectionValidator{TI,T}"/>.
        /// </summary>
        /// <returns>An IObjectValidationResult containing a null reference error.</returns>
        protected IObjectValidationResult ReturnIsNullError(Type type)
        {
            // Same as the generic overload, but for a caller-chosen type. The type must be
            // non-null and registered in userInterfaceTypeNames.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = type.Name,
                Id = "null",
            };

            ValidationResult validation = new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Error,
                ValidationRuleName = "NotNull",
                Reason = string.Format(Resources.NullReferenceDetectedString, ValidationControllerPart.userInterfaceTypeNames[type]),
            };

            result.AddResult(validation);

            return result;
        }

        /// <summary>
        /// Validates the children of the given <paramref name="simulationObject"/>.
        /// </summary>
        /// <param name="simulationObject">Object with children.</param>
        /// <param name="phase">Validation phase.</param>
        /// <returns>Validation result.</returns>
        public abstract ObjectValidationResult ValidateChildren(T simulationObject, ValidationPhasesEnum phase);

        /// <summary>
        /// Validates the Properties of the given <paramref name="simulationObject"/>.
        /// </summary>
        /// <param name="simulationObject">Object with properties.</param>
        /// <param name="phase">Validation phase.</param>
        /// <returns>Validation result.</returns>
        public abstract ObjectValidationResult ValidateProperties(T simulationObject, ValidationPhasesEnum phase);
    }
}
