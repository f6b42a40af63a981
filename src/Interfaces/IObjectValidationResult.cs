using System.Collections.Generic;
using torneTec.Veos.Components.ValidationController.Enums;

namespace torneTec.Veos.Components.ValidationController.Interfaces
{
    /// <summary>
    /// The results of the validation of one object and of its children.
    /// </summary>
    public interface IObjectValidationResult
    {
        /// <summary>
        /// The highest level of the object's results and of its children's.
        /// </summary>
        ValidationResultLevelsEnum GlobalLevel { get; }

        string ValidatedObjectUiName { get; }

        string Id { get; }

        IEnumerable<IValidationResult> PropertyResults { get; }

        IEnumerable<IObjectValidationResult> ChildrenResults { get; }
    }
}
