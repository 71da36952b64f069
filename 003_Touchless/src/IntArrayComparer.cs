/*
 * Compares int arrays by element values in order, with a matching content hash, so they can key
 * hashed collections.
 */
using System.Collections.Generic;

internal class IntArrayComparer : IEqualityComparer<int[]>
{
    public IntArrayComparer()
    {
    }

    /// <summary>
    /// Null hashes to 0; {1,2} gives (17*23+1)*23+2 = 9018.
    /// </summary>
    public int GetHashCode(int[] array)
    {
        if (array == null)
        {
            return 0;
        }
        int hash = 17;
        for (int i = 0; i < array.Length; i++)
        {
            hash = hash * 23 + array[i];
        }
        return hash;
    }

    /// <summary>
    /// The same reference, including two nulls, is equal; a single null is not.
    /// </summary>
    public bool Equals(int[] firstArray, int[] secondArray)
    {
        if (firstArray == secondArray)
        {
            return true;
        }
        if (firstArray == null || secondArray == null)
        {
            return false;
        }
        if (firstArray.Length != secondArray.Length)
        {
            return false;
        }
        for (int i = 0; i < firstArray.Length; i++)
        {
            if (firstArray[i] != secondArray[i])
            {
                return false;
            }
        }
        return true;
    }
}
