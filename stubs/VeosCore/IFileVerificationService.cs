// Stand-in for VeosCore, a library of the tool this component runs in.

namespace torneTec.Veos.Libraries.VeosCore.FileVerification
{
    public interface IFileVerificationService
    {
        /// <summary>
        /// Whether the file at <paramref name="path"/> has the hexadecimal <paramref name="hash"/>.
        /// </summary>
        bool VerifyHashForFile(string hash, string path);
    }
}
