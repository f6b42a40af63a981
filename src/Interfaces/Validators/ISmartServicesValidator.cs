/*
 * Declares the checks on smart services, deriving from IBaseValidator without name checks.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators
{
    /// <summary>
    /// Validator for <see cref="ISmartService"/>.
    /// </summary>
    public interface ISmartServicesValidator : IBaseValidator<ISmartService>
    {
        /// <summary>
        /// Takes the process rather than an ISmartService; a ushort limits the port to 0 to 65535.
        /// </summary>
        IValidationResult ValidateNewXcpPort(IApplicationProcess applicationProcess, ushort xcpPort);
    }
}
