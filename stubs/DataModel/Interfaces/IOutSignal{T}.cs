// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// An output signal whose values are of type <typeparamref name="T"/>.
    /// </summary>
    public interface IOutSignal<T> : IOutSignal
    {
    }
}
