/// <summary>
/// Keeps the dictionary of a JavaScript-kind action and exposes its script entry as a string. The
/// stored script can be either a PDF string or a stream. The getter decodes both forms, while the
/// setter always writes a PDF string. Bind clones the script entry into a new dictionary for
/// another Context and reuses the child actions when a marker entry is present.
/// </summary>
internal class EncodedTextNode : ActionBase {
    private readonly PdfDictionary2 dictionary;
    public override ActionKind2 Kind {
        get {
            return ActionKind2.JavaScript;
        }
    }
    public string EncodedText {
        get {
            // A PDF string is returned directly and a stream is read whole and decoded. Any other
            // value, or no entry at all, yields an empty string.
            PdfObject script = dictionary[ResourceStrings.DecodeString("", 58729)];
            PdfString text = script as PdfString;
            if (text != null) {
                return text.GetText();
            }
            PdfStream stream = script as PdfStream;
            if (stream == null) {
                return "";
            }
            stream.ApplyFilters();
            System.IO.MemoryStream content = stream.GetContentStream();
            // Resetting Position to 0 makes the read start at the first byte, whatever position
            // the stream was left at.
            content.Position = 0L;
            byte[] bytes = new byte[content.Length];
            content.Read(bytes, 0, bytes.Length);

            // A leading FE FF pair marks big-endian UTF-16 text and is skipped, so the bytes FE FF
            // 00 41 decode to "A". Shorter buffers and all other bytes go to AsciiHelper.
            if (bytes.Length >= 2 && bytes[0] == 254 && bytes[1] == 255) {
                return System.Text.Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
            }
            return AsciiHelper.ToAsciiString(bytes);
        }

        set {
            // null is stored as an empty PDF string rather than leaving the entry unset.
            if (value == null) {
                value = "";
            }
            dictionary.Set(ResourceStrings.DecodeString("", 57469), new PdfString(value));
        }
    }
    public EncodedTextNode(string script) : base(null) {
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 59238), new PdfName(ResourceStrings.DecodeString("", 59418)));
        dictionary.Set(ResourceStrings.DecodeString("", 59602), new PdfName(ResourceStrings.DecodeString("", 59392)));
        EncodedText = script;
    }
    internal EncodedTextNode(PdfDictionary2 source, Context context) : base(context) {
        dictionary = source;
    }
    internal override ActionBase Bind(Context context) {
        PdfDictionary2 copy = new PdfDictionary2();
        copy.Set(ResourceStrings.DecodeString("", 60617), new PdfName(ResourceStrings.DecodeString("", 60330)));
        copy.Set(ResourceStrings.DecodeString("", 58930), new PdfName(ResourceStrings.DecodeString("", 62425)));
        // The value is taken through Clone whatever its type, string or stream alike.
        PdfObject target = dictionary[ResourceStrings.DecodeString("", 61363)];
        if (target != null) {
            copy.Set(ResourceStrings.DecodeString("", 61363), target.Clone());
        }
        EncodedTextNode node = new EncodedTextNode(copy, context);

        if (dictionary[ResourceStrings.DecodeString("", 59799)] != null) {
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
