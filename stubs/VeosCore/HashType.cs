// Stand-in for VeosCore, a library of the tool this component runs in.

namespace torneTec.Veos.Libraries.VeosCore.FileVerification
{
    public enum HashType
    {
        Sha512,
        CalculatedHashSHA512 = Sha512,
    }
}
