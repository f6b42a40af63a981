// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public enum BusProtocol
    {
        CAN,
        ETH,
        LIN,
        MOST,
        J1939,

        Ethernet = ETH,
        Lin = LIN,
        CANFD = CAN,
    }
}
