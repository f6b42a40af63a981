/*
 * Checks the files an application process refers to: the download file, optional symbol table and
 * debug symbol files, variable description files, custom files and experimentation files.
 * ValidateProperties runs one check per category and gathers the results under a name built from
 * the parent process's UI name plus ".FileReferences" and the parent's id. Most single-file checks
 * go through ValidateFileReferenceTypeAndChecksum, which tests existence, then file type, then, in
 * the Ready or Terminated phase only, a SHA-512 hash or an RSA-PSS signature. The shared Instance
 * needs Initialize called before any signature check, because the cryptography accessor is only
 * set there.
 */
using System.Runtime.CompilerServices;
using torneTec.Veos.Components.ApplicationCoreServices.CryptographyService;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.VeosCore.FileVerification;
using System;
using System.IO;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Properties;


namespace
    torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators.ImmutablesValidators
{
    internal partial class FileReferencesValidator : BaseValidator<IApplicationProcessFileReferences>
    {
        /// <summary>
        /// Single shared validator. The private constructor means callers reach the checks only
        /// through this field.
        /// </summary>
        internal static FileReferencesValidator Instance = new FileReferencesValidator();

        /// <summary>
        /// Created once per instance and reused for every SHA-512 hash comparison in
        /// ValidateFileReferenceTypeAndChecksum.
        /// </summary>
        readonly IFileVerificationService verificationServiceSha512 = FileVerificationService.CreateNewFileVerificationService(HashType.CalculatedHashSHA512);
        /// <summary>
        /// Stays null until Initialize runs. The signature branch calls through it, so Initialize
        /// must come first.
        /// </summary>
        private ICryptographyServiceAccessor cryptoAccessor;

        private FileReferencesValidator()
        {
        }

        /// <summary>
        /// Takes the cryptography accessor from the core services. It is later asked for a
        /// signature service matching a VPU version string.
        /// </summary>
        internal void Initialize(IApplicationCoreServices applicationCoreServices)
        {
            cryptoAccessor = applicationCoreServices.ApplicationServices.CryptographyServiceAccessor;
        }

        /// <summary>
        /// Reports no child results. It only returns an empty result that carries the same name and
        /// id used by ValidateProperties, or the base class's null error.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            if (fileReferences == null)
            {
                return ReturnIsNullError();
            }

            return new ObjectValidationResult()
            {
                ValidatedObjectUiName =
                    ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) + ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };
        }

        /// <summary>
        /// A null argument short-circuits to the base null error before Parent is dereferenced for
        /// the name and id.
        /// </summary>
        public override ObjectValidationResult ValidateProperties(IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            if (fileReferences == null)
            {
                return ReturnIsNullError();
            }

            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // The download file is always validated. Unlike the symbol and debug files, it has no
            // HasValue guard, so it is treated as mandatory.
            result.AddResult(ValidateDownloadFileReference(fileReferences, phase));
            result.AddResults(ValidateSymbolTableFileReference(fileReferences, phase));
            result.AddResults(ValidateDebugSymbolFileReference(fileReferences, phase));

            // In the Sleep phase, variable description, initial data and trace checks are skipped
            // entirely. Custom and experimentation files are still checked.
            if (phase != ValidationPhasesEnum.Sleep)
            {
                result.AddResults(ValidateVariableDescriptionReferences(fileReferences, phase));
                result.AddResult(ValidateInitialDataFileReference(fileReferences));
                result.AddResults(ValidateTraceFile(fileReferences, phase));
            }

            result.AddResults(ValidateCustomFileReferences(fileReferences, phase));

            result.AddResults(ValidateExperimentationFileReferences(fileReferences, phase));

            return result;
        }

        /// <summary>
        /// Requires an initialisation data file whenever the process's XCP service defines memory
        /// segments. For example, an XCP service with 2 segments and only a map file among the
        /// variable descriptions yields Error. With 0 segments the result is Success, whatever
        /// files exist.
        /// </summary>
        private ValidationResult ValidateInitialDataFileReference(IApplicationProcessFileReferences fileReferences)
        {
            var result = new ValidationResult()
            {
                ValidationRuleName = nameof(ValidateInitialDataFileReference),
                Level = ValidationResultLevelsEnum.Success
            };

            var xcpServiceReference = fileReferences.Parent.ExperimentConfiguration.XcpService;
            if (xcpServiceReference.HasValue)
            {
                if (xcpServiceReference.Value.MemorySegments.Count > 0)
                {
                    if (fileReferences.VariableDescriptions.Any(f => f.FileType == FileType.InitialisationData))
                    {
                        result.Level = ValidationResultLevelsEnum.Success;
                        result.Reason = Resources.SegmentsWithInitialDataString;
                    }
                    else
                    {
                        result.Level = ValidationResultLevelsEnum.Error;
                        result.Reason = Resources.SegmentsWithoutInitialDataString;
                    }
                }
                else
                {
                    result.Level = ValidationResultLevelsEnum.Success;
                    result.Reason = Resources.NoSegementsString;
                }
            }
            else
            {
                // The level is left at the Success set in the initializer, so a missing XCP
                // service only changes the reason text.
                result.Reason = Resources.NoXcpServiceString;
            }


            return result;
        }

        /// <summary>
        /// Warns when a symbol source (map file or data dictionary) is present without a trace
        /// definition file. This is only done in the Ready or Terminated phase, and only when there
        /// is at least one variable description.
        /// </summary>
        private ObjectValidationResult ValidateTraceFile(IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // In any other phase, the returned result holds no child results at all.
            if (phase == ValidationPhasesEnum.Ready || phase == ValidationPhasesEnum.Terminated)
            {
                if (fileReferences.VariableDescriptions.Count != 0)
                {
                    var hasMap = fileReferences.VariableDescriptions.Any(f => f.FileType == FileType.MapFile);
                    var hasSdf = fileReferences.VariableDescriptions.Any(f => f.FileType == FileType.DataDictionary);
                    var hasTrcdef = fileReferences.VariableDescriptions.Any(f => f.FileType == FileType.TraceDefinition);
                    var validationResult = new ValidationResult
                    {
                        ValidationRuleName = nameof(ValidateTraceFile),
                        Reason = Resources.TraceMapCompatibleString,
                        Level = ValidationResultLevelsEnum.Success
                    };
                    
                    // The two checks are not exclusive and run in order. If both a data dictionary
                    // and a map file exist without a trace definition, the map message overwrites
                    // this one. Either way the level is Warning.
                    if (hasSdf && !hasTrcdef)
                    {
                        validationResult.Reason =
                            string.Format(Resources.TraceNoMapString,
                                fileReferences.Parent.Name);
                        validationResult.Level = ValidationResultLevelsEnum.Warning;
                    }

                    if (hasMap && !hasTrcdef)
                    {
                        validationResult.Reason =
                            string.Format(Resources.MapNoTraceString,
                                fileReferences.Parent.Name);
                        validationResult.Level = ValidationResultLevelsEnum.Warning;
                    }

                    // When a trace definition is present, or neither map nor dictionary is
                    // present, the Success result with the compatible-map reason is added
                    // unchanged.
                    result.AddResult(validationResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Each experimentation file passes the type check if it is either a Description or a
        /// StateMachine file. An empty list gives a result with no children.
        /// </summary>
        private ObjectValidationResult ValidateExperimentationFileReferences(
            IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };
            foreach (var fileReference in fileReferences.ExperimentationFiles)
            {
                // The cast holds because ValidateFileReferenceTypeAndChecksum always constructs a
                // ValidationResult, though it is declared as returning the interface.
                var experimentationFileResult =
                    (ValidationResult) ValidateFileReferenceTypeAndChecksum(fileReference, phase,
                        FileType.Description, FileType.StateMachine);
                // Suffixing the rule name, e.g.
                // "ValidateFileReferenceTypeAndChecksum.ExperimentationFile", lets results from
                // the different file categories be told apart.
                experimentationFileResult.ValidationRuleName += ".ExperimentationFile";
                result.AddResult(experimentationFileResult);
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the experimentation files. Each mapping file must be of type
        /// XilApiMappings.
        /// </summary>
        private ObjectValidationResult ValidateXilApiMappingReferences(
            IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            foreach (var fileReference in fileReferences.XilApiMappingFiles)
            {
                var xilApiMappingFileResult =
                    (ValidationResult) ValidateFileReferenceTypeAndChecksum(fileReference, phase,
                        FileType.XilApiMappings);
                xilApiMappingFileResult.ValidationRuleName += ".XilApiMappingFile";
                result.AddResult(xilApiMappingFileResult);
            }

            return result;
        }

        private ObjectValidationResult ValidateDebugSymbolFileReference(IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // The debug symbol file is optional. When absent, the returned result carries only the
            // name and id, with no rule result.
            if (fileReferences.DebugSymbolFile.HasValue)
            {
                var debugSymbolFileResult = (ValidationResult) ValidateFileReferenceTypeAndChecksum(
                    fileReferences.DebugSymbolFile.Value, phase,
                    FileType.DebugSymbolInformation);
                debugSymbolFileResult.ValidationRuleName += ".DebugSymbolFile";
                result.AddResult(debugSymbolFileResult);
            }

            return result;
        }

        private ObjectValidationResult ValidateSymbolTableFileReference(IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(fileReferences.Parent,
                        typeof(IApplicationProcess)) +
                    ".FileReferences",
                Id = fileReferences.Parent.Id.ToString()
            };

            // The optional symbol table file must be of type Map32Bit.
            if (fileReferences.SymbolTableFile.HasValue)
            {
                var symbolTableFileResult = (ValidationResult) ValidateFileReferenceTypeAndChecksum(
                    fileReferences.SymbolTableFile.Value, phase,
                    FileType.Map32Bit);
                symbolTableFileResult.ValidationRuleName += ".SymbolTableFile";
                result.AddResult(symbolTableFileResult);
            }

            return result;
        }

        /// <summary>
        /// Returns a single rule result rather than an object result, so ValidateProperties adds it
        /// with AddResult instead of AddResults.
        /// </summary>
        private ValidationResult ValidateDownloadFileReference(IApplicationProcessFileReferences fileReferences,
            ValidationPhasesEnum phase)
        {
            var result = (ValidationResult) ValidateFileReferenceTypeAndChecksum(
                fileReferences.DownloadFile, phase,
                FileType.Application);
            result.ValidationRuleName += ".DownloadFile";

            return result;
        }

        /// <summary>
        /// Applies three checks in order and returns at the first failure: the file exists, its
        /// type is one of expectedFileTypes, and, in the Ready or Terminated phase, its checksum or
        /// signature verifies. Any one matching type in the params list is enough. Exists and
        /// FullName are read from the reference before the type is looked at.
        /// </summary>
        internal IValidationResult ValidateFileReferenceTypeAndChecksum(IFileReference fileReference,
            ValidationPhasesEnum phase, params FileType[] expectedFileTypes)
        {
            var result = new ValidationResult
            {
                ValidationRuleName = nameof(ValidateFileReferenceTypeAndChecksum),
            };

            if (!fileReference.Exists)
            {
                result.Reason = string.Format(Resources.FileNotFoundString, fileReference.FullName);
                result.Level = ValidationResultLevelsEnum.Error;
                return result;
            }

            var fileReferenceFileType = fileReference.FileType;
            var isValidType = expectedFileTypes.Contains(fileReferenceFileType);
            if (!isValidType)
            {
                result.Level = ValidationResultLevelsEnum.Error;
                // Builds the list of accepted type names for the message. For Description and
                // StateMachine it reads "Description,StateMachine", followed by the actual type
                // found.
                var fileTypes = expectedFileTypes.Select(fileType => Enum.GetName(typeof(FileType), fileType)).ToArray();
                result.Reason = $"{fileReference.Name}: " + string.Format(Resources.InvalidFileReferenceType,
                                    string.Join(",", fileTypes),
                                    fileReferenceFileType);
                return result;
            }

            // In other phases, a file that exists and has an accepted type passes without its
            // contents being read.
            if (phase == ValidationPhasesEnum.Ready || phase == ValidationPhasesEnum.Terminated)
            {
                switch (fileReference.Checksum.Algorithm)
                {
                    // The stored checksum value is compared against a SHA-512 hash computed over
                    // the file at FullName.
                    case ChecksumAlgorithm.SHA512:
                        if (!verificationServiceSha512.VerifyHashForFile(fileReference.Checksum.Value, fileReference.FullName))
                        {
                            result.Level = ValidationResultLevelsEnum.Error;
                            result.Reason = string.Format(Resources.InvalidFileChecksumString, fileReference.Name);
                            return result;
                        }

                        break;

                    case ChecksumAlgorithm.RSASSAPSSwithSHA512:
                        // The signature version comes from the reference's parent viewed as an
                        // IVpu. A parent of another type gives null here, which leads to the error
                        // below.
                        var vpuVersion = (fileReference.Parent as IVpu)?.Version;
                        if (string.IsNullOrWhiteSpace(vpuVersion))
                        {
                            result.Level = ValidationResultLevelsEnum.Error;
                            result.Reason = $"Could not determine signature version for file {fileReference.Name}";
                            return result;
                        }

                        // For this algorithm the checksum value holds a base64 signature. Text
                        // that is not valid base64 makes Convert.FromBase64String throw a
                        // FormatException instead of producing a result.
                        byte[] signatureBytes = Convert.FromBase64String(fileReference.Checksum.Value);
                        // The file is streamed into the version-specific signature check. The
                        // using block closes the stream on every path, including the early return.
                        using (FileStream fileStream = File.OpenRead(fileReference.FullName))
                        {
                            if (!cryptoAccessor.GetBinaryCryptographyService(vpuVersion)
                                               .VerifySignature(fileStream, signatureBytes))
                            {
                                result.Level = ValidationResultLevelsEnum.Error;
                                result.Reason = string.Format(Resources.InvalidFileChecksumString, fileReference.Name);
                                return result;
                            }
                        }

                        break;

                    // Any other algorithm value throws instead of producing an error result, so
                    // callers see an exception.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Reached only when the file exists, its type matches, and any checksum or signature
            // check that applies has passed.
            result.Reason = Resources.ValidFileReferenceString;
            result.Level = ValidationResultLevelsEnum.Success;
            return result;
        }
    }
}
