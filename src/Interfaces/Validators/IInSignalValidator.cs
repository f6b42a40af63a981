/*
 * Declares the checks on an input signal: the inherited name checks and a check of proposed
 * initial values.
 */
using System.Collections.Generic;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators
{
    /// <summary>
    /// Validator for <see cref="IInSignal"/>.
    /// </summary>
    public interface IInSignalValidator : INamedEntityValidator<IInSignal>
    {
        /// <summary>
        /// Returns a whole object result, not one IValidationResult, so it can carry several rule
        /// results.
        /// </summary>
        IObjectValidationResult ValidateNewInitialValues(IInSignal inSignal, IEnumerable<string> initialValues);
    }
}
