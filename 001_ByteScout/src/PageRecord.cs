/// <summary>
/// Groups a djc Page with an int Index and a byte array of Data.
/// </summary>
internal struct PageRecord
{
	public djc Page;

	public int Index;

	public byte[] Data;
}
