/*
 * Declares the checks on a bus channel: the inherited name checks plus a single-result check for
 * connecting and one for disconnecting a connector.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators
{
    /// <summary>
    /// Validator for <see cref="IBusChannel"/>.
    /// </summary>
    public interface IBusChannelValidator : INamedEntityValidator<IBusChannel>
    {
        /// <summary>
        /// The channel comes first; IBusConnectorValidator has the mirror method with the connector
        /// first.
        /// </summary>
        IValidationResult ValidateNewConnectorConnection(IBusChannel channel, IBusConnector connector);

        /// <summary>
        /// The channel-side counterpart of IBusConnectorValidator.ValidateDisconnectingChannel.
        /// </summary>
        IValidationResult ValidateDisconnectingConnector(IBusChannel channel, IBusConnector connector);
    }
}
