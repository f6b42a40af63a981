// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public enum SignalDataType
    {
        boolean,
        generic,
        uint8,
        int8,
        uint16,
        int16,
        uint32,
        int32,
        uint64,
        int64,
        single,
        @double,

        Boolean = boolean,
        @bool = generic,
        Character = generic,
        @byte = uint8,
        Uint8 = uint8,
        @sbyte = int8,
        Int8 = int8,
        uword = uint16,
        Uint16 = uint16,
        sword = int16,
        Int16 = int16,
        udword = uint32,
        Uint32 = uint32,
        sdword = int32,
        Int32 = int32,
        uqword = uint64,
        Uint64 = uint64,
        sqword = int64,
        Int64 = int64,
        float32 = single,
        Single = single,
        float64 = @double,
        Double = @double,
    }
}
