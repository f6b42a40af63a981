// Stand-in for the data model of the tool this component runs in.
using System;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// Connects an output signal to an input signal in a communication package.
    /// </summary>
    public class SignalConnection : ISignalConnection
    {
        public SignalConnection(ICommunicationPackage parent, IOutSignal source, IInSignal destination)
        {
            Parent = parent;
            parent?.SignalConnections.Add(this);
            OutSignalReference = new SimulationObjectNullable<IOutSignal>(source);
            InSignalReference = new SimulationObjectNullable<IInSignal>(destination);
            source.SignalConnectionReferences.Add(this);
            ((Signal)destination).ConnectionReference = new SimulationObjectNullable<ISignalConnection>(this);
        }

        public Guid Id { get; } = Guid.NewGuid();

        public bool IsReadOnly { get; set; }

        public ICommunicationPackage Parent { get; }

        public ISimulationObjectNullable<IInSignal> InSignalReference { get; }

        public ISimulationObjectNullable<IOutSignal> OutSignalReference { get; }
    }
}
