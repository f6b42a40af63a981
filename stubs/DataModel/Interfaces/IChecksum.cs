// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IChecksum
    {
        ChecksumAlgorithm Algorithm { get; }

        /// <summary>
        /// The hexadecimal SHA-512 hash or the Base64 RSA-PSS/SHA-512 signature.
        /// </summary>
        string Value { get; }
    }
}
