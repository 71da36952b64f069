/*
 * Provides small array and bit helpers in ArrayUtils, plus IntArrayComparer, which compares int
 * arrays by content so they can serve as keys in hashed collections; ArrayUtils.Comparer is one
 * shared instance of it. The copying helpers return new arrays or bit sets, while ScatterValues
 * and Swap write into the arguments they are given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal class ArrayUtils
{
    /// <summary>
    /// Mirrors the bit order within each byte: bit 0 moves to bit 7 and so on, so 0x01 becomes 0x80
    /// and 0x06 becomes 0x60. The output has the same length as the input.
    /// </summary>
    public static byte[] PackBits(byte[] source)
    {
        byte[] result = new byte[source.Length];
        for (int i = 0; i < source.Length; i++)
        {
            for (int bit = 0; bit < 8; bit++)
            {
                if ((source[i] & (1 << bit)) > 0)
                {
                    result[i] |= (byte)(1 << (7 - bit));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Places from[k] at to[indices[k]]; the length of indices sets how many values are moved, and
    /// a later duplicate index overwrites an earlier one.
    /// </summary>
    public static void ScatterValues(int[] from, int[] to, int[] indices)
    {
        for (int index = 0; index < indices.Length; index++)
        {
            to[indices[index]] = from[index];
        }
    }

    public static BitArray CopySlice(BitArray original, int offset, int size)
    {
        BitArray sub = new BitArray(size);
        for (int i = 0; i < size; i++)
        {
            sub[i] = original[i + offset];
        }
        return sub;
    }

    /// <summary>
    /// The outer index is the row (height) and the inner index is the column (width).
    /// </summary>
    public static bool[][] CreateBoolMatrix(int width, int height)
    {
        bool[][] matrix = new bool[height][];
        for (int i = 0; i < height; i++)
        {
            matrix[i] = new bool[width];
        }
        return matrix;
    }

    public static T[][] CreateJagged<T>(int width, int height)
    {
        T[][] matrix = new T[height][];
        for (int i = 0; i < height; i++)
        {
            matrix[i] = new T[width];
        }
        return matrix;
    }

    public static string ToBitString(BitArray a)
    {
        StringBuilder builder = new StringBuilder();
        foreach (bool bit in a)
        {
            builder.Append(bit ? 1 : 0);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Each row is cloned, so writing to the copy leaves the original's rows unchanged.
    /// </summary>
    public static bool[][] CloneBoolMatrix(bool[][] matrix)
    {
        bool[][] received = new bool[matrix.Length][];
        for (int i = 0; i < matrix.Length; i++)
        {
            received[i] = (bool[])matrix[i].Clone();
        }
        return received;
    }

    /// <summary>
    /// Uses the same 17/23 scheme as IntArrayComparer.GetHashCode, but accumulated in a long and
    /// reinterpreted as ulong; for example, {1} gives 17·23 + 1 = 392.
    /// </summary>
    public static ulong ComputeHash(int[] a)
    {
        long hash = 17;
        for (int i = 0; i < a.Length; i++)
        {
            hash = hash * 23 + a[i];
        }
        return (ulong)hash;
    }

    public static int SumValues(int[] a)
    {
        int sum = 0;
        for (int i = 0; i < a.Length; i++)
        {
            sum += a[i];
        }
        return sum;
    }

    /// <summary>
    /// True when second holds first's elements in reverse order, e.g. {1,2,3} and {3,2,1}; arrays
    /// of different lengths never match.
    /// </summary>
    public static bool MatchesReversed(int[] first, int[] second)
    {
        if (first.Length != second.Length)
            return false;
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[second.Length - 1 - i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Clones before reversing, so the caller's array is left as it was.
    /// </summary>
    public static int[] ReverseCopy(int[] array)
    {
        int[] inverted = (int[])array.Clone();
        Array.Reverse(inverted);
        return inverted;
    }

    public static byte[] ToByteArray(int[] array)
    {
        byte[] converted = new byte[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            converted[i] = (byte)array[i];
        }
        return converted;
    }

    public static int[] ToIntArray(byte[] array)
    {
        int[] converted = new int[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            converted[i] = array[i];
        }
        return converted;
    }

    public static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp = lhs;
        lhs = rhs;
        rhs = temp;
    }

    public static IntArrayComparer Comparer = new IntArrayComparer();
}

internal class IntArrayComparer : IEqualityComparer<int[]>
{
    /// <summary>
    /// Content-based hash, so arrays that Equals treats as equal get equal hashes; null hashes to
    /// 0.
    /// </summary>
    public int GetHashCode(int[] array)
    {
        if (array != null)
        {
            int hash = 17;
            for (int i = 0; i < array.Length; i++)
            {
                hash = hash * 23 + array[i];
            }
            return hash;
        }
        return 0;
    }

    /// <summary>
    /// Two null references, or the same reference, count as equal; otherwise the lengths and every
    /// element must match.
    /// </summary>
    public bool Equals(int[] firstArray, int[] secondArray)
    {
        if (firstArray == secondArray)
            return true;
        if (firstArray == null || secondArray == null)
            return false;
        if (firstArray.Length != secondArray.Length)
            return false;
        for (int i = 0; i < firstArray.Length; i++)
        {
            if (!object.Equals(firstArray[i], secondArray[i]))
                return false;
        }
        return true;
    }
}
