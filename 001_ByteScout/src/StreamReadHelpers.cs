/// <summary>
/// Reads big-endian integers byte by byte from a stream and provides small rounding helpers; each
/// Try method sets value to 0 first and returns false as soon as any byte is missing.
/// </summary>
internal class StreamReadHelpers
{
    internal static bool TryReadByte(System.IO.Stream stream, ref int value)
    {
        value = 0;
        int read;
        if ((read = stream.ReadByte()) == -1)
        {
            return false;
        }
        value = read;
        return true;
    }
    internal static bool TryReadUInt16(System.IO.Stream stream, ref int value)
    {
        value = 0;
        int high = stream.ReadByte();
        if (high == -1)
        {
            return false;
        }
        int low;
        if ((low = stream.ReadByte()) == -1)
        {
            return false;
        }
        value = (byte)high << 8 | (byte)low;
        return true;
    }
    internal static bool TryReadUInt32(System.IO.Stream stream, ref int value)
    {
        value = 0;
        int first = stream.ReadByte();
        if (first == -1)
        {
            return false;
        }
        int second = stream.ReadByte();
        if (second == -1)
        {
            return false;
        }
        int third;
        if ((third = stream.ReadByte()) == -1)
        {
            return false;
        }
        int fourth;
        if ((fourth = stream.ReadByte()) == -1)
        {
            return false;
        }
        // A byte that lands in the top bit makes the int negative, e.g. a first byte of 0x80 gives
        // a value below zero.
        value = (byte)first << 24 | (byte)second << 16 | (byte)third << 8 | (byte)fourth;
        return true;
    }
    internal static bool TryReadCombinedUInt32(System.IO.Stream stream, ref int value)
    {
        value = 0;
        int first = 0;
        int second = 0;
        if (!TryReadUInt32(stream, ref first))
        {
            return false;
        }
        if (!TryReadUInt32(stream, ref second))
        {
            return false;
        }
        // The two 32-bit values are ORed, not added; e.g. 0x00FF0000 and 0x000000FF give
        // 0x00FF00FF.
        value = first | second;
        return true;
    }
    internal static int CeilingDivide(int a, int b)
    {
        return (int)System.Math.Ceiling((double)a / b);
    }
    /// <summary>
    /// Computes value plus 2^shift minus 1, shifted right by shift, which rounds the division by
    /// 2^shift up; e.g. value 5 with shift 2 gives (5 + 3) &gt;&gt; 2 = 2.
    /// </summary>
    internal static int CeilingShiftRight(int value, int shift)
    {
        int result = 1;
        for (int i = 0; i < shift; i++)
        {
            result <<= 1;
        }
        result += value - 1;
        for (int i = 0; i < shift; i++)
        {
            result >>= 1;
        }
        return result;
    }
    internal static int DivideByPowerOfTwo(int value, int power)
    {
        // The cast truncates toward zero, so 7 with power 1 gives 3 and −7 gives −3.
        return (int)(value / System.Math.Pow(2d, power));
    }
}
