// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// A reference that holds the given object, or none.
    /// </summary>
    public class SimulationObjectNullable<T> : ISimulationObjectNullable<T>
        where T : class
    {
        public SimulationObjectNullable()
        {
        }

        public SimulationObjectNullable(T value)
        {
            Value = value;
        }

        public bool HasValue => Value != null;

        public T Value { get; }
    }
}
