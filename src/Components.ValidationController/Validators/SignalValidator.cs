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
        protected SignalValidator() { }
        #endregion

        #region Methods
        public IValidationResult ValidateOriginNotEmpty(T port)
        {
            return ValidateOriginNotEmpty(port, ValidationPhasesEnum.Ignore);
        }

        public IValidationResult ValidateShortElementPathNotEmpty(T port)
        {
            return ValidateShortElementPathNotEmpty(port, ValidationPhasesEnum.Ignore);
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

        public IValidationResult ValidateOriginNotEmpty(T port, ValidationPhasesEnum phase)
        {
            if (port == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult()
                             {
                                 ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".OriginNotEmpty"
                             };

            if (!string.IsNullOrEmpty(port.Origin))
            {
                result.Level = ValidationResultLevelsEnum.Info;
                result.Reason = string.Format(Resources.ValidOriginString, port.Origin);
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = Resources.InvalidOriginString;
            }

            return result;
        }

        public IValidationResult ValidateShortElementPathNotEmpty(T port, ValidationPhasesEnum phase)
        {
            if (port == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult()
                             {
                                 ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".ShortElementPathNotEmpty"
                             };
            if (port.ShortElementPath != null)
            {
                result.Level = ValidationResultLevelsEnum.Info;
                result.Reason = string.Format(Resources.ValidShortElementPathString, port.ShortElementPath);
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
