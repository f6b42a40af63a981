// Stand-in for the application core services of the tool this component runs in.
using System.IO;
using System.Security.Cryptography;

namespace torneTec.Veos.Components.ApplicationCoreServices.CryptographyService
{
    /// <summary>
    /// Verifies RSA-PSS/SHA-512 signatures with one public key; without a key nothing verifies.
    /// </summary>
    internal sealed class RsaPssBinaryCryptographyService : IBinaryCryptographyService
    {
        private readonly byte[] subjectPublicKeyInfo;

        internal RsaPssBinaryCryptographyService(byte[] subjectPublicKeyInfo)
        {
            this.subjectPublicKeyInfo = subjectPublicKeyInfo;
        }

        public bool VerifySignature(Stream data, byte[] signature)
        {
            if (subjectPublicKeyInfo == null)
            {
                return false;
            }

            using RSA rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(subjectPublicKeyInfo, out _);
            return rsa.VerifyData(data, signature, HashAlgorithmName.SHA512, RSASignaturePadding.Pss);
        }
    }
}
