/*
 * A rectangular page element whose position, size, crop rectangle and visibility live in its
 * property dictionary. Changing the size, the crop rectangle or the visibility calls Reset, which
 * removes one property entry. CreateFor returns a copy built from the copied properties and
 * attached to the page and the given annotation, or, without a page, this same instance attached
 * to the context and annotation.
 */
using System.Drawing;
using System.Runtime.InteropServices;

internal class ShapeBox : DocumentElement {

    public override ElementKind2 Appearance => ElementKind2.IMAGE;

    public float X4 { get => X; set => X = value; }

    public float Y4 { get => Y; set => Y = value; }

    public float Width6 {
        get => Width;
        set {
            Width = value;
            // Changing the size alters the crop values derived from it, so the dependent entry is
            // dropped.
            Reset();
        }
    }

    public float Height5 {
        get => Height;
        set {
            Height = value;
            Reset();
        }
    }

    [ComVisible(false)]
    public RectangleF Margins {
        get {
            PdfArray cropping = Properties[ResourceStrings.DecodeString("", 57664)] as PdfArray;
            if (cropping != null) {
                try {
                    // Entries are read as left, top, right and bottom, with top and right measured
                    // inward from the far edges.
                    float left = (float)(cropping[0] as PdfNumber).GetValue();
                    float top = (float)(cropping[1] as PdfNumber).GetValue();
                    float right = (float)(cropping[2] as PdfNumber).GetValue();
                    float bottom = (float)(cropping[3] as PdfNumber).GetValue();
                    // Example: Width 200, Height 100 and array [10, 80, 30, 40] give (10, 20, 160,
                    // 20).
                    return new RectangleF(left, Height5 - top, Width6 - right - left, bottom - (Height5 - top));
                } catch { }
            }

            return new RectangleF(0f, 0f, Width6, Height5);
        }
        set {
            PdfArray f = new PdfArray();
            f.Add(new PdfNumber(value.Left));
            // The stored top is flipped against the current height, so resizing after setting
            // margins shifts the stored crop.
            f.Add(new PdfNumber(Height5 - value.Top));
            f.Add(new PdfNumber(Width6 - (value.Left + value.Width)));
            f.Add(new PdfNumber(value.Bottom));

            Properties.Set(ResourceStrings.DecodeString("", 61339), f);
            Reset();
        }
    }

    public Visibility2 Fill {
        get {
            return AnnotationConverters.NameToVisibility(Properties[ResourceStrings.DecodeString("", 58051)] as PdfName);
        }
        set {
            Properties.Set(ResourceStrings.DecodeString("", 62476), AnnotationConverters.VisibilityToName(value));
            Reset();
        }
    }

    public ShapeBox(float xPos, float yPos, float width, float height) : base(xPos, yPos, width, height, null) {

        Properties.Set(ResourceStrings.DecodeString("", 60836), new PdfName(ResourceStrings.DecodeString("", 62134)));
        // Default colour components 0, 0, 255.
        Color = new RgbColor(0, 0, 255);
    }

    public ShapeBox(RectangleF area) : this(area.Left, area.Top, area.Width, area.Height) {
        
    }

    internal ShapeBox(PdfDictionary2 dict, Context pdfToolObj) : base(dict, pdfToolObj) {

    }

    internal override LayoutElement CreateFor(Context c, Annotation scale) {

        if (Page != null) {
            PdfDictionary2 o = PropertyCopier.ExtractProperties(Properties);

            PropertyCopier2.CopyProperties(Properties, o);

            // These two entries are deep-cloned into the copy only when present.
            string[] pd = new string[] { ResourceStrings.DecodeString("", 58480), ResourceStrings.DecodeString("", 62618) };
            for (int i = 0; i < pd.Length; i++) {
                PdfObject kw = Properties[pd[i]];
                if (kw != null) { o.Set(pd[i], kw.Clone()); }
            }

            ShapeBox oo = new ShapeBox(o, c);
            oo.AttachToPage(Page, false);
            oo.AttachToPage(scale, true);
            return oo;

        } else {
            // With no page, no copy is made and the caller receives this instance itself.
            ShapeBox m = this;
            m.Attach(c);
            m.AttachToPage(scale, true);
            return this;
        }
    }

    internal override void Attach(Context c) {
        Owner = c;
    }

    internal override void Reset() {
        Properties.Remove(ResourceStrings.DecodeString("", 63446));
    }
}
