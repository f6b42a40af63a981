/*
 * Validates a simulator extension by chaining several validators. On both the children path and
 * the properties path, it runs the base VpuValidator step, then PortContainerValidator, then
 * BusConnectorContainerValidator, and merges each result into the first. The properties path also
 * adds two local checks: the step size must be positive when set, and the extension type must be
 * non-blank. Each local check always produces one entry, Info when valid and Error otherwise, so
 * the combined result contains both rules whatever the outcome.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BusCommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.SimExtValidators
{
    /// <summary>
    ///  Validator class for <see cref="ISimulatorExtension"/>
    /// </summary>
    /// <seealso cref="ISimulatorExtensionValidator"/>
    internal class SimulatorExtensionValidator : VpuValidator<ISimulatorExtension>, ISimulatorExtensionValidator
    {
        /// <summary>
        /// Represents the singleton instance of the class.
        /// </summary>
        internal static readonly SimulatorExtensionValidator Instance = new SimulatorExtensionValidator();

        private SimulatorExtensionValidator()
        {
        }

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateChildren(ISimulatorExtension cosim, ValidationPhasesEnum phase)
        {
            // The base result is the container; the port and bus connector results are merged into
            // it rather than nested as children.
            ObjectValidationResult result = base.ValidateChildren(cosim, phase);
            ObjectValidationResult resultPortContainer = PortContainerValidator<ISimulatorExtension>.Instance.ValidateChildren(cosim, phase);
            result.AddResults(resultPortContainer);

            ObjectValidationResult busContainerResult = BusConnectorContainerValidator<ISimulatorExtension>
                .Instance.ValidateChildren(cosim, phase);
            result.AddResults(busContainerResult);

            return result;
        }

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateProperties(ISimulatorExtension cosim, ValidationPhasesEnum phase)
        {
            // Same chaining order as ValidateChildren, applied to properties, followed by the two
            // extension-specific checks.
            ObjectValidationResult result = base.ValidateProperties(cosim, phase);
            ObjectValidationResult resultPortContainer = PortContainerValidator<ISimulatorExtension>.Instance.ValidateProperties(cosim, phase);
            result.AddResults(resultPortContainer);

            var busConnectorContainerValidationResult = BusConnectorContainerValidator<ISimulatorExtension>
                .Instance.ValidateProperties(cosim, phase);
            result.AddResults(busConnectorContainerValidationResult);

            result.AddResult(this.ValidateStepSize(cosim, phase));

            result.AddResult(this.ValidateExtensionType(cosim, phase));
            return result;
        }

        /// <summary>
        /// Starts from the valid state and downgrades to Error only when the condition below holds.
        /// </summary>
        private IValidationResult ValidateStepSize(ISimulatorExtension cosim, ValidationPhasesEnum phase)
        {
            var validationResult = new ValidationResult()
            {
                Level = ValidationResultLevelsEnum.Info,
                Reason = "Step size is valid",
                ValidationRuleName = "ValidateStepSize",
            };
            // A missing step size is accepted. Examples: null gives Info, 0.0 or -0.5 gives Error,
            // and 0.001 gives Info.
            if (cosim.StepSize.HasValue && cosim.StepSize <= 0.0)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = "Step size has to be greater than 0";
            }

            return validationResult;
        }

        private IValidationResult ValidateExtensionType(ISimulatorExtension cosim, ValidationPhasesEnum phase)
        {
            var validationResult = new ValidationResult()
            {
                Level = ValidationResultLevelsEnum.Info,
                Reason = "Extension identifier is valid",
                ValidationRuleName = "ValidateExtensionType",
            };
            // Null, empty and whitespace-only identifiers are all rejected: null, "" and "   "
            // each give Error.
            if (string.IsNullOrWhiteSpace(cosim.ExtensionType))
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = "The extension identifier has to be a non-empty string";
            }

            return validationResult;
        }
    }
}
