/// <summary>
/// A pair of 16-bit indexes marking the first and last of a range.
/// </summary>
internal struct IndexRange
{
	public ushort FirstIndex;

	public ushort LastIndex;

	public IndexRange(ushort fr, ushort to)
	{
		this.FirstIndex = fr;
		this.LastIndex = to;
	}
}
