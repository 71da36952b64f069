/*
 * Seven-byte operand token whose second byte holds a code: GetValue returns that byte cast to
 * FormulaError, and ToString maps a fixed set of codes to resource strings.
 */
using System.Resources;

internal class CommandRecord : BaseRecord
{
    ushort kindCode;

    internal CommandRecord(byte[] data, ushort offset) : base(data, offset) { Size = 7; }

    public ushort KindCode { set { kindCode = value; } }
    /// <summary>
    /// Reads the 32-bit value at position 5 and keeps only its low 16 bits.
    /// </summary>
    public ushort Length2 { get { return (ushort)ReadUInt32(5); } }

    internal override object GetValue()
    {
        return (FormulaError)Data[1 + Offset];
    }

    public override string ToString()
    {
        byte code = Data[Offset + 1];
        switch (code)
        {
            case 0x00: return ResourceStrings.DecodeString("", 59417);
            case 0x07: return ResourceStrings.DecodeString("iHLrt", 63625);
            case 0x0F: return ResourceStrings.DecodeString("iGDdk", 58768);
            case 0x17: return ResourceStrings.DecodeString("iHbhm", 63149);
            case 0x1D: return ResourceStrings.DecodeString("iHMVG", 59930);
            case 0x24: return ResourceStrings.DecodeString("iHDkh", 60497);
            case 0x2A: return ResourceStrings.DecodeString("iHNaA", 62784);
            // Any code not listed above falls back to this string, although GetValue still casts
            // it.
            default: return ResourceStrings.DecodeString("iGBLB", 59562);
        }
    }
}
