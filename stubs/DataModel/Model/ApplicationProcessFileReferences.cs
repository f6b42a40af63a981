// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public class ApplicationProcessFileReferences : IApplicationProcessFileReferences
    {
        /// <summary>
        /// Creates the file references of <paramref name="parent"/>, whose download file is not set yet.
        /// </summary>
        public ApplicationProcessFileReferences(IApplicationProcess parent)
        {
            Parent = parent;
            DownloadFile = new FileReference(parent, null, FileType.Application);
        }

        public IApplicationProcess Parent { get; }

        public IFileReference DownloadFile { get; set; }

        public IList<IFileReference> VariableDescriptions { get; } = new List<IFileReference>();

        public IList<IFileReference> ExperimentationFiles { get; } = new List<IFileReference>();

        public IList<IFileReference> XilApiMappingFiles { get; } = new List<IFileReference>();

        public ISimulationObjectNullable<IFileReference> DebugSymbolFile { get; set; } = new SimulationObjectNullable<IFileReference>();

        public ISimulationObjectNullable<IFileReference> SymbolTableFile { get; set; } = new SimulationObjectNullable<IFileReference>();

        public ISimulationObjectNullable<IFileReference> CodeCoverageFile { get; set; } = new SimulationObjectNullable<IFileReference>();
    }
}
