/*
 * Base class for validators of a single signal. After the base property results,
 * ValidateProperties adds two checks: one that Origin is set and one that ShortElementPath is set.
 * Each check gives Info quoting the value, or Error when the string is null or empty. The
 * one-argument overloads pass Ignore as the phase, which neither check reads, so both overloads
 * give the same result.
 */
using System.Linq;

using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators
{
    internal abstract class SignalValidator<T> : NamedEntityValidator<T> where T : ISignal
    {
        #region Constructor
        /// <summary>
        /// Protected, so only derived validators can create instances.
        /// </summary>
        protected SignalValidator() { }
        #endregion

        #region Methods
        public IValidationResult ValidateOriginNotEmpty(T signal)
        {
            return ValidateOriginNotEmpty(signal, ValidationPhasesEnum.Ignore);
        }

        public IValidationResult ValidateShortElementPathNotEmpty(T signal)
        {
            return ValidateShortElementPathNotEmpty(signal, ValidationPhasesEnum.Ignore);
        }

        public override ObjectValidationResult ValidateProperties(T namedEntity, ValidationPhasesEnum phase)
        {
            var objectValidationResult = base.ValidateProperties(namedEntity, phase);

            var result = ValidateOriginNotEmpty(namedEntity, phase);
            objectValidationResult.AddResult(result);

            result = ValidateShortElementPathNotEmpty(namedEntity, phase);
            objectValidationResult.AddResult(result);

            return objectValidationResult;
        }

        public IValidationResult ValidateOriginNotEmpty(T signal, ValidationPhasesEnum phase)
        {
            // A null signal returns the first property result of the base null error, or null if
            // that error carries no property results.
            if (signal == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult()
                             {
                                 ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".OriginNotEmpty"
                             };

            // Only null or empty counts as missing, so a value of spaces alone passes as valid.
            if (!string.IsNullOrEmpty(signal.Origin))
            {
                result.Level = ValidationResultLevelsEnum.Info;
                result.Reason = string.Format(Resources.ValidOriginString, signal.Origin);
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = Resources.InvalidOriginString;
            }

            return result;
        }

        public IValidationResult ValidateShortElementPathNotEmpty(T signal, ValidationPhasesEnum phase)
        {
            if (signal == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult()
                             {
                                 ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".ShortElementPathNotEmpty"
                             };
            // Same rule as for Origin: null or empty is an Error, and any other string, including
            // one of spaces alone, is Info.
            if (!string.IsNullOrEmpty(signal.ShortElementPath))
            {
                result.Level = ValidationResultLevelsEnum.Info;
                result.Reason = string.Format(Resources.ValidShortElementPathString, signal.ShortElementPath);
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = Resources.InvalidShortElementPathString;
            }

            return result;
        }
        #endregion
    }
}
