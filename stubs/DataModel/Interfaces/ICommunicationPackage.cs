// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface ICommunicationPackage : INamedSimulationEntity
    {
        IExecutableApplication Parent { get; }

        CommunicationProtocol Protocol { get; }

        CommunicationPackageType PackageType { get; }

        IList<ISignalConnection> SignalConnections { get; }
    }
}
