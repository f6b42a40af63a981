// Stand-in for the data model of the tool this component runs in.
using System;

namespace torneTec.Veos.Libraries.DataModel
{
    public class SourceContainer : ISourceContainer
    {
        public Uri FilePath { get; set; }

        public string UriPart { get; set; }
    }
}
