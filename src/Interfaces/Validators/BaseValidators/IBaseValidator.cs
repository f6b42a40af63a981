using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators
{
    /// <summary>
    /// Validates a simulation object of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The type of the validated simulation object.</typeparam>
    public interface IBaseValidator<T>
        where T : ISimulationObject
    {
        /// <summary>
        /// Validates the properties and the children of <paramref name="simulationObject"/> in the phase <see cref="ValidationPhasesEnum.Both"/>.
        /// </summary>
        IObjectValidationResult Validate(T simulationObject);

        /// <summary>
        /// Validates the properties and the children of <paramref name="simulationObject"/> in the given phase.
        /// </summary>
        IObjectValidationResult Validate(T simulationObject, ValidationPhasesEnum phase);

        /// <summary>
        /// Validates the properties of <paramref name="simulationObject"/>.
        /// </summary>
        IObjectValidationResult ValidateProperties(T simulationObject);

        /// <summary>
        /// Validates the children of <paramref name="simulationObject"/>.
        /// </summary>
        IObjectValidationResult ValidateChildren(T simulationObject);
    }
}
