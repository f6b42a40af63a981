// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IPort : ISignalContainer
    {
        IEnumerable<IInSignal> GetInSignalsRecursively();

        IEnumerable<IOutSignal> GetOutSignalsRecursively();
    }
}
