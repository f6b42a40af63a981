// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class TargetMachineFileReferences : ITargetMachineFileReferences
    {
        public TargetMachineFileReferences(ITargetMachine parent)
        {
            Parent = parent;
        }

        public ITargetMachine Parent { get; }

        public IList<IFileReference> MachineApplicationFiles { get; } = new List<IFileReference>();
    }
}
