// Stand-in for the component framework of the tool this component runs in.

namespace torneTec.Veos.Components.Foundation.Contracts
{
    /// <summary>
    /// How long the parts of a component live.
    /// </summary>
    public enum ComponentPartLifeCycleModel
    {
        MultipleSession,
    }
}
