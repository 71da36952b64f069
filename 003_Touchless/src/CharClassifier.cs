internal partial class CharClassifier : LookupBase
{
    private static readonly ushort[] classTable;

    /// <summary>
    /// Indexes classTable directly by the character's code unit, widening the ushort entry to int.
    /// </summary>
    public override int GetCharWidth(char c) { return classTable[c]; }
}
