using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators
{
    /// <summary>
    /// Validator for <see cref="ITargetMachine"/>.
    /// </summary>
    public interface ITargetMachineValidator : INamedEntityValidator<ITargetMachine>
    {
    }
}
