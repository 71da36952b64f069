// Stand-in for the decoder of the library's hidden strings: it decodes nothing.
// Each call returns its text argument followed by "_" and the number, never the hidden text.
internal static class ResourceStrings
{
    public static string DecodeString(string text, int number) => text + "_" + number;

    public static string Decode(string text, int number) => text + "_" + number;
}
