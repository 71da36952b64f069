/// <summary>
/// Keeps its own copy of a byte array, plus an offset and a mark flag, so later changes to the
/// caller's array don't affect it.
/// </summary>
internal class CopiedBuffer {
    public byte[] Buffer;
    public int Offset;
    public bool IsMarked;
    public CopiedBuffer(byte[] data, int offset, bool isMarked) : this(data, offset) {
        IsMarked = isMarked;
    }
    public CopiedBuffer(byte[] data, int offset) {
        // Null data leaves Buffer null, not empty.
        if (data != null) {
            Buffer = new byte[data.Length];
            System.Array.Copy(data, 0, Buffer, 0, data.Length);
        } else {
            Buffer = null;
        }
        Offset = offset;
    }
}
