// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;
using torneTec.Veos.Libraries.VeosCore.FileSystem;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IExecutableApplication : INamedSimulationEntity, IFileSystemObject
    {
        ISimulationObjectNullable<ISourceContainer> SourceContainer { get; }

        ISimulationObjectNullable<ICommunicationPackage> StandardCommunicationPackage { get; }

        /// <summary>
        /// The application processes, target machines and simulator extensions.
        /// </summary>
        IList<IVpu> Vpus { get; }

        IList<IApplicationProcess> ApplicationProcesses { get; }

        IList<ITargetMachine> TargetMachines { get; }

        IList<ISimulatorExtension> SimulatorExtensions { get; }

        IList<ICommunicationPackage> CommunicationPackages { get; }

        IList<IBusCluster> BusClusters { get; }
    }
}
