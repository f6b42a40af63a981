// Stand-in for the data model of the tool this component runs in.
using torneTec.Veos.Libraries.VeosCore.FileSystem;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IVpu : INamedSimulationEntity, IFileSystemObject
    {
        string Version { get; }
    }
}
