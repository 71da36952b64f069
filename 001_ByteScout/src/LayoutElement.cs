/*
 * Stores a page element as a dictionary, with its rectangle in a four-number array and its ten
 * option switches as bits of one unsigned number. X and Y are reported relative to the attached
 * page's Bounds when a page is set, with Y measured from the page's Bottom value, and as raw array
 * values otherwise. Every geometry setter rebuilds the whole array through SetTransform, and every
 * flag setter rewrites the number through Flags. AttachToPage can convert the stored rectangle
 * into page space before it records the page, so later reads use the page-relative form.
 */
using System;

/// <summary>
/// Represents an element placed on a page. Provides access to its position, size and option flags.
/// </summary>
internal abstract class LayoutElement
{
    /// <summary>
    /// The page this element is attached to; it is null until AttachToPage runs, and while it is
    /// null X and Y read the rectangle as stored.
    /// </summary>
    private Annotation _parentPage;
    private PdfDictionary2 _node;
    private Context _document;

    /// <summary>
    /// Gets the kind of the element.
    /// </summary>
    public abstract ElementKind2 Appearance { get; }

    internal abstract LayoutElement CreateFor(Context document, Annotation page);
    internal abstract void Reset();
    internal abstract void Attach(Context document);

    #region Properties
    /// <summary>
    /// FlagN reads and writes bit N-1 of Flags, so FlagOne is the value 1 and FlagThree is the
    /// value 4.
    /// </summary>
    public bool FlagOne
    {
        get { return GetBinaryOptionValue(1); }
        set { SetBinaryOptionValue(1, value); }
    }

    public bool FlagTwo
    {
        get { return GetBinaryOptionValue(2); }
        set { SetBinaryOptionValue(2, value); }
    }

    public bool FlagThree
    {
        get { return GetBinaryOptionValue(3); }
        set { SetBinaryOptionValue(3, value); }
    }

    public bool FlagFour
    {
        get { return GetBinaryOptionValue(4); }
        set { SetBinaryOptionValue(4, value); }
    }

    public bool FlagFive
    {
        get { return GetBinaryOptionValue(5); }
        set { SetBinaryOptionValue(5, value); }
    }

    public bool FlagSix
    {
        get { return GetBinaryOptionValue(6); }
        set { SetBinaryOptionValue(6, value); }
    }

    /// <summary>
    /// This is the only virtual flag, so a subclass can change how bit 6 behaves.
    /// </summary>
    public virtual bool FlagSeven
    {
        get { return GetBinaryOptionValue(7); }
        set { SetBinaryOptionValue(7, value); }
    }

    public bool FlagEight
    {
        get { return GetBinaryOptionValue(8); }
        set { SetBinaryOptionValue(8, value); }
    }

    public bool FlagNine
    {
        get { return GetBinaryOptionValue(9); }
        set { SetBinaryOptionValue(9, value); }
    }

    public bool FlagTen
    {
        get { return GetBinaryOptionValue(10); }
        set { SetBinaryOptionValue(10, value); }
    }

    internal float X
    {
        // The relative X is the stored left value minus the page's Left.
        get
        {
            if (_parentPage == null)
                return GetTransformValue(0);

            return GetTransformValue(0) - _parentPage.Bounds.Left;
        }
        // Width is read before the array is replaced, so the width is kept: with no page, Width
        // 100 and value 10, the array becomes [10, second, 110, fourth].
        set
        {
            if (_parentPage == null)
                SetTransform(value, GetTransformValue(1), value + Width, GetTransformValue(3));
            else
            {
                var parentRectangle = _parentPage.Bounds;
                SetTransform(parentRectangle.Left + value, GetTransformValue(1), Width + parentRectangle.Left + value, GetTransformValue(3));
            }
        }
    }

    internal float Y
    {
        // With a page, Y is the page's Bottom minus the stored second value minus Height; for
        // example, Bottom 792, second value 642 and Height 50 give 100.
        get
        {
            if (_parentPage == null)
                return GetTransformValue(1);

            var parentRectangle = _parentPage.Bounds;

            return parentRectangle.Bottom - GetTransformValue(1) - Height;
        }
        // With a page, setting Y to 100 on an element with Height 50 and a page Bottom of 792
        // stores 642 as the second value and 692 as the fourth.
        set
        {
            if (_parentPage == null)
                SetTransform(GetTransformValue(0), value, GetTransformValue(2), value + Height);
            else
            {
                var parentRectangle = _parentPage.Bounds;
                SetTransform(GetTransformValue(0), parentRectangle.Bottom - value - Height, GetTransformValue(2), parentRectangle.Bottom - value);
            }
        }
    }

    internal float Width
    {
        // A right value at or left of the left value gives 0 rather than a negative width.
        get
        {
            var width = GetTransformValue(2) - GetTransformValue(0);

            if (width > 0)
                return width;

            return 0f;
        }
        // Keeps the left, second and fourth values and moves only the right value to left plus
        // value.
        set
        {
            if (value < 0f)
                throw new ArgumentException();

            SetTransform(GetTransformValue(0), GetTransformValue(1), GetTransformValue(0) + value, GetTransformValue(3));
        }
    }

