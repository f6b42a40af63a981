using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators
{
    /// <summary>
    /// Validates a named simulation entity and its name.
    /// </summary>
    /// <typeparam name="T">The type of the validated entity.</typeparam>
    public interface INamedEntityValidator<T> : IBaseValidator<T>
        where T : INamedSimulationEntity
    {
        IValidationResult ValidateName(T namedEntity);

        IValidationResult ValidateNewName(T namedEntity, string newName);

        IValidationResult CanChangeName(T namedEntity);
    }
}
