/*
 * Converts unsigned integers to big-endian byte arrays by repeated division by powers of 256, and
 * decodes a 10-byte big-endian extended-precision float into a double. The methods keep no state.
 */
using System;

internal static class ByteConverter
{
    public static byte[] ToUInt16Bytes(ushort input)
    {
        // Most significant byte first: 4660 / 256 = 18, then 4660 - 4608 = 52, giving [18, 52].
        byte[] result = new byte[2];
        result[0] = (byte)(input / 256);
        result[1] = (byte)(input - 256 * result[0]);
        return result;
    }

    public static byte[] ToUInt32Bytes(uint input)
    {
        byte[] array = new byte[4];
        // The divisor starts at 256^3 and shrinks by 256 each pass, so 0x01020304 becomes [1, 2,
        // 3, 4].
        int i = 16777216;
        int j = 0;
        while (j < 4)
        {
            array[j] = (byte)(input / i);
            input -= (uint)((long)((ulong)array[j]) * (long)((ulong)i));
            i /= 256;
            j++;
        }
        return array;
    }

    public static byte[] ToUInt64Bytes(ulong input)
    {
        byte[] array = new byte[8];
        ulong num = 72057594037927936uL;
        int num2 = 0;
        while (num2 < 8)
        {
            array[num2] = (byte)(input / num);
            input -= array[num2] * num;
            num /= 256uL;
            num2++;
        }
        return array;
    }

    public static double FromExtendedFloat(byte[] v)
    {
        // Needs at least 10 bytes. Bit 7 of byte 0 is the sign and the next 15 bits are the
        // exponent. Bytes 2-5 hold the high mantissa word and bytes 6-9 the low one.
        int num = ((v[0] & 127) << 8) | v[1] & 255;
        long num2 = ((long)(v[2] & 255) << 24) | ((long)(v[3] & 255) << 16) | ((long)(v[4] & 255) << 8) | (v[5] & 255L);
        long num3 = ((long)(v[6] & 255) << 24) | ((long)(v[7] & 255) << 16) | ((long)(v[8] & 255) << 8) | (v[9] & 255L);
        double num4;
        int num5 = num;
        ulong num6 = (ulong)num2;
        ulong num7 = (ulong)num3;
        if (num5 == 0 && num6 == 0uL && num7 == 0uL)
        {
            num4 = 0.0;
        }
        else if (num5 == 32767)
        {
            // An all-ones exponent maps to double.MaxValue, which is negated below when the sign
            // bit is set.
            num4 = double.MaxValue;
        }
        else
        {
            // Removes the 16383 bias, then scales the high word by 2^(e-31) and the low word by
            // 2^(e-63). For 1.0 the exponent is 16383 and the high word is 2^31, so the result is
            // 2^31 * 2^-31 = 1.
            num5 -= 16383;
            num4 = num6 * Math.Pow(2.0, num5 -= 31);
            num4 += num7 * Math.Pow(2.0, num5 -= 32);
        }
        if ((v[0] & 128) != 0)
        {
            return -num4;
        }
        return num4;
    }
}
