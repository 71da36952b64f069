/// <summary>
/// Caret annotation built on Annotation's geometry: Top forwards to base.Bottom, Right to Width and
/// Bottom to Height. Changes to width, height, the bounds array or the color call UpdateAppearance,
/// which here only drops one entry. Bounds converts between a RectangleF and a four-number array
/// relative to Right and Bottom.
/// </summary>
internal class CaretAnnotation : Annotation {
    public override Bytescout.PDF.AnnotationType Type {
        get {
            return Bytescout.PDF.AnnotationType.Caret;
        }
    }
    public new float Left {
        get {
            return base.Left;
        }
        set {
            base.Left = value;
        }
    }
    /// <summary>
    /// Forwards to base.Bottom, not to this class's Bottom, which returns Height.
    /// </summary>
    public float Top {
        get {
            return base.Bottom;
        }
        set {
            base.Bottom = value;
        }
    }
    public float Right {
        get {
            return Width;
        }
        set {
            Width = value;
            UpdateAppearance();
        }
    }
    public new float Bottom {
        get {
            return Height;
        }
        set {
            Height = value;
            UpdateAppearance();
        }
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Drawing.RectangleF Bounds {
        get {
            PdfArray array = Properties[StringTable.GetString(279751)] as PdfArray;
            if (array != null) {
                // Reads four numbers; any index or cast failure is swallowed and the default
                // rectangle 0, 0, Right, Bottom is returned.
                try {
                    float left = (float)((PdfNumber)array[0]).GetValue();
                    float top = (float)((PdfNumber)array[1]).GetValue();
                    float right = (float)((PdfNumber)array[2]).GetValue();
                    float bottom = (float)((PdfNumber)array[3]).GetValue();
                    // Example with Right 100 and Bottom 50: [5, 10, 15, 45] gives x 5, y 50-10=40,
                    // width 100-15-5=80, height 45-40=5, and the setter turns that rectangle back
                    // into the same four numbers.
                    return new System.Drawing.RectangleF(left, Bottom - top, Right - right - left, bottom - (Bottom - top));
                } catch {
                }
            }
            return new System.Drawing.RectangleF(0f, 0f, Right, Bottom);
        }
        set {
            PdfArray array = new PdfArray();
            array.Add(new PdfNumber(value.Left));
            array.Add(new PdfNumber(Bottom - value.Top));
            array.Add(new PdfNumber(Right - (value.Left + value.Width)));
            array.Add(new PdfNumber(value.Bottom));
            Properties.Set(StringTable.GetString(279746), array);
            UpdateAppearance();
        }
    }
    public AnnotationColor Color {
        get {
            return PdfEnumMapper.NameToFlagKind(Properties[StringTable.GetString(279773)] as PdfName);
        }
        set {
            Properties.Set(StringTable.GetString(279768), PdfEnumMapper.FlagKindToName(value));
            UpdateAppearance();
        }
    }
    /// <summary>
    /// Writes one fixed name entry and sets the inherited color field to RGB 0, 0, 255.
    /// </summary>
    public CaretAnnotation(float left, float top, float width, float height) : base(left, top, width, height, null) {
        Properties.Set(StringTable.GetString(279771), new PdfName(StringTable.GetString(279763)));
        color = new RgbColor(0, 0, 255);
    }
    public CaretAnnotation(System.Drawing.RectangleF bounds) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height) {
    }
    internal CaretAnnotation(PdfDictionary2 dictionary, PdfDocument3 document) : base(dictionary, document) {
    }
    /// <summary>
    /// An annotation not yet on a page is given the document and attached itself, with no copy
    /// made. Otherwise a new instance is built from exported properties, markup entries and two
    /// cloned entries. It is attached first to the current Page with false, then to the target page
    /// with true.
    /// </summary>
    internal override AnnotationBase CreateCopy(PdfDocument3 document, Page page) {
        if (Page == null) {
            SetDocument(document);
            AttachPage(page, true);
            return this;
        }
        PdfDictionary2 copy = AnnotationSerializer.ExportProperties(Properties);
        MarkupHelper.CopyMarkupEntries(Properties, copy);
        string[] keys = new string[]{StringTable.GetString(279593), StringTable.GetString(279588)};
        for (int i = 0; i < keys.Length; i++) {
            PdfObject value = Properties[keys[i]];
            if (value != null) {
                copy.Set(keys[i], value.Clone());
            }
        }
        CaretAnnotation result = new CaretAnnotation(copy, document);
        result.AttachPage(Page, false);
        result.AttachPage(page, true);
        return result;
    }
    internal override void SetDocument(PdfDocument3 document) {
        Document = document;
    }
    /// <summary>
    /// Only removes one stored entry; nothing is regenerated here.
    /// </summary>
    internal override void UpdateAppearance() {
        Properties.Remove(StringTable.GetString(279591));
    }
}
