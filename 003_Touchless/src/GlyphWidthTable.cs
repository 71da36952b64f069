/*
 * Gets a character's width by using its numeric code as an index into a static table.
 */
using System.Numerics;
using System.Windows.Forms;

internal partial class GlyphWidthTable : LookupBase
{
    private static readonly ushort[] widths;

    public override int GetCharWidth(char character)
    {
        return widths[character];
    }
}
