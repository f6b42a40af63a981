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
        internal static readonly SmartServicesValidator Instance = new();

        /// <summary>
        /// The minimum allowed TCP port value.
        /// </summary>
        internal const int MinimumAllowedTcpPort = 1024;

        public override ObjectValidationResult ValidateChildren(ISmartService simulationObject, ValidationPhasesEnum phase)
        {
            var globalValidationResult = new ObjectValidationResult
            {
                Id = simulationObject.Parent.ToString(),
                ValidatedObjectUiName = nameof(ISmartService)
            };

            return globalValidationResult;
        }

        public override ObjectValidationResult ValidateProperties(ISmartService simulationObject, ValidationPhasesEnum phase)
        {
            var globalValidationResult = new ObjectValidationResult
            {
                Id = simulationObject.Parent.ToString(),
                ValidatedObjectUiName = nameof(ISmartService)
            };

            return globalValidationResult;
        }

        internal ObjectValidationResult ValidateGlobalProperties(IApplicationProcess applicationProcess, ValidationPhasesEnum phase)
        {
            var validationLevel = new ObjectValidationResult
            {
                Id = applicationProcess.Parent.ToString(),
                ValidatedObjectUiName = nameof(ISmartService)
            };

            if (phase is ValidationPhasesEnum.AfterSimulationGenerationFinished or ValidationPhasesEnum.BeforeSimulationStart)
            {
                if (!applicationProcess.IsReadOnly)
                {
                    IValidationResult rttValidationResult = ValidateRealTimeTesting(applicationProcess);
                    validationLevel.AddResult(rttValidationResult);

                    rttValidationResult = ValidateRttBaseStepSize(applicationProcess);
                    validationLevel.AddResult(rttValidationResult);

                    rttValidationResult = ValidateBypassService(applicationProcess);
                    validationLevel.AddResult(rttValidationResult);

                    rttValidationResult = ValidateXcpPort(applicationProcess);
                    validationLevel.AddResult(rttValidationResult);
                   
                    rttValidationResult = ValidateXcpUdpPort(applicationProcess);
                    validationLevel.AddResult(rttValidationResult);
                }
            }

            return validationLevel;
        }

        private IValidationResult ValidateRttBaseStepSize(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(ValidateRttBaseStepSize),
            };

            var rttService = applicationProcess.ExperimentConfiguration.RttService;
            var bse = applicationProcess.TargetSoftware.BaseStepSize;
            if (bse <= 0 || double.IsNaN(bse) || double.IsInfinity(bse))
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.ValueMustBePositiveString, bse, "BaseStepSize");
                return validationResult;
            }

            if (bse > 0 && rttService.HasValue)
            {
                var rtt = rttService.Value.RttBaseStepSize;
                var validationAssert = rtt < double.Epsilon || rtt / bse < 1.0 || rtt % bse / Math.Abs(rtt - bse) > 1.0;
                if (validationAssert)
                {
                    validationResult.Level = ValidationResultLevelsEnum.Error;
                    validationResult.Reason = string.Format(Properties.Resources.InvalidRttBaseStepSizeString, rttService.HasValue ? rttService.Value.RttBaseStepSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : "null", bse);
                    return validationResult;
                }
            }

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidRttBaseStepSizeString, rttService.HasValue ? rttService.Value.RttBaseStepSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : "null", bse);
            return validationResult;
        }

        private IValidationResult ValidateRealTimeTesting(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(ValidateRealTimeTesting),
            };

            if (applicationProcess.ExperimentConfiguration.RttService.HasValue)
            {
                var trzDescription = (applicationProcess.FileReferences.VariableDescriptions).FirstOrDefault(f => f.FileType == FileType.TRZ);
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

            if (applicationProcess.ExperimentConfiguration.XcpService.HasValue && applicationProcess.ExperimentConfiguration.XcpService.Value.UdpPort is not null
                && (int?)applicationProcess.ExperimentConfiguration.XcpService.Value.UdpPort < MinimumAllowedTcpPort)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Properties.Resources.InvalidUdpPortValueString, MinimumAllowedTcpPort, applicationProcess.ExperimentConfiguration.XcpService.Value.UdpPort);
                return validationResult;
                
            }

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidTcpPortServiceString, MinimumAllowedTcpPort);
            return validationResult;
        }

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

            var tcpPorts = new HashSet<ushort>
            {
                xcpPort
            };
            foreach (var appProc in applicationProcess.Parent.ApplicationProcesses)
            {
                var experimentationConfiguration = appProc.ExperimentConfiguration;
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

            validationResult.Level = ValidationResultLevelsEnum.Info;
            validationResult.Reason = string.Format(Properties.Resources.ValidTcpPortServiceString, MinimumAllowedTcpPort);
            return validationResult;
        }
    }
}
