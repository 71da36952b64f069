/// <summary>
/// A decoder stream that decodes one group at a time into Buffer: ReadBuffer fills it and returns
/// how many of its bytes are valid, 0 or less once the data has ended; reads are served from it.
/// </summary>
internal abstract class DecoderBufferStream : DecoderStream
{
	protected byte[] Buffer;

	private int position;

	private int available;

	private bool ended;

	protected abstract int ReadBuffer();

	public override int Read(byte[] buffer, int offset, int count)
	{
		int read = 0;
		while (read < count)
		{
			if (this.position >= this.available)
			{
				if (this.ended)
				{
					break;
				}
				this.available = this.ReadBuffer();
				this.position = 0;
				if (this.available <= 0)
				{
					this.available = 0;
					this.ended = true;
					break;
				}
			}
			int n = System.Math.Min(count - read, this.available - this.position);
			System.Array.Copy(this.Buffer, this.position, buffer, offset + read, n);
			this.position += n;
			read += n;
		}
		return read;
	}
}
