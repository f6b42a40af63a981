// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public enum ChecksumAlgorithm
    {
        SHA512,
        RSASSAPSSwithSHA512,
    }
}
