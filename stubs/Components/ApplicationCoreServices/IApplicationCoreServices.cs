// Stand-in for the application core services of the tool this component runs in.

namespace torneTec.Veos.Components
{
    public interface IApplicationCoreServices
    {
        IApplicationServices ApplicationServices { get; }
    }
}
