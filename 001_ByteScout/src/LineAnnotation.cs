/// <summary>
/// Models a two-point line element on top of DocumentElement, keeping its endpoints, border, line
/// endings, caption and leader-line settings as entries in Properties. The point path, border state
/// and line-ending options are built lazily on first access and cached in fields, and when an entry
/// is absent the first two store a default back into the dictionary. Almost every setter calls
/// Reset, which here removes a single entry, and border changes reach the same Reset through the
/// Changed event. CreateFor either builds a detached copy with cloned entries when the element
/// already sits on a page, or reattaches this same instance and re-adds its points under new clip
/// bounds.
/// </summary>
internal class LineAnnotation : DocumentElement
{
    /// <summary>
    /// Lazily created by LineEndings and cached, so the start and end styles always go through one
    /// object.
    /// </summary>
    private LineEndingOptions lineEndings;

    /// <summary>
    /// Lazily created by Border; the Changed handler is attached only at that point, so it is
    /// subscribed once per instance.
    /// </summary>
    private StrokeState border;

    /// <summary>
    /// Null until LoadPoints runs, except after the public constructors, which fill it directly.
    /// </summary>
    private PointPath points;

    public override ElementKind2 Appearance
    {
        get
        {
            return ElementKind2.Line;
        }
    }

    /// <summary>
    /// The first point of the path; the path is loaded on first use.
    /// </summary>
    public System.Drawing.PointF StartPoint
    {
        get
        {
            if (points == null)
            {
                LoadPoints();
            }
            return points[0];
        }

        set
        {
            if (points == null)
            {
                LoadPoints();
            }
            points.RemoveAt(0);
            points.SetPoint(0, value);
            Reset();
        }
    }

    public System.Drawing.PointF EndPoint
    {
        get
        {
            if (points == null)
            {
                LoadPoints();
            }
            return points[1];
        }

        set
        {
            if (points == null)
            {
                LoadPoints();
            }
            // The second point is dropped and the new value appended, so with the usual two points
            // the new end lands back at index 1.
            points.RemoveAt(1);
            points.AddPoint(value);
            Reset();
        }
    }

    public ColorModel FillColor
    {
        get
        {
            if (Properties[ResourceStrings.DecodeString("", 60955)] == null)
            {
                return null;
            }
            return AnnotationConverters.ColorComponentsToColor(Properties[ResourceStrings.DecodeString("", 60955)] as PdfArray);
        }

        set
        {
            if (value == null)
            {
                Properties.Remove(ResourceStrings.DecodeString("", 58456));
            }
            else
            {
                Properties.Set(ResourceStrings.DecodeString("", 58456), AnnotationConverters.ColorToComponents(value));
            }
            Reset();
        }
    }

    public StrokeState Border
    {
        get
        {
            // A missing dictionary is replaced by a default StrokeState whose properties are
            // stored back into Properties. An existing one is wrapped instead. In both cases later
            // Changed events run OnBorderChanged and so Reset.
            if (border == null)
            {
                PdfDictionary2 borderProperties = Properties[ResourceStrings.DecodeString("", 62215)] as PdfDictionary2;
                if (borderProperties == null)
                {
                    border = new StrokeState();
                    Properties.Set(ResourceStrings.DecodeString("", 62215), border.GetProperties());
                }
                else
                {
                    border = new StrokeState(borderProperties);
                }
                border.Changed += new BorderChangedHandler(OnBorderChanged);
            }
            return border;
        }
    }

    /// <summary>
    /// Delegates to LineEndings, which creates and stores the option entries if they do not exist
    /// yet.
    /// </summary>
    public Bytescout.PDF.LineEndingStyle StartLineEnding
    {
        get
        {
            return LineEndings.StartStyle;
        }

        set
        {
            LineEndings.StartStyle = value;
            Reset();
        }
    }

    public Bytescout.PDF.LineEndingStyle EndLineEnding
    {
        get
        {
            return LineEndings.EndStyle;
        }

        set
        {
            LineEndings.EndStyle = value;
            Reset();
        }
    }

    public bool HasCaption
    {
        get
        {
            // A missing or non-boolean entry reads as false.
            PdfBoolean caption = Properties[ResourceStrings.DecodeString("", 63161)] as PdfBoolean;
            if (caption == null)
            {
                return false;
            }
            return caption.GetValue();
        }

        set
        {
            Properties.Set(ResourceStrings.DecodeString("", 58458), new PdfBoolean(value));
            Reset();
        }
    }

    public Bytescout.PDF.LineCaptionType CaptionType
    {
        // Absent entries read as Inline. The setter stores the enum name through ToString, so Top
        // is written as the name "Top", which ParseCaptionType maps back.
        get
        {
            PdfName captionName = Properties[ResourceStrings.DecodeString("", 59726)] as PdfName;
            if (captionName == null)
            {
                return Bytescout.PDF.LineCaptionType.Inline;
            }
            return ParseCaptionType(captionName.GetName());
        }

        set
        {
            Properties.Set(ResourceStrings.DecodeString("", 59450), new PdfName(value.ToString()));
            Reset();
        }
    }

