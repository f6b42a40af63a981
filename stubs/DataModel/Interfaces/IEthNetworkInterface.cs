// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IEthNetworkInterface
    {
        byte[] MacAddress { get; }

        int HandleId { get; }

        IList<IEthVLanInterface> VLanInterfaces { get; }

        IList<IEthIPConfiguration> IPConfigurations { get; }
    }
}
