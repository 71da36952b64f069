/*
 * Maps a PDF font name to per-character glyph index replacements, which
 * FontRenderSettings.getGlyphSlot(char…) applies after its charmap lookup finds the character.
 */
using System.Collections.Generic;

internal class FontGlyphOverrides
{
    public static Dictionary<string, Dictionary<int, uint>> GlyphIndexTable = new Dictionary<string, Dictionary<int, uint>>
    {
        {
            "/CCUAAB+AlbanyAMT,Regular",
            new Dictionary<int, uint>
            {
                { 56, 27u }
            }
        },
        {
            "/CCUAAC+AlbanyAMT,Bold",
            new Dictionary<int, uint>
            {
                { 45, 16u }
            }
        }
    };
}
