/// <summary>
/// Wraps the dictionary of an ImportData-kind action whose only exposed data is a file name. The
/// public constructor builds a DocumentSource, stores its PDF form and caches it. Nodes built from
/// an existing dictionary start with no cached file; Text fills it from the file-specification
/// entry on first read. Bind moves the action to another Context, sharing one sub-dictionary and
/// reusing the children when a marker entry is present.
/// </summary>
internal class StringNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    private DocumentStore file;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.ImportData;
        }
    }
    public string Text {
        get {
            if (file == null) {
                LoadFile();
            }
            if (file == null) {
                return "";
            }
            return file.FileName;
        }
    }
    /// <summary>
    /// The two fixed name entries are written before the file entry, and a null name is turned into
    /// an empty string first.
    /// </summary>
    public StringNode(string fileName) : base(null) {
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 59215), new PdfName(ResourceStrings.DecodeString("", 60966)));
        dictionary.Set(ResourceStrings.DecodeString("", 57912), new PdfName(ResourceStrings.DecodeString("", 63189)));

        if (fileName == null) {
            fileName = "";
        }
        file = new DocumentSource(fileName);
        dictionary.Set(ResourceStrings.DecodeString("", 61697), file.ToPdfObject());
    }
    internal StringNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 58562), new PdfName(ResourceStrings.DecodeString("", 62707)));
        copy.Set(ResourceStrings.DecodeString("", 62019), new PdfName(ResourceStrings.DecodeString("", 61618)));
        // This dictionary, shared by reference, is the only source entry carried into the copy
        // besides the fixed names.
        PdfDictionary2 target = dictionary[ResourceStrings.DecodeString("", 60058)] as PdfDictionary2;
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 60058), target);
        }
        // The new node has no cached file, so Text reads it lazily from the copied dictionary.
        StringNode node = new StringNode(copy, context);

        if (dictionary[ResourceStrings.DecodeString("", 60753)] != null) {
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
    /// Leaves file null when the entry is missing or is not a dictionary; Text then returns an
    /// empty string.
    /// </summary>
    private void LoadFile() {
        PdfDictionary2 specification = dictionary[ResourceStrings.DecodeString("", 58560)] as PdfDictionary2;
        if (specification != null) {
            file = new DocumentStore(specification);
        }
    }
}
