/// <summary>
/// Holds its own copy of a byte array plus a position and a flag, so later changes to the caller's
/// array don't show here.
/// </summary>
internal class ByteBuffer
{
    public byte[] Data;
    public int Index;
    public bool IsMarked;

    public ByteBuffer(byte[] data, int index, bool isMarked) : this(data, index)
    {
        IsMarked = isMarked;
    }

    public ByteBuffer(byte[] data, int index)
    {
        // Null input leaves Data null rather than throwing, and Index is still stored.
        if (data == null)
        {
            Data = null;
        }
        else
        {
            Data = new byte[data.Length];
            System.Array.Copy(data, 0, Data, 0, data.Length);
        }
        Index = index;
    }
}
