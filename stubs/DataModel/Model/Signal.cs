// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public abstract class Signal : NamedSimulationEntity, ISignal
    {
        protected Signal(IPort parent, string name)
            : base(name)
        {
            Parent = parent;
        }

        public ISignalContainer Parent { get; }

        public SignalDataType DataType { get; set; }

        public bool IsVariableSize { get; set; }

        public bool IsVectorial { get; set; }

        public uint NumberOfElements { get; set; } = 1;

        public string Origin { get; set; }

        public string ShortElementPath { get; set; }

        public PeriodicState PeriodicState { get; set; }

        public double? SamplingInterval { get; set; }

        public uint AccessIndex { get; set; }

        /// <summary>
        /// The connection into an input signal; set by <see cref="SignalConnection"/>.
        /// </summary>
        internal ISimulationObjectNullable<ISignalConnection> ConnectionReference { get; set; } = new SimulationObjectNullable<ISignalConnection>();
    }
}
