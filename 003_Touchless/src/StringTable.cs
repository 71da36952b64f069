// Stand-in for the decoder of the engine's hidden strings: it decodes nothing.
// Each call returns "_" followed by the number, never the hidden text.
internal static class StringTable
{
    public static string Get(int number) => "_" + number;

    public static string GetString(int number) => "_" + number;

    public static string bdnr(int number) => "_" + number;
}
