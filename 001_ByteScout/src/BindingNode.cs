/// <summary>
/// Wraps a PDF dictionary for an action of kind Movie and reads and writes its entries by key. The
/// public constructor builds a new dictionary with two fixed name entries, the source's Properties
/// object and the Binding direction. The internal constructor adopts an existing dictionary as it
/// is. Bind makes a new node for a given Context: it rebuilds the two name entries, shares one
/// sub-dictionary, clones two more entries and, under one condition, reuses the child actions.
/// GetConfig returns the live dictionary, so edits made through it show up in the properties.
/// </summary>
internal class BindingNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.Movie;
        }
    }
    /// <summary>
    /// The getter passes a name entry through AnnotationConverters.NameToDirection. A missing
    /// entry, or one that is not a name, reaches the converter as null. The setter replaces its
    /// entry on every assignment.
    /// </summary>
    public Direction3 Binding {
        get {
            return AnnotationConverters.NameToDirection(dictionary[ResourceStrings.DecodeString("", 57991)] as PdfName);
        }
        set {
            dictionary.Set(ResourceStrings.DecodeString("", 58787), AnnotationConverters.DirectionToName(value));
        }
    }
    /// <summary>
    /// A null source throws ArgumentNullException before anything is built. The operation goes
    /// through the Binding setter, so it is converted the same way as any later assignment.
    /// </summary>
    public BindingNode(Source source, Direction3 operation) : base(null) {
        if (source == null) {
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 61582));
        }
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 61602), new PdfName(ResourceStrings.DecodeString("", 62216)));
        dictionary.Set(ResourceStrings.DecodeString("", 62993), new PdfName(ResourceStrings.DecodeString("", 61530)));
        dictionary.Set(ResourceStrings.DecodeString("", 63164), source.Properties);
        Binding = operation;
    }
    internal BindingNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    /// <summary>
    /// Returns a fresh node and leaves this one unchanged, but the child actions added to the new
    /// node are the same objects, not copies.
    /// </summary>
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 60791), new PdfName(ResourceStrings.DecodeString("", 62331)));
        copy.Set(ResourceStrings.DecodeString("", 59141), new PdfName(ResourceStrings.DecodeString("", 62070)));
        // The sub-dictionary is stored by reference, so both nodes point at one object. A value of
        // any other type under this key is dropped.
        PdfDictionary2 target = dictionary[ResourceStrings.DecodeString("", 62816)] as PdfDictionary2;
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 62816), target);
        }
        string[] keys = new string[] {
            ResourceStrings.DecodeString("", 60688), 
            ResourceStrings.DecodeString("", 59910)
        };
        for (int i = 0; i < keys.Length; i++) {
            PdfObject item = dictionary[keys[i]];

            if (item != null) {
                copy.Set(keys[i], item.Clone());
            }
        }
        BindingNode node = new BindingNode(copy, context);

        // Children are carried over only when the source dictionary has a value under this key;
        // otherwise none are added.
        if (dictionary[ResourceStrings.DecodeString("", 62279)] != null) {
            for (int i = 0; i < Children.Count; i++) {
                node.Children.Add(Children[i]);
            }
        }
        return node;
    }
    internal override PdfDictionary2 GetConfig() {
        return dictionary;
    }
}
