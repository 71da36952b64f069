/*
 * Converts a number given as digits in one base into its digits in another base, least significant
 * digit first on both sides. Each input digit is multiplied by a running power of the source base,
 * and it is added into a sum. Both the power and the sum are kept as digit arrays in the target
 * base and renormalized by carrying after every step.
 */
using System;

internal class BaseConverter
{
    public static byte[] ConvertBase(int fromBase, int toBase, int[] digits)
    {
        // Null or empty input throws, and so does any digit equal to or above fromBase.
        if (digits == null || digits.Length == 0)
        {
            throw new System.Exception(ResourceStrings.DecodeString("", 57777));
        }
        for (int j = 0; j < digits.Length; j++)
        {
            if (digits[j] >= fromBase)
            {
                throw new System.Exception(ResourceStrings.DecodeString("", 58229));
            }
        }
        int count = digits.Length;
        // size estimates how many target digits the value needs; for two base-900 digits into base
        // 10 it is (int)(2 × 2.954) + 1 = 6, and ten spare slots take carries that run past it.
        int size = (int)(count * (Math.Log(fromBase) / Math.Log(toBase))) + 1;
        int[] power = new int[size + 10];
        int[] result = new int[size + 10];
        power[0] = 1;
        for (int digit = 0; digit < count; digit++)
        {
            for (int j = 0; j < size; j++)
            {
                result[j] += power[j] * digits[digit];
                int carry = result[j];
                int position = j;
                do
                {
                    int quotient = carry / toBase;
                    result[position] = carry - quotient * toBase;
                    position++;
                    result[position] += quotient;
                    carry = result[position];
                }
                while (carry >= toBase);
            }
            for (int j = 0; j < size; j++)
            {
                power[j] = power[j] * fromBase;
            }
            for (int j = 0; j < size; j++)
            {
                int carry = power[j];
                int position = j;
                do
                {
                    int quotient = carry / toBase;
                    power[position] = carry - quotient * toBase;
                    position++;
                    power[position] += quotient;
                    carry = power[position];
                }
                while (carry >= toBase);
            }
        }
        // Zero digits at the top are trimmed, so all-zero input yields an empty array; base-900
        // digits [5, 1] (value 905) give [5, 0, 9].
        int used = size - 1;
        for (; used >= 0; used--)
        {
            if (result[used] != 0)
            {
                break;
            }
        }
        used++;
        byte[] output = new byte[used];
        for (int j = 0; j < used; j++)
        {
            output[j] = (byte)result[j];
        }
        return output;
    }
}
