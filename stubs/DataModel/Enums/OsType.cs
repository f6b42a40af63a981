// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel.CoreConfiguration
{
    public enum OsType
    {
        WindowsX86_64,
        Linux64Ubuntu22,
    }
}
