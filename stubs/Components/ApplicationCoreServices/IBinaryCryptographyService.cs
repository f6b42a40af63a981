// Stand-in for the application core services of the tool this component runs in.
using System.IO;

namespace torneTec.Veos.Components.ApplicationCoreServices.CryptographyService
{
    public interface IBinaryCryptographyService
    {
        bool VerifySignature(Stream data, byte[] signature);
    }
}
