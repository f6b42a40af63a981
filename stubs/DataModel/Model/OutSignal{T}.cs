// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// An output signal whose values are of type <typeparamref name="T"/>.
    /// </summary>
    public class OutSignal<T> : Signal, IOutSignal<T>
    {
        public OutSignal(IPort parent, string name)
            : base(parent, name)
        {
            parent.OutSignals.Add(this);
        }

        public IList<ISignalConnection> SignalConnectionReferences { get; } = new List<ISignalConnection>();
    }
}
