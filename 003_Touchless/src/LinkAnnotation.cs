/// <summary>
/// Link annotation holding an Action3 and an Action2, each mirrored by an entry in Properties.
/// Assigning either through its property clears the other. The geometry properties forward to base
/// Left, Bottom, Width and Height. The loading constructor rebuilds both fields from the
/// dictionary. CreateCopy either reuses this instance or builds a new one from exported properties
/// and then reapplies the held objects.
/// </summary>
internal class LinkAnnotation : AnnotationBase {
    /// <summary>
    /// Cached objects mirroring entries in Properties; only SetAppearance, SetAction and the two
    /// Load methods assign them.
    /// </summary>
    private Action3 appearance;
    private Action2 action;
    public override Bytescout.PDF.AnnotationType Type {
        get {
            return Bytescout.PDF.AnnotationType.Link;
        }
    }
    public float Left2 {
        get {
            return Left;
        }
        set {
            Left = value;
        }
    }
    public float Top {
        get {
            return Bottom;
        }
        set {
            Bottom = value;
        }
    }
    public float Right {
        get {
            return Width;
        }
        set {
            Width = value;
        }
    }
    public float Bottom2 {
        get {
            return Height;
        }
        set {
            Height = value;
        }
    }
    public ColorModel Destination {
        get {
            if (Properties[StringTable.GetString(279718)] == null) {
                return null;
            }
            return PdfEnumMapper.ArrayToColor(Properties[StringTable.GetString(279718)] as PdfArray);
        }
        set {
            if (value == null) {
                Properties.Remove(StringTable.GetString(279712));
                return;
            }
            Properties.Set(StringTable.GetString(279712), PdfEnumMapper.ColorToArray(value));
        }
    }
    public System.Drawing.RectangleF Bounds {
        get {
            // Reads three numbers as x, y and width; a missing array or any index or cast failure
            // gives an all-zero rectangle.
            PdfArray array = Properties[StringTable.GetString(279714)] as PdfArray;
            if (array != null) {
                try {
                    float x = (float)((PdfNumber)array[0]).GetValue();
                    float y = (float)((PdfNumber)array[1]).GetValue();
                    float width = (float)((PdfNumber)array[2]).GetValue();
                    return new System.Drawing.RectangleF(x, y, width, float.MinValue);
                } catch {
                }
            }
            return new System.Drawing.RectangleF(0f, 0f, 0f, 0f);
        }
        set {
            // Only Left, Top and Width are stored; Height is not written.
            PdfArray array = new PdfArray();
            array.Add(new PdfNumber(value.Left));
            array.Add(new PdfNumber(value.Top));
            array.Add(new PdfNumber(value.Width));
            Properties.Set(StringTable.GetString(279737), array);
        }
    }
    public Action3 Appearance {
        get {
            return appearance;
        }
        set {
            SetAppearance(value);
        }
    }
    public Action2 Action {
        get {
            return action;
        }
        set {
            SetAction(value);
        }
    }
    public AnnotationKind2 Highlight {
        get {
            return PdfEnumMapper.NameToRotationKind(Properties[StringTable.GetString(279728)] as PdfName);
        }
        set {
            Properties.Set(StringTable.GetString(279730), PdfEnumMapper.RotationKindToName(value));
        }
    }
    public LinkAnnotation(Action3 appearance, float left, float top, float width, float height) : base(left, top, width, height, null) {
        if (appearance == null) {
            throw new System.ArgumentNullException(StringTable.GetString(279692));
        }
        Properties.Set(StringTable.GetString(279680), new PdfName(StringTable.GetString(279704)));
        Appearance = appearance;
    }
    public LinkAnnotation(Action2 action, float left, float top, float width, float height) : base(left, top, width, height, null) {
        if (action == null) {
            throw new System.ArgumentNullException(StringTable.GetString(279701));
        }
        Properties.Set(StringTable.GetString(279788), new PdfName(StringTable.GetString(279780)));
        // The field ends up holding what action.CopyFor(Document) returns, not the argument
        // itself.
        Action = action;
    }
    public LinkAnnotation(Action3 appearance, System.Drawing.RectangleF bounds) : this(appearance, bounds.X, bounds.Y, bounds.Width, bounds.Height) {
    }
    public LinkAnnotation(Action2 action, System.Drawing.RectangleF bounds) : this(action, bounds.X, bounds.Y, bounds.Width, bounds.Height) {
    }
    /// <summary>
    /// Appearance is loaded before the action; both can end up set here, because loading bypasses
    /// the setters that clear each other.
    /// </summary>
    internal LinkAnnotation(PdfDictionary2 dictionary, PdfDocument3 document) : base(dictionary, document) {
        LoadAppearance();
        LoadAction();
    }
    internal override AnnotationBase CreateCopy(PdfDocument3 document, Page page) {
        if (Page == null) {
            SetDocument(document);
            AttachPage(page, true);
            return this;
        }
        // For a page-less annotation this instance is reused as is. Otherwise the copy starts from
        // exported properties plus two cloned entries. The point array is rewritten by
        // GeometryHelper.TransformArray from the current Page.Bounds to the target page.Bounds
        // rather than cloned.
        PdfDictionary2 copy = AnnotationSerializer.ExportProperties(Properties);
        PdfObject first = Properties[StringTable.GetString(279777)];
        if (first != null) {
            copy.Set(StringTable.GetString(279777), first.Clone());
        }
        PdfArray points = Properties[StringTable.GetString(279779)] as PdfArray;
        if (points != null) {
            System.Drawing.RectangleF bounds;
            if (Page == null) {
                bounds = default(System.Drawing.RectangleF);
            } else {
                bounds = Page.Bounds;
            }
            copy.Set(StringTable.GetString(279779), GeometryHelper.TransformArray(points, bounds, page.Bounds, Page == null));
        }
        PdfObject second = Properties[StringTable.GetString(279798)];
        if (second != null) {
            copy.Set(StringTable.GetString(279798), second.Clone());
        }
        LinkAnnotation result = new LinkAnnotation(copy, document);
        if (appearance != null) {
            result.Appearance = Appearance;
        }
        // This is applied after the appearance, and the Action setter clears Appearance, so when
        // both are held the copy keeps only the action. The action goes through CopyFor with the
        // copy's Document.
        if (action != null) {
            result.Action = action;
        }
        // Current Page with false first, then the target page with true, as in the caret copy.
        result.AttachPage(Page, false);
        result.AttachPage(page, true);
        return result;
    }
    /// <summary>
    /// Rebinds the held action as well; the appearance object is left as it is.
    /// </summary>
    internal override void SetDocument(PdfDocument3 document) {
        Document = document;
        if (action != null) {
            action.SetDocument(document);
        }
    }
    /// <summary>
    /// Empty: no appearance entry is rebuilt or removed for links.
    /// </summary>
    internal override void UpdateAppearance() {
    }
    /// <summary>
    /// Null clears both the field and the entry. Otherwise the object and its ToPdfObject form are
    /// stored, then Action = null clears the action through SetAction's null path. That path does
    /// not touch the appearance, so the two setters never loop.
    /// </summary>
    private void SetAppearance(Action3 value) {
        if (value == null) {
            appearance = null;
            Properties.Remove(StringTable.GetString(279793));
            return;
        }
        appearance = value;
        Properties.Set(StringTable.GetString(279793), appearance.ToPdfObject());
        Action = null;
    }
    /// <summary>
    /// Mirror of SetAppearance: it stores the CopyFor(Document) result, writes its dictionary, then
    /// clears Appearance through the null path.
    /// </summary>
    private void SetAction(Action2 value) {
        if (value == null) {
            action = null;
            Properties.Remove(StringTable.GetString(279758));
            return;
        }
        action = value.CopyFor(Document);
        Properties.Set(StringTable.GetString(279758), action.GetDictionary());
        Appearance = null;
    }
    private void LoadAppearance() {
        PdfObject value = Properties[StringTable.GetString(279752)];
        if (value == null) {
            return;
        }
        appearance = new Action3(value, Document);
    }
    private void LoadAction() {
        PdfDictionary2 value = Properties[StringTable.GetString(279749)] as PdfDictionary2;
        if (value == null) {
            return;
        }
        // A CacheException drops the unusable entry and leaves action null; any other exception
        // propagates to the constructor's caller.
        try {
            action = Action2.Create(value, Document);
        } catch (CacheException) {
            Properties.Remove(StringTable.GetString(279749));
        }
    }
}
