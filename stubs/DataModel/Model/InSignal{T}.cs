// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// An input signal whose values are of type <typeparamref name="T"/>.
    /// </summary>
    public class InSignal<T> : Signal, IInSignal<T>
    {
        public InSignal(IPort parent, string name)
            : base(parent, name)
        {
            parent.InSignals.Add(this);
        }

        public ISimulationObjectNullable<ISignalConnection> SignalConnectionReference => ConnectionReference;
    }
}
