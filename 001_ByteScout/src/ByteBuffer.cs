/// <summary>
/// Holds its own copy of a byte array plus a position and flag.
/// </summary>
internal class ByteBuffer
{
    public byte[] Data;

    public int Position;

    public bool IsFlagged;

    public ByteBuffer(byte[] byteArray, int position, bool isFlagged) : this(byteArray, position)
	{
        this.IsFlagged = isFlagged;
    }
    public ByteBuffer(byte[] byteArray, int position)
    {
		if (byteArray != null)
		{
			// Copied, so later edits to the caller's array don't reach Data; null input leaves
			// Data null.
			this.Data = new byte[byteArray.Length];
			System.Array.Copy(byteArray, 0, this.Data, 0, byteArray.Length);
		}
		else
		{
			this.Data = null;
		}
		this.Position = position;
	}
}
