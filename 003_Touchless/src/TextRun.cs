/*
 * Holds one run of text with its location, font, size, spacing, rotation, index and scale. Font,
 * size, index and scale are fixed at construction; text, location, spacing and rotation can be
 * changed later.
 */
using System;
using System.Drawing;
using System.Text;

class TextRun
{
    private float rotation;
    private float spacing;
    private readonly FontBase font;
    private readonly float size;
    private StringBuilder text;
    private PointF location;
    private readonly int index;
    private readonly float scale;

    public TextRun(PointF location, StringBuilder text, FontBase font, float size, float spacing, float rotation, int index, float scale)
    {
        // The StringBuilder is kept by reference, so appending to it elsewhere changes this run's
        // text.
        this.text = text;
        this.location = location;
        this.index = index;
        this.spacing = spacing;
        this.font = font;
        this.rotation = rotation;
        this.size = size;
        this.scale = scale;
    }

    public float Rotation
    {
        set { rotation = value; }
        get { return rotation; }
    }

    public StringBuilder Text
    {
        set { text = value; }
        get { return text; }
    }

    public PointF Location
    {
        set { location = value; }
        get { return location; }
    }

    public int Index
    {
        get { return index; }
    }

    public float Spacing
    {
        set { spacing = value; }
        get { return spacing; }
    }

    public FontBase Font
    {
        get { return font; }
    }

    public float Size
    {
        get { return size; }
    }

    public float Scale
    {
        get { return scale; }
    }

    public override string ToString()
    {
        // Builds a label from fixed strings plus the text, location and index. A null text adds
        // nothing, because ?. yields null and concatenation treats null as empty.
        return StringTable.Get(284759) + text?.ToString() + StringTable.Get(284753) + location.ToString() + StringTable.Get(285100) + index.ToString();
    }
}
