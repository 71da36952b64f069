/// <summary>
/// Base type for the nodes of a ValueSource. Its constructor registers the node with the owner:
/// Text nodes go into TextNodes, Tag nodes into TagNodes, and every node into Nodes, so creating a
/// node changes the owner and needs a non-null owner. The parser sets the position fields, and Text
/// is sliced from the owner's Source on first read and then cached.
/// </summary>
internal abstract class ValueHolderBase {
    internal ValueSource Owner;
    private string text;
    internal int StartIndex;
    internal int Length;
    private int line;
    internal int ColumnNumber;
    internal NodeKind Kind;
    internal ValueHolderBase(ValueSource owner, NodeKind kind) {
        Owner = owner;
        Kind = kind;
        if (kind != NodeKind.Text) {
            if (kind == NodeKind.Tag) {
                Owner.TagNodes.Add(this);
            }
        } else {
            Owner.TextNodes.Add(this);
        }
        Owner.Nodes.Add(this);
    }
    public string Text {
        get {
            if (text == null) {
                // Throws if StartIndex plus Length runs past the end of Source. Once cached, the
                // text is not refreshed when Source changes.
                text = Owner.Source.Substring(StartIndex, Length);
            }
            return text;
        }
        internal set {
            text = value;
        }
    }
    public NodeKind NodeType {
        get {
            return Kind;
        }
    }
    public int Line {
        get {
            return line;
        }
        internal set {
            line = value;
        }
    }
    public int Column {
        get {
            return ColumnNumber;
        }
    }
    public int Start {
        get {
            return StartIndex;
        }
    }
}
