// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// A reference that may hold no object.
    /// </summary>
    public interface ISimulationObjectNullable<out T>
    {
        bool HasValue { get; }

        /// <summary>
        /// The referenced object; null when there is none.
        /// </summary>
        T Value { get; }
    }
}
