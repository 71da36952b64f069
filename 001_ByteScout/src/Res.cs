// Stand-in for the library's resource manager (Res.ResManager.Strings[n]), whose texts are hidden:
// it decodes nothing. Each lookup returns "_" and the number, like ResourceStrings with no text.
internal static class Res
{
    public static readonly ResourceManager2 ResManager = new ResourceManager2();

    internal sealed class ResourceManager2
    {
        public readonly StringIndex Strings = new StringIndex();
    }

    internal sealed class StringIndex
    {
        public object this[int number] => "_" + number;
    }
}
