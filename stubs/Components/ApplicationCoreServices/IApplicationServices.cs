// Stand-in for the application core services of the tool this component runs in.
using torneTec.Veos.Components.ApplicationCoreServices.CryptographyService;

namespace torneTec.Veos.Components
{
    public interface IApplicationServices
    {
        ICryptographyServiceAccessor CryptographyServiceAccessor { get; }
    }
}
