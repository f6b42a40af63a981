// Stand-in for the component framework of the tool this component runs in.
using System;

namespace torneTec.Veos.Components.Foundation.DependencyDeclaration.Attributes
{
    /// <summary>
    /// Marks a property that the host sets with a service the component requires.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiringPortAttribute : Attribute
    {
    }
}
