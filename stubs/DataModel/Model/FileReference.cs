// Stand-in for the data model of the tool this component runs in.
using System.IO;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// A file on disk that belongs to a VPU.
    /// </summary>
    public class FileReference : IFileReference
    {
        public FileReference(ISimulationObject parent, string fullName, FileType fileType)
        {
            Parent = parent;
            FullName = fullName;
            FileType = fileType;
        }

        public bool Exists => File.Exists(FullName);

        public string FullName { get; }

        public string Name => Path.GetFileName(FullName);

        public FileType FileType { get; set; }

        public IChecksum Checksum { get; set; } = new Checksum();

        public ISimulationObject Parent { get; }
    }
}
