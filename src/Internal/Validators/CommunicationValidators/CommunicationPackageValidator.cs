/*
 * Checks communication packages of the data model: their properties and names, their signal
 * connections, whether the user may rename or remove them, and whether a connection or protocol
 * choice is allowed. Property validation adds a protocol check to the base named-entity checks.
 * Child validation hands each signal connection to the shared SignalConnectionValidator instance
 * and nests those results. The connection checks first apply the rule that a BLOCKING package
 * cannot link two signals of the same process, then delegate to the signal connection validator.
 * At application level, the names of all packages in an executable application must be unique.
 */
using System;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators
{
    /// <summary>
    /// Adds communication-package rules on top of the generic named-entity validation; callers
    /// reach it only through the shared Instance.
    /// </summary>
    internal class CommunicationPackageValidator : NamedEntityValidator<ICommunicationPackage>, ICommunicationPackageValidator
    {
        #region Constructors
        /// <summary>
        /// Private so that no other instance can be created; all use goes through the static
        /// Instance field.
        /// </summary>
        private CommunicationPackageValidator()
        { }
        #endregion

        #region Properties

        /// <summary>
        /// Single shared validator, created once when the class is first used.
        /// </summary>
        internal static CommunicationPackageValidator Instance = new CommunicationPackageValidator();

        #endregion

        #region Methods

        /// <summary>
        /// The base name and property results come first, then the protocol check result is added
        /// to the same object result.
        /// </summary>
        public override ObjectValidationResult ValidateProperties(ICommunicationPackage namedEntity, ValidationPhasesEnum phase)
        {
            var result = base.ValidateProperties(namedEntity, phase);
            result.AddResult(ValidateProtocol(namedEntity));

            return result;
        }

        /// <summary>
        /// Returns a result for the package itself, with the result of each signal connection
        /// attached as a child.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(ICommunicationPackage communicationPackage, ValidationPhasesEnum phase)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError();
            }

            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(communicationPackage, typeof(ICommunicationPackage)),
                Id = communicationPackage.Id.ToString()
            };

            // Each connection gets a full Validate pass for the same phase, so connection-level
            // errors appear under this package in the result tree.
            foreach (ISignalConnection signalConnection in communicationPackage.SignalConnections)
            {
                IObjectValidationResult signalConnectionResult = SignalConnectionValidator.Instance.Validate(signalConnection, phase);
                result.AddChildResults(signalConnectionResult);
            }

            return result;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: unchanged name, then package
        /// type, then parent, then duplicate names, then blank names.
        /// </summary>
        public override IValidationResult ValidateNewName(ICommunicationPackage communicationPackage, string newName)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            ValidationResult result = new ValidationResult
            {
                ValidationRuleName = "UserCommunicationPackageNewName",
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Properties.Resources.ValidNameString, newName)
            };

            // An unchanged name skips every other check. Renaming "Pkg" to "Pkg" is Valid even for
            // a non-user package. If both names are null or empty, an empty-name error is returned
            // instead.
            if (communicationPackage.Name == newName)
            {
                if (!string.IsNullOrEmpty(newName))
                {
                    return result;
                }

                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = string.Format(Properties.Resources.EmptyNameString, ValidationControllerPart.userInterfaceTypeNames[typeof(ICommunicationPackage)]);

                return result;
            }

            // Only user communication packages may be renamed; other package types fail here
            // whatever the new name is.
            if (communicationPackage.PackageType != CommunicationPackageType.userCommunicationPackage)
            {
                result.Level = ValidationResultLevelsEnum.Error;

                result.Reason = Properties.Resources.InvalidNonUserCommunicationPackageNameString;

                return result;
            }

            // Without a parent executable application there is no sibling list to check for
            // duplicates, so the rename is rejected.
            if (communicationPackage.Parent == null)
            {
                result.Level = ValidationResultLevelsEnum.Error;

                result.Reason = string.Format(Properties.Resources.ElementNotAdded2ExecutableApplicationString, 
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IExecutableApplication)]);

                return result;
            }

            // Both sides are trimmed before comparing. A new name "Data " clashes with an existing
            // "Data". A null newName is compared as null.
            if (communicationPackage.Parent.CommunicationPackages.Any(package => package.Name.Trim() == newName?.Trim()))
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = string.Format(Properties.Resources.InvalidDuplicatedCommunicationPackageString, newName);

                return result;
            }

            // This comes after the duplicate check. A new name "   " trims to "", so if a sibling
            // has an empty or blank name, the duplicate error is reported instead of the
            // empty-name error.
            if (string.IsNullOrWhiteSpace(newName))
            {
                result.Level = ValidationResultLevelsEnum.Error;

                result.Reason = string.Format(Properties.Resources.EmptyNameString, 
                    ValidationControllerPart.userInterfaceTypeNames[typeof(ICommunicationPackage)]);

                return result;
            }

            return result;
        }



        /// <summary>
        /// Used while a connection is being built. For BLOCKING packages, source and destination
        /// must sit in different processes; all other checks come from SignalConnectionValidator.
        /// </summary>
        public IValidationResult ValidateConsistentNewConnection(ICommunicationPackage communicationPackage, IOutSignal source, IInSignal destination)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            if (communicationPackage.Protocol == CommunicationProtocol.BLOCKING)
            {
                // The comparison uses null-conditional access. If both sides resolve to null, for
                // example both signals have no parent, they compare equal and the blocking error
                // is returned.
                if (source?.Parent?.ParentProcess == destination?.Parent?.ParentProcess)
                {
                    return new ValidationResult
                    {
                        Level = ValidationResultLevelsEnum.Error,
                        Reason = Properties.Resources.CommunicationPackageBlockingSelfConnectionNotPossible,
                        ValidationRuleName = "ValidateConsistentNewConnection"
                    };
                }
            }

            return SignalConnectionValidator.Instance.ValidateConsistentNewConnection(source, destination);

        }

        /// <summary>
        /// Same rule as ValidateConsistentNewConnection, but it reports under its own rule name and
        /// delegates to the signal validator's ValidateNewConnection.
        /// </summary>
        public IValidationResult ValidateNewConnection(ICommunicationPackage communicationPackage, IOutSignal source, IInSignal destination)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            if (communicationPackage.Protocol == CommunicationProtocol.BLOCKING)
            {
                if (source?.Parent?.ParentProcess == destination?.Parent?.ParentProcess)
                {
                    return new ValidationResult
                    {
                        Level = ValidationResultLevelsEnum.Error,
                        Reason = Properties.Resources.CommunicationPackageBlockingSelfConnectionNotPossible,
                        ValidationRuleName = "ValidateNewConnection"
                    };
                }
            }

            return SignalConnectionValidator.Instance.ValidateNewConnection(source, destination);

        }

        /// <summary>
        /// The base name rules run first. Only a name that passes them is then checked against the
        /// reserved standard package name.
        /// </summary>
        public override IValidationResult ValidateName(ICommunicationPackage namedEntity)
        {
            if (namedEntity == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = (ValidationResult)base.ValidateName(namedEntity);

            // Any level above Valid from the base check is returned unchanged, keeping the base
            // rule name.
            if (result.Level > ValidationResultLevelsEnum.Valid)
            {
                return result;
            }

            result.ValidationRuleName = "UserCommunicationPackageName";

            // The standard package name is reserved: a user package carrying it is an error, while
            // packages of other types may use it.
            if (namedEntity.PackageType == CommunicationPackageType.userCommunicationPackage
                && namedEntity.Name == Properties.Resources.StandardCommunicationPackageName)
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = string.Format(Properties.Resources.InvalidCommunicationPackageNameString,
                    "not " + Properties.Resources.StandardCommunicationPackageName, namedEntity.Name);
            }

            return result;
        }


        /// <summary>
        /// Checks the package's current protocol against its existing connections. Only BLOCKING
        /// can fail; every other protocol gives a Valid result.
        /// </summary>
        private IValidationResult ValidateProtocol(ICommunicationPackage communicationPackage)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Properties.Resources.CommunicationPackageValidProtocol, communicationPackage.Protocol.ToString(),
                communicationPackage.Name),
                ValidationRuleName = "ValidateCommunicationProtocol"
            };

            if (communicationPackage.Protocol == CommunicationProtocol.BLOCKING)
            {
                // A connection whose in-signal and out-signal belong to the same parent process
                // breaks the blocking rule. One such connection is enough to produce the error.
                bool intraconnection =  communicationPackage.SignalConnections.Any(
                    c => c.InSignalReference.Value.Parent.ParentProcess == c.OutSignalReference.Value.Parent.ParentProcess);

                if (intraconnection)
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = string.Format(Properties.Resources.CommunicationPackageInvalidProtocol, communicationPackage.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks a proposed protocol against the package's existing connections before it is
        /// applied. The package must not be null, because its Name and SignalConnections are read
        /// directly.
        /// </summary>
        public IValidationResult ValidateNewProtocol(ICommunicationPackage communicationPackage, CommunicationProtocol protocol)
        {
            var result = new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Properties.Resources.CommunicationPackageValidProtocol, protocol.ToString(),
                communicationPackage.Name),
                ValidationRuleName = "ValidateNewCommunicationProtocol"
            };

            // Switching to BLOCKING fails if any existing connection stays within one process;
            // switching to any other protocol is always Valid.
            if (protocol == CommunicationProtocol.BLOCKING)
            {
                bool intraconnection = communicationPackage.SignalConnections.Any(
                    c => c.InSignalReference.Value.Parent.ParentProcess == c.OutSignalReference.Value.Parent.ParentProcess);

                if (intraconnection)
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = string.Format(Properties.Resources.CommunicationPackageInvalidProtocol, communicationPackage.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether renaming is allowed at all, with no new name involved. It uses the same
        /// type and parent rules as ValidateNewName.
        /// </summary>
        public override IValidationResult CanChangeName(ICommunicationPackage communicationPackage)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult
            {
                ValidationRuleName = "CanChangeName",
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Properties.Resources.Possible2ChangeCommunicationPackage, "", "name")
            };


            // Non-user packages can never be renamed; this returns the same reason text as
            // ValidateNewName.
            if (communicationPackage.PackageType != CommunicationPackageType.userCommunicationPackage)
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = Properties.Resources.InvalidNonUserCommunicationPackageNameString;

                return result;
            }

            if (communicationPackage.Parent == null)
            {
                result.Level = ValidationResultLevelsEnum.Error;

                result.Reason = string.Format(Properties.Resources.ElementNotAdded2ExecutableApplicationString, 
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IExecutableApplication)]);

                return result;
            }
            return result;
        }

        /// <summary>
        /// A package can be removed by the user only if it is a user communication package and has
        /// been added to an executable application.
        /// </summary>
        public IValidationResult CanRemovedByUser(ICommunicationPackage communicationPackage)
        {
            if (communicationPackage == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult
            {
                ValidationRuleName = "CanRemovedByUser",
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Properties.Resources.Possible2RemoveCommunicationPackage, "")
            };


            if (communicationPackage.PackageType != CommunicationPackageType.userCommunicationPackage)
            {
                result.Level = ValidationResultLevelsEnum.Error;
                // The same resource text as the Valid reason is used, with "not " inserted to turn
                // it into the refusal message.
                result.Reason = string.Format(Properties.Resources.Possible2RemoveCommunicationPackage, "not ");

                return result;
            }

            if (communicationPackage.Parent == null)
            {
                result.Level = ValidationResultLevelsEnum.Error;

                result.Reason = string.Format(Properties.Resources.ElementNotAdded2ExecutableApplicationString,
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IExecutableApplication)]);

                return result;
            }

            return result;
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Validation across the whole application, outside any single package. The result is keyed
        /// to the executable application's UI name and Id, not to a package.
        /// </summary>
        internal ObjectValidationResult ValidateGlobalProperties(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(executableApplication, typeof(IExecutableApplication)),
                Id = executableApplication.Id.ToString()
            };

            var validationResult = ValidateCommunicationPackagesUniqueNames(executableApplication);
            result.AddResult(validationResult);

            return result;
        }

        private IValidationResult ValidateCommunicationPackagesUniqueNames(IExecutableApplication executableApplication)
        {
            // The uniqueness test is left to the generic collection validator, keyed on each
            // package's Name and reported under the property label "Name".
            return CollectionUniquePropertyValidator<ICommunicationPackage>.Instance.Validate<IExecutableApplication>(executableApplication.CommunicationPackages, o => o.Name, "Name");
        }


        #endregion
    }
}
