/// <summary>
/// Wraps the dictionary of a Hide-kind action that has one boolean entry and a field list managed
/// through FieldListBuilder. The builder is created on first access to Children2 and bound to the
/// node's dictionary, its entry key and the current Context. Propagate keeps the builder's Context
/// in step when the node's Context changes. Bind clones one entry into a fresh dictionary and
/// copies the boolean across explicitly.
/// </summary>
internal class ToggleNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    private FieldListBuilder fields;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.Hide;
        }
    }
    public bool IsToggled {
        get {
            // A missing or non-boolean entry reads as true, not false.
            PdfBoolean flag = dictionary[ResourceStrings.DecodeString("", 60964)] as PdfBoolean;
            if (flag != null) {
                return flag.GetValue();
            }
            return true;
        }
        set {
            dictionary.Set(ResourceStrings.DecodeString("", 61335), new PdfBoolean(value));
        }
    }
    public FieldListBuilder Children2 {
        get {
            if (fields == null) {
                // The builder receives the current entry, the dictionary and the key, so it can
                // write changes back under that key. Context is read only at creation, which is
                // why Propagate updates it later.
                fields = new FieldListBuilder(dictionary[ResourceStrings.DecodeString("", 58003)], Context, dictionary, ResourceStrings.DecodeString("", 58003));
            }
            return fields;
        }
    }
    public ToggleNode(bool toggled) : base(null) {
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 62336), new PdfName(ResourceStrings.DecodeString("", 62746)));
        dictionary.Set(ResourceStrings.DecodeString("", 57823), new PdfName(ResourceStrings.DecodeString("", 57548)));
        IsToggled = toggled;
    }
    internal ToggleNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 60178), new PdfName(ResourceStrings.DecodeString("", 60275)));
        copy.Set(ResourceStrings.DecodeString("", 61578), new PdfName(ResourceStrings.DecodeString("", 61177)));
        PdfObject target = dictionary[ResourceStrings.DecodeString("", 58489)];
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 58489), target.Clone());
        }
        ToggleNode node = new ToggleNode(copy, context);
        // The copy gets this node's IsToggled value, so a missing entry in the source becomes an
        // explicit true in the copy.
        node.IsToggled = IsToggled;

        if (dictionary[ResourceStrings.DecodeString("", 60965)] != null) {
            for (int i = 0; i < Children.Count; i++) {
                node.Children.Add(Children[i]);
            }
        }
        return node;
    }
    internal override void Propagate(Context context) {
        base.Propagate(context);
        // A builder that does not exist yet needs no update, because it picks up Context when
        // Children2 creates it.
        if (fields != null) {
            fields.Context = context;
        }
    }
    internal override PdfDictionary2 GetConfig() {
        return dictionary;
    }
}
