// Stand-in for the application core services of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Components.ApplicationCoreServices.CryptographyService
{
    /// <summary>
    /// Holds the public key the host gave for each VPU version.
    /// </summary>
    public sealed class CryptographyServiceAccessor : ICryptographyServiceAccessor
    {
        private readonly Dictionary<string, byte[]> publicKeys = new Dictionary<string, byte[]>();

        /// <summary>
        /// Sets the public key (X.509 SubjectPublicKeyInfo) that verifies the files of the given VPU version.
        /// </summary>
        public void SetPublicKey(string version, byte[] subjectPublicKeyInfo)
        {
            publicKeys[version] = subjectPublicKeyInfo;
        }

        public IBinaryCryptographyService GetBinaryCryptographyService(string version)
        {
            return new RsaPssBinaryCryptographyService(publicKeys.GetValueOrDefault(version));
        }
    }
}
