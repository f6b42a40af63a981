// Stand-in for the application core services of the tool this component runs in.

namespace torneTec.Veos.Components.ApplicationCoreServices.CryptographyService
{
    public interface ICryptographyServiceAccessor
    {
        /// <summary>
        /// Returns the service that verifies the files of a VPU of the given version.
        /// </summary>
        IBinaryCryptographyService GetBinaryCryptographyService(string version);
    }
}
