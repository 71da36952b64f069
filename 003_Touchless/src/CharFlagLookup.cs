internal partial class CharFlagLookup : LookupBase
{
    /// <summary>
    /// Indexed by UTF-16 code unit, so it must cover all 65536 values.
    /// </summary>
    private static readonly ushort[] flagTable;

    /// <summary>
    /// Get the flag value stored for a character
    /// </summary>
    public override int GetCharWidth(char n)
    {
        // Any char is in range when the table has 65536 entries.
        return flagTable[n];
    }
}
