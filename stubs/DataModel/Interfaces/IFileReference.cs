// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IFileReference
    {
        bool Exists { get; }

        string FullName { get; }

        string Name { get; }

        FileType FileType { get; }

        IChecksum Checksum { get; }

        /// <summary>
        /// The VPU the file belongs to.
        /// </summary>
        ISimulationObject Parent { get; }
    }
}
