/*
 * Turns a placement request for an annotation into a PDF array and reads such an array back into
 * offsets, size and a percent value. Each public setter passes its values to Apply, which stores
 * them and rebuilds the array through BuildCommands. The array is shape entry, mode name, then
 * mode-specific numbers. Offsets are stored relative to the left and bottom of the shape's bounds,
 * while the array holds absolute numbers. The internal constructor reverses this, turning stored
 * numbers back into relative offsets with the same arithmetic.
 */
using System;
using System.Drawing;
using System.Text;


internal class LabelPlacement
{
    #region Members

    /// <summary>
    /// Width, height and percent stay -1 until a mode sets them; only the Bounds mode uses width
    /// and height.
    /// </summary>
    private float width = -1f;
    private float height = -1f;
    /// <summary>
    /// Zero or below means no percent: BuildCommands then writes PdfNull in the last slot.
    /// </summary>
    private int percent = -1;
    private Annotation shape;
    private float offsetX, offsetY;
    private ColorSpace mode;
    /// <summary>
    /// The array BuildCommands fills in; it is kept and cleared instead of replaced, so any holder
    /// of the reference sees the new content.
    /// </summary>
    private PdfArray commands;
    /// <summary>
    /// When false, the PercentAnchor mode skips the shape's Alignment check and always writes x
    /// before y.
    /// </summary>
    private bool checkForGraphicsMode = true;
    #endregion

    #region Properties

