/*
 * A layout element reported as a polyline, backed by a property dictionary and tied to an owning
 * DocumentFile. The float properties mirror the base position and size. Enabled and Bounds read
 * and write the "F" and "RD" entries, with fallbacks when those entries are missing. CreateFor
 * adopts this instance for a page when it has no page yet; otherwise it builds a copy from
 * extracted properties plus a few copied entries and attaches that copy to both pages.
 */
using System;
using System.Drawing;

internal class SceneNode : LayoutElement
{
    /// <summary>
    /// Set only by the public constructor, so it stays null for instances built from an existing
    /// dictionary.
    /// </summary>
    private readonly DocumentFile group;

    public override ElementKind2 Appearance
    {
        get
        {
            return ElementKind2.Polyline;
        }
    }

    public float X3
    {
        get
        {
            return X;
        }

        set
        {
            X = value;
        }
    }

    public float Y3
    {
        get
        {
            return Y;
        }

        set
        {
            Y = value;
        }
    }

    public float Width5
    {
        get
        {
            return Width;
        }

        set
        {
            Width = value;
        }
    }

    public float Height4
    {
        get
        {
            return Height;
        }

        set
        {
            Height = value;
        }
    }

    public DocumentFile Group
    {
        get
        {
            return group;
        }
    }

    internal bool Enabled
    {
        get
        {
            // A missing or non-boolean "F" entry counts as enabled.
            PdfBoolean flag = Properties["F"] as PdfBoolean;
            if (null != flag)
            {
                return flag.GetValue();
            }
            return true;
        }
        set
        {
            this.Properties.Set("F", new PdfBoolean(value));
        }
    }

    internal RectangleF Bounds
    {
        get
        {
            // "RD" is read as left, top, right, bottom; any slot that isn't a number stays 0.
            PdfArray array = Properties["RD"] as PdfArray;
            if (null != array)
            {
                float[] values = new float[4];
                for (int i = 0; i < 4; i++)
                {
                    if (array[i] is PdfNumber number)
                    {
                        values[i] = (float)number.GetValue();
                    }
                }

                return RectangleF.FromLTRB(values[0], values[1], values[2], values[3]);
            }

            // Without "RD", the rectangle is centered on the origin; for example, width 10 and
            // height 4 give left -5, top -2, right 5, bottom 2.
            return RectangleF.FromLTRB(-this.Width5 / 2f, -this.Height4 / 2f, this.Width5 / 2f, this.Height4 / 2f);
        }
        set
        {
            PdfArray array = new PdfArray();
            array.Add(new PdfNumber(value.Left));
            array.Add(new PdfNumber(value.Top));
            array.Add(new PdfNumber(value.Right));
            array.Add(new PdfNumber(value.Bottom));
            this.Properties.Set("RD", array);
        }
    }

    public SceneNode(DocumentFile annotations, float left, float top, float width, float height) : base(left, top, width, height, null)
    {
        // Checked before use because the owner's document is stored as "Parent".
        if (null == annotations)
        {
            throw new ArgumentNullException("annotations");
        }

        this.Properties.Set("FT", new PdfName("Polyline"));
        this.group = annotations;
        this.Properties.Set("Parent", this.group.GetDocument());
    }

    public SceneNode(DocumentFile annotations, RectangleF bounds) : this(annotations, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
    {
    }

    internal SceneNode(PdfDictionary2 d, Context f) : base(d, f)
    {
    }

    internal override LayoutElement CreateFor(Context context, Annotation page)
    {
        // An element not yet on a page is reused: it takes the context as its owner and is
        // attached to the target page without being copied.
        if (null == this.Page)
        {
            this.Attach(context);
            this.AttachToPage(page, true);
            return this;
        }

        // Otherwise a new dictionary is built, with "K" copied through DocumentFile.CopyProperty
        // and each listed key cloned only when present.
        PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
        PdfObject kids;
        if ((kids = this.Properties["K"]) != null)
        {
            properties.Set("K", DocumentFile.CopyProperty(kids));
        }
        string[] keys = new string[]
        {
            "OC",
            "AS",
            "BS",
            "IRT"
        };
        for (int i = 0; i < keys.Length; i++)
        {
            PdfObject value;
            if ((value = this.Properties[keys[i]]) != null)
            {
                properties.Set(keys[i], value.Clone());
            }
        }
        SceneNode node = new SceneNode(properties, context);
        // The copy is attached to the source page first, then to the target page with the flag
        // set.
        node.AttachToPage(this.Page, false);
        node.AttachToPage(page, true);
        return node;
    }

    internal override void Attach(Context context)
    {
        // Only records the owning context.
        this.Owner = context;
    }

    internal override void Reset()
    {
    }
}
