/*
 * Static helpers for bits and arrays: reversing bit order inside bytes, scattering and slicing
 * values, allocating and cloning jagged arrays, hashing, summing, reverse comparison and byte/int
 * conversion. The methods keep no state and do not call each other.
 */
using System;
using System.Collections;
using System.Text;

internal class ArrayUtils
{
    /// <summary>
    /// One shared comparer, so callers can key hashed collections by int-array content without
    /// creating their own.
    /// </summary>
    public static IntArrayComparer ArrayComparer = new IntArrayComparer();

    public ArrayUtils()
    {
    }

    /// <summary>
    /// Mirrors the bit order within each byte and keeps the byte order; for example 0x01 becomes
    /// 0x80, and 0x06 (bits 1 and 2) becomes 0x60 (bits 6 and 5).
    /// </summary>
    public static byte[] ReverseBitsInBytes(byte[] source)
    {
        byte[] result = new byte[source.Length];
        for (int i = 0; i < source.Length; i++)
        {
            for (int bit = 0; bit < 8; bit++)
            {
                if ((source[i] & 1 << bit) > 0)
                {
                    result[i] = (byte) (result[i] | 1 << 7 - bit);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Writes values[i] to target[indices[i]]. The length of indices sets the count, so values must
    /// be at least as long, and a repeated index keeps the later value.
    /// </summary>
    public static void ScatterValues(int[] values, int[] target, int[] indices)
    {
        for (int i = 0; i < indices.Length; i++)
        {
            target[indices[i]] = values[i];
        }
    }

    public static BitArray SliceBits(BitArray source, int offset, int length)
    {
        BitArray result = new BitArray(length);
        for (int i = 0; i < length; i++)
        {
            result[i] = source[i + offset];
        }
        return result;
    }

    /// <summary>
    /// Rows are the outer dimension: result[y][x], with height rows of width elements each.
    /// </summary>
    public static bool[][] CreateJaggedBools(int width, int height)
    {
        bool[][] result = new bool[height][];
        for (int i = 0; i < height; i++)
        {
            result[i] = new bool[width];
        }
        return result;
    }

    public static T[][] CreateJagged<T>(int width, int height)
    {
        T[][] result = new T[height][];
        for (int i = 0; i < height; i++)
        {
            result[i] = new T[width];
        }
        return result;
    }

    public static string BitsToString(BitArray bits)
    {
        StringBuilder builder = new StringBuilder();
        foreach (bool bit in bits)
        {
            builder.Append(bit ? 1 : 0);
        }
        return builder.ToString();
    }

    public static bool[][] CloneJaggedBools(bool[][] source)
    {
        bool[][] result = new bool[source.Length][];
        for (int i = 0; i < source.Length; i++)
        {
            result[i] = (bool[]) source[i].Clone();
        }
        return result;
    }

    /// <summary>
    /// Uses the same 17/23 multiply-and-add scheme as IntArrayComparer.GetHashCode, carried in 64
    /// bits; an empty array hashes to 17.
    /// </summary>
    public static ulong HashArray(int[] values)
    {
        ulong hash = 17UL;
        for (int i = 0; i < values.Length; i++)
        {
            hash = (ulong) ((long) hash * 23L + values[i]);
        }
        return hash;
    }

    public static int SumArray(int[] values)
    {
        int sum = 0;
        for (int i = 0; i < values.Length; i++)
        {
            sum += values[i];
        }
        return sum;
    }

    /// <summary>
    /// True when second is first read backwards, e.g. {1,2,3} and {3,2,1}; arrays of different
    /// lengths are never equal.
    /// </summary>
    public static bool EqualsReversed(int[] first, int[] second)
    {
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[second.Length - 1 - i])
            {
                return false;
            }
        }
        return true;
    }

    public static int[] ReversedCopy(int[] values)
    {
        int[] result = (int[]) values.Clone();
        Array.Reverse(result);
        return result;
    }

    /// <summary>
    /// Keeps only the low 8 bits of each value, so 256 becomes 0 and -1 becomes 255.
    /// </summary>
    public static byte[] ToBytes(int[] values)
    {
        byte[] result = new byte[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = (byte) values[i];
        }
        return result;
    }

    public static int[] ToInts(byte[] values)
    {
        int[] result = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = values[i];
        }
        return result;
    }

    public static void Swap<T>(ref T first, ref T second)
    {
        T temp = first;
        first = second;
        second = temp;
    }
}
