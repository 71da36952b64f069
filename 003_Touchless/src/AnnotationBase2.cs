/// <summary>
/// Annotation layer that exposes position, size, style and a set of named brushes, all kept in the
/// base Properties dictionary. Size and style setters write to the base or to the lazily loaded
/// border and info objects, then call UpdateAppearance so the drawn look follows the change. Each
/// brush property caches an Action2. The getter loads it on first read from a nested brush
/// dictionary. The setter imports the brush into this document, caches it through AssignBrush and
/// stores it under its key, or removes the key when given null.
/// </summary>
internal abstract class AnnotationBase2 : AnnotationBase
{
    private BorderSettings borderSettings;
    private AnnotationInfo info;
    private Action2 fillBrush;
    private Action2 strokeBrush;
    private Action2 textBrush;
    private Action2 shadowBrush;
    private Action2 glowBrush;
    private Action2 highlightBrush;
    private Action2 borderBrush;
    private Action2 hoverBrush;
    private Action2 pressedBrush;
    private Action2 disabledBrush;
    private Action2 defaultBrush;

    /// <summary>
    /// OffsetX maps to the base Left edge, and OffsetY below maps to the base Bottom edge; neither
    /// setter calls UpdateAppearance, unlike the size and style setters.
    /// </summary>
    public float OffsetX
    {
        get { return base.Left; }
        set { Left = value; }
    }

    public float OffsetY
    {
        get { return base.Bottom; }
        set { Bottom = value; }
    }

    public float Width2
    {
        get { return base.Width; }
        set
        {
            // The width is stored before UpdateAppearance runs so the refreshed appearance uses
            // the new size; Height2 and the style setters follow the same order.
            Width = value;
            UpdateAppearance();
        }
    }

    public float Height2
    {
        get { return base.Height; }
        set
        {
            Height = value;
            UpdateAppearance();
        }
    }

    public ColorModel StrokeStyle
    {
        // Reading TextState creates and registers the info dictionary when it is absent, so even a
        // get here can add an entry to Properties.
        get { return TextState.Action; }
        set
        {
            TextState.Action = value;
            UpdateAppearance();
        }
    }

    public ColorModel FillStyle
    {
        get { return TextState.Destination; }
        set
        {
            TextState.Destination = value;
            UpdateAppearance();
        }
    }

    public BorderStyleKind Transform
    {
        // GraphicsState likewise creates and registers the border settings on first access when
        // none exist.
        get { return GraphicsState.LineEnding; }
        set
        {
            GraphicsState.LineEnding = value;
            UpdateAppearance();
        }
    }

    public int Rotation
    {
        get { return (int)GraphicsState.Thickness; }
        set
        {
            GraphicsState.Thickness = value;
            UpdateAppearance();
        }
    }

    public Action2 DefaultBrush
    {
        get
        {
            // Only a null cache triggers a read, so when the entry is missing or not a dictionary
            // the getter returns null and tries again on every call.
            if (defaultBrush == null)
            {
                // This reads its dictionary straight from Properties rather than from the nested
                // brush dictionary that LoadBrush uses.
                PdfDictionary2 dictionary = base.Properties[StringTable.Get(282055)] as PdfDictionary2;
                if (dictionary != null)
                {
                    defaultBrush = Action2.Create(dictionary, base.Document);
                }
            }
            return defaultBrush;
        }
        set
        {
            if (value != null)
            {
                // Import binds the brush to this annotation's document before its store is written
                // into Properties.
                defaultBrush = value.Import(base.Document);
                base.Properties.Set(StringTable.Get(282049), defaultBrush.GetStore());
            }
            else
            {
                // Clearing with null drops both the cached brush and its stored entry.
                defaultBrush = null;
                base.Properties.Remove(StringTable.Get(282049));
            }
        }
    }

    public Action2 FillBrush
    {
        get
        {
            if (fillBrush == null)
            {
                // If LoadBrush finds nothing, or AssignBrush matches no field for the key, the
                // field stays null and the next read retries the load.
                LoadBrush(StringTable.Get(282051));
            }
            return fillBrush;
        }
        // StoreBrush both caches and persists the brush, and null removes it; the remaining brush
        // properties follow this same pattern.
        set { StoreBrush(value, StringTable.Get(282077)); }
    }

    public Action2 StrokeBrush
    {
        get
        {
            if (strokeBrush == null)
            {
                LoadBrush(StringTable.Get(282079));
            }
            return strokeBrush;
        }
        set { StoreBrush(value, StringTable.Get(282073)); }
    }

    public Action2 TextBrush
    {
        get
        {
            if (textBrush == null)
            {
                LoadBrush(StringTable.Get(282075));
            }
            return textBrush;
        }
        set { StoreBrush(value, StringTable.Get(282069)); }
    }

    public Action2 ShadowBrush
    {
        get
        {
            if (shadowBrush == null)
            {
                LoadBrush(StringTable.Get(282071));
            }
            return shadowBrush;
        }
        set { StoreBrush(value, StringTable.Get(282065)); }
    }

    public Action2 GlowBrush
    {
        get
        {
            if (glowBrush == null)
            {
                LoadBrush(StringTable.Get(282067));
            }
            return glowBrush;
        }
        set { StoreBrush(value, StringTable.Get(281902)); }
    }

    public Action2 HighlightBrush
    {
        get
        {
            if (highlightBrush == null)
            {
                LoadBrush(StringTable.Get(281897));
            }
            return highlightBrush;
        }
        set { StoreBrush(value, StringTable.Get(281892)); }
    }

    public Action2 BorderBrush
    {
        get
        {
            if (borderBrush == null)
            {
                LoadBrush(StringTable.Get(281895));
            }
            return borderBrush;
        }
        set { StoreBrush(value, StringTable.Get(281890)); }
    }

