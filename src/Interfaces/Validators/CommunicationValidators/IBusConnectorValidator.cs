/*
 * Declares the checks on a bus connector: the inherited name checks, a check of CAN settings and
 * checks for attaching a channel and detaching one.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators
{
    /// <summary>
    /// Validator for <see cref="IBusConnector"/>.
    /// </summary>
    public interface IBusConnectorValidator : INamedEntityValidator<IBusConnector>
    {
        /// <summary>
        /// The CAN settings arrive as their own argument rather than being read from the connector.
        /// </summary>
        IValidationResult ValidateCanBusConnectorSettings(IBusConnector connector, ICanBusConnectorSettings canSettings);

        /// <summary>
        /// Mirrors IBusChannelValidator.ValidateDisconnectingConnector, with the connector first.
        /// </summary>
        IValidationResult ValidateDisconnectingChannel(IBusConnector connector, IBusChannel channel);

        /// <summary>
        /// Mirrors IBusChannelValidator.ValidateNewConnectorConnection, with the connector first.
        /// </summary>
        IValidationResult ValidateNewChannelConnection(IBusConnector connector, IBusChannel channel);
    }
}
