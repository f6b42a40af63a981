/*
 * Checks an application process's experiment settings: real-time testing needs a TRZ variable
 * description, the RTT base step size must fit the target's base step size, and the bypass, XCP
 * TCP and XCP UDP ports must not be below 1024. ValidateGlobalProperties runs the five checks in a
 * fixed order and gathers each Info or Error result into one ObjectValidationResult, whose
 * GlobalLevel follows the largest entry. The per-object overrides return empty results.
 * ValidateNewXcpPort checks a proposed XCP port for range and for clashes with ports already used
 * by sibling processes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Libraries.DataModel;

using ValidationResult = torneTec.Veos.Components.ValidationController.Internal.ValidationResults.ValidationResult;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators.ImmutablesValidators
{
    internal class SmartServicesValidator : BaseValidator<ISmartService>, ISmartServicesValidator
    {
        /// <summary>
        /// Single shared instance; the class keeps no instance state, so one object can serve every
        /// caller.
        /// </summary>
        internal static readonly SmartServicesValidator Instance = new();

        /// <summary>
        /// The minimum allowed TCP port value.
        /// </summary>
        internal const int MinimumAllowedTcpPort = 1024;

        /// <summary>
        /// Adds no child checks: returns an empty result with the parent's string form as Id, so
        /// its GlobalLevel stays at the enum's default.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(ISmartService simulationObject, ValidationPhasesEnum phase)
        {
            var globalValidationResult = new ObjectValidationResult
            {
                Id = simulationObject.Parent.ToString(),
                ValidatedObjectUiName = nameof(ISmartService)
            };

            return globalValidationResult;
        }

        /// <summary>
        /// Also empty; the shown property checks run per application process in
        /// ValidateGlobalProperties.
        /// </summary>
        public override ObjectValidationResult ValidateProperties(ISmartService simulationObject, ValidationPhasesEnum phase)
        {
            var globalValidationResult = new ObjectValidationResult
            {
                Id = simulationObject.Parent.ToString(),
                ValidatedObjectUiName = nameof(ISmartService)
            };

            return globalValidationResult;
        }

        /// <summary>
        /// Checks run only in the two phases after generation and before start, and only for
        /// writable processes; in any other phase, or for a read-only process, the result comes
        /// back empty.
        /// </summary>
        internal ObjectValidationResult ValidateGlobalProperties(IApplicationProcess applicationProcess, ValidationPhasesEnum phase)
        {
            var globalValidationResult = new ObjectValidationResult
            {
                Id = applicationProcess.Parent.ToString(),
                ValidatedObjectUiName = nameof(ISmartService)
            };

            if (phase is ValidationPhasesEnum.AfterSimulationGenerationFinished or ValidationPhasesEnum.BeforeSimulationStart)
            {
                if (!applicationProcess.IsReadOnly)
                {
                    // Each check returns exactly one result, Info or Error, so a full run adds
                    // five entries. All five run even after an earlier one reports an Error.
                    IValidationResult validationResult = ValidateRealTimeTesting(applicationProcess);
                    globalValidationResult.AddResult(validationResult);

                    validationResult = ValidateRttBaseStepSize(applicationProcess);
                    globalValidationResult.AddResult(validationResult);

                    validationResult = ValidateBypassService(applicationProcess);
                    globalValidationResult.AddResult(validationResult);

                    validationResult = ValidateXcpPort(applicationProcess);
                    globalValidationResult.AddResult(validationResult);
                   
                    validationResult = ValidateXcpUdpPort(applicationProcess);
                    globalValidationResult.AddResult(validationResult);
                }
            }

            return globalValidationResult;
        }

        /// <summary>
        /// First requires the target's base step size to be finite and positive, then, if an RTT
        /// service is configured, tests its step size against that base.
        /// </summary>
        private IValidationResult ValidateRttBaseStepSize(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(ValidateRttBaseStepSize),
            };

            var rttService = applicationProcess.ExperimentConfiguration.RttService;
            var baseStepSize = applicationProcess.TargetSoftware.BaseStepSize;
            // NaN needs its own test because NaN <= 0 is false; an invalid base returns early, so
            // the later division never sees it.
            if (baseStepSize <= 0 || double.IsNaN(baseStepSize) || double.IsInfinity(baseStepSize))
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.ValueMustBePositiveString, baseStepSize, "BaseStepSize");
                return validationResult;
            }

            if (baseStepSize > 0 && rttService.HasValue)
            {
                var rttBaseStepSize = rttService.Value.RttBaseStepSize;
                // Invalid if the RTT step is below double.Epsilon (zero or negative), smaller than
                // the base (ratio under 1), or if the remainder divided by the difference exceeds
                // 1. For base 2 and RTT 3: ratio 1.5, 3 % 2 = 1, difference 1, 1/1 = 1, not above
                // 1, so valid. Equal steps give 0/0 = NaN, and NaN > 1 is false, so equal values
                // pass.
                var invalid = rttBaseStepSize < double.Epsilon || rttBaseStepSize / baseStepSize < 1.0 || rttBaseStepSize % baseStepSize / Math.Abs(rttBaseStepSize - baseStepSize) > 1.0;
                if (invalid)
                {
                    validationResult.Level = ValidationResultLevelsEnum.Error;
                    // The RTT value is formatted with the invariant culture; the base step size is
                    // left to string.Format's current culture.
                    validationResult.Reason = string.Format(Properties.Resources.InvalidRttBaseStepSizeString, rttService.HasValue ? rttService.Value.RttBaseStepSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : "null", baseStepSize);
                    return validationResult;
                }
            }

            // Also reached when no RTT service is configured, and the Info message then shows
            // 'null' for the RTT step.
            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidRttBaseStepSizeString, rttService.HasValue ? rttService.Value.RttBaseStepSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : "null", baseStepSize);
            return validationResult;
        }

        private IValidationResult ValidateRealTimeTesting(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(ValidateRealTimeTesting),
            };

            // Without an RTT service the result is Info; with one, a TRZ entry among the variable
            // descriptions is required, and the first match is enough.
            if (applicationProcess.ExperimentConfiguration.RttService.HasValue)
            {
                var trzDescription = applicationProcess.FileReferences.VariableDescriptions.FirstOrDefault(f => f.FileType == FileType.TRZ);
                if (trzDescription == null)
                {
                    validationResult.Level = ValidationResultLevelsEnum.Error;
                    validationResult.Reason = Properties.Resources.MissingTrzFileString;
                    return validationResult;
                }
            }

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = Properties.Resources.ValidRttSettingsString;
            return validationResult;
        }

        private IValidationResult ValidateBypassService(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(ValidateBypassService),
            };

            // Only an existing bypass service is checked. For example, port 80 is an Error, while
            // 1024 itself passes because the test is strictly less than.
            if (applicationProcess.ExperimentConfiguration.BypassService.HasValue &&
                applicationProcess.ExperimentConfiguration.BypassService.Value.BypassServicePort < MinimumAllowedTcpPort)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.InvalidBypassPortServiceString, MinimumAllowedTcpPort, applicationProcess.ExperimentConfiguration.BypassService.Value.BypassServicePort);
                return validationResult;
            }

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidBypassPortServiceString, MinimumAllowedTcpPort);
            return validationResult;
        }

        private IValidationResult ValidateXcpPort(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = "ValidateTcpPort",
            };

            // The XCP TCP port is checked only when an XCP service exists and its TCP backend is
            // enabled; with the backend off, a low port still yields Info. The rule is reported as
            // 'ValidateTcpPort'.
            if (applicationProcess.ExperimentConfiguration.XcpService.HasValue && applicationProcess.ExperimentConfiguration.XcpService.Value.BackendTcpEnabled &&
                applicationProcess.ExperimentConfiguration.XcpService.Value.TcpPort < MinimumAllowedTcpPort)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.InvalidTcpPortValueString, MinimumAllowedTcpPort, applicationProcess.ExperimentConfiguration.XcpService.Value.TcpPort);
                return validationResult;
            }

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidTcpPortServiceString, MinimumAllowedTcpPort);
            return validationResult;
        }

        private IValidationResult ValidateXcpUdpPort(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = "ValidateXcpUdpPort",
            };

            // UdpPort is optional: a null port passes as Info, and a set port is held to the same
            // 1024 minimum as the TCP ports.
            if (applicationProcess.ExperimentConfiguration.XcpService.HasValue && applicationProcess.ExperimentConfiguration.XcpService.Value.UdpPort is not null
                && applicationProcess.ExperimentConfiguration.XcpService.Value.UdpPort < MinimumAllowedTcpPort)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.InvalidUdpPortValueString, MinimumAllowedTcpPort, applicationProcess.ExperimentConfiguration.XcpService.Value.UdpPort);
                return validationResult;
                
            }

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidTcpPortServiceString, MinimumAllowedTcpPort);
            return validationResult;
        }

        /// <summary>
        /// Checks a proposed XCP TCP port: first the 1024 minimum, then uniqueness against ports
        /// used by the processes under the same parent. The first clash found ends the check with
        /// an Error.
        /// </summary>
        public IValidationResult ValidateNewXcpPort(IApplicationProcess applicationProcess, ushort xcpPort)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = "ValidateNewXcpPort",
            };

            if (xcpPort < MinimumAllowedTcpPort)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.InvalidTcpPortValueString, MinimumAllowedTcpPort, xcpPort);
                return validationResult;
            }

            // The set is seeded with the candidate, so HashSet.Add returning false means the port
            // was already seen. Any repeat is reported, including one between two other processes,
            // not only a clash with the candidate.
            var tcpPorts = new HashSet<ushort>
            {
                xcpPort
            };
            foreach (var appProc in applicationProcess.Parent.ApplicationProcesses)
            {
                var experimentationConfiguration = appProc.ExperimentConfiguration;
                // This process's own current XCP port is skipped, so keeping the same port does
                // not clash with itself. Other processes' TCP ports count whether or not their TCP
                // backend is enabled. For example, candidate 5000 with another process on 5000
                // gives an Error.
                if (applicationProcess.Id != appProc.Id &&
                    experimentationConfiguration.XcpService.HasValue)
                {
                    if (!tcpPorts.Add(experimentationConfiguration.XcpService.Value.TcpPort))
                    {
                        validationResult.Level = ValidationResultLevelsEnum.Error;
                        validationResult.Reason = string.Format(Properties.Resources.UniqueTcpPortsViolatedstring, experimentationConfiguration.XcpService.Value.TcpPort);
                        return validationResult;
                    }
                }

                // Bypass ports are collected for every process, this one included, so a candidate
                // equal to this process's own bypass port is rejected.
                if (experimentationConfiguration.BypassService.HasValue)
                {
                    var bypassService = appProc.ExperimentConfiguration.BypassService.Value;
                    if (!tcpPorts.Add(bypassService.BypassServicePort))
                    {
                        validationResult.Level = ValidationResultLevelsEnum.Error;
                        validationResult.Reason = string.Format(Properties.Resources.UniqueTcpPortsViolatedstring, bypassService.BypassServicePort);
                        return validationResult;
                    }
                }
            }

            // No clash was found, so the result is Info with the valid TCP port message.
            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidTcpPortServiceString, MinimumAllowedTcpPort);
            return validationResult;
        }
    }
}
