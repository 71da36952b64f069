internal partial class CharLookup : LookupBase
{
    private static readonly ushort[] Table;

    public override int GetCharWidth(char c)
    {
        // Width comes straight from the table, indexed by the character's code value.
        return Table[c];
    }

    public CharLookup()
    {
    }
}
