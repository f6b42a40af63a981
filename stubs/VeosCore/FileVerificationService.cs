// Stand-in for VeosCore, a library of the tool this component runs in.
using System;
using System.IO;
using System.Security.Cryptography;

namespace torneTec.Veos.Libraries.VeosCore.FileVerification
{
    /// <summary>
    /// Verifies files against their SHA-512 hash.
    /// </summary>
    public sealed class FileVerificationService : IFileVerificationService
    {
        private FileVerificationService()
        {
        }

        public static IFileVerificationService CreateNewFileVerificationService(HashType hashType)
        {
            return new FileVerificationService();
        }

        public bool VerifyHashForFile(string hash, string path)
        {
            if (string.IsNullOrWhiteSpace(hash) || !File.Exists(path))
            {
                return false;
            }

            using FileStream stream = File.OpenRead(path);
            return string.Equals(Convert.ToHexString(SHA512.HashData(stream)), hash.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
