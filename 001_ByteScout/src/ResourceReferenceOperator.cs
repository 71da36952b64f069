/*
 * Writes an ASCII segment made of the color model's ToString, a looked-up suffix and, when the
 * color space name equals one of four looked-up names, one more looked-up piece. It follows the
 * same steps as NamedResourceOperator with different lookup keys.
 */
using System.IO;
using System.Text;

internal class ResourceReferenceOperator : IContentOperator
{
    private ColorModel colorModel;

    public OperatorKind Kind => default(OperatorKind);

    public ColorModel Resource => colorModel;

    public ResourceReferenceOperator(ColorModel colorModel)
    {
        this.colorModel = colorModel;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        // All text pieces come from ResourceStrings.DecodeString keyed by number, so changing a
        // key changes the bytes written.
        string segment = colorModel.ToString() + ResourceStrings.DecodeString("", 62514);
        string name = colorModel.Space.Name;
        // The first matching comparison wins and later ones are skipped; with no match, nothing
        // more is appended.
        if (name == ResourceStrings.DecodeString("", 57820))
        {
            segment += ResourceStrings.DecodeString("", 63135);
        }
        else if (name == ResourceStrings.DecodeString("", 60020))
        {
            segment += ResourceStrings.DecodeString("", 61313);
        }
        else if (name == ResourceStrings.DecodeString("", 63046))
        {
            segment += ResourceStrings.DecodeString("", 62556);
        }
        else if (name == ResourceStrings.DecodeString("", 62267))
        {
            segment += ResourceStrings.DecodeString("", 62376);
        }
        // Chars outside 0–127 become '?' under Encoding.ASCII, so the bytes match the string only
        // when it is pure 7-bit text.
        byte[] bytes = Encoding.ASCII.GetBytes(segment);
        stream.Write(bytes, 0, bytes.Length);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
