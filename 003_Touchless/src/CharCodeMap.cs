internal partial class CharCodeMap : LookupBase
{
	private static readonly ushort[] 
codes;

	/// <summary>
	/// Uses the char's numeric code as the array index; codes beyond the array's length throw.
	/// </summary>
	public override int GetCharWidth(char a) => codes[a];
}
