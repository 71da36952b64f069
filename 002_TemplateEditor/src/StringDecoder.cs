// Stand-in for the decoder of the editor's hidden strings: it decodes nothing.
// Each call returns its text argument followed by "_" and the number, never the hidden text.
internal static class StringDecoder
{
    public static string Decode(string text, int number) => text + "_" + number;
}
