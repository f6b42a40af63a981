// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IEthVLanInterface
    {
        string Name { get; }

        int HandleId { get; }

        IList<IEthIPConfiguration> IPConfigurations { get; }
    }
}
