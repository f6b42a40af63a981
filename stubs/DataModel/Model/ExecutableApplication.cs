// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Veos.Libraries.DataModel
{
    public class ExecutableApplication : NamedSimulationEntity, IExecutableApplication
    {
        public ExecutableApplication(string name)
            : base(name)
        {
        }

        public string FileSystemIdentifier { get; set; }

        public ISimulationObjectNullable<ISourceContainer> SourceContainer { get; set; } = new SimulationObjectNullable<ISourceContainer>();

        public ISimulationObjectNullable<ICommunicationPackage> StandardCommunicationPackage { get; set; } = new SimulationObjectNullable<ICommunicationPackage>();

        public IList<IVpu> Vpus => ApplicationProcesses.Concat<IVpu>(TargetMachines).Concat(SimulatorExtensions).ToList();

        public IList<IApplicationProcess> ApplicationProcesses { get; } = new List<IApplicationProcess>();

        public IList<ITargetMachine> TargetMachines { get; } = new List<ITargetMachine>();

        public IList<ISimulatorExtension> SimulatorExtensions { get; } = new List<ISimulatorExtension>();

        public IList<ICommunicationPackage> CommunicationPackages { get; } = new List<ICommunicationPackage>();

        public IList<IBusCluster> BusClusters { get; } = new List<IBusCluster>();
    }
}
