internal partial class CharLookup2 : LookupBase
{
    /// <summary>
    /// Holds one width per char code unit, indexed directly by the char's value.
    /// </summary>
    private static readonly ushort[] table;
    /// <summary>
    /// A char beyond the table's length throws IndexOutOfRangeException.
    /// </summary>
    public override int GetCharWidth(char c) { return table[c]; }
}
