// Stand-in for the data model of the tool this component runs in.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IApplicationProcessFileReferences : ISimulationObject
    {
        IApplicationProcess Parent { get; }

        IFileReference DownloadFile { get; }

        IList<IFileReference> VariableDescriptions { get; }

        IList<IFileReference> ExperimentationFiles { get; }

        IList<IFileReference> XilApiMappingFiles { get; }

        ISimulationObjectNullable<IFileReference> DebugSymbolFile { get; }

        ISimulationObjectNullable<IFileReference> SymbolTableFile { get; }

        ISimulationObjectNullable<IFileReference> CodeCoverageFile { get; }
    }
}
