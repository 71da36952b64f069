/// <summary>
/// Reads text from a path, a stream or a string, and splits it into tag and text nodes at
/// OpenDelimiter and CloseDelimiter. ParseReader clears the three node lists, records the encoding
/// when the reader is a StreamReader, reads everything, closes the reader and runs Parse. Parse is
/// a two-state scanner: it starts with a tag node at index 0, each opening delimiter ends the
/// current tag and starts a text node, and each closing delimiter ends the text and starts a new
/// tag. Output rebuilds a string from the text contents and numbered tag placeholders. Every Save
/// overload ends in Flush.
/// </summary>
internal class ValueSource {
    private int currentChar;
    internal NodeList2 TextNodes;
    private ValueHolderBase currentNode;
    internal NodeList2 Nodes;
    private int position;
    private int line;
    private int column;
    private ValueSource.ParseState state;
    private System.Text.Encoding encoding;
    internal string Source;
    internal NodeList2 TagNodes;
    /// <summary>
    /// These are public and mutable; a change affects the next Parse and any TextNode.Content not
    /// yet cached.
    /// </summary>
    public string CloseDelimiter = ResourceStrings.DecodeString("", 61564);
    public string OpenDelimiter = ResourceStrings.DecodeString("", 58626);
    public string ReservedMarker = ResourceStrings.DecodeString("", 61886);
    public string Placeholder = ResourceStrings.DecodeString("", 59858);
    private string tagFormat = ResourceStrings.DecodeString("", 60604);
    public ValueSource() {
        TextNodes = new NodeList2(this);
        TagNodes = new NodeList2(this);
        Nodes = new NodeList2(this);
    }
    public string Output {
        get {
            string result = "";
            int tagIndex = 0;
            NodeList2.NodeEnumerator enumerator = Nodes.GetNodeEnumerator();
            // Tags are numbered from 0 in document order through tagFormat, and the same separator
            // string follows every text and tag node.
            while (enumerator.MoveNext()) {
                ValueHolderBase node = enumerator.CurrentNode;
                NodeKind kind = node.Kind;
                if (kind == NodeKind.Text) {
                    result = result + ((TextNode)node).Content + ResourceStrings.DecodeString("", 58872);
                } else if (kind == NodeKind.Tag) {
                    result = result + Placeholder + string.Format(tagFormat, tagIndex) + ResourceStrings.DecodeString("", 58872);
                    tagIndex++;
                }
            }
            return result;
        }
    }
    public NodeList2 TextNodeCollection {
        get {
            return TextNodes;
        }
    }
    public NodeList2 AllNodes {
        get {
            return Nodes;
        }
    }
    public System.Text.Encoding SourceEncoding {
        get {
            return encoding;
        }
    }
    public NodeList2 TagNodeCollection {
        get {
            return TagNodes;
        }
    }
    public TextNode CreateTextNode() {
        return (TextNode)CreateNode(NodeKind.Text);
    }
    public TextOverride CreateTagNode() {
        return (TextOverride)CreateNode(NodeKind.Tag);
    }
    public void Load(System.IO.Stream stream) {
        ParseReader(new System.IO.StreamReader(stream));
    }
    public void Load(System.IO.Stream stream, bool detectEncoding) {
        ParseReader(new System.IO.StreamReader(stream, detectEncoding));
    }
    public void Load(System.IO.Stream stream, System.Text.Encoding sourceEncoding) {
        ParseReader(new System.IO.StreamReader(stream, sourceEncoding));
    }
    public void Load(System.IO.Stream stream, System.Text.Encoding sourceEncoding, bool detectEncoding) {
        ParseReader(new System.IO.StreamReader(stream, sourceEncoding, detectEncoding));
    }
    public void Load(System.IO.Stream stream, System.Text.Encoding sourceEncoding, bool detectEncoding, int bufferSize) {
        ParseReader(new System.IO.StreamReader(stream, sourceEncoding, detectEncoding, bufferSize));
    }
    public void Load(string path) {
        ParseReader(new System.IO.StreamReader(path));
    }
    public void Load(string path, bool detectEncoding) {
        ParseReader(new System.IO.StreamReader(path, detectEncoding));
    }
    public void Load(string path, System.Text.Encoding sourceEncoding) {
        ParseReader(new System.IO.StreamReader(path, sourceEncoding));
    }
    public void Load(string path, System.Text.Encoding sourceEncoding, bool detectEncoding) {
        ParseReader(new System.IO.StreamReader(path, sourceEncoding, detectEncoding));
    }
    public void Load(string path, System.Text.Encoding sourceEncoding, bool detectEncoding, int bufferSize) {
        ParseReader(new System.IO.StreamReader(path, sourceEncoding, detectEncoding, bufferSize));
    }
    public void ParseReader(System.IO.TextReader reader) {
        TextNodes.ResetItems();
        TagNodes.ResetItems();
        Nodes.ResetItems();
        System.IO.StreamReader streamReader = reader as System.IO.StreamReader;
        if (streamReader != null) {
            // A StringReader, as used by LoadText, leaves the previously recorded encoding
            // unchanged.
            encoding = streamReader.CurrentEncoding;
        }
        Source = reader.ReadToEnd();
        reader.Close();
        Parse();
    }
    public void LoadText(string text) {
        System.IO.StringReader reader = new System.IO.StringReader(text);
        ParseReader(reader);
    }
    public void Save(System.IO.Stream stream) {
        // Uses Encoding.Default when no encoding has been recorded.
        System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, encoding ?? System.Text.Encoding.Default);
        Save(writer);
    }
    public void Save(System.IO.Stream stream, System.Text.Encoding targetEncoding) {
        System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, targetEncoding);
        Save(writer);
    }
    public void Save(string path) {
        System.IO.StreamWriter writer = new System.IO.StreamWriter(path, false, encoding ?? System.Text.Encoding.Default);
        Save(writer);
    }
    public void Save(string path, System.Text.Encoding targetEncoding) {
        System.IO.StreamWriter writer = new System.IO.StreamWriter(path, false, targetEncoding);
        Save(writer);
    }
    public void Save(System.IO.StreamWriter writer) {
        // The writer is passed to Flush, which only flushes it.
        Flush(writer);
    }
    public void Flush(System.IO.TextWriter writer) {
        writer.Flush();
    }
    internal ValueHolderBase CreateNode(NodeKind kind) {
        // Only Text and Tag are supported; any other kind throws. Because the node constructors
        // register the node, CreateTextNode and CreateTagNode also append to the owner's lists.
        if (kind == NodeKind.Text) {
            return new TextNode(this);
        }
        if (kind == NodeKind.Tag) {
            return new TextOverride(this);
        }
        throw new System.NotSupportedException();
    }
    internal System.Text.Encoding GetEncoding() {
        return encoding ?? System.Text.Encoding.Default;
    }
    private void Advance() {
        // Moves position past the current character, so during Parse the expression position-1 is
        // the index of currentChar. A newline resets column to 1 and increments line.
        position++;
        if (currentChar == '\n') {
            column = 1;
            line++;
            return;
        }
        column++;
    }
    private void Parse() {
        state = ValueSource.ParseState.Outside;
        position = 0;
        // The first node is a tag starting at index 0, so empty Source leaves one tag node of
        // length 0.
        currentNode = CreateNode(NodeKind.Tag);
        while (position < Source.Length) {
            currentChar = Source[position];
            Advance();
            switch (state) {
            case ValueSource.ParseState.Outside:
                // A match also needs at least two characters after the delimiter. For example,
                // with Source length 10 and a 2-character delimiter, a delimiter at index 7 gives
                // position 8, and 8+2 >= 10, so it is not matched.
                if (position + OpenDelimiter.Length >= Source.Length || !(Source.Substring(position - 1, OpenDelimiter.Length) == OpenDelimiter)) {
                    break;
                }
                state = ValueSource.ParseState.Inside;
                // The tag ends just before the delimiter, and BeginNode starts the text node at
                // the delimiter itself.
                currentNode.Length = position - 1 - currentNode.StartIndex;
                currentNode = CreateNode(NodeKind.Text);
                BeginNode();
                break;
            case ValueSource.ParseState.Inside:
                if (position + CloseDelimiter.Length >= Source.Length || !(Source.Substring(position - 1, CloseDelimiter.Length) == CloseDelimiter)) {
                    break;
                }
                state = ValueSource.ParseState.Outside;
                // The span runs one character past the closing delimiter. For example, a text node
                // starting at 5 with the delimiter at 12-13 gets Length 13+2-5 = 10, covering 5 to
                // 14.
                currentNode.Length = position + CloseDelimiter.Length - currentNode.StartIndex;
                // Skips the rest of the delimiter and the character after it without calling
                // Advance. The next tag then starts at that character (14 in the example), and
                // column is adjusted by hand.
                position += CloseDelimiter.Length;
                column += CloseDelimiter.Length;
                currentNode = CreateNode(NodeKind.Tag);
                BeginNode();
                break;
            }
        }
        // Closes whichever node is open at the end of Source, including an unterminated text node.
        currentNode.Length = position - currentNode.StartIndex;
    }
    private void BeginNode() {
        currentNode.Line = line;
        currentNode.ColumnNumber = column;
        // Subtracts one because Advance has already moved position past the character that
        // triggered the new node.
        currentNode.StartIndex = position - 1;
        currentNode.Length = 0;
    }
    private enum ParseState : int {
        Outside = 0,
        Inside = 1,
    }
}
