/// <summary>
/// Adapts a DocumentCatalog to the PdfDocument3 interface and answers every call from it. Page
/// lookups go through catalog.OptionalContent, named containers through the name tree, and
/// annotation and font registration through catalog.Resources. It keeps no state beyond the catalog
/// reference.
/// </summary>
internal class ItemView : PdfDocument3 {
    private readonly DocumentCatalog catalog;

    internal ItemView(DocumentCatalog a) {
        catalog = a;
    }

    public Page GetPage(PdfDictionary2 a) {
        return catalog.OptionalContent.FindPage(a);
    }

    public Page GetPage(int a) {
        // Indexes that are negative or at least Count return null instead of reaching the indexer.
        if (a < catalog.OptionalContent.Count && a >= 0) {
            return catalog.OptionalContent[a];
        }
        return null;
    }

    public int Count {
        get {
            return catalog.OptionalContent.Count;
        }
    }

    /// <summary>
    /// A name-tree hit may be an array, which is returned as is, or a dictionary whose array sits
    /// under one key. Any other object, or a miss, gives null.
    /// </summary>
    public PdfArray FindContainer(string a) {
        PdfObject node = catalog.Names.Tree.Find(a);
        if (node == null) {
            return null;
        }
        if (node is PdfArray) {
            return node as PdfArray;
        }
        if (node is PdfDictionary2) {
            return (node as PdfDictionary2)[StringTable.Get(244975)] as PdfArray;
        }
        return null;
    }

    public bool IsReady() {
        return catalog != null && catalog.IsModified;
    }

    public void Register(Annotation3 data) {
        catalog.Resources.Attach(data);
    }

    public void Unregister(Annotation3 data) {
        catalog.Resources.Detach(((AnnotationBase)data).Properties);
    }

    /// <summary>
    /// SetValue registers the font's underlying object in the font context and returns the string
    /// used as its resource name; LookupNode goes from that name back to the dictionary.
    /// </summary>
    public string ResolveName(PdfFont2 data) {
        return catalog.Resources.Catalog.SetValue(ContextKey.Font, data.Resource.GetObject());
    }

    public PdfDictionary2 LookupNode(string obj) {
        return catalog.Resources.Catalog.GetValue(obj, ContextKey.Font) as PdfDictionary2;
    }

    public PdfString GetRootData() {
        return catalog.Resources.Payload;
    }
}
