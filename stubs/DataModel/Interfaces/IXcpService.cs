// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IXcpService
    {
        bool BackendTcpEnabled { get; }

        ushort TcpPort { get; }

        ushort? UdpPort { get; }

        IList<ISimulationObject> MemorySegments { get; }
    }
}