    /// <summary>
    /// A missing array returns (0,0) without writing anything. An array that does not hold exactly
    /// two numbers is cleared and refilled in place with two zeros before (0,0) is returned. For
    /// example, a stored [5] becomes [0 0].
    /// </summary>
    public System.Drawing.PointF Offset
    {
        get
        {
            var offset = Properties[ResourceStrings.DecodeString("", 59919)] as PdfArray;
            if (offset == null)
            {
                return new System.Drawing.PointF(0.0f, 0.0f);
            }

            if (offset.Count != 2)
            {
                offset.Clear();
                offset.Add(new PdfNumber(0.0));
                offset.Add(new PdfNumber(0.0));
                return new System.Drawing.PointF(0.0f, 0.0f);
            }

            var horizontal = offset[0] as PdfNumber;
            var vertical = offset[1] as PdfNumber;
            if (horizontal == null || vertical == null)
            {
                offset.Clear();
                offset.Add(new PdfNumber(0.0));
                offset.Add(new PdfNumber(0.0));
                return new System.Drawing.PointF(0.0f, 0.0f);
            }

            return new System.Drawing.PointF((float)horizontal.GetValue(), (float)vertical.GetValue());
        }

        set
        {
            // Always writes a fresh two-number array, replacing any malformed one.
            var offset = new PdfArray();
            offset.Add(new PdfNumber(value.X));
            offset.Add(new PdfNumber(value.Y));
            Properties.Set(ResourceStrings.DecodeString("", 62512), offset);
            Reset();
        }
    }

    public float BorderWidth
    {
        // Missing reads as 0; the setter accepts any value, including negatives.
        get
        {
            PdfNumber width = Properties[ResourceStrings.DecodeString("", 58315)] as PdfNumber;
            if (width == null)
            {
                return 0.0f;
            }
            return (float)width.GetValue();
        }

        set
        {
            Properties.Set(ResourceStrings.DecodeString("", 62734), new PdfNumber(value));
            Reset();
        }
    }

    public float LeaderLineLength
    {
        // Missing reads as 0. Negative values throw ArgumentException before anything is stored,
        // while 0 is accepted. LeaderLineExtension below follows the same rule.
        get
        {
            PdfNumber length = Properties[ResourceStrings.DecodeString("", 60848)] as PdfNumber;
            if (length == null)
            {
                return 0.0f;
            }
            return (float)length.GetValue();
        }

        set
        {
            if (value < 0.0f)
            {
                throw new System.ArgumentException();
            }
            Properties.Set(ResourceStrings.DecodeString("", 63004), new PdfNumber(value));
            Reset();
        }
    }

    public float LeaderLineExtension
    {
        get
        {
            PdfNumber extension = Properties[ResourceStrings.DecodeString("", 57638)] as PdfNumber;
            if (extension == null)
            {
                return 0.0f;
            }
            return (float)extension.GetValue();
        }

        set
        {
            if (value < 0.0f)
            {
                throw new System.ArgumentException();
            }
            Properties.Set(ResourceStrings.DecodeString("", 61389), new PdfNumber(value));
            Reset();
        }
    }

    internal LineEndingOptions LineEndings
    {
        // On first access an absent array is replaced by default options whose Entries are stored
        // in Properties; an existing array is wrapped as it is.
        get
        {
            if (lineEndings == null)
            {
                PdfArray entries = Properties[ResourceStrings.DecodeString("", 59981)] as PdfArray;
                if (entries == null)
                {
                    lineEndings = new LineEndingOptions();
                    Properties.Set(ResourceStrings.DecodeString("", 59981), lineEndings.Entries);
                }
                else
                {
                    lineEndings = new LineEndingOptions(entries);
                }
            }
            return lineEndings;
        }
    }

    /// <summary>
    /// Starts with a null context, stores a name entry set to "None", and writes the two-point
    /// path's coordinates. It then sets black through the Color setter, which also calls Reset.
    /// </summary>
    public LineAnnotation(float x1, float y1, float x2, float y2)
        : base(null)
    {
        Properties.Set(ResourceStrings.DecodeString("", 62798), new PdfName("None"));
        points = new PointPath();
        points.AddPoint(new System.Drawing.PointF(x1, y1));
        points.AddPoint(new System.Drawing.PointF(x2, y2));
        Properties.Set(ResourceStrings.DecodeString("", 57366), points.Coordinates);
        Color = new RgbColor(0, 0, 0);
    }

    public LineAnnotation(System.Drawing.PointF start, System.Drawing.PointF end)
        : this(start.X, start.Y, end.X, end.Y)
    {
    }

    internal LineAnnotation(PdfDictionary2 properties, Context context)
        : base(properties, context)
    {
    }

