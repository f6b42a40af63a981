/*
 * Declares the checks on a communication package: the inherited name checks, two checks for a new
 * signal connection, a protocol change check and a removal check.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators
{
    /// <summary>
    /// Validator for <see cref="ICommunicationPackage"/>.
    /// </summary>
    public interface ICommunicationPackageValidator : INamedEntityValidator<ICommunicationPackage>
    {
        /// <summary>
        /// Has the same source and destination shape as the ISignalConnectionValidator methods,
        /// with the package added as context.
        /// </summary>
        IValidationResult ValidateConsistentNewConnection(ICommunicationPackage communicationPackage, IOutSignal source, IInSignal destination);

        /// <summary>
        /// A separate method from ValidateConsistentNewConnection with the same arguments; callers
        /// choose between them by name.
        /// </summary>
        IValidationResult ValidateNewConnection(ICommunicationPackage communicationPackage, IOutSignal source, IInSignal destination);

        /// <summary>
        /// The protocol is passed apart from the package, so it is checked before it is set.
        /// </summary>
        IValidationResult ValidateNewProtocol(ICommunicationPackage communicationPackage, CommunicationProtocol protocol);

        /// <summary>
        /// Takes only the package and returns one result.
        /// </summary>
        IValidationResult CanRemovedByUser(ICommunicationPackage communicationPackage);
    }
}
