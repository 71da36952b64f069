// Stand-in for the decoder of the program's hidden strings: it decodes nothing.
// Each call returns its text argument followed by "_" and the number, never the hidden text.
internal static class StringLookup
{
    public static string Get(string text, int number) => text + "_" + number;

    public static string bhtt(string text, int number) => text + "_" + number;

    public static string GetString(string text, int number) => text + "_" + number;

    public static string Text(string text, int number) => text + "_" + number;
}
