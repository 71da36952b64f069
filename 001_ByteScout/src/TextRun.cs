/*
 * A mutable record for one run of extracted text: its position, a character builder, its font, its
 * sizes, its spacing and its index. Height, text, position and font size can be replaced after
 * creation. Font, spacing and index are fixed by the constructor.
 */
using System.Text;
using System.Drawing;

internal class TextRun
{

    public float Height { get { return height; } set { height = value; } }
    public StringBuilder Text { get { return text; } set { text = value; } }
    public PointF Position { get { return position; } set { position = value; } }
    public int Index { get { return index; } }
    public float FontSize { get { return fontSize; } set { fontSize = value; } }
    public FontBackend Font { get { return font; } }
    public float CharSpacing { get { return charSpacing; } }
    public float WordSpacing { get { return wordSpacing; } }
    private float height;
    private float fontSize;
    private readonly FontBackend font;
    private readonly float charSpacing;
    private StringBuilder text;
    private PointF position;
    private readonly int index;
    private readonly float wordSpacing;

    /// <summary>
    /// The StringBuilder is stored by reference, so appends made through the caller's builder also
    /// show up in Text.
    /// </summary>
    public TextRun(PointF position, StringBuilder text, FontBackend font, float charSpacing, float fontSize, float height, int index, float wordSpacing)
    {
        this.text = text;
        this.position = position;
        this.index = index;
        this.fontSize = fontSize;
        this.font = font;
        this.height = height;
        this.charSpacing = charSpacing;
        this.wordSpacing = wordSpacing;
    }

    public override string ToString()
    {
        // Joins labels with the text, position and index. A null text adds nothing, because ?.
        // yields null and string concatenation treats null as empty.
        return ResourceStrings.DecodeString("", 62905) + text?.ToString() + ResourceStrings.DecodeString("", 57786) + position.ToString() + ResourceStrings.DecodeString("", 63631) + index.ToString();
    }
}
