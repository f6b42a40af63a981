// Stand-in for VeosCore, a library of the tool this component runs in.

namespace torneTec.Veos.Libraries.VeosCore.FileSystem
{
    /// <summary>
    /// An object that is stored in the file system under its identifier.
    /// </summary>
    public interface IFileSystemObject
    {
        string FileSystemIdentifier { get; }
    }
}
