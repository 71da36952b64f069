internal partial class LookupTable : LookupBase {
	private static readonly ushort[] charWidths;
	public LookupTable(){
	}
	public override int GetCharWidth(char c){
		// Indexes by the char's UTF-16 code; codes beyond the array throw
		// IndexOutOfRangeException.
		return charWidths[c];
	}
}
