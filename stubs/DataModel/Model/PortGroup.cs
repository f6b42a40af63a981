// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class PortGroup : PortContainer, IPortGroup
    {
        public PortGroup(IPortContainer parent, string name)
            : base(name)
        {
            Parent = parent;
            parent.PortGroups.Add(this);
        }

        public IPortContainer Parent { get; }
    }
}
