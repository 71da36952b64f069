/// <summary>
/// Wraps a map-level PDF dictionary and exposes its sub-entries as lazily created objects. Each
/// property getter checks a cached field and, on first use, calls a Load method that wraps the
/// existing entry or, for most parts, creates a new object and stores its dictionary back under the
/// key. A shared NodeAccessor, created in each constructor with this instance, is handed to the
/// wrappers that need it and bound into renderer and style values when they are assigned. The five
/// style properties share LoadStyleEntry, SetStyleEntry and AssignStyle, which route a key to one
/// of the cached style fields.
/// </summary>
internal class MapDocument
{
    private readonly PdfDictionary2 dictionary;

    private readonly NodeAccessor accessor;

    private StyleHolder styles;

    private PageCollection features;

    private PrintOptions labels;

    private PageLabelCollection zoom;

    private OutlineList legend;

    private ConfigStore theme;

    private ShapeDocument settings;

    private ActionBase renderer;

    private EncodedTextNode pointStyle;

    private EncodedTextNode lineStyle;

    private EncodedTextNode polygonStyle;

    private EncodedTextNode labelStyle;

    private EncodedTextNode textStyle;

    public PageCollection Features
    {
        get
        {
            if (features == null)
            {
                LoadFeatures();
            }
            return features;
        }
    }

