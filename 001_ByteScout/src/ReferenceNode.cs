/// <summary>
/// Wraps the dictionary of a GoTo-kind action and keeps a LabelPlacement in step with one of its
/// entries. Assigning Value writes the placement's GetCommands result into the dictionary and
/// caches the object. The internal constructor does the reverse: it builds a LabelPlacement from
/// the stored entry using the node's Context. Bind gives the new node the same placement object,
/// written again into the fresh dictionary.
/// </summary>
internal class ReferenceNode : ActionBase {
    /// <summary>
    /// Cached placement. It stays null when a loaded dictionary has no entry for it.
    /// </summary>
    private LabelPlacement placement;
    private readonly PdfDictionary2 dictionary;
    public LabelPlacement Value {
        get {
            return placement;
        }
        set {
            SetPlacement(value);
        }
    }
    public override ActionKind2 Kind {
        get {
            return ActionKind2.GoTo;
        }
    }
    /// <summary>
    /// A null destination throws ArgumentNullException before the dictionary is built; the Value
    /// setter then fills the entry.
    /// </summary>
    public ReferenceNode(LabelPlacement destination) : base(null) {
        if (destination == null) {
            throw new System.ArgumentNullException();
        }
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 58978), new PdfName(ResourceStrings.DecodeString("", 59751)));
        dictionary.Set(ResourceStrings.DecodeString("", 63403), new PdfName(ResourceStrings.DecodeString("", 58716)));
        Value = destination;
    }
    internal ReferenceNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
        // This runs after base(context), so the Context used to build the placement is the one
        // passed in.
        LoadPlacement();
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 59210), new PdfName(ResourceStrings.DecodeString("", 62604)));
        copy.Set(ResourceStrings.DecodeString("", 63189), new PdfName(ResourceStrings.DecodeString("", 58102)));
        ReferenceNode node = new ReferenceNode(copy, context);
        // When the source has no placement, the copy gets no entry for it and its Value stays
        // null.
        if (Value != null) {
            node.Value = Value;
        }
        if (dictionary[ResourceStrings.DecodeString("", 59136)] != null) {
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
    /// A null destination throws NullReferenceException. The dictionary is written before the
    /// cache, so if GetCommands throws, placement keeps its previous value.
    /// </summary>
    private void SetPlacement(LabelPlacement destination) {
        if (destination == null) {
            throw new System.NullReferenceException();
        }
        dictionary.Set(ResourceStrings.DecodeString("", 58147), destination.GetCommands());
        placement = destination;
    }
    private void LoadPlacement() {
        PdfObject destination = dictionary[ResourceStrings.DecodeString("", 62269)];
        if (destination == null) {
            return;
        }
        placement = new LabelPlacement(destination, Context);
    }
}
