/// <summary>
/// Wraps the dictionary of a Launch-kind action that names a file and carries one boolean flag. The
/// public constructor builds a DocumentSource from the file name, stores its PDF form and caches
/// it. Nodes built from an existing dictionary start with no cached file. For those, Text builds a
/// DocumentStore from the file-specification dictionary on first read. Bind copies the action into
/// a new dictionary for another Context, sharing one sub-dictionary and cloning four entries when
/// present.
/// </summary>
internal class FlaggedTextNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    /// <summary>
    /// Cached file object. It stays null until the public constructor sets it or LoadFile succeeds.
    /// </summary>
    private DocumentStore file;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.Launch;
        }
    }
    public string Text {
        get {
            // While the entry is missing or is not a dictionary, LoadFile runs again on every read
            // and an empty string is returned.
            if (file == null) {
                LoadFile();
            }
            if (file == null) {
                return "";
            }
            return file.FileName;
        }
    }
    public bool IsEnabled {
        get {
            // A missing or non-boolean entry reads as false.
            PdfBoolean flag = dictionary[ResourceStrings.DecodeString("", 60972)] as PdfBoolean;
            if (flag == null) {
                return false;
            }
            return flag.GetValue();
        }
        set {
            dictionary.Set(ResourceStrings.DecodeString("", 60042), new PdfBoolean(value));
        }
    }
    public FlaggedTextNode(string fileName) : base(null) {
        // A null file name is replaced by an empty string before it reaches DocumentSource.
        if (fileName == null) {
            fileName = "";
        }
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 59920), new PdfName(ResourceStrings.DecodeString("", 61641)));
        dictionary.Set(ResourceStrings.DecodeString("", 60709), new PdfName(ResourceStrings.DecodeString("", 63204)));
        file = new DocumentSource(fileName);
        dictionary.Set(ResourceStrings.DecodeString("", 58946), file.ToPdfObject());
    }
    internal FlaggedTextNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 58723), new PdfName(ResourceStrings.DecodeString("", 58696)));
        copy.Set(ResourceStrings.DecodeString("", 61520), new PdfName(ResourceStrings.DecodeString("", 59237)));
        // The sub-dictionary is shared by reference; a value of another type under this key is not
        // copied.
        PdfDictionary2 target = dictionary[ResourceStrings.DecodeString("", 60265)] as PdfDictionary2;
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 60265), target);
        }
        string[] keys = new string[] {
            ResourceStrings.DecodeString("", 59996), 
            ResourceStrings.DecodeString("", 62194), 
            ResourceStrings.DecodeString("", 61519), 
            ResourceStrings.DecodeString("", 57554)
        };
        for (int i = 0; i < keys.Length; i++) {
            PdfObject item = dictionary[keys[i]];

            if (item != null) {
                copy.Set(keys[i], item.Clone());
            }
        }
        // The new node has no cached file, so its Text is loaded lazily from its own dictionary.
        FlaggedTextNode node = new FlaggedTextNode(copy, context);

        if (dictionary[ResourceStrings.DecodeString("", 58801)] != null) {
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
    /// Leaves file null when the entry is missing or is not a dictionary; Text treats that as no
    /// file.
    /// </summary>
    private void LoadFile() {
        PdfDictionary2 specification = dictionary[ResourceStrings.DecodeString("", 57437)] as PdfDictionary2;
        if (specification != null) {
            file = new DocumentStore(specification);
        }
    }
}