    public Annotation Shape
    {
        get
        {
            return this.shape;
        }
    }
    public float OffsetX
    {
        get
        {
            return this.offsetX;
        }
    }
    public float OffsetY
    {
        get
        {
            return this.offsetY;
        }
    }
    public float Width
    {
        get
        {
            return this.width;
        }
    }
    public float Height
    {
        get
        {
            return this.height;
        }
    }
    public int Percent
    {
        get
        {
            return this.percent;
        }
    }
    public ColorSpace Mode
    {
        get
        {
            return this.mode;
        }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Starts in PercentAnchor mode with zero offsets and percent -1, so the built array ends in
    /// PdfNull.
    /// </summary>
    public LabelPlacement(Annotation zone)
    {
        if (zone == null)
        {
            throw new ArgumentNullException("zone");
        }

        this.shape = zone;
        this.mode = ColorSpace.PercentAnchor;
        this.BuildCommands();
    }

    /// <summary>
    /// Only offsetY is set here; offsetX stays zero, so the anchor sits at the shape's left edge.
    /// </summary>
    public LabelPlacement(Annotation zone, float offsetY, bool check_for_graphics_mode = true)
    {
        if (zone == null)
        {
            throw new ArgumentNullException("zone");
        }

        this.shape = zone;
        this.offsetY = offsetY;
        this.mode = ColorSpace.PercentAnchor;
        this.checkForGraphicsMode = check_for_graphics_mode;

        this.BuildCommands();
    }

    /// <summary>
    /// Reads an existing placement; a string is first resolved by doc.FindFamily, falling back to
    /// an empty array when nothing is found.
    /// </summary>
    internal LabelPlacement(PdfObject position, Context doc)
    {
        if (position is PdfString)
        {
            position = doc.FindFamily(((PdfString)position).GetText());
            if (position == null)
            {
                position = new PdfArray();
            }
        }
        PdfArray positionStart = position as PdfArray;
        if (positionStart == null)
        {
            position = new PdfArray();
        }
        else
        {
            // Order matters: ReadOffsets needs both the shape's bounds, set by ReadShape, and the
            // mode, set by ReadMode.
            this.ReadShape(positionStart, doc);

            this.ReadMode(positionStart);

            this.ReadOffsets(positionStart, doc);
        }

        // The commands array is the given array itself, which ReadShape has already rewritten at
        // index 0.
        this.commands = position as PdfArray;
    }
    #endregion

    #region Methods

    public void SetPercentAnchor(float x, float y, int percent)
    {
        this.Apply(x, y, -1f, -1f, percent, ColorSpace.PercentAnchor);
    }

    public void SetNoPlacement()
    {
        this.Apply(0f, 0f, -1f, -1f, -1, ColorSpace.NoPlacement);
    }

    public void SetTopOffset(float top)
    {
        this.Apply(0f, top, -1f, -1f, -1, ColorSpace.TopOffset);
    }

    public void SetLeftOffset(float left)
    {
        this.Apply(left, 0f, -1f, -1f, -1, ColorSpace.LeftOffset);
    }

    /// <summary>
    /// Negative sizes are refused before anything changes, so a failed call leaves the earlier
    /// placement intact.
    /// </summary>
    public void SetBounds(float x, float y, float width, float height)
    {
        if (width < 0f)
        {
            throw new ArgumentOutOfRangeException("width");
        }

        if (height < 0f)
        {
            throw new ArgumentOutOfRangeException("height");
        }

        this.Apply(x, y, width, height, -1, ColorSpace.Bounds);
    }

    public void SetCentered()
    {
        this.Apply(0f, 0f, -1f, -1f, -1, ColorSpace.Centered);
    }

    public void SetBottomOffset(float bottom)
    {
        this.Apply(0f, bottom, -1f, -1f, -1, ColorSpace.BottomOffset);
    }

    public void SetRightOffset(float right)
    {
        this.Apply(right, 0f, -1f, -1f, -1, ColorSpace.RightOffset);
    }

    /// <summary>
    /// Builds a compact key from the mode and only the values that mode uses; e.g. PercentAnchor at
    /// x 10, y 20, 50 percent appends "x10y20a50%" after the mode.
    /// </summary>
    public override string ToString()
    {
        StringBuilder buffer = new StringBuilder(128);
        buffer.Append("clus");
        buffer.Append(this.mode);
        switch (this.mode)
        {
            case ColorSpace.TopOffset:
            case ColorSpace.BottomOffset:
                {
                    buffer.Append("y");
                    buffer.Append(this.offsetY);
                    break;
                }
            case ColorSpace.LeftOffset:
            case ColorSpace.RightOffset:
                {
                    buffer.Append("x");
                    buffer.Append(this.offsetX);
                    break;
                }
            case ColorSpace.Bounds:
                {
                    buffer.Append("x");
                    buffer.Append(this.offsetX);

                    buffer.Append("y");
                    buffer.Append(this.offsetY);

                    buffer.Append("w");
                    buffer.Append(this.width);

                    buffer.Append("h");
                    buffer.Append(this.height);
                    break;
                }
            case ColorSpace.PercentAnchor:
                {
                    buffer.Append("x");
                    buffer.Append(this.offsetX);

                    buffer.Append("y");
                    buffer.Append(this.offsetY);

                    buffer.Append("a");
                    buffer.Append(this.percent);

                    buffer.Append('%');
                    break;
                }
        }

        return buffer.ToString();
    }

    #region Internal methods

    internal PdfArray GetCommands()
    {
        return this.commands;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Writes the shape entry (its properties or PdfNull), then a mode name and its numbers.
    /// Numbers are absolute: x is offsetX plus the shape's left, and y is the shape's bottom minus
    /// offsetY.
    /// </summary>
    private void BuildCommands()
    {
        float left = 0f;
        float bottom = 0f;

        if (this.shape != null)
        {
            RectangleF bounds = this.shape.Bounds;
            left = bounds.Left;
            bottom = bounds.Bottom;
        }

        // The array is cleared before refilling, so repeated setter calls never leave entries from
        // the old mode behind.
        if (this.commands == null)
        {
            this.commands = new PdfArray();
        }
        else
        {
            this.commands.Clear();
        }

        if (this.shape != null)
        {
            this.commands.Add(this.shape.GetProperties());
        }
        else
        {
            this.commands.Add(new PdfNull());
        }

        switch (this.mode)
        {
            case ColorSpace.Centered:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 59575)));
                    return;
                }
            case ColorSpace.BottomOffset:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 59220)));
                    // With bounds bottom 700 and offsetY 30, this writes 670; TopOffset below uses
                    // the same formula.
                    this.commands.Add(new PdfNumber(bottom - this.offsetY));
                    return;
                }
            case ColorSpace.RightOffset:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 58586)));
                    this.commands.Add(new PdfNumber(this.offsetX + left));
                    return;
                }
            case ColorSpace.TopOffset:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 59114)));
                    this.commands.Add(new PdfNumber(bottom - this.offsetY));
                    return;
                }
            case ColorSpace.NoPlacement:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 62659)));
                    return;
                }
            case ColorSpace.Bounds:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 59145)));
                    this.commands.Add(new PdfNumber(this.offsetX + left));
                    // With left 50, bottom 700 and SetBounds(10, 30, 100, 40) this writes 60, 630,
                    // 160, 670: left, lower, right and upper edges.
                    this.commands.Add(new PdfNumber(bottom - this.offsetY - this.height));
                    this.commands.Add(new PdfNumber(this.offsetX + left + this.width));
                    this.commands.Add(new PdfNumber(bottom - this.offsetY));
                    return;
                }
            case ColorSpace.LeftOffset:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 60405)));
                    this.commands.Add(new PdfNumber(this.offsetX + left));
                    return;
                }
            case ColorSpace.PercentAnchor:
                {
                    this.commands.Add(new PdfName(ResourceStrings.DecodeString("", 57358)));

                    // With the check on, the shape's Alignment chooses the order and sign of the
                    // two numbers; Rotate0 and Rotate90 keep plain x then y.
                    if (!this.checkForGraphicsMode)
                    {
                        this.commands.Add(new PdfNumber(this.offsetX + left));
                        this.commands.Add(new PdfNumber(bottom - this.offsetY));
                    }
                    else if (this.shape.Alignment == PageRotation.Rotate0
                        || this.shape.Alignment == PageRotation.Rotate90)
                    {
                        this.commands.Add(new PdfNumber(this.offsetX + left));
                        this.commands.Add(new PdfNumber(bottom - this.offsetY));
                    }
                    else if (this.shape.Alignment == PageRotation.Rotate180)
                    {
                        // For Rotate180 the y value comes first and the x value second.
                        this.commands.Add(new PdfNumber(bottom - this.offsetY));
                        this.commands.Add(new PdfNumber(this.offsetX + left));
                    }
                    else
                    {
                        // Any other alignment writes x, then offsetY minus bottom, the negated
                        // form of the usual y value.
                        this.commands.Add(new PdfNumber(this.offsetX + left));
                        this.commands.Add(new PdfNumber(this.offsetY - bottom));
                    }

                    break;
                }
            default:
                {
                    return;
                }
        }

        // Only PercentAnchor breaks out of the switch to reach this step; every other mode has
        // returned already. A percent of 50 is written as 0.5.
        if (this.percent > 0)
        {
            this.commands.Add(new PdfNumber(this.percent * 1f / 100f));
        }
        else
        {
            this.commands.Add(new PdfNull());
        }
    }

    /// <summary>
    /// The single path for all setters: it overwrites every field, including those the new mode
    /// ignores, and rebuilds the array at once.
    /// </summary>
    private void Apply(float x, float y, float width, float height, int percent, ColorSpace mode)
    {
        this.offsetX = x;
        this.offsetY = y;
        this.width = width;
        this.height = height;
        this.percent = percent;

        this.mode = mode;

        this.BuildCommands();
    }

    /// <summary>
    /// Resolves index 0 by number through GetItemAt or by dictionary through GetItemByKey, then
    /// replaces that entry with the shape's properties or PdfNull, so the array holds the resolved
    /// form. A null entry leaves the array and shape untouched.
    /// </summary>
    private void ReadShape(PdfArray position, Context doc)
    {
        PdfObject first = position[0];
        if (first == null)
        {
            return;
        }

        PdfNumber number = first as PdfNumber;
        PdfDictionary2 dictionary = first as PdfDictionary2;
        if (number != null)
        {
            this.shape = doc.GetItemAt((int)number.GetValue());
        }
        else if (dictionary != null)
        {
            this.shape = doc.GetItemByKey(dictionary);
        }
        else
        {
            this.shape = null;
        }

        position.RemoveAt(0);

        if (this.shape != null)
        {
            position.InsertAt(0, this.shape.GetProperties());
            return;
        }
        position.InsertAt(0, new PdfNull());
    }

    private void ReadMode(PdfArray position)
    {
        // Index 1 holds the mode name; a missing or non-name entry goes to NameToColorSpace as
        // null.
        PdfName name = position[1] as PdfName;
        this.mode = AnnotationConverters.NameToColorSpace(name);
    }

    /// <summary>
    /// Undoes BuildCommands' arithmetic using the same left and bottom, so numbers written for a
    /// shape read back to the same offsets. Entries that are not numbers leave the matching field
    /// at its current value.
    /// </summary>
    private void ReadOffsets(PdfArray position, Context doc)
    {
        PdfNumber first;
        PdfNumber second;
        float left = 0f;
        float bottom = 0f;
        if (this.shape != null)
        {
            RectangleF bounds = this.shape.Bounds;
            left = bounds.Left;
            bottom = bounds.Bottom;
        }

        switch (this.mode)
        {
            case ColorSpace.LeftOffset:
            case ColorSpace.RightOffset:
                {
                    first = position[2] as PdfNumber;
                    if (first != null)
                    {
                        this.offsetX = (float)first.GetValue() - left;
                    }
                    return;
                }
            case ColorSpace.TopOffset:
            case ColorSpace.BottomOffset:
                {
                    second = position[2] as PdfNumber;
                    if (second != null)
                    {
                        this.offsetY = bottom - (float)second.GetValue();
                    }
                    return;
                }
            case ColorSpace.Bounds:
                {
                    first = position[2] as PdfNumber;
                    if (first != null)
                    {
                        this.offsetX = (float)first.GetValue() - left;
                    }

                    // The upper edge at index 5 gives offsetY, which the height step below needs,
                    // so it is read before index 3.
                    second = position[5] as PdfNumber;

                    if (second != null)
                    {
                        this.offsetY = bottom - (float)second.GetValue();
                    }

                    PdfNumber lower = position[3] as PdfNumber;
                    PdfNumber right = position[4] as PdfNumber;

                    if (lower != null)
                    {
                        // Continuing the example: offsetY 30 and lower 630 give 700 - 30 - 630 =
                        // 40, and right 160 gives width 160 - (10 + 50) = 100.
                        this.height = bottom - this.offsetY - (float)lower.GetValue();
                    }

                    if (right != null)
                    {
                        this.width = (float)right.GetValue() - (this.offsetX + left);
                    }
                    return;
                }
            case ColorSpace.PercentAnchor:
                {
                    first = position[2] as PdfNumber;
                    if (first != null)
                    {
                        this.offsetX = (float)first.GetValue() - left;
                    }

                    second = position[3] as PdfNumber;
                    if (second != null)
                    {
                        this.offsetY = bottom - (float)second.GetValue();
                    }

                    PdfNumber zoom = position[4] as PdfNumber;
                    if (zoom != null)
                    {
                        // The fraction goes back to a whole percent by truncation: 0.5 gives 50,
                        // 0.257 gives 25.
                        this.percent = (int)(zoom.GetValue() * 100d);
                    }

                    return;
                }
            default:
                {
                    return;
                }
        }
    }
    #endregion

    #endregion
}
