internal partial class CharLookup2 : LookupBase
{
    private static readonly ushort[] table;
    /// <summary>
    /// The char's UTF-16 code unit value is used directly as the table index.
    /// </summary>
    public int GetCharValue(char c) { return table[(int)c]; }
}
