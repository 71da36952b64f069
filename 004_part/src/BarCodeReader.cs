/*
 * Models a line annotation on a page and the flat number list that holds its points. PointPath
 * treats a NumberArray as consecutive X,Y pairs. It converts between stored numbers and
 * page-relative coordinates through an optional PageInfo and raises Changed after edits.
 * LineAnnotation keeps its properties in the annotation dictionary bnku and creates its point
 * path, line styles and popup only on first use. After visual changes it calls
 * InvalidateAppearance. Annotation2 supplies the shared text, date, color and opacity properties.
 * AnnotationCopier copies a fixed set of entries when CopyToPage builds a copy of a line for
 * another page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;

/// <summary>
/// Point i lives in entries 2i and 2i+1 of _items, so Count is half the entry count with integer
/// division. With an odd number of entries, the indexer never reaches the last one.
/// </summary>
internal class PointPath
{
    /// <summary>
    /// Flat number array behind the points. The internal constructor passes in an existing array,
    /// and the other constructors create a new one.
    /// </summary>
    private readonly NumberArray _items;
    /// <summary>
    /// When set, the indexer converts coordinates against this box. When null, numbers pass through
    /// unchanged.
    /// </summary>
    private PageInfo _page;
    /// <summary>
    /// Delegate list behind the Changed event, updated without locks by the add and remove
    /// accessors.
    /// </summary>
    private ChangedHandler _changed;

    /// <summary>
    /// Gets the sum of coordinates on the page, measured in points.
    /// </summary>
    /// <param name="index">Index in a collection.</param>
    /// <returns>PointF class instance.</returns>
    public System.Drawing.PointF this[int index]
    {
        get
        {
            // The bound is checked against the pair count, so index must lie in [0, Count).
            if (index < 0 || index >= _items.Count / 2)
            {
                throw new IndexOutOfRangeException();
            }
            // An entry that is missing or is not a NumberObject reads as 0 instead of throwing.
            var baseX = _items[index * 2] as NumberObject;
            var baseY = _items[index * 2 + 1] as NumberObject;
            if (baseX == null)
            {
                baseX = new NumberObject(0d);
            }
            if (baseY == null)
            {
                baseY = new NumberObject(0d);
            }
            var x = (float)baseX.bahm();
            var y = (float)baseY.bahm();
            // Shifts X by the box's left edge and flips Y against its bottom: with Left 10 and
            // Bottom 800, stored (60, 700) reads as (50, 100).
            if (_page != null)
            {
                x = x - _page.bogy.Left;
                y = _page.bogy.Bottom - y;
            }
            return new System.Drawing.PointF(x, y);
        }
        set
        {
            if (index < 0 || index >= _items.Count / 2)
            {
                throw new IndexOutOfRangeException();
            }
            // Both pairs of calls use index * 2 because that is where this point's X entry starts;
            // Y is passed to bafp before X at the same position.
            _items.bafo(index * 2);
            _items.bafo(index * 2);
            var pdfPage = _page;
            if (pdfPage != null)
            {
                // Inverse of the getter's conversion: with Left 10 and Bottom 800, point (50, 100)
                // is stored as (60, 700). value is the setter's own copy of the struct, so
                // changing it here does not affect the caller.
                value.X = value.X + _page.bogy.Left;
                value.Y = _page.bogy.Bottom - value.Y;
            }
            _items.bafp(index * 2, new NumberObject(value.Y));
            _items.bafp(index * 2, new NumberObject(value.X));
            // Raised after every write through the indexer, which includes the writes made by
            // AddXY, AddPoint and SetPoint.
            if (_changed != null)
            {
                _changed(this);
            }
        }
    }

    /// <summary>
    /// Gets the number of items in the collection.
    /// </summary>
    public int Count { get { return _items.Count / 2; } }

    /// <summary>
    /// Gets collection.
    /// </summary>
    internal NumberArray Points => _items;

    /// <summary>
    /// Gets or sets a page the collection is associated with.
    /// </summary>
    internal PageInfo PageBox { get => _page; set => _page = value; }
    /// <summary>
    /// Occurs if the collection is changed.
    /// </summary>
    internal event ChangedHandler Changed
    {
        // Lock-free add: builds a combined delegate from a snapshot and publishes it only if
        // _changed still equals that snapshot. If another thread changed it meanwhile,
        // CompareExchange returns the newer value and the loop retries with it.
        add
        {
            var current = _changed;
            ChangedHandler previous;
            do
            {
                previous = current;
                var handler = (ChangedHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref _changed, handler, previous);
            }
            while (current != previous);
        }
        // Same compare-and-retry loop as add, using Delegate.Remove. Removing a handler that is
        // not in the list leaves the list as it was.
        remove
        {
            var current = _changed;
            ChangedHandler previous;
            do
            {
                previous = current;
                var handler = (ChangedHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref _changed, handler, previous);
            }
            while (current != previous);
        }
    }
    /// <summary>
    /// The default constructor.
    /// </summary>
    public PointPath()
    {
        // Empty path with no page box, so points are stored exactly as given until PageBox is set.
        _items = new NumberArray();
    }

    /// <summary>
    /// The constructor with a collection of points.
    /// </summary>
    /// <param name="points">The collection of points</param>
    public PointPath(System.Collections.Generic.IEnumerable<System.Drawing.PointF> points)
    {
        // Null input throws, and an empty sequence gives an empty path. Points are appended raw as
        // X then Y, with no page conversion and no Changed event.
        if (points == null)
        {
            throw new System.ArgumentNullException();
        }
        _items = new NumberArray();
        var enumerator = points.GetEnumerator();
        enumerator.Reset();
        while (enumerator.MoveNext())
        {
            var pointF = enumerator.Current;
            _items.bafn(new NumberObject(pointF.X));
            _items.bafn(new NumberObject(pointF.Y));
        }
    }
    /// <summary>
    /// Keeps the given array itself rather than building a new one, so indexer reads and writes act
    /// on that array and use page for conversion.
    /// </summary>
    internal PointPath(NumberArray items, PageInfo page)
    {
        _items = items;
        _page = page;
    }
    /// <summary>
    ///  Adds a point to the collection.
    /// </summary>
    /// <param name="x">X coordinate.</param>
    /// <param name="y">Y coordinate.</param>
    public void AddXY(float x, float y)
    {
        // Two placeholder zeros raise Count by one, so the indexer's range check accepts Count -
        // 1. The setter then writes the converted coordinates and raises Changed.
        _items.bafn(new NumberObject(0d));
        _items.bafn(new NumberObject(0d));
        this[Count - 1] = new System.Drawing.PointF(x, y);
    }

    /// <summary>
    /// Adds a point to the collection.
    /// </summary>
    /// <param name="point">Point coordinates.</param>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public void AddPoint(System.Drawing.PointF point)
    {
        // Same placeholder-then-set sequence as AddXY, so the point is converted through _page
        // when one is attached.
        _items.bafn(new NumberObject(0d));
        _items.bafn(new NumberObject(0d));
        this[Count - 1] = point;
    }

    /// <summary>
    /// Adds a collection of points.
    /// </summary>
    /// <param name="points">Collection.</param>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public void AddPoints(System.Collections.Generic.IEnumerable<System.Drawing.PointF> points)
    {
        // Null throws before any point is added; an empty sequence adds nothing and raises
        // nothing.
        if (points == null)
        {
            throw new System.ArgumentNullException();
        }
        var enumerator = points.GetEnumerator();
        System.Collections.Generic.IEnumerator<System.Drawing.PointF> enumerator2 = enumerator;
        enumerator2.Reset();
        while (enumerator2.MoveNext())
        {
            // Each point goes through AddPoint, so Changed is raised once per point rather than
            // once for the whole batch.
            AddPoint(enumerator2.Current);
        }
    }

    /// <summary>
    /// Removes the point at a specified index.
    /// </summary>
    /// <param name="index">Index.</param>
    public void RemoveAt(int index)
    {
        // Same pair-count bound as the indexer. Both calls use index * 2 because that is where the
        // pair's first entry sits.
        if (index < 0 || index >= _items.Count / 2)
        {
            throw new IndexOutOfRangeException();
        }
        _items.bafo(index * 2);
        _items.bafo(index * 2);
        // Raised only after a valid index has passed the check.
        if (_changed != null)
        {
            _changed(this);
        }
    }

    /// <summary>
    /// Replaces a point at a specified index.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="point">New point coordinates.</param>
    public void SetPoint(int index, System.Drawing.PointF point)
    {
        if (index < 0 || index >= _items.Count / 2)
        {
            throw new IndexOutOfRangeException();
        }
        // After the same pair-count check, two zeros are passed at index * 2. Then the indexer
        // setter writes the point with page conversion and raises Changed.
        _items.bafp(index * 2, new NumberObject(0d));
        _items.bafp(index * 2, new NumberObject(0d));
        this[index] = point;
    }

    /// <summary>
    /// Removes all points from the collection.
    /// </summary>
    public void Clear()
    {
        // Changed fires even when the path was already empty.
        var pdfArray = _items;
        pdfArray.baft();
        if (_changed != null)
        {
            _changed(this);
        }
    }
    /// <summary>
    /// Creates an array of PointF structures from all the points in the collection.
    /// </summary>
    /// <returns>Array of PointF structures.</returns>
    public PointF[] ToArray()
    {
        // Reads each point through the indexer, so the array holds page-relative values when _page
        // is set. CopyToPage relies on this to move points to another page.
        var array = new PointF[Count];
        for (var i = 0; i < array.Length; i++)
        {
            array[i] = this[i];
        }
        return array;
    }
}
/// <summary>
/// Reads and writes line entries in the dictionary bnku. _points, _lineProperties and _popup are
/// created on first use and reused after that.
/// </summary>
internal class LineAnnotation : Annotation2
{
    // Fields
    private LineStyleSet _lineProperties;
    private PopupAnnotation _popup;
    /// <summary>
    /// Set by the public constructor; otherwise null until InitPoints fills it from the dictionary.
    /// </summary>
    private PointPath _points;
    /// <summary>
    /// Gets annotation type.
    /// </summary>
    public override Bytescout.PDF.AnnotationType Type { get => Bytescout.PDF.AnnotationType.Line; }

    /// <summary>
    /// Gets or sets the line start point.
    /// </summary>
    /// <returns>new point coordinates.</returns>
    public System.Drawing.PointF StartPoint
    {
        get
        {
            // When the dictionary has no point array, InitPoints supplies two zero points, so this
            // returns (0, 0) instead of throwing.
            if (_points == null)
            {
                InitPoints();
            }
            return _points[0];
        }
        set
        {
            if (_points == null)
            {
                InitPoints();
            }
            _points.RemoveAt(0);
            _points.SetPoint(0, value);
            // Every setter that changes how the line is drawn ends with InvalidateAppearance.
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the line end point.
    /// </summary>
    /// <returns>new point coordinates.</returns>
    public System.Drawing.PointF EndPoint
    {
        get
        {
            if (_points == null)
            {
                InitPoints();
            }
            return _points[1];
        }
        set
        {
            if (_points == null)
            {
                InitPoints();
            }
            _points.RemoveAt(1);
            _points.AddPoint(value);
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the Color object that defines interior color.
    /// </summary>
    public ColorValue Border
    {
        get
        {
            // Returns null when the entry is absent; otherwise ObjectConverter.bbdg turns the
            // stored array into a color.
            if (bnku[StringLookup.bhtt("", 63044)] == null)
            {
                return null;
            }
            return ObjectConverter.bbdg(bnku[StringLookup.bhtt("", 63044)] as NumberArray);
        }
        set
        {
            var color = value;
            // A null color removes the entry instead of storing an empty value.
            if (color != null)
            {
                bnku.bagb(StringLookup.bhtt("", 63465), ObjectConverter.bbdh(value));
            }
            else
            {
                bnku.bage(StringLookup.bhtt("", 63465));
            }
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets an object that specifies the appearance of line captions.
    /// </summary>
    public PopupAnnotation Popup
    {
        get
        {
            // The popup is built once and cached. The change handler is attached only when it is
            // built, so this instance never subscribes twice. With no stored dictionary, a new
            // popup is made and its atbd() result is stored, so later reads from the dictionary
            // find it.
            if (_popup == null)
            {
                var popupDictionary = bnku[StringLookup.bhtt("", 58744)] as PdfDictionary;
                if (popupDictionary == null)
                {
                    _popup = new PopupAnnotation();
                    bnku.bagb(StringLookup.bhtt("", 58744), _popup.atbd());
                }
                else
                {
                    _popup = new PopupAnnotation(popupDictionary);
                }
                // Any later popup change removes the appearance entry through OnPopupChanged.
                _popup.bnld += new ChangeHandler(OnPopupChanged);
            }
            return _popup;
        }
    }

    /// <summary>
    /// Gets or sets the line ending style for the start end of the line.
    /// </summary>
    public Bytescout.PDF.LineEndingStyle StartLineEnding { get => LineProperties.bnny; set { LineProperties.bnny = value; InvalidateAppearance(); } }

    /// <summary>
    /// Gets or sets the line ending style for the end end of the line.
    /// </summary>
    public Bytescout.PDF.LineEndingStyle EndLineEnding { get => LineProperties.bnnz; set { LineProperties.bnnz = value; InvalidateAppearance(); } }

    /// <summary>
    /// Gets or sets the value indicating whether or not the line is a ruler line.
    /// </summary>
    public bool ShowCaption
    {
        get
        {
            // A missing entry, or one that is not a PdfBool, reads as false.
            var pdfBool = bnku[StringLookup.bhtt("", 62090)] as PdfBool;
            if (pdfBool == null)
            {
                return false;
            }
            return pdfBool.bafx();
        }
        set
        {
            bnku.bagb(StringLookup.bhtt("", 57871), new PdfBool(value));
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the object that representes the positioning of line captions.
    /// </summary>
    public Bytescout.PDF.LineCaptionType CaptionPosition
    {
        get
        {
            // A missing entry, or one that is not a PdfName, defaults to Inline.
            var pdfName = bnku[StringLookup.bhtt("", 59563)] as PdfName;
            if (pdfName == null)
            {
                return Bytescout.PDF.LineCaptionType.Inline;
            }
            return ParseCaptionPosition(pdfName.bahj());
        }
        set
        {
            // Stores the enum member's name as produced by ToString.
            bnku.bagb(StringLookup.bhtt("", 63226), new PdfName(value.ToString()));
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the gap point coordinates.
    /// </summary>
    /// <returns>new point coordinates.</returns>
    public PointF CaptionOffset
    {
        get
        {
            var pdfArray = bnku[StringLookup.bhtt("", 58905)] as NumberArray;
            if (pdfArray != null)
            {
                // Only an array of exactly two numbers is returned as a point, and it is returned
                // raw with no page conversion.
                if (pdfArray.Count == 2)
                {
                    var baseX = pdfArray[0] as NumberObject;
                    var baseY = pdfArray[1] as NumberObject;
                    if (baseX != null && baseY != null)
                    {
                        return new PointF((float)baseX.bahm(), (float)baseY.bahm());
                    }
                }
                // A malformed array is reset in place to [0, 0], so this getter can modify stored
                // data. An absent entry returns (0, 0) and writes nothing.
                pdfArray.baft();
                pdfArray.bafn(new NumberObject(0d));
                pdfArray.bafn(new NumberObject(0d));
                return new PointF(0f, 0f);
            }
            return new PointF(0f, 0f);
        }
        set
        {
            // Builds a fresh two-number array each time rather than editing an existing one, and
            // stores the values raw.
            var pdfArray = new NumberArray();
            pdfArray.bafn(new NumberObject(value.X));
            pdfArray.bafn(new NumberObject(value.Y));
            bnku.bagb(StringLookup.bhtt("", 59934), pdfArray);
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the length of leader lines.
    /// </summary>
    public float LeaderLength
    {
        get
        {
            // A missing or non-number entry reads as 0. The setter accepts any value, including
            // negative ones.
            var pdfNumber = bnku[StringLookup.bhtt("", 57438)] as NumberObject;
            if (pdfNumber == null)
            {
                return 0f;
            }
            return (float)pdfNumber.bahm();
        }
        set
        {
            bnku.bagb(StringLookup.bhtt("", 58274), new NumberObject(value));
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the length of leader line extensions. Minimum value = 0.
    /// </summary>
    public float LeaderExtension
    {
        get
        {
            var pdfNumber = bnku[StringLookup.bhtt("", 59816)] as NumberObject;
            if (pdfNumber == null)
            {
                return 0f;
            }
            return (float)pdfNumber.bahm();
        }
        set
        {
            // Negative values throw ArgumentException; 0 is allowed.
            if (value < 0f)
            {
                throw new System.ArgumentException();
            }
            bnku.bagb(StringLookup.bhtt("", 61186), new NumberObject(value));
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the lengths of leader lines offset. Minimum value = 0.
    /// </summary>
    public float LeaderOffset
    {
        get
        {
            var pdfNumber = bnku[StringLookup.bhtt("", 59627)] as NumberObject;
            if (pdfNumber == null)
            {
                return 0f;
            }
            return (float)pdfNumber.bahm();
        }
        set
        {
            // Same rule as LeaderExtension: negative values throw, and 0 is accepted.
            if (value < 0f)
            {
                throw new System.ArgumentException();
            }
            bnku.bagb(StringLookup.bhtt("", 58618), new NumberObject(value));
            InvalidateAppearance();
        }
    }

    // Properties
    internal LineStyleSet LineProperties
    {
        get
        {
            // Created once. When the dictionary lacks the array, a default LineStyleSet is made
            // and its bnoa is stored, so the dictionary holds it from then on.
            if (_lineProperties == null)
            {
                var lineEndings = bnku[StringLookup.bhtt("", 59398)] as NumberArray;
                if (lineEndings == null)
                {
                    _lineProperties = new LineStyleSet();
                    bnku.bagb(StringLookup.bhtt("", 59398), _lineProperties.bnoa);
                }
                else
                {
                    _lineProperties = new LineStyleSet(lineEndings);
                }
            }
            return _lineProperties;
        }
    }

    // Methods
    /// <summary>
    /// Creates a new instance of  Line with a specified start and end points.
    /// </summary>
    /// <param name="x1">The x-coordinate of the start point.</param>
    /// <param name="y1">The y-coordinate of the start point.</param>
    /// <param name="x2">The x-coordinate of the end point.</param>
    /// <param name="y2">The y-coordinate of the end point.</param>
    public LineAnnotation(float x1, float y1, float x2, float y2)
        : base((Page)null)
    {
        // The base receives no page, so the path has no box and the coordinates stay raw: (10,
        // 20)-(110, 20) is stored as exactly those four numbers. The path's array is then put in
        // the dictionary, and the color is set to black.
        bnku.bagb(StringLookup.bhtt("", 57549), new PdfName(StringLookup.bhtt("", 57844)));
        _points = new PointPath();
        _points.AddPoint(new System.Drawing.PointF(x1, y1));
        _points.AddPoint(new System.Drawing.PointF(x2, y2));
        bnku.bagb(StringLookup.bhtt("", 63008), _points.Points);
        Color = new RgbColor(0, 0, 0);
    }

    /// <summary>
    /// Creates a new instance of  Line with a specified start and end points.
    /// </summary>
    /// <param name="start">The coordinates of the start point.</param>
    /// <param name="end">The coordinates of the end point.</param>
    public LineAnnotation(PointF start, PointF end) : this(start.X, start.Y, end.X, end.Y)
    {
    }

    /// <summary>
    /// Wraps an existing dictionary. Points, line styles and popup are read later, on first use.
    /// </summary>
    internal LineAnnotation(PdfDictionary dictionary, Page page) : base(dictionary, page)
    {
    }
    /// <summary>
    /// Returns an annotation placed on page and pageInfo. Which one depends on whether this
    /// annotation already has page info in bnkv.
    /// </summary>
    internal override Annotation CopyToPage(Page page, PageInfo pageInfo)
    {
        // Branch taken when bnkv is set: builds a separate LineAnnotation from copied entries and
        // returns it instead of this.
        if (bnkv != null)
        {
            // Common entries go through AnnotationCopier. The nine line-specific keys below are
            // copied with bafr only when present in bnku.
            var dictionary = AppearanceBuilder.aszp(bnku);
            AnnotationCopier.CopyEntries(bnku, dictionary);
            var keys = new string[9] { StringLookup.bhtt("", 60228), StringLookup.bhtt("", 59890), StringLookup.bhtt("", 60104), StringLookup.bhtt("", 62721), StringLookup.bhtt("", 60064), StringLookup.bhtt("", 60162), StringLookup.bhtt("", 62612), StringLookup.bhtt("", 61577), StringLookup.bhtt("", 58697) };
            for (var i = 0; i < keys.Length; i++)
            {
                var pdfObject = bnku[keys[i]];
                if (pdfObject != null)
                {
                    dictionary.bagb(keys[i], pdfObject.bafr());
                }
            }
            // The rectangle is mapped from this page's box bnkv.bogy to the target box
            // pageInfo.bogy by ClipHelper.bayf.
            var rectangle = bnku[StringLookup.bhtt("", 63680)] as NumberArray;
            if (rectangle != null)
            {
                dictionary.bagb(StringLookup.bhtt("", 63680), ClipHelper.bayf(rectangle, bnkv.bogy, pageInfo.bogy, false));
            }
            // The popup dictionary is carried over through PopupAnnotation.atbe, and the
            // appearance dictionary through ObjectFactory.atbu.
            var popupDictionary = bnku[StringLookup.bhtt("", 58134)] as PdfDictionary;
            if (popupDictionary != null)
            {
                dictionary.bagb(StringLookup.bhtt("", 58134), PopupAnnotation.atbe(popupDictionary));
            }
            var appearanceDictionary = bnku[StringLookup.bhtt("", 61383)] as PdfDictionary;
            if (appearanceDictionary != null)
            {
                dictionary.bagb(StringLookup.bhtt("", 61383), ObjectFactory.atbu(appearanceDictionary));
            }
            var copy = new LineAnnotation(dictionary, page);
            // The copy is bound to the target page info before it is returned.
            copy.aszk(pageInfo, true);
            return copy;
        }
        // Otherwise this instance moves itself. The points are read before PageBox changes, then
        // cleared and re-added against pageInfo, so the same page-relative points are stored for
        // the new box. For example, (50, 100) read with no box becomes (60, 700) under Left 10 and
        // Bottom 800. Doing these steps in another order would convert the numbers with the wrong
        // box.
        if (_points == null)
        {
            InitPoints();
        }
        var pointFArray = _points.ToArray();
        SetPage(page);
        aszk(pageInfo, true);
        _points.Clear();
        _points.PageBox = pageInfo;
        _points.AddPoints(pointFArray);
        return this;
    }

    /// <summary>
    /// Only records the page in bnkw; page info and coordinates are left to aszk and the caller.
    /// </summary>
    internal override void SetPage(Page page)
    {
        bnkw = page;
    }

    /// <summary>
    /// Removes one dictionary entry. Setters that affect how the line looks call this, while Name,
    /// Subject, Title and the two dates in Annotation2 do not.
    /// </summary>
    internal override void InvalidateAppearance()
    {
        bnku.bage(StringLookup.bhtt("", 60356));
    }

    // Private methods
    private Bytescout.PDF.LineCaptionType ParseCaptionPosition(string name)
    {
        // Any name other than the two recognised ones, including null, maps to Inline.
        if (name == StringLookup.bhtt("", 60288))
        {
            return Bytescout.PDF.LineCaptionType.Inline;
        }
        if (name == StringLookup.bhtt("", 62980))
        {
            return Bytescout.PDF.LineCaptionType.Top;
        }
        return Bytescout.PDF.LineCaptionType.Inline;
    }

    /// <summary>
    /// Starts from an empty path and either replaces or fills it. An existing array with exactly
    /// two entries is wrapped with bnkv, so reads and writes use its box. An array of any other
    /// length is replaced in the dictionary by one holding two zero points. With no array, the two
    /// zero points stay only in memory.
    /// </summary>
    private void InitPoints()
    {
        _points = new PointPath();
        var pdfArray = bnku[StringLookup.bhtt("", 61572)] as NumberArray;
        if (pdfArray != null)
        {
            if (pdfArray.Count == 2)
            {
                _points = new PointPath(pdfArray, bnkv);
            }
            else
            {
                _points.AddPoint(new System.Drawing.PointF(0f, 0f));
                _points.AddPoint(new System.Drawing.PointF(0f, 0f));
                bnku.bagb(StringLookup.bhtt("", 61572), _points.Points);
            }
        }
        else
        {
            _points.AddPoint(new System.Drawing.PointF(0f, 0f));
            _points.AddPoint(new System.Drawing.PointF(0f, 0f));
        }
    }

    /// <summary>
    /// Matches the popup's change event signature and simply removes the appearance entry.
    /// </summary>
    private void OnPopupChanged(object sender)
    {
        InvalidateAppearance();
    }
}
/// <summary>
/// Common annotation properties stored in bnku. Each getter returns a default when its entry is
/// absent.
/// </summary>
internal abstract class Annotation2 : Annotation
{
    // Fields
    private AppearanceStream2 _appearance;

    // Properties
    /// <summary>
    /// Gets or sets the annotation color.
    /// </summary>
    public ColorValue Color
    {
        // Returns null when the entry is absent; otherwise ObjectConverter.bbdg turns the stored
        // array into a color.
        get
        {
            if (bnku[StringLookup.bhtt("", 63548)] == null)
            {
                return null;
            }
            return ObjectConverter.bbdg(bnku[StringLookup.bhtt("", 63548)] as NumberArray);
        }
        set
        {
            var color = value;
            // A null color removes the entry; both paths then call InvalidateAppearance.
            if (color != null)
            {
                bnku.bagb(StringLookup.bhtt("", 62637), ObjectConverter.bbdh(value));
            }
            else
            {
                bnku.bage(StringLookup.bhtt("", 62637));
            }
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the annotation contents.
    /// </summary>
    public string Contents
    {
        get
        {
            // A missing entry, or one that is not a PdfString, reads as an empty string.
            var pdfString = bnku[StringLookup.bhtt("", 62321)] as PdfString;
            if (pdfString != null)
            {
                return pdfString.bahy();
            }
            return "";
        }
        set
        {
            // Null and empty both remove the entry, so reading it back gives an empty string.
            if (string.IsNullOrEmpty(value))
            {
                bnku.bage(StringLookup.bhtt("", 63347));
            }
            else
            {
                bnku.bagb(StringLookup.bhtt("", 63347), new PdfString(value, false));
            }
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the date the annotation was last modified.
    /// </summary>
    public DateTime ModifiedDate
    {
        get
        {
            // An absent date reads as DateTime.Today, so the result depends on the current day
            // rather than being fixed.
            var pdfString = bnku[StringLookup.bhtt("", 62529)] as PdfString;
            if (pdfString == null)
            {
                return DateTime.Today;
            }
            return DateConverter.bbbu(pdfString.bahy());
        }
        set
        {
            // DateConverter.bbbv formats the date, and the text is stored as ASCII bytes.
            var value2 = DateConverter.bbbv(value);
            bnku.bagb(StringLookup.bhtt("", 61507), new PdfString(Encoding.ASCII.GetBytes(value2), false));
        }
    }

    /// <summary>
    /// gets or sets the annotation name.
    /// </summary>
    public string Name
    {
        get
        {
            var pdfString = bnku[StringLookup.bhtt("", 62250)] as PdfString;
            if (pdfString == null)
            {
                return "";
            }
            return pdfString.bahy();
        }
        set
        {
            // Null is stored as an empty string instead of removing the entry, unlike Contents,
            // Subject and Title.
            var text = value;
            if (text == null)
            {
                value = "";
            }
            bnku.bagb(StringLookup.bhtt("", 62441), new PdfString(value, false));
        }
    }

    /// <summary>
    /// Gets or sets the subject of the annotation.
    /// </summary>
    public string Subject
    {
        get
        {
            var pdfString = bnku[StringLookup.bhtt("", 58798)] as PdfString;
            if (pdfString != null)
            {
                return pdfString.bahy();
            }
            return "";
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                bnku.bage(StringLookup.bhtt("", 57462));
            }
            else
            {
                bnku.bagb(StringLookup.bhtt("", 57462), new PdfString(value, false));
            }
        }
    }

    /// <summary>
    /// Gets or sets the opacity value for annotation.
    /// </summary>
    public float Opacity
    {
        // Stored as a fraction and shown as a percent: a stored 0.5 reads as 50, and a missing
        // entry reads as 100.
        get
        {
            var pdfNumber = bnku[StringLookup.bhtt("", 61483)] as NumberObject;
            if (pdfNumber != null)
            {
                return (float)(pdfNumber.bahm() * 100.0);
            }
            return 100f;
        }
        set
        {
            // Accepts 0 to 100 inclusive and throws InvalidValueException outside that range;
            // setting 25 stores 0.25.
            if (value < 0f || value > 100f)
            {
                throw new InvalidValueException();
            }
            bnku.bagb(StringLookup.bhtt("", 61307), new NumberObject(value / 100f));
            InvalidateAppearance();
        }
    }

    /// <summary>
    /// Gets or sets the date associated with creation of the annotation.
    /// </summary>
    public DateTime CreationDate
    {
        get
        {
            var pdfString = bnku[StringLookup.bhtt("", 57790)] as PdfString;
            if (pdfString == null)
            {
                return DateTime.Today;
            }
            return DateConverter.bbbu(pdfString.bahy());
        }
        set
        {
            var value2 = DateConverter.bbbv(value);
            bnku.bagb(StringLookup.bhtt("", 62313), new PdfString(Encoding.ASCII.GetBytes(value2), false));
        }
    }

    /// <summary>
    /// Gets or sets the title of the annotation.
    /// </summary>
    public string Title
    {
        get
        {
            var pdfString = bnku[StringLookup.bhtt("", 61321)] as PdfString;
            if (pdfString != null)
            {
                return pdfString.bahy();
            }
            return "";
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                bnku.bage(StringLookup.bhtt("", 58145));
            }
            else
            {
                bnku.bagb(StringLookup.bhtt("", 58145), new PdfString(value, false));
            }
        }
    }

    /// <summary>
    /// Created only when the dictionary holds an appearance dictionary. Otherwise null is returned,
    /// and the lookup is repeated on the next read.
    /// </summary>
    internal AppearanceStream2 Appearance
    {
        get
        {
            if (_appearance == null)
            {
                var pdfDictionary = bnku[StringLookup.bhtt("", 61916)] as PdfDictionary;
                if (pdfDictionary != null)
                {
                    _appearance = new AppearanceStream2(pdfDictionary, bnkw);
                    // Bound to bnkv with false, while CopyToPage calls aszk with true.
                    _appearance.aszk(bnkv, false);
                }
            }
            return _appearance;
        }
    }

    /// <summary>
    /// Gets or sets the flags which determines the characteristics of the annotation.
    /// </summary>
    internal AnnotationFlags Visibility
    {
        // Combines two separate string entries into one AnnotationFlags value through
        // ObjectConverter.bbdq.
        get
        {
            return ObjectConverter.bbdq(bnku[StringLookup.bhtt("", 63000)] as PdfString, bnku[StringLookup.bhtt("", 62139)] as PdfString);
        }
        set
        {
            var pdfObject = ObjectConverter.bbdr(value);
            bnku.bagb(StringLookup.bhtt("", 60746), pdfObject);
            // None and Invisible write one fixed string, and every other flag value writes the
            // other.
            if (value == AnnotationFlags.None || value == AnnotationFlags.Invisible)
            {
                bnku.bagb(StringLookup.bhtt("", 59230), new PdfString(Encoding.ASCII.GetBytes(StringLookup.bhtt("", 59383)), false));
                return;
            }
            bnku.bagb(StringLookup.bhtt("", 59230), new PdfString(Encoding.ASCII.GetBytes(StringLookup.bhtt("", 59407)), false));
        }
    }

    // Methods
    internal Annotation2(Page page) : base(page)
    {
    }

    internal Annotation2(float left, float top, float width, float height, Page page) : base(left, top, width, height, page)
    {
    }

    internal Annotation2(PdfDictionary dictionary, Page page) : base(dictionary, page)
    {
    }
}
/// <summary>
/// Copies seven fixed keys from source to target using bafr and skips any key that source lacks. A
/// key present in source replaces the target's entry.
/// </summary>
internal static class AnnotationCopier
{
    // Methods
    internal static void CopyEntries(PdfDictionary source, PdfDictionary target)
    {
        var array = new string[7] { StringLookup.bhtt("", 60285), StringLookup.bhtt("", 59468), StringLookup.bhtt("", 57800), StringLookup.bhtt("", 57910), StringLookup.bhtt("", 58059), StringLookup.bhtt("", 62382), StringLookup.bhtt("", 61696) };
        var array2 = array;
        for (var i = 0; i < array2.Length; i++)
        {
            var pdfObject = source[array2[i]];
            if (pdfObject != null)
            {
                target.bagb(array2[i], pdfObject.bafr());
            }
        }
    }
}
