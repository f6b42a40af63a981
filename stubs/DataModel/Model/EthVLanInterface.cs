// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class EthVLanInterface : IEthVLanInterface
    {
        public string Name { get; set; }

        public int HandleId { get; set; }

        public IList<IEthIPConfiguration> IPConfigurations { get; } = new List<IEthIPConfiguration>();
    }
}