    public ShapeDocument Settings
    {
        get
        {
            if (settings == null)
            {
                // Settings uses the same load-or-create pattern inline: an existing dictionary
                // entry is wrapped; otherwise a new ShapeDocument is made and its store is written
                // under the key so the document holds it.
                PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 60282)] as PdfDictionary2;
                if (entry != null)
                {
                    settings = new ShapeDocument(entry);
                }
                else
                {
                    settings = new ShapeDocument();
                    dictionary.Set(ResourceStrings.DecodeString("", 60282), settings.GetStore());
                }
            }
            return settings;
        }
    }

    public PrintOptions Labels
    {
        get
        {
            if (labels == null)
            {
                LoadLabels();
            }
            return labels;
        }
    }

    public OutlineList Legend
    {
        get
        {
            if (legend == null)
            {
                LoadLegend();
            }
            return legend;
        }
    }

    internal PageLabelCollection Zoom
    {
        get
        {
            if (zoom == null)
            {
                LoadZoom();
            }
            return zoom;
        }
    }

    public Spacing Projection
    {
        get
        {
            // Projection and ViewExtent are not cached: each get converts the current name entry
            // through AnnotationConverters, and each set writes a converted name back.
            return AnnotationConverters.NameToSpacing(dictionary[ResourceStrings.DecodeString("", 61947)] as PdfName);
        }
        set
        {
            dictionary.Set(ResourceStrings.DecodeString("", 61828), AnnotationConverters.SpacingToName(value));
        }
    }

    public Weight3 ViewExtent
    {
        get
        {
            return AnnotationConverters.NameToWeight(dictionary[ResourceStrings.DecodeString("", 62340)] as PdfName);
        }
        set
        {
            dictionary.Set(ResourceStrings.DecodeString("", 63629), AnnotationConverters.WeightToName(value));
        }
    }

    public ActionBase Renderer
    {
        get
        {
            if (renderer == null)
            {
                // LoadRenderer leaves renderer null when the entry is absent or is neither a
                // dictionary nor an array, so in that case this getter returns null and retries
                // the load on every call.
                LoadRenderer();
            }
            return renderer;
        }
        set
        {
            if (value == null)
            {
                // Assigning null clears both the cached renderer and the dictionary entry, so the
                // two stay consistent.
                renderer = null;
                dictionary.Remove(ResourceStrings.DecodeString("", 60532));
                return;
            }
            // The value is first bound to this document's accessor; the bound result, not the
            // object passed in, is cached and its config is stored.
            renderer = value.Bind(accessor);
            dictionary.Set(ResourceStrings.DecodeString("", 60532), renderer.GetConfig());
        }
    }

    public EncodedTextNode PointStyle
    {
        get
        {
            if (pointStyle == null)
            {
                // If the style sub-dictionary or this entry is missing, LoadStyleEntry assigns
                // nothing, so the getter returns null and tries again on the next call.
                LoadStyleEntry(ResourceStrings.DecodeString("", 61988));
            }
            return pointStyle;
        }
        set
        {
            SetStyleEntry(value, ResourceStrings.DecodeString("", 59561));
        }
    }

    public EncodedTextNode LineStyle
    {
        get
        {
            if (lineStyle == null)
            {
                LoadStyleEntry(ResourceStrings.DecodeString("", 59337));
            }
            return lineStyle;
        }
        set
        {
            SetStyleEntry(value, ResourceStrings.DecodeString("", 60965));
        }
    }

    public EncodedTextNode PolygonStyle
    {
        get
        {
            if (polygonStyle == null)
            {
                LoadStyleEntry(ResourceStrings.DecodeString("", 61599));
            }
            return polygonStyle;
        }
        set
        {
            SetStyleEntry(value, ResourceStrings.DecodeString("", 60709));
        }
    }

    public EncodedTextNode LabelStyle
    {
        get
        {
            if (labelStyle == null)
            {
                LoadStyleEntry(ResourceStrings.DecodeString("", 60541));
            }
            return labelStyle;
        }
        set
        {
            SetStyleEntry(value, ResourceStrings.DecodeString("", 60538));
        }
    }

    public EncodedTextNode TextStyle
    {
        get
        {
            if (textStyle == null)
            {
                LoadStyleEntry(ResourceStrings.DecodeString("", 62192));
            }
            return textStyle;
        }
        set
        {
            SetStyleEntry(value, ResourceStrings.DecodeString("", 57919));
        }
    }

    internal StyleHolder Styles
    {
        get
        {
            if (styles == null)
            {
                LoadStyles();
            }
            return styles;
        }
    }

    internal ConfigStore Theme
    {
        get
        {
            if (theme == null)
            {
                LoadTheme();
            }
            return theme;
        }
    }

    internal PdfStream FindSymbol(out PdfArray parameters)
    {
        parameters = null;
        // Reading Theme runs LoadTheme on first use, which fills the field that is read directly
        // below.
        if (Theme == null)
        {
            return null;
        }
        PdfArray entries = theme.GetRoot()[ResourceStrings.DecodeString("", 61836)] as PdfArray;
        if (entries == null)
        {
            return null;
        }
        // Scans the entries in order and returns the first stream found; an entry is skipped
        // unless it is a dictionary, one of its values has text equal to a fixed decoded string,
        // and a nested entry is present.
        for (int i = 0; i < entries.Count; i++)
        {
            PdfDictionary2 entry = entries[i] as PdfDictionary2;
            if (entry == null || entry[ResourceStrings.DecodeString("", 61362)] == null || entry[ResourceStrings.DecodeString("", 61362)].ToString() != ResourceStrings.DecodeString("", 58814) || entry[ResourceStrings.DecodeString("", 62740)] == null)
            {
                continue;
            }
            // Each qualifying entry that has this value overwrites parameters, even when that
            // entry yields no stream, so after a null return parameters may still hold the last
            // array seen.
            if (entry[ResourceStrings.DecodeString("", 60727)] != null)
            {
                parameters = entry[ResourceStrings.DecodeString("", 60727)] as PdfArray;
            }
            PdfDictionary2 inner = entry[ResourceStrings.DecodeString("", 62740)] as PdfDictionary2;
            if (inner[ResourceStrings.DecodeString("", 63004)] != null && inner[ResourceStrings.DecodeString("", 63004)] is PdfStream)
            {
                return inner[ResourceStrings.DecodeString("", 63004)] as PdfStream;
            }
        }
        return null;
    }

    internal MapDocument()
    {
        dictionary = new PdfDictionary2();
        // A new map dictionary gets only this name entry; the lazy loaders add each sub-dictionary
        // later, when it is first requested.
        dictionary.Set(ResourceStrings.DecodeString("", 59372), new PdfName(ResourceStrings.DecodeString("", 59955)));
        accessor = new NodeAccessor(this);
    }

    internal MapDocument(PdfDictionary2 source)
    {
        if (source == null)
        {
            // A null source is rejected up front, so the lazy loaders never index into a missing
            // dictionary.
            throw new StreamException();
        }
        dictionary = source;
        accessor = new NodeAccessor(this);
    }

    internal PdfDictionary2 GetPropertyBag()
    {
        return dictionary;
    }

    internal void SetZoom(int index)
    {
        if (zoom != null)
        {
            // Only a zoom collection that is already loaded is updated; nothing is created or
            // loaded here.
            zoom.RemoveAndRenumber(index);
        }
    }

    private void LoadFeatures()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 60709)] as PdfDictionary2;
        if (entry != null)
        {
            features = new PageCollection(entry, accessor);
            return;
        }
        // The new collection's properties are stored under the same key that was read, so the
        // document now contains them and later reads find them.
        features = new PageCollection(accessor);
        dictionary.Set(ResourceStrings.DecodeString("", 60709), features.GetProperties());
    }

    private void LoadLabels()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 63603)] as PdfDictionary2;
        if (entry != null)
        {
            labels = new PrintOptions(entry);
            return;
        }
        labels = new PrintOptions();
        dictionary.Set(ResourceStrings.DecodeString("", 63603), labels.GetSettings());
    }

    private void LoadLegend()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 63454)] as PdfDictionary2;
        if (entry != null)
        {
            legend = new OutlineList(entry, accessor);
            return;
        }
        legend = new OutlineList(accessor);
        dictionary.Set(ResourceStrings.DecodeString("", 63454), legend.GetStore());
    }

    private void LoadZoom()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 61718)] as PdfDictionary2;
        if (entry != null)
        {
            zoom = new PageLabelCollection(entry);
            return;
        }
        zoom = new PageLabelCollection();
        dictionary.Set(ResourceStrings.DecodeString("", 61718), zoom.GetTree());
    }

    private void LoadStyles()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 62377)] as PdfDictionary2;
        if (entry == null)
        {
            // Unlike the other loaders, a missing entry yields a new StyleHolder that is not
            // stored in the dictionary, so its contents do not become part of the document.
            styles = new StyleHolder();
            return;
        }
        styles = new StyleHolder(entry);
    }

    private void LoadTheme()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 57466)] as PdfDictionary2;
        if (entry == null)
        {
            theme = new ConfigStore();
            dictionary.Set(ResourceStrings.DecodeString("", 57466), theme.GetRoot());
            return;
        }
        theme = new ConfigStore(entry);
    }

    private void LoadRenderer()
    {
        PdfObject entry = dictionary[ResourceStrings.DecodeString("", 58547)];
        // A dictionary entry becomes an action through ActionBase.Create; an array entry is
        // wrapped as a reference node and then written back in its converted form, replacing the
        // array.
        PdfDictionary2 action = entry as PdfDictionary2;
        if (action != null)
        {
            renderer = ActionBase.Create(action, accessor);
            return;
        }
        if (entry is PdfArray)
        {
            ReferenceNode node = new ReferenceNode(new LabelPlacement(entry, accessor));
            // The node's context is set to the shared accessor before GetConfig is called for the
            // write-back.
            node.Context = accessor;
            renderer = node;
            dictionary.Set(ResourceStrings.DecodeString("", 58547), renderer.GetConfig());
        }
    }

    private void LoadStyleEntry(string key)
    {
        // Styles live in one sub-dictionary keyed by style name; a missing sub-dictionary or a
        // non-dictionary entry leaves the cached field unchanged.
        PdfDictionary2 entries = dictionary[ResourceStrings.DecodeString("", 59347)] as PdfDictionary2;
        if (entries == null)
        {
            return;
        }
        PdfDictionary2 entry = entries[key] as PdfDictionary2;
        if (entry != null)
        {
            AssignStyle(new EncodedTextNode(entry, accessor), key);
        }
    }

    private void SetStyleEntry(EncodedTextNode value, string key)
    {
        if (value == null)
        {
            AssignStyle(null, key);
            // Clearing a style removes its key and drops the whole sub-dictionary once it is
            // empty, so no empty container is left behind.
            PdfDictionary2 entries = dictionary[ResourceStrings.DecodeString("", 61577)] as PdfDictionary2;
            if (entries == null)
            {
                return;
            }
            entries.Remove(key);
            if (entries.Count == 0)
            {
                dictionary.Remove(ResourceStrings.DecodeString("", 61577));
            }
            return;
        }
        // The value is bound to the accessor and the bound node is cached; the cast requires Bind
        // to return an EncodedTextNode, and any other result throws InvalidCastException.
        EncodedTextNode node = (EncodedTextNode)value.Bind(accessor);
        AssignStyle(node, key);
        // The sub-dictionary is created, replacing any non-dictionary value under its key, before
        // the style's config is stored in it.
        if (!(dictionary[ResourceStrings.DecodeString("", 61577)] is PdfDictionary2))
        {
            dictionary.Set(ResourceStrings.DecodeString("", 61577), new PdfDictionary2());
        }
        (dictionary[ResourceStrings.DecodeString("", 61577)] as PdfDictionary2).Set(key, node.GetConfig());
    }

    private void AssignStyle(EncodedTextNode node, string key)
    {
        // Compares key against five decoded names in turn; a key that matches none of them leaves
        // every cached field unchanged.
        if (key == ResourceStrings.DecodeString("", 58949))
        {
            pointStyle = node;
        }
        else if (key == ResourceStrings.DecodeString("", 60865))
        {
            lineStyle = node;
        }
        else if (key == ResourceStrings.DecodeString("", 61839))
        {
            polygonStyle = node;
        }
        else if (key == ResourceStrings.DecodeString("", 58123))
        {
            labelStyle = node;
        }
        else if (key == ResourceStrings.DecodeString("", 62450))
        {
            textStyle = node;
        }
    }
}
