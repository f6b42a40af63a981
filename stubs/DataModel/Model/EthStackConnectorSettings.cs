// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class EthStackConnectorSettings : BusConnectorSettings, IEthStackConnectorSettings
    {
        public EthOperationMode OperationMode { get; set; }

        public IList<IEthNetworkInterface> NetworkInterfaces { get; } = new List<IEthNetworkInterface>();
    }
}
