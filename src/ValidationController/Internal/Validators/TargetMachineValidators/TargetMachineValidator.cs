/*
 * Validates a target machine on three levels: its children, its own properties, and global rules
 * across all machines of an executable application. ValidateChildren keeps the base child results
 * and nests the file-reference validation beneath them. ValidateProperties combines base checks
 * with bus connector container checks. In the Configure and Deploy phases it also checks the CPU
 * core count and that every bus connector uses Ethernet. It always adds an
 * AdaptiveVecusNotSupported entry, which is an Error in Export and a Warning in every other phase.
 * ValidateGlobalProperties is called separately and reports an error when more than one machine
 * has a hypervisor connection.
 */
using System;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BusCommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.TargetMachineValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.TargetMachineValidators.ImmutablesValidators;
using torneTec.Veos.Components.ValidationController.Properties;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.TargetMachineValidators
{
    /// <summary>
    /// Validator class for target machine.
    /// </summary>
    /// <seealso cref="torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators.VpuValidator{torneTec.Veos.Libraries.DataModel.ITargetMachine}" />
    /// <seealso cref="torneTec.Veos.Components.ValidationController.Interfaces.Validators.ITargetMachineValidator" />
    internal class TargetMachineValidator : VpuValidator<ITargetMachine>, ITargetMachineValidator
    {
        private TargetMachineValidator()
        {
        }

        /// <summary>
        /// Shared singleton; the private constructor above ensures callers go through this field.
        /// </summary>
        internal static readonly TargetMachineValidator Instance = new TargetMachineValidator();

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateChildren(ITargetMachine targetMachine, ValidationPhasesEnum phase)
        {
            // Returns early because FileReferences is read from the machine below.
            if (targetMachine == null)
            {
                return this.ReturnIsNullError();
            }

            var result = base.ValidateChildren(targetMachine, phase);
            // The file references are validated as a separate object and attached with
            // AddChildResults, so they appear nested under the machine instead of merged into its
            // own entries.
            var targetMachineFileReferencesValidatorResult = TargetMachineFileReferencesValidator.Instance.Validate(targetMachine.FileReferences, phase);
            result.AddChildResults(targetMachineFileReferencesValidatorResult);
            return result;
        }

        /// <inheritdoc/>
        public override ObjectValidationResult ValidateProperties(ITargetMachine targetMachine, ValidationPhasesEnum phase)
        {
            var result = base.ValidateProperties(targetMachine, phase);
            // Overrides whatever UI name the base result carried, so that all property findings
            // are labelled with the target machine's name.
            result.ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(targetMachine, typeof(ITargetMachine));

            var busConnectorContainerValidationResult = BusConnectorContainerValidator<ITargetMachine>
                .Instance.ValidateProperties(targetMachine, phase);
            result.AddResults(busConnectorContainerValidationResult);
            // CPU and connector checks run only when configuring or deploying; in other phases
            // neither rule produces an entry.
            if (phase == ValidationPhasesEnum.Configure || phase == ValidationPhasesEnum.Deploy)
            {
                IValidationResult validationResult = this.ValidateNumberOfCpus(targetMachine);
                result.AddResult(validationResult);

                validationResult = this.ValidateAllConnectorsEthernet(targetMachine);
                result.AddResult(validationResult);
            }

            // The same rule name and reason are emitted in every phase; only the severity differs,
            // and it is blocking only for Export.
            if (phase == ValidationPhasesEnum.Export)
            {
                var adaptiveVecusNotSupportedResult = new ValidationResult
                {
                    ValidationRuleName = "AdaptiveVecusNotSupported",
                    Level = ValidationResultLevelsEnum.Error,
                    Reason = Resources.AdaptiveVecusSimulationNotSupported,
                };
                result.AddResult(adaptiveVecusNotSupportedResult);
            }
            else
            {
                var adaptiveVecusNotSupportedResult = new ValidationResult
                {
                    ValidationRuleName = "AdaptiveVecusNotSupported",
                    Level = ValidationResultLevelsEnum.Warning,
                    Reason = Resources.AdaptiveVecusSimulationNotSupported,
                };
                result.AddResult(adaptiveVecusNotSupportedResult);
            }

            return result;
        }

        /// <summary>
        /// Emits exactly one entry: an Error naming the machine and one offending connector, or an
        /// Info when none is found.
        /// </summary>
        private IValidationResult ValidateAllConnectorsEthernet(ITargetMachine targetMachine)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = "ValidateAllConnectorsEthernet",
            };

            // Only the first non-Ethernet connector is named. For example, with connectors Eth1,
            // Can1 and Can2, the message mentions Can1 only. With no connectors at all, the result
            // is Info.
            var firstNonEthernetBusConnector = targetMachine.BusConnectors.FirstOrDefault(c => c.Protocol != BusProtocol.Ethernet);
            if (firstNonEthernetBusConnector != null)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(
                    Properties.Resources.InvalidTmBusConnectorString,
                    targetMachine.Name,
                    firstNonEthernetBusConnector.Name);
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Info;
                validationResult.Reason = Properties.Resources.ValidTmBusConnectorString;
            }

            return validationResult;
        }

        /// <summary>
        /// Passes the actual core count into both the error and the info message, so the message
        /// shows the value that was checked.
        /// </summary>
        private IValidationResult ValidateNumberOfCpus(ITargetMachine targetMachine)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = "ValidateNumberOfCpus",
            };
            // Only exactly zero is rejected: a value of 0 gives an Error formatted with 0, and 4
            // gives an Info formatted with 4.
            if (targetMachine.NumberOfCpuCores == 0)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = String.Format(Properties.Resources.InvalidNumberOfCpuCoresString, targetMachine.NumberOfCpuCores);
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Info;
                validationResult.Reason = String.Format(Properties.Resources.ValidNumberOfCpuCoresString, targetMachine.NumberOfCpuCores);
            }

            return validationResult;
        }

        /// <summary>
        /// Validates the global properties.
        /// </summary>
        /// <param name="executableApplication">The executable application.</param>
        /// <param name="phase">The phase.</param>
        /// <returns>Validation result</returns>
        internal ObjectValidationResult ValidateGlobalProperties(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(executableApplication, typeof(IExecutableApplication)),
                Id = executableApplication.Id.ToString()
            };

            var validationResult = this.ValidateOnlyOneTargetMachineHypervisorConnected(executableApplication);
            result.AddResult(validationResult);

            return result;
        }

        /// <summary>
        /// Trace: machines A Disconnected, B connected, C connected. A is skipped, B sets the flag,
        /// and C hits the flag and returns an Error. With zero or one connected machine, the loop
        /// ends and Info is returned.
        /// </summary>
        private IValidationResult ValidateOnlyOneTargetMachineHypervisorConnected(IExecutableApplication executableApplication)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = "OnlyOneConnectedTargetMachineHypervisor",
            };

            // here we need a new flag because we cannot use LINQ for this because we have to compare different TMs
            bool oneTmConnectedToHyperVisor = false;
            foreach (ITargetMachine tm in executableApplication.TargetMachines)
            {
                // Any connection type other than Disconnected counts as connected.
                if (tm.HypervisorConnectionSettings.ConnectionType != ConnectionType.Disconnected)
                {
                    if (oneTmConnectedToHyperVisor == true)
                    {
                        // second TM connected to current hypervisor
                        validationResult.Level = ValidationResultLevelsEnum.Error;
                        validationResult.Reason = Properties.Resources.InvalidTargetMachineHypervisorConnectionCount;
                        // Returns at the second connected machine, so any further machines are not
                        // examined and the error is reported once.
                        return validationResult;
                    }
                    else
                    {
                        // first TM connected to hypervisor
                        oneTmConnectedToHyperVisor = true;
                    }
                }
            }

            // Reached only when at most one machine had a hypervisor connection.
            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = Properties.Resources.ValidTargetMachineHypervisorConnectionCount;

            return validationResult;
        }
    }
}
