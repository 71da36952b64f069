using System;

/// <summary>
/// This is simple struct like class.
/// Holds the current input.
/// </summary>
internal class InputBuffer
{
    /// <summary>
    /// The buffer containing the input.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// The number of bytes left in input.
    /// </summary>
    private int available;
    /// <summary>
    /// The current offset in input.
    /// </summary>
    private int offset;
    internal byte[] Buffer
    {
        get
        {
            return buffer;
        }
        set
        {
            buffer = value;
        }
    }
    internal int Available
    {
        get
        {
            return available;
        }
        set
        {
            available = value;
        }
    }
    internal int Offset
    {
        get
        {
            return offset;
        }
        set
        {
            offset = value;
        }
    }
    internal void Consume(int count)
    {
        offset += count;
        available -= count;
    }
}
