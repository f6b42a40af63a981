/*
 * Validates application processes and the executable application that holds them, building
 * ObjectValidationResult trees whose entries each carry a rule name, a level and a reason.
 * ValidateChildren and ValidateProperties start from the base VpuValidator result, add the
 * port-container and bus-connector-container checks run on the same process, and then add their
 * own rules. ValidateGlobalProperties works on the whole executable application instead, checking
 * how many processes there are, the local operating system and whether all processes share one OS
 * type. The class keeps no per-call state, so the single shared Instance serves every caller.
 * Several rules report the same finding as NotValid in the Setup phase and only as a Warning in
 * the other phases.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators.ImmutablesValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BusCommunicationValidators;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.DataModel.CoreConfiguration;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Resources = torneTec.Veos.Components.ValidationController.Properties.Resources;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators
{
    /// <summary>
    /// Validator class for <see cref="IApplicationProcess"/>.
    /// </summary>
    internal class ApplicationProcessValidator : VpuValidator<IApplicationProcess>, IApplicationProcessValidator
    {
        /// <summary>
        /// The maximum number of VPU permitted for the project.
        /// </summary>
        private const int MaximumVpuNumber = 100;
        /// <summary>
        /// The private constructor keeps this the only instance, and since the class has no mutable
        /// fields it can be reused for every validation.
        /// </summary>
        internal static readonly ApplicationProcessValidator Instance = new ApplicationProcessValidator(); // Singleton design pattern.

        /// <summary>
        /// Prevents instantiation by other classes.
        /// </summary>
        private ApplicationProcessValidator()
        {
        }

        /// <summary>
        /// Returns the base child result extended with the container child checks for the same
        /// process, then attaches the file-reference validation. A null process returns the null
        /// error before any sub-validator is called.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(IApplicationProcess applicationProcess, ValidationPhasesEnum phase)
        {
            if (applicationProcess == null)
            {
                return ReturnIsNullError();
            }

            var result = base.ValidateChildren(applicationProcess, phase);
            var portContainerResult = PortContainerValidator<IApplicationProcess>.Instance.ValidateChildren(applicationProcess, phase);
            result.AddResults(portContainerResult);

            var busConnectorContainerResult = BusConnectorContainerValidator<IApplicationProcess>.Instance.ValidateChildren(applicationProcess, phase);
            result.AddResults(busConnectorContainerResult);

            //// Check children.
            var validationResult = FileReferencesValidator.Instance.Validate(applicationProcess.FileReferences, phase);
            // File references are added with AddChildResults rather than AddResults, unlike the
            // two container results above.
            result.AddChildResults(validationResult);

            return result;
        }

        /// <summary>
        /// Validates the properties of an <see cref="IApplicationProcess"/>. Used in online and offline validation.
        /// </summary>
        /// <param name="applicationProcess">The <see cref="IApplicationProcess"/> to validate.</param>
        /// <param name="phase">The <see cref="ValidationPhasesEnum"/> of the validation.</param>
        /// <returns>The <see cref="ObjectValidationResult"/> with the <see cref="ValidationResult"/>s of the validation of the properties.</returns>
        public override ObjectValidationResult ValidateProperties(IApplicationProcess applicationProcess, ValidationPhasesEnum phase)
        {
            // Starts from the base property result, then labels it with the application process UI
            // name before the other results are added to it.
            ObjectValidationResult result = base.ValidateProperties(applicationProcess, phase);

            result.ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(applicationProcess, typeof(IApplicationProcess));

            ObjectValidationResult portContainerResult = PortContainerValidator<IApplicationProcess>.Instance.ValidateProperties(applicationProcess, phase);
            result.AddResults(portContainerResult);

            ObjectValidationResult busConnectorContainerResult = BusConnectorContainerValidator<IApplicationProcess>.Instance.ValidateProperties(applicationProcess, phase);
            result.AddResults(busConnectorContainerResult);

            // The smart-services global property check runs in every phase, before any
            // phase-dependent rule.
            var smartServicesResult = SmartServicesValidator.Instance.ValidateGlobalProperties(applicationProcess, phase);
            result.AddResults(smartServicesResult);

            // Code coverage and source container are checked only in the Online and Manual phases,
            // and only for processes that are not read-only; in Setup, Application or Runtime
            // neither rule adds a result.
            if (phase is ValidationPhasesEnum.Online or ValidationPhasesEnum.Manual)
            {
                if (applicationProcess.IsReadOnly == false)
                {
                    IValidationResult validationResult = ValidateCodeCoverageSupported(applicationProcess);
                    result.AddResult(validationResult);

                    validationResult = ValidateSourceContainer(applicationProcess.SourceContainer);
                    result.AddResult(validationResult);
                }
            }

            // The initial-value rule runs only in Online; Manual does not run it.
            if (phase == ValidationPhasesEnum.Online)
            {
                var validationResult = ValidateInitValueConfiguration(applicationProcess);
                result.AddResult(validationResult);
            }

            // Denial and signal-memory checks run in every phase. ValidateDenial throws for a
            // phase outside the five it handles, and the memory check throws for an unknown signal
            // data type; neither exception is caught here.
            IValidationResult denial = this.ValidateDenial(applicationProcess, phase);
            result.AddResult(denial);

            IValidationResult validationResultForMemoryUsage = this.ValidateSignalMemoryUsage(applicationProcess);
            result.AddResult(validationResultForMemoryUsage);

            return result;
        }

        private IValidationResult ValidateInitValueConfiguration(IApplicationProcess applicationProcess)
        {
            // Starts as Valid with no reason, so every non-FMU process, and any FMU without a
            // runtime configuration, returns this default.
            var validationResult = new ValidationResult { Level = ValidationResultLevelsEnum.Valid, ValidationRuleName = "ValidateInitValueConfiguration" };
            // check if usage of initial values configured in VEOS can be disabled (FMUs only)
            if (applicationProcess.ApplicationProcessKind == ApplicationProcessKind.FMU)
            {
                // Only an explicit false fails; a missing RuntimeConfiguration passes.
                if (applicationProcess.RuntimeConfiguration.HasValue  && applicationProcess.RuntimeConfiguration.Value.UseInitialValuesConfiguredInVeos == false)
                {
                    validationResult.Level = ValidationResultLevelsEnum.NotValid;
                    validationResult.Reason = "The usage of initial values configured in VEOS cannot be disabled for FMUs.";
                }
            }

            return validationResult;
        }

        private IValidationResult ValidateSignalMemoryUsage(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "ValidateSignalMemoryUsage" };
            // 64-bit targets skip the size sum entirely and pass.
            if (applicationProcess.TargetSimulationModule.InstructionSetArchitecture == InstructionSetArchitecture.Target64Bit)
            {
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                validationResult.Reason = "Application process is 64 bit.";

                return validationResult;
            }

            // Sums the estimated memory of all input and output signals, collected recursively, in
            // a long so that large totals cannot overflow an int.
            long sizeInBytes = applicationProcess.GetInSignalsRecursively().Aggregate(0L, (size, signal) => size + GetSignalMemoryUsage(signal));
            sizeInBytes += applicationProcess.GetOutSignalsRecursively().Aggregate(0L, (size, signal) => size + GetSignalMemoryUsage(signal));

            // The limit is 3 * 0x4000_0000 / 2 = 1,610,612,736 bytes. A total equal to it is still
            // Valid, one byte more gives a Warning, and this rule never reports NotValid.
            if (sizeInBytes > (3L * 0x4000_0000 / 2))
            {
                validationResult.Level = ValidationResultLevelsEnum.Warning;
                validationResult.Reason = string.Format(Resources.AggregatedSignalSizeWarning, applicationProcess.Name);
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                validationResult.Reason = Resources.AggregatedSignalSizeValid;
            }

            return validationResult;
        }

        private long GetSignalMemoryUsage(ISignal signal)
        {
            // Bytes per element for each data type; Boolean counts as one byte. Any type not
            // listed throws, which stops the whole aggregation.
            long dataTypeSize = signal.DataType switch
            {
                SignalDataType.Boolean => 1,
                SignalDataType.Uint8 or SignalDataType.Int8 or SignalDataType.Character => 1,
                SignalDataType.Uint16 or SignalDataType.Int16 => 2,
                SignalDataType.Uint32 or SignalDataType.Int32 => 4,
                SignalDataType.Uint64 or SignalDataType.Int64 => 8,
                SignalDataType.Single => 4,
                SignalDataType.Double => 8,
                _ => throw new ArgumentOutOfRangeException(nameof(signal.DataType), signal.DataType, "Unknown signal data type.")
            };

            // Vector signals multiply by the element count, so an Int32 vector of 10 elements is
            // 40 bytes; scalars ignore NumberOfElements.
            long signalSize = signal.IsVectorial ? (dataTypeSize * signal.NumberOfElements) : dataTypeSize;
            if (signal.IsVariableSize)
            {
                // Variable-size signals go to the next multiple of 0x1000 (4096) strictly above
                // their size: 40 bytes becomes 4096, and exactly 4096 becomes 8192.
                signalSize = (signalSize / 0x1000) + 1;
                signalSize *= 0x1000;
            }
            // Every signal is counted twice, so the 40-byte fixed vector contributes 80 and the
            // variable-size one 8192.
            signalSize *= 2;

            return signalSize;
        }

        private IValidationResult ValidateCodeCoverageSupported(IApplicationProcess applicationProcess)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "ValidateCodeCoverageSupported" };

            // Fails only when code coverage is supported, a coverage file is set and its type is
            // not CodeCoverageSpecification; a process without coverage support or without a
            // coverage file passes.
            if (applicationProcess.CodeCoverageSupported && applicationProcess.FileReferences.CodeCoverageFile.HasValue &&
                applicationProcess.FileReferences.CodeCoverageFile.Value.FileType != FileType.CodeCoverageSpecification)
            {
                validationResult.Level = ValidationResultLevelsEnum.NotValid;
                validationResult.Reason = Resources.CodeCoverageInvalidString;

                return validationResult;
            }

            validationResult.Level = ValidationResultLevelsEnum.Valid;
            validationResult.Reason = Resources.CodeCoverageValidString;

            return validationResult;
        }

        private IValidationResult ValidateDenial(IApplicationProcess applicationProcess, ValidationPhasesEnum phase)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "ValidateDenial" };

            // A null, empty or whitespace denial reason counts as no denial and is Valid.
            if (!string.IsNullOrWhiteSpace(applicationProcess.ApplicationProcessSimulationDenialReason))
            {
                switch (phase)
                {
                    case ValidationPhasesEnum.Online:
                    case ValidationPhasesEnum.Manual:
                    case ValidationPhasesEnum.Application:
                    case ValidationPhasesEnum.Runtime:
                        // Report a warning for Online checks and for Validate checks, that are defined after DenialReasons are set automatically by the ValidationController. So
                        // subsequent checks can change the result.
                        validationResult.Level = ValidationResultLevelsEnum.Warning;
                        validationResult.Reason = string.Format(Resources.InvalidDenialReasonString, ValidationControllerPart.userInterfaceTypeNames[typeof(IApplicationProcess)], applicationProcess.ApplicationProcessSimulationDenialReason);
                        break;
                    // In Setup the same denial message is NotValid instead of a Warning.
                    case ValidationPhasesEnum.Setup:
                        validationResult.Level = ValidationResultLevelsEnum.NotValid;
                        validationResult.Reason = string.Format(Resources.InvalidDenialReasonString, ValidationControllerPart.userInterfaceTypeNames[typeof(IApplicationProcess)], applicationProcess.ApplicationProcessSimulationDenialReason);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(phase), phase, null);
                }
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                validationResult.Reason = string.Format(Resources.ValidDenialReasonString, applicationProcess.ApplicationProcessSimulationDenialReason);
            }

            return validationResult;
        }

        internal ObjectValidationResult ValidateGlobalProperties(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            // Builds a new result instead of starting from the base validator, identified by the
            // executable application's UI name and its Id as a string.
            ObjectValidationResult result = new()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(executableApplication, typeof(IExecutableApplication)),
                Id = executableApplication.Id.ToString(),
            };

            var validationResult = this.ValidateApplicationProcessesMaximumNumber(executableApplication, phase);
            result.AddResult(validationResult);

            // The local-OS rule runs only in Setup; the count and OS-type rules run in every
            // phase.
            if (phase == ValidationPhasesEnum.Setup)
            {
                validationResult = this.ValidateOsaOsFitsLocalOs(executableApplication);
                result.AddResult(validationResult);
            }

            validationResult = this.ValidateApplicationProcessOsTypes(executableApplication, phase);
            result.AddResult(validationResult);

            return result;
        }

        private IValidationResult ValidateApplicationProcessesMaximumNumber(IExecutableApplication executableApplication, ValidationPhasesEnum validationPhasesEnum)
        {
            // Only processes whose experiment configuration has DsDaqService set and enabled are
            // counted; all other processes, however many, do not count toward the limit.
            int applicationProcessCount = executableApplication.ApplicationProcesses.Count(app => app.ExperimentConfiguration.DsDaqService.HasValue && app.ExperimentConfiguration.DsDaqService.Value.Enabled);
            bool invalid = applicationProcessCount > MaximumVpuNumber;

            // The reason always reports the limit and the counted number, whatever the level.
            var result = new ValidationResult
            {
                ValidationRuleName = "ValidateApplicationProcessesMaximumNumber",
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Resources.NumberOfVpus, ValidationControllerPart.userInterfaceTypeNames[typeof(IApplicationProcess)], MaximumVpuNumber, applicationProcessCount),
            };

            if (invalid)
            {
                // Exceeding the limit is NotValid in Setup and a Warning in every other phase.
                if (validationPhasesEnum == ValidationPhasesEnum.Setup)
                {
                    result.Level = ValidationResultLevelsEnum.NotValid;
                }
                else
                {
                    result.Level = ValidationResultLevelsEnum.Warning;
                }
            }

            return result;
        }

        private IValidationResult ValidateOsaOsFitsLocalOs(IExecutableApplication executableApplication)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "LocalOsFitsOsaOs" };

            // Only the first process is compared with the host; a null or empty process list
            // passes with its own reason.
            var app = executableApplication.ApplicationProcesses?.FirstOrDefault();
            if (app is null)
            {
                validationResult.Reason = Resources.ValidLocalOsForOsaBuildTypeNoAppl;
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                return validationResult;
            }

            OsType osaOsType = app.TargetSimulationModule.OsType;
            OsType localOsType;
            // The host maps to WindowsX86_64 on Windows and to Linux64Ubuntu22 on Linux; any other
            // platform throws instead of returning a result.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                localOsType = OsType.WindowsX86_64;
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                localOsType = OsType.Linux64Ubuntu22;
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            if (osaOsType == localOsType)
            {
                validationResult.Reason = Resources.ValidLocalOsForOsaBuildType;
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                return validationResult;
            }

            // The message names the process OS type first and then the host OS type.
            validationResult.Reason = string.Format(Resources.InvalidLocalOsForOsaBuildType, osaOsType.ToString(), localOsType.ToString());
            validationResult.Level = ValidationResultLevelsEnum.NotValid;

            return validationResult;
        }

        private IValidationResult ValidateApplicationProcessOsTypes(IExecutableApplication executableApplication, ValidationPhasesEnum validationPhase)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "ApplicationProcessOsTypes" };

            // The first process sets the reference OS type, and each later one is compared with
            // it. The first mismatch returns at once and names both processes, so at most one
            // conflict is reported.
            OsType? osType = null;
            IApplicationProcess appToCompareWith = null;
            foreach (IApplicationProcess app in executableApplication.ApplicationProcesses)
            {
                OsType currentOsType = app.TargetSimulationModule.OsType;
                if (osType == null)
                {
                    osType = currentOsType;
                    appToCompareWith = app;
                    continue;
                }

                if (osType.Value != currentOsType)
                {
                    validationResult.Reason = string.Format(
                        Resources.IncompatibleOsTypesString,
                        currentOsType.ToString(),
                        app.Name,
                        osType.Value.ToString(),
                        appToCompareWith.Name);
                    // A mismatch is NotValid in Setup and a Warning in every other phase.
                    if (validationPhase == ValidationPhasesEnum.Setup)
                    {
                        validationResult.Level = ValidationResultLevelsEnum.NotValid;
                    }
                    else
                    {
                        validationResult.Level = ValidationResultLevelsEnum.Warning;
                    }

                    return validationResult;
                }
            }

            // An empty list or a single process also reaches this point and is Valid.
            validationResult.Reason = Resources.ValidOsTypesString;
            validationResult.Level = ValidationResultLevelsEnum.Valid;
            return validationResult;
        }
    }
}
