// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// Any object of the data model.
    /// </summary>
    public interface ISimulationObject
    {
    }
}
