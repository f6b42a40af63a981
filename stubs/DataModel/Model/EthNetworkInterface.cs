// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class EthNetworkInterface : IEthNetworkInterface
    {
        public byte[] MacAddress { get; set; }

        public int HandleId { get; set; }

        public IList<IEthVLanInterface> VLanInterfaces { get; } = new List<IEthVLanInterface>();

        public IList<IEthIPConfiguration> IPConfigurations { get; } = new List<IEthIPConfiguration>();
    }
}
