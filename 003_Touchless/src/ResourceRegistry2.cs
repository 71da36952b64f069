/// <summary>
/// Manages one resource dictionary. It loads an ExportProfile stored under one key on first use,
/// exposes a string payload, and adds or removes annotation property dictionaries. Ordinary
/// annotations are appended to an array in the root, while LinkAnnotation2 instances are grouped
/// under a shared parent dictionary that is found or created by name. Detach walks back up through
/// that parent, and once the parent's array is empty it removes the parent by the same rule.
/// </summary>
internal class ResourceRegistry2 {
    private readonly PdfDictionary2 root;
    private ExportProfile catalog;

    /// <summary>
    /// The first access loads or creates the profile, and later accesses reuse the cached instance.
    /// </summary>
    internal ExportProfile Catalog {
        get {
            if (catalog == null) {
                LoadCatalog();
            }
            return catalog;
        }
    }

    internal PdfString Payload {
        get {
            return root[StringTable.Get(244815)] as PdfString;
        }
    }

    internal ResourceRegistry2() {
        root = new PdfDictionary2();
    }

    internal ResourceRegistry2(PdfDictionary2 a) {
        root = a;
    }

    /// <summary>
    /// The array is created on first use so that the append below always has a target.
    /// </summary>
    internal void Attach(Annotation3 a) {
        PdfArray b = root[StringTable.Get(244810)] as PdfArray;
        if (b == null) {
            root.Set(StringTable.Get(244810), new PdfArray());
        }
        if (a is LinkAnnotation2) {
            AttachRadioButton(a);
            return;
        }
        ((PdfArray)root[StringTable.Get(244810)]).Add(((AnnotationBase)a).Properties);
    }

    /// <summary>
    /// When the dictionary has a parent holding an array under a known key, only the first entry
    /// that is the same instance is removed from that array, and an emptied parent is then detached
    /// recursively. Dictionaries without such a parent are removed from a root array instead.
    /// </summary>
    internal void Detach(PdfDictionary2 a) {
        PdfDictionary2 b = a[StringTable.Get(244801)] as PdfDictionary2;
        if (b != null) {
            PdfArray d = b[StringTable.Get(244824)] as PdfArray;
            if (d != null) {
                for (int e = 0; e < d.Count; e++) {
                    if (ReferenceEquals(d[e], a)) {
                        d.RemoveAt(e);
                        break;
                    }
                }
                if (d.Count == 0) {
                    Detach(b);
                }
                return;
            }
        }
        PdfArray c = root[StringTable.Get(244821)] as PdfArray;
        for (int f = 0; f < c.Count; f++) {
            if (ReferenceEquals(c[f], a)) {
                c.RemoveAt(f);
                return;
            }
        }
    }

    internal PdfDictionary2 GetRoot() {
        return root;
    }

    /// <summary>
    /// An existing subdictionary is wrapped as it is. Otherwise a new profile is made and its Root
    /// is stored back in the root, so later loads and writes see it.
    /// </summary>
    private void LoadCatalog() {
        PdfDictionary2 a = root[StringTable.Get(245164)] as PdfDictionary2;
        if (a != null) {
            catalog = new ExportProfile(a, false);
            return;
        }
        catalog = new ExportProfile(false);
        root.Set(StringTable.Get(245164), catalog.Root);
    }

    /// <summary>
    /// A checked button sets two group entries to its export value as a name, so the last checked
    /// button attached wins. The widget's properties then join the group's array, point back to the
    /// group and lose one key.
    /// </summary>
    private void AttachRadioButton(Annotation3 a) {
        PdfDictionary2 b = FindRadioGroup(a.Name);
        if (b == null) {
            b = CreateRadioGroup(a.Name);
        }
        PdfArray c = b[StringTable.Get(245167)] as PdfArray;
        if (c == null) {
            c = new PdfArray();
            b.Set(StringTable.Get(245167), c);
        }
        LinkAnnotation2 link = a as LinkAnnotation2;
        if (link != null && link.IsChecked) {
            b.Set(StringTable.Get(245156), new PdfName(link.ExportValue));
            b.Set(StringTable.Get(245158), new PdfName(link.ExportValue));
        }
        c.Add(((AnnotationBase)a).Properties);
        ((AnnotationBase)a).Properties.Set(StringTable.Get(245153), b);
        ((AnnotationBase)a).Properties.Remove(StringTable.Get(245176));
    }

    /// <summary>
    /// The group gets a fixed type name, the flags value 49152, two entries holding the same name,
    /// an empty array and the group name as text, and is then appended to a root array.
    /// </summary>
    private PdfDictionary2 CreateRadioGroup(string a) {
        PdfDictionary2 b = new PdfDictionary2();
        b.Set(StringTable.Get(245178), new PdfName(StringTable.Get(245173)));
        b.Set(StringTable.Get(245169), new PdfNumber(49152d));
        b.Set(StringTable.Get(245132), new PdfName(StringTable.Get(245134)));
        b.Set(StringTable.Get(245130), new PdfName(StringTable.Get(245134)));
        b.Set(StringTable.Get(245125), new PdfArray());
        b.Set(StringTable.Get(245122), new PdfString(a, false));
        (root[StringTable.Get(245148)] as PdfArray).Add(b);
        return b;
    }

    /// <summary>
    /// A candidate must carry a name, a number and a string, with the name equal to a fixed value
    /// and the string equal to the group name. Bit 15 of the number must also be set: 49152 shifted
    /// right by 15 gives 1, which is odd, so it matches, while 16384 gives 0 and does not.
    /// </summary>
    private PdfDictionary2 FindRadioGroup(string a) {
        PdfArray b = root[StringTable.Get(245147)] as PdfArray;
        for (int c = 0; c < b.Count; c++) {
            PdfDictionary2 d = b[c] as PdfDictionary2;
            if (d == null) {
                continue;
            }
            PdfName e = d[StringTable.Get(245138)] as PdfName;
            PdfNumber f = d[StringTable.Get(245229)] as PdfNumber;
            PdfString g = d[StringTable.Get(245224)] as PdfString;
            if (e == null || f == null || g == null || e.GetValue() != StringTable.Get(245226) || g.GetText() != a) {
                continue;
            }
            if (((uint)f.GetValue() >> 15) % 2u != 0u) {
                return d;
            }
        }
        return null;
    }
}
