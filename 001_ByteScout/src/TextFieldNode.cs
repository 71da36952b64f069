/// <summary>
/// Wraps the dictionary of a GoToRemote-kind action holding a file, a page-based destination array
/// and a boolean flag. The public constructor writes, in order, the two fixed names, the flag, the
/// DocumentSource's PDF form and the destination. The internal constructor adopts a dictionary and
/// leaves the file to be loaded on the first Text read. Length reads the first element of the
/// destination array as an integer; its setter writes a fresh five-element array. Bind copies the
/// action into a new dictionary for another Context.
/// </summary>
internal class TextFieldNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    private DocumentStore file;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.GoToRemote;
        }
    }
    public string Text {
        get {
            // While the file entry is missing or is not a dictionary, each read retries LoadFile
            // and returns an empty string.
            if (file == null) {
                LoadFile();
            }
            if (file == null) {
                return "";
            }
            return file.FileName;
        }
    }
    public int Length {
        get {
            // Returns 0 when the entry is missing, is not an array, or has a non-number first
            // element. A stored 3.7 reads as 3, because the cast truncates.
            PdfArray destination = dictionary[ResourceStrings.DecodeString("", 59477)] as PdfArray;
            if (destination == null) {
                return 0;
            }
            PdfNumber page = destination[0] as PdfNumber;
            if (page != null) {
                return (int)page.GetValue();
            }
            return 0;
        }

        // The whole array is always replaced, so any other elements of a loaded destination are
        // lost. For value 2 the stored array is [2, a fixed name, null, null, null].
        set {
            PdfArray destination = new PdfArray();
            destination.Add(new PdfNumber(value));
            destination.Add(new PdfName(ResourceStrings.DecodeString("", 59250)));
            destination.Add(new PdfNull());
            destination.Add(new PdfNull());
            destination.Add(new PdfNull());
            dictionary.Set(ResourceStrings.DecodeString("", 59725), destination);
        }
    }
    public bool IsFlagged {
        get {
            // A missing or non-boolean entry reads as false.
            PdfBoolean flag = dictionary[ResourceStrings.DecodeString("", 62741)] as PdfBoolean;
            if (flag == null) {
                return false;
            }
            return flag.GetValue();
        }
        set {
            dictionary.Set(ResourceStrings.DecodeString("", 58100), new PdfBoolean(value));
        }
    }
    /// <summary>
    /// fileName is passed to DocumentSource as given, null included.
    /// </summary>
    public TextFieldNode(string fileName, int pageIndex, bool flagged) : base(null) {
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 61149), new PdfName(ResourceStrings.DecodeString("", 61189)));
        dictionary.Set(ResourceStrings.DecodeString("", 57661), new PdfName(ResourceStrings.DecodeString("", 61728)));
        IsFlagged = flagged;
        file = new DocumentSource(fileName);
        dictionary.Set(ResourceStrings.DecodeString("", 58655), file.ToPdfObject());
        Length = pageIndex;
    }
    internal TextFieldNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 61874), new PdfName(ResourceStrings.DecodeString("", 62496)));
        copy.Set(ResourceStrings.DecodeString("", 60736), new PdfName(ResourceStrings.DecodeString("", 59213)));
        // The sub-dictionary is stored by reference, so both nodes share it.
        PdfDictionary2 target = dictionary[ResourceStrings.DecodeString("", 58002)] as PdfDictionary2;
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 58002), target);
        }
        // These two entries are cloned only when present in the source.
        string[] keys = new string[] {
            ResourceStrings.DecodeString("", 60712), 
            ResourceStrings.DecodeString("", 63120)
        };
        for (int i = 0; i < keys.Length; i++) {
            PdfObject item = dictionary[keys[i]];

            if (item != null) {
                copy.Set(keys[i], item.Clone());
            }
        }
        TextFieldNode node = new TextFieldNode(copy, context);

        // Children are reused only when the source has a value under this key.
        if (dictionary[ResourceStrings.DecodeString("", 61299)] != null) {
            for (int i = 0; i < Children.Count; i++) {
                node.Children.Add(Children[i]);
            }
        }
        return node;
    }
    internal override PdfDictionary2 GetConfig() {
        return dictionary;
    }
    /// <summary>
    /// Leaves file null when the entry is missing or is not a dictionary.
    /// </summary>
    private void LoadFile() {
        PdfDictionary2 specification = dictionary[ResourceStrings.DecodeString("", 63612)] as PdfDictionary2;
        if (specification != null) {
            file = new DocumentStore(specification);
        }
    }
}
