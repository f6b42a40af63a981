// Stand-in for the application core services of the tool this component runs in.
using torneTec.Veos.Components.ApplicationCoreServices.CryptographyService;

namespace torneTec.Veos.Components
{
    /// <summary>
    /// The core services a host hands to the component.
    /// </summary>
    public sealed class StandInApplicationCoreServices : IApplicationCoreServices, IApplicationServices
    {
        public StandInApplicationCoreServices(ICryptographyServiceAccessor cryptographyServiceAccessor)
        {
            CryptographyServiceAccessor = cryptographyServiceAccessor;
        }

        public IApplicationServices ApplicationServices => this;

        public ICryptographyServiceAccessor CryptographyServiceAccessor { get; }
    }
}
