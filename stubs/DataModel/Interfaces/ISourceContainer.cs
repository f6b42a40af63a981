// Stand-in for the data model of the tool this component runs in.
using System;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface ISourceContainer
    {
        Uri FilePath { get; }

        string UriPart { get; }
    }
}
