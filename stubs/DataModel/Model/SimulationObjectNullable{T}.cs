// Stand-in for the data model of the tool this component runs in.

using System;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// A reference that holds the given object, or none.
    /// </summary>
    public class SimulationObjectNullable<T> : ISimulationObjectNullable<T>
        where T : class
    {
        private readonly T value;

        public SimulationObjectNullable()
        {
        }

        public SimulationObjectNullable(T value)
        {
            this.value = value;
        }

        public bool HasValue => value != null;

        public T Value => value ?? throw new InvalidOperationException("The reference holds no object.");
    }
}
