/*
 * Collects the outcome of validating one object: results for its own properties, nested results
 * from child objects, and a GlobalLevel that only ever rises, following the enum's numeric order,
 * to the largest level added. Callers fill it through the internal Add methods, while the public
 * interface exposes the two lists only as enumerations.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using System.Collections.Generic;

namespace torneTec.Veos.Components.ValidationController.Internal.ValidationResults
{
    internal class ObjectValidationResult : IObjectValidationResult
    {
        private readonly List<IValidationResult> propertyResults = new();

        private readonly List<IObjectValidationResult> childrenResults = new();

        /// <summary>
        /// Starts at the enum's default value, and only the Add methods set it, each one raising it
        /// and never lowering it.
        /// </summary>
        public ValidationResultLevelsEnum GlobalLevel { get; private set; }

        public string ValidatedObjectUiName { get; set; }

        public string Id { get; set; }

        public IEnumerable<IValidationResult> PropertyResults => propertyResults;

        public IEnumerable<IObjectValidationResult> ChildrenResults => childrenResults;

        internal void AddResult(IValidationResult result)
        {
            propertyResults.Add(result);
            if (GlobalLevel < result.Level)
            {
                GlobalLevel = result.Level;
            }
        }

        internal void AddChildResults(IObjectValidationResult otherChildResults)
        {
            childrenResults.Add(otherChildResults);
            if (GlobalLevel < otherChildResults.GlobalLevel)
            {
                GlobalLevel = otherChildResults.GlobalLevel;
            }
        }

        /// <summary>
        /// Merges another result flat instead of nesting it as a child. Its properties and children
        /// are appended and its Id and ValidatedObjectUiName are dropped. Only its GlobalLevel is
        /// compared, not the levels of the entries copied.
        /// </summary>
        internal void AddResults(IObjectValidationResult otherResults)
        {
            foreach (var propertyResult in otherResults.PropertyResults)
            {
                propertyResults.Add(propertyResult);
            }

            foreach (var childrenResult in otherResults.ChildrenResults)
            {
                childrenResults.Add(childrenResult);
            }

            if (GlobalLevel < otherResults.GlobalLevel)
            {
                GlobalLevel = otherResults.GlobalLevel;
            }
        }
    }
}
