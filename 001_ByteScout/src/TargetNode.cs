/// <summary>
/// Wraps the dictionary of a Named-kind action that holds one name, converted to and from a
/// ReferenceDescriptor through AnnotationConverters. The public constructor writes two fixed name
/// entries and then the target. The internal constructor adopts a given dictionary. Bind rebuilds
/// the fixed entries, clones one entry and reuses the child actions when a marker entry exists.
/// </summary>
internal class TargetNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.Named;
        }
    }
    public ReferenceDescriptor Target {
        get {
            // A missing entry, or one that is not a name, reaches NameToScale as null.
            return AnnotationConverters.NameToScale(dictionary[ResourceStrings.DecodeString("", 63424)] as PdfName);
        }
        set {
            // The conversion happens on every assignment, and the result replaces the stored
            // entry.
            dictionary.Set(ResourceStrings.DecodeString("", 59817), AnnotationConverters.ScaleToName(value));
        }
    }
    public TargetNode(ReferenceDescriptor target) : base(null) {
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 58204), new PdfName(ResourceStrings.DecodeString("", 57651)));
        dictionary.Set(ResourceStrings.DecodeString("", 60233), new PdfName(ResourceStrings.DecodeString("", 59625)));
        Target = target;
    }
    internal TargetNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 63575), new PdfName(ResourceStrings.DecodeString("", 60866)));
        copy.Set(ResourceStrings.DecodeString("", 58674), new PdfName(ResourceStrings.DecodeString("", 60878)));
        // Any value type under this key is cloned, not only a name.
        PdfObject target = dictionary[ResourceStrings.DecodeString("", 58680)];
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 58680), target.Clone());
        }
        TargetNode node = new TargetNode(copy, context);

        // The child action objects are shared with the new node, not copied.
        if (dictionary[ResourceStrings.DecodeString("", 63578)] != null) {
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
