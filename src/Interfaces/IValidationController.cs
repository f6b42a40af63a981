using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces
{
    /// <summary>
    /// The part the validation controller component offers.
    /// </summary>
    public interface IValidationController
    {
        /// <summary>
        /// Validates the whole <paramref name="executableApplication"/> and returns the result tree.
        /// </summary>
        IObjectValidationResult StartValidation(IExecutableApplication executableApplication, ValidationPhasesEnum validationPhase);

        IExecutableApplicationValidator GetExecutableApplicationValidator();

        IApplicationProcessValidator GetApplicationProcessValidator();

        ISimulatorExtensionValidator GetSimulatorExtensionValidator();

        ICommunicationPackageValidator GetCommunicationPackageValidator();

        ISignalConnectionValidator GetSignalConnectionValidator();

        IBusConnectorValidator GetBusConnectorValidator();

        IBusChannelValidator GetBusChannelValidator();

        IBusClusterValidator GetBusClusterValidator();

        IInSignalValidator GetInSignalValidator();

        /// <summary>
        /// The name reserved for the standard communication package.
        /// </summary>
        string StandardCommunicationPackageReservedName { get; }
    }
}
