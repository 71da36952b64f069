/// <summary>
/// Holds the PDF dictionary of a GoToEmbedded-kind action and can only be built from an existing
/// dictionary and a Context. Bind makes a rebound copy with two fresh name entries, one
/// sub-dictionary shared by reference and three entries cloned when present. It reuses the child
/// actions when a marker entry exists. GetConfig returns the live dictionary.
/// </summary>
internal class CollectionNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.GoToEmbedded;
        }
    }
    internal CollectionNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 63005), new PdfName(ResourceStrings.DecodeString("", 57382)));
        copy.Set(ResourceStrings.DecodeString("", 58941), new PdfName(ResourceStrings.DecodeString("", 60862)));
        PdfDictionary2 target = dictionary[ResourceStrings.DecodeString("", 58335)] as PdfDictionary2;
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 58335), target);
        }
        // Keys absent from the source are skipped rather than stored as null, so the copy holds
        // only entries that existed.
        string[] keys = new string[] {
            ResourceStrings.DecodeString("", 62799), 
            ResourceStrings.DecodeString("", 61328), 
            ResourceStrings.DecodeString("", 61390)
        };
        for (int i = 0; i < keys.Length; i++) {
            PdfObject item = dictionary[keys[i]];

            if (item != null) {
                copy.Set(keys[i], item.Clone());
            }
        }
        CollectionNode node = new CollectionNode(copy, context);

        // The child action objects themselves are added to the new node, so both nodes hold the
        // same instances.
        if (dictionary[ResourceStrings.DecodeString("", 62044)] != null) {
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
