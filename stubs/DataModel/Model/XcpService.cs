// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class XcpService : IXcpService
    {
        public bool BackendTcpEnabled { get; set; }

        public ushort TcpPort { get; set; }

        public ushort? UdpPort { get; set; }

        public IList<ISimulationObject> MemorySegments { get; } = new List<ISimulationObject>();
    }
}
