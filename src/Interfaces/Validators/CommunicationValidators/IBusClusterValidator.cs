/*
 * Declares the checks on a bus cluster: the inherited name checks, a protocol change check and a
 * name generator for channels.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators
{
    /// <summary>
    /// Validator for <see cref="IBusCluster"/>.
    /// </summary>
    public interface IBusClusterValidator : INamedEntityValidator<IBusCluster>
    {
        /// <summary>
        /// The new protocol is passed apart from the cluster, so it can be checked before it is
        /// assigned.
        /// </summary>
        IValidationResult ValidateNewProtocol(IBusCluster busCluster, BusProtocol newProtocol);

        /// <summary>
        /// Returns a plain string, not a validation result.
        /// </summary>
        string GetNextAutoChannelName(IBusCluster busCluster);
    }
}