    /// <summary>
    /// There are two paths. If the element is already on a page, it builds a separate
    /// LineAnnotation from copied entries and attaches it to the given annotation, leaving this one
    /// untouched. Otherwise this instance itself is attached to the context and annotation and
    /// returned.
    /// </summary>
    internal override LayoutElement CreateFor(Context context, Annotation annotation)
    {
        if (Page != null)
        {
            var copy = PropertyCopier.ExtractProperties(Properties);
            PropertyCopier2.CopyProperties(Properties, copy);
            // Each listed entry is cloned into the copy only if present; absent keys are skipped,
            // not written as null.
            string[] keys =
            {
                ResourceStrings.DecodeString("", 59490),
                ResourceStrings.DecodeString("", 63169),
                ResourceStrings.DecodeString("", 61522),
                ResourceStrings.DecodeString("", 63132),
                ResourceStrings.DecodeString("", 61279),
                ResourceStrings.DecodeString("", 62824),
                ResourceStrings.DecodeString("", 57496),
                ResourceStrings.DecodeString("", 62739),
                ResourceStrings.DecodeString("", 63610)
            };
            for (int index = 0; index < keys.Length; index++)
            {
                PdfObject entry = Properties[keys[index]];
                if (entry != null)
                {
                    copy.Set(keys[index], entry.Clone());
                }
            }

            // The layout array is recomputed from the source array, the page bounds and the target
            // annotation's bounds rather than cloned.
            var layout = Properties[ResourceStrings.DecodeString("", 62191)] as PdfArray;
            if (layout != null)
            {
                System.Drawing.RectangleF pageBounds;
                if (Page == null)
                {
                    pageBounds = default(System.Drawing.RectangleF);
                }
                else
                {
                    pageBounds = Page.Bounds;
                }
                copy.Set(ResourceStrings.DecodeString("", 62191), LayoutHelper.ComputeLayout(layout, pageBounds, annotation.Bounds, Page == null));
            }

            // The stroke and geometry dictionaries get dedicated deep-copy helpers instead of the
            // plain Clone used for the keyed entries.
            var stroke = Properties[ResourceStrings.DecodeString("", 57980)] as PdfDictionary2;
            if (stroke != null)
            {
                copy.Set(ResourceStrings.DecodeString("", 57980), StrokeState.CloneProperties(stroke));
            }

            var geometry = Properties[ResourceStrings.DecodeString("", 59848)] as PdfDictionary2;
            if (geometry != null)
            {
                copy.Set(ResourceStrings.DecodeString("", 59848), GeometryCopier.CopyGeometry(geometry));
            }

            LineAnnotation result = new LineAnnotation(copy, context);
            result.AttachToPage(annotation, true);
            return result;
        }

        if (points == null)
        {
            LoadPoints();
        }

        // The points are copied out first because the path is cleared before ClipBounds is set to
        // the annotation and is then refilled from that copy.
        System.Drawing.PointF[] coordinates = points.ToArray();
        Attach(context);
        AttachToPage(annotation, true);
        points.Clear();
        points.ClipBounds = annotation;
        points.AddRange(coordinates);
        return this;
    }

    /// <summary>
    /// Only records the context as Owner; no entries are touched.
    /// </summary>
    internal override void Attach(Context context)
    {
        Owner = context;
    }

    /// <summary>
    /// Removes one entry from Properties. Property setters and border changes call it after they
    /// modify the element.
    /// </summary>
    internal override void Reset()
    {
        Properties.Remove(ResourceStrings.DecodeString("", 59576));
    }

    /// <summary>
    /// Matches are exact and case-sensitive, and any other name, including a lowercase "top", falls
    /// back to Inline.
    /// </summary>
    private Bytescout.PDF.LineCaptionType ParseCaptionType(string name)
    {
        if (name == "Inline")
        {
            return Bytescout.PDF.LineCaptionType.Inline;
        }

        if (name == "Top")
        {
            return Bytescout.PDF.LineCaptionType.Top;
        }
        return Bytescout.PDF.LineCaptionType.Inline;
    }

    /// <summary>
    /// A missing array gives two (0,0) points without writing to the dictionary. An array whose
    /// count is not 2 also gives two (0,0) points, and those coordinates are stored back. Only a
    /// two-entry array is turned into a path, tied to the current Page.
    /// </summary>
    private void LoadPoints()
    {
        points = new PointPath();
        var coordinates = Properties[ResourceStrings.DecodeString("", 57780)] as PdfArray;
        if (coordinates == null)
        {
            points.AddPoint(new System.Drawing.PointF(0.0f, 0.0f));
            points.AddPoint(new System.Drawing.PointF(0.0f, 0.0f));
            return;
        }

        if (coordinates.Count != 2)
        {
            points.AddPoint(new System.Drawing.PointF(0.0f, 0.0f));
            points.AddPoint(new System.Drawing.PointF(0.0f, 0.0f));
            Properties.Set(ResourceStrings.DecodeString("", 57780), points.Coordinates);
            return;
        }

        points = new PointPath(coordinates, Page);
    }

    /// <summary>
    /// Every change to the border funnels into Reset.
    /// </summary>
    private void OnBorderChanged(object sender)
    {
        Reset();
    }
}
