// Stand-in for the data model of the tool this component runs in.
using System;

namespace torneTec.Veos.Libraries.DataModel
{
    public abstract class NamedSimulationEntity : INamedSimulationEntity
    {
        protected NamedSimulationEntity(string name)
        {
            Name = name;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public bool IsReadOnly { get; set; }

        public string Name { get; set; }
    }
}
