// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class Checksum : IChecksum
    {
        public ChecksumAlgorithm Algorithm { get; set; }

        public string Value { get; set; }
    }
}