    internal float Height
    {
        get
        {
            var height = GetTransformValue(3) - GetTransformValue(1);

            if (height > 0)
                return height;

            return -height;
        }
        // Keeps the fourth value and moves the second by the old Height minus the new one: with
        // second 100, fourth 150 and a new height of 20, the second value becomes 130.
        set
        {
            if (value < 0f)
                throw new ArgumentException();

            SetTransform(GetTransformValue(0), GetTransformValue(1) + Height - value, GetTransformValue(2), GetTransformValue(3));
        }
    }

    internal uint Flags
    {
        // Reads 0 when the entry is absent or is not a number.
        get
        {
            var options = _node[ResourceStrings.DecodeString("", 59684)] as PdfNumber;

            if (options == null)
                return 0;

            return (uint)options.GetValue();
        }
        set {
            _node.Set(ResourceStrings.DecodeString("", 58007), new PdfNumber(value));
        }
    }

    internal PdfDictionary2 Properties
    {
        get { return _node; }
        set { _node = value; }
    }

    internal Annotation Page
    {
        get { return _parentPage; }
    }

    internal Context Owner
    {
        get { return _document; }
        set { _document = value; }
    }
    #endregion

    /// <summary>
    /// Starts a dictionary with a type name and FlagThree set but no rectangle, so the geometry
    /// getters read 0.
    /// </summary>
    internal LayoutElement(Context document)
    {
        _node = new PdfDictionary2();
        _node.Set(ResourceStrings.DecodeString("", 58521), new PdfName(ResourceStrings.DecodeString("", 60851)));

        FlagThree = true;

        Owner = document;
    }

    /// <summary>
    /// Rejects a negative width or height before anything is built, then stores [left, top, left +
    /// width, top + height].
    /// </summary>
    internal LayoutElement(float left, float top, float width, float height, Context document)
    {
        if (width < 0)
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 58407));
        if (height < 0)
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61457));

        _node = new PdfDictionary2();
        _node.Set(ResourceStrings.DecodeString("", 62276), new PdfName(ResourceStrings.DecodeString("", 59833)));

        SetTransform(left, top, left + width, top + height);
        FlagThree = true;

        Owner = document;
    }

    /// <summary>
    /// Wraps an existing dictionary unchanged; no type name or flag is added.
    /// </summary>
    internal LayoutElement(PdfDictionary2 n, Context document)
    {
        _node = n;
        Owner = document;
    }

    /// <summary>
    /// The rectangle is computed while _parentPage still holds the previous page or null, so X, Y,
    /// Width and Height are read in that earlier frame and rewritten in the new page's frame. For
    /// example, with no previous page, X 10, Y 20, Width 100, Height 30, page Left 0 and Bottom
    /// 792, the array becomes [10, 742, 110, 772].
    /// </summary>
    internal void AttachToPage(Annotation page, bool applyPlacedRectangle)
    {
        if (applyPlacedRectangle)
        {
            var pageRectangle = page.Bounds;

            SetTransform(
                X + pageRectangle.Left,
                pageRectangle.Bottom - Y - Height,
                X + pageRectangle.Left + Width,
                pageRectangle.Bottom - Y);
        }

        _parentPage = page;
    }

    /// <summary>
    /// Returns 0 when the array is missing or the entry at index is not a number, so an element
    /// without a rectangle behaves as all zeros.
    /// </summary>
    private float GetTransformValue(byte index)
    {
        var s = _node[ResourceStrings.DecodeString("", 60297)] as PdfArray;

        if (s == null)
            return 0f;

        var v = s[index] as PdfNumber;

        if (v == null)
            return 0f;

        return (float)v.GetValue();
    }

    /// <summary>
    /// Always replaces the array with a new four-number one instead of editing its entries.
    /// </summary>
    private void SetTransform(float left, float top, float right, float bottom)
    {
        var new_array = new PdfArray();

        new_array.Add(new PdfNumber(left));
        new_array.Add(new PdfNumber(top));
        new_array.Add(new PdfNumber(right));
        new_array.Add(new PdfNumber(bottom));

        _node.Set(ResourceStrings.DecodeString("", 59461), new_array);
    }

    /// <summary>
    /// Shifts the chosen bit to position 0 and tests it; with Flags 5, indexes 1 and 3 are true and
    /// index 2 is false.
    /// </summary>
    private bool GetBinaryOptionValue(byte index)
    {
        return (Flags >> (index - 1)) % 2 > 0;
    }

    /// <summary>
    /// Clearing ANDs with every bit except the chosen one, so clearing index 3 on 5 leaves 1.
    /// </summary>
    private void SetBinaryOptionValue(byte index, bool val)
    {
        if (val)
            Flags |= (uint)(1 << (index - 1));
        else
            Flags &= uint.MaxValue ^ (uint)(1 << (index - 1));
    }
}
