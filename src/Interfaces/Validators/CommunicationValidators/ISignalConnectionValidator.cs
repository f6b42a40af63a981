/*
 * Declares the checks on signal connections. It derives from IBaseValidator directly, so it has no
 * name checks.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators
{
    /// <summary>
    /// Validator for <see cref="ISignalConnection"/>.
    /// </summary>
    public interface ISignalConnectionValidator : IBaseValidator<ISignalConnection>
    {
        /// <summary>
        /// Source and destination are typed by direction, out then in.
        /// </summary>
        IValidationResult ValidateConsistentNewConnection(IOutSignal source, IInSignal destination);

        /// <summary>
        /// Same argument order as ValidateConsistentNewConnection.
        /// </summary>
        IValidationResult ValidateNewConnection(IOutSignal source, IInSignal destination);

        /// <summary>
        /// Unlike the two methods above, it takes two plain ISignal values without a direction.
        /// </summary>
        IValidationResult ValidateDisconnectingConnection(ISignal port1, ISignal port2);
    }
}
