/*
 * Converts a number from one base to another by long multiplication. Digits are least significant
 * first. Each source digit times the running power of fromBase is added into the result, and
 * carries are pushed upward. The running power is then multiplied by fromBase and renormalized.
 */
using System;

internal class BaseConverter
{
    public static byte[] ConvertBase(int fromBase, int toBase, int[] digits)
    {
        if (digits == null || digits.Length == 0)
            throw new Exception(StringTable.bdnr(311276));
        for (int index = 0; index < digits.Length; ++index)
        {
            if (digits[index] >= fromBase)
                throw new Exception(StringTable.bdnr(311267));
        }
        int count = digits.Length;
        // Estimates the output digit count. For 15 base-900 digits going to base 10 this is
        // (int)(15 × 2.954) + 1 = 45. The extra 10 slots take carries written past size.
        int size = (int)(count * (Math.Log(fromBase) / Math.Log(toBase))) + 1;
        int[] power = new int[size + 10];
        int[] result = new int[size + 10];
        power[0] = 1;
        for (int index1 = 0; index1 < count; ++index1)
        {
            for (int index2 = 0; index2 < size; ++index2)
            {
                // Both arrays stay normalized below toBase, so each product is under fromBase ×
                // toBase.
                result[index2] += power[index2] * digits[index1];
                int value = result[index2];
                int index3 = index2;
                do
                {
                    int carry = value / toBase;
                    result[index3] = value - carry * toBase;
                    ++index3;
                    result[index3] += carry;
                    value = result[index3];
                }
                while (value >= toBase);
            }
            for (int index2 = 0; index2 < size; ++index2)
                power[index2] = power[index2] * fromBase;
            for (int index2 = 0; index2 < size; ++index2)
            {
                int value = power[index2];
                int index3 = index2;
                do
                {
                    int carry = value / toBase;
                    power[index3] = value - carry * toBase;
                    ++index3;
                    power[index3] += carry;
                    value = power[index3];
                }
                while (value >= toBase);
            }
        }
        // Leading zero digits are trimmed, so an all-zero input gives an empty array. Digits {5,
        // 1} from base 10 to base 2 make 15, returned as {1, 1, 1, 1}.
        int index4 = size - 1;
        for (; index4 >= 0 && result[index4] == 0; --index4)
        {
        }
        ++index4;
        var data = new byte[index4];
        for (int index5 = 0; index5 < index4; ++index5)
            data[index5] = (byte)result[index5];
        return data;
    }
}
