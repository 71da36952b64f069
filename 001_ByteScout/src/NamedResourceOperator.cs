/*
 * Builds an ASCII segment from the color model's ToString, a looked-up suffix and, when the color
 * space name matches one of four looked-up names, one further looked-up piece. Kind returns the
 * default OperatorKind value.
 */
using System.IO;
using System.Text;

internal class NamedResourceOperator : IContentOperator
{
    private ColorModel colorModel;

    public OperatorKind Kind => default(OperatorKind);

    public ColorModel Resource => colorModel;

    public NamedResourceOperator(ColorModel colorModel)
    {
        this.colorModel = colorModel;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        // Every string here comes from ResourceStrings.DecodeString with a numeric key, so the
        // output depends on those lookups.
        string segment = colorModel.ToString() + ResourceStrings.DecodeString("", 57360);
        string name = colorModel.Space.Name;
        // The tests run in order and at most one branch appends; a name that matches none leaves
        // only the first suffix.
        if (name == ResourceStrings.DecodeString("", 57787))
        {
            segment += ResourceStrings.DecodeString("", 61371);
        }
        else if (name == ResourceStrings.DecodeString("", 57956))
        {
            segment += ResourceStrings.DecodeString("", 58369);
        }
        else if (name == ResourceStrings.DecodeString("", 62275))
        {
            segment += ResourceStrings.DecodeString("", 61175);
        }
        else if (name == ResourceStrings.DecodeString("", 62600))
        {
            segment += ResourceStrings.DecodeString("", 63088);
        }
        // Encoding.ASCII turns any char above 127 into '?', so only 7-bit text is written
        // unchanged.
        byte[] bytes = Encoding.ASCII.GetBytes(segment);
        stream.Write(bytes, 0, bytes.Length);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
