using System.Drawing;

// Stand-in for the missing character recogniser of the MICR line reader: it recognises nothing.
// Every read returns null, the callers' "no character found" result (LabelLayout keeps no dot,
// TextLineDetector marks the block as unread); the area is left as it was.
internal class LabelTextProvider
{
    public string ReadPageText(BitGrid image, ref Rectangle area)
    {
        return null;
    }
}