    public Action2 HoverBrush
    {
        get
        {
            if (hoverBrush == null)
            {
                LoadBrush(StringTable.Get(281917));
            }
            return hoverBrush;
        }
        set { StoreBrush(value, StringTable.Get(281912)); }
    }

    public Action2 PressedBrush
    {
        get
        {
            if (pressedBrush == null)
            {
                LoadBrush(StringTable.Get(281915));
            }
            return pressedBrush;
        }
        set { StoreBrush(value, StringTable.Get(281910)); }
    }

    public Action2 DisabledBrush
    {
        get
        {
            if (disabledBrush == null)
            {
                LoadBrush(StringTable.Get(281905));
            }
            return disabledBrush;
        }
        set { StoreBrush(value, StringTable.Get(281868)); }
    }

    internal BorderSettings GraphicsState
    {
        get
        {
            if (borderSettings == null)
            {
                LoadBorderSettings();
            }
            return borderSettings;
        }
    }

    internal AnnotationInfo TextState
    {
        get
        {
            if (info == null)
            {
                LoadInfo();
            }
            return info;
        }
    }

    /// <summary>
    /// A new annotation gets a fixed name entry written into Properties at construction.
    /// </summary>
    internal AnnotationBase2(float left, float top, float width, float height, PdfDocument3 document)
        : base(left, top, width, height, document)
    {
        base.Properties.Set(StringTable.Get(281871), new PdfName(StringTable.Get(281863)));
    }

    /// <summary>
    /// Wraps an existing dictionary and adds no entries, so whatever the source holds is kept as
    /// is.
    /// </summary>
    internal AnnotationBase2(PdfDictionary2 dictionary, PdfDocument3 document)
        : base(dictionary, document)
    {
    }

    /// <summary>
    /// Wraps an existing dictionary when one is present; otherwise builds default settings and
    /// stores them, so the entry exists from then on. LoadInfo below works the same way for the
    /// info dictionary.
    /// </summary>
    private void LoadBorderSettings()
    {
        PdfDictionary2 dictionary = base.Properties[StringTable.Get(281886)] as PdfDictionary2;
        if (dictionary != null)
        {
            borderSettings = new BorderSettings(dictionary);
            return;
        }
        borderSettings = new BorderSettings();
        base.Properties.Set(StringTable.Get(281886), borderSettings.GetStore());
    }

    private void LoadInfo()
    {
        PdfDictionary2 dictionary = base.Properties[StringTable.Get(281881)] as PdfDictionary2;
        if (dictionary != null)
        {
            info = new AnnotationInfo(dictionary);
            return;
        }
        info = new AnnotationInfo();
        base.Properties.Set(StringTable.Get(281881), info.GetStore());
    }

    /// <summary>
    /// Returns without change when the brush container is missing or not a dictionary, or when the
    /// key's value is not a dictionary; otherwise creates an Action2 bound to this document and
    /// hands it to AssignBrush.
    /// </summary>
    private void LoadBrush(string key)
    {
        PdfDictionary2 brushes = base.Properties[StringTable.Get(281876)] as PdfDictionary2;
        if (brushes == null)
        {
            return;
        }
        PdfDictionary2 brush = brushes[key] as PdfDictionary2;
        if (brush != null)
        {
            AssignBrush(Action2.Create(brush, base.Document), key);
        }
    }

    /// <summary>
    /// With a brush, imports it, caches it and writes its store under the key; with null, clears
    /// the cache and removes the key.
    /// </summary>
    private void StoreBrush(Action2 brush, string key)
    {
        if (brush != null)
        {
            Action2 imported = brush.Import(base.Document);
            AssignBrush(imported, key);
            // A missing container, or one holding a non-dictionary value, is replaced by a new
            // empty dictionary before the key is set.
            if (!(base.Properties[StringTable.Get(281879)] is PdfDictionary2))
            {
                base.Properties.Set(StringTable.Get(281879), new PdfDictionary2());
            }
            (base.Properties[StringTable.Get(281879)] as PdfDictionary2).Set(key, imported.GetStore());
            return;
        }
        AssignBrush(null, key);
        PdfDictionary2 brushes = base.Properties[StringTable.Get(281879)] as PdfDictionary2;
        if (brushes != null)
        {
            brushes.Remove(key);
            // Removing the container once its last key is gone keeps Properties free of an empty
            // brush dictionary.
            if (brushes.Count == 0)
            {
                base.Properties.Remove(StringTable.Get(281879));
            }
        }
    }

    /// <summary>
    /// Compares the key against each brush key in turn and sets the first matching field; a key
    /// that matches none leaves every field untouched.
    /// </summary>
    private void AssignBrush(Action2 brush, string key)
    {
        if (key == StringTable.Get(281874))
        {
            fillBrush = brush;
        }
        else if (key == StringTable.Get(281964))
        {
            strokeBrush = brush;
        }
        else if (key == StringTable.Get(281966))
        {
            textBrush = brush;
        }
        else if (key == StringTable.Get(281960))
        {
            shadowBrush = brush;
        }
        else if (key == StringTable.Get(281962))
        {
            glowBrush = brush;
        }
        else if (key == StringTable.Get(281957))
        {
            highlightBrush = brush;
        }
        else if (key == StringTable.Get(281952))
        {
            borderBrush = brush;
        }
        else if (key == StringTable.Get(281955))
        {
            hoverBrush = brush;
        }
        else if (key == StringTable.Get(281982))
        {
            pressedBrush = brush;
        }
        else if (key == StringTable.Get(281977))
        {
            disabledBrush = brush;
        }
    }
}
