using System;
using System.Collections.Generic;

using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators
{
    /// <summary>
    /// Validator for a collection of values that should be unique in the context of a collection.
    /// This allows detecting if duplicate names exist for example.
    /// </summary>
    /// <typeparam name="T">Element type in the collection whose property should hold unique values.</typeparam>
    internal class CollectionUniquePropertyValidator<T>
        where T : INamedSimulationEntity
    {
        /// <summary>
        /// Validates that all property values are unique.
        /// </summary>
        /// <param name="elements">The collection of elements in which the elements property is evaluated.</param>
        /// <param name="propertyGetter">A getter method to the uniqueness-relevant property on the elements in the collection.</param>
        /// <param name="propertyName">UI name of the property for feedback purposes.</param>
        /// <typeparam name="TP">Type of the container around the collection.</typeparam>
        /// <returns>Validation result.</returns>
        public IValidationResult Validate<TP>(IEnumerable<T> elements, Func<T, IComparable> propertyGetter, string propertyName)
        {
            // get UI names
            var propertyContainerUiName = ValidationControllerPart.userInterfaceTypeNames.ContainsKey(typeof(T)) ? ValidationControllerPart.userInterfaceTypeNames[typeof(T)] : typeof(T).Name;
            // The container type TP has no fallback, unlike the element type above, so TP must be
            // registered in userInterfaceTypeNames.
            var propertyContainerUiNameAlternative = ValidationControllerPart.userInterfaceTypeNames[typeof(TP)];

            // start validation
            var validationResult = new ValidationResult
            {
                ValidationRuleName = $"{propertyContainerUiName}.CollectionUnique{propertyName}s",
            };

            // validate name collections
            HashSet<IComparable> names = new HashSet<IComparable>();
            foreach (var element in elements)
            {
                // Uniqueness uses Equals and GetHashCode on the returned values, not CompareTo.
                // Strings therefore compare ordinally and case-sensitively. One null value is
                // accepted, and a second null counts as a duplicate.
                if (!names.Add(propertyGetter(element)))
                {
                    // The check stops at the first duplicate. For "A", "B", "A", only the third
                    // element is reported, using that element's Name.
                    validationResult.Level = ValidationResultLevelsEnum.Error;
                    validationResult.Reason = string.Format(Resources.UniqueNamesInCollectionViolatedString, propertyContainerUiName, propertyName.ToLower(), propertyGetter(element), element.Name);
                    return validationResult;
                }
            }

            validationResult.Level = ValidationResultLevelsEnum.OK;
            // The first Add always succeeds, so Count is zero only for an empty collection. An
            // empty collection is still OK, but gets its own message.
            validationResult.Reason = names.Count > 0
                ? string.Format(Resources.UniqueNamesInCollectionString, propertyContainerUiName, propertyName.ToLower())
                : string.Format(Resources.NoElementExistsString, propertyContainerUiName, propertyContainerUiNameAlternative);

            return validationResult;
        }

        /// <summary>
        /// The validator holds no state, so one instance per T serves all callers.
        /// </summary>
        internal static CollectionUniquePropertyValidator<T> Instance = new CollectionUniquePropertyValidator<T>();
    }
}
