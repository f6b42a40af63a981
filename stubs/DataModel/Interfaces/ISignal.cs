// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface ISignal : INamedSimulationEntity
    {
        ISignalContainer Parent { get; }

        SignalDataType DataType { get; }

        bool IsVariableSize { get; }

        bool IsVectorial { get; }

        uint NumberOfElements { get; }

        string Origin { get; }

        string ShortElementPath { get; }

        PeriodicState PeriodicState { get; }

        /// <summary>
        /// The sampling interval in seconds.
        /// </summary>
        double? SamplingInterval { get; }

        uint AccessIndex { get; }
    }
}
