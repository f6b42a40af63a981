// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class CommunicationPackage : NamedSimulationEntity, ICommunicationPackage
    {
        public CommunicationPackage(IExecutableApplication parent, string name)
            : base(name)
        {
            Parent = parent;
            parent?.CommunicationPackages.Add(this);
        }

        public IExecutableApplication Parent { get; }

        public CommunicationProtocol Protocol { get; set; }

        public CommunicationPackageType PackageType { get; set; }

        public IList<ISignalConnection> SignalConnections { get; } = new List<ISignalConnection>();
    }
}
