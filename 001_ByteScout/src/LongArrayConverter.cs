/*
 * Copies a long array element by element into a new int array of the same length, narrowing each
 * value.
 */
using System;
internal partial class LongArrayConverter : System.IDisposable 
{ 
    private static int[] ToInt32Array(long[] values) 
    {
    int[] result = new int[values.Length]; int index = 0; while (index < values.Length)
    {
    // In an unchecked context the cast keeps only the low 32 bits, so 4294967297 becomes 1.
    int[] target = result; int position = index; int value = (int) values[index];
        target[position] = value;
        index++;
    }
    return result;}
}
