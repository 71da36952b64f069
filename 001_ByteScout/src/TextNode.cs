/// <summary>
/// A text node whose Content is its Text without the owner's delimiters, trimmed. Content is
/// computed on first read and then cached, and setting Content replaces the cached value, so later
/// changes to the owner's delimiters do not affect it.
/// </summary>
internal class TextNode : ValueHolderBase {
    private string content;
    internal TextNode(ValueSource owner) : base(owner, NodeKind.Text) {
    }
    public string Content {
        get {
            if (content == null) {
                // The extra -1 removes the one character that Parse includes after the closing
                // delimiter. For example, with two-character delimiters, a Text of length 10 gives
                // Substring(2, 10-2-2-1) = 5 characters.
                content = Text.Substring(Owner.OpenDelimiter.Length, Text.Length - Owner.CloseDelimiter.Length - Owner.OpenDelimiter.Length - 1).Trim();
                if (content.StartsWith(ResourceStrings.DecodeString("", 59416))) {
                    // Only the first character is replaced by the owner's Placeholder; the rest is
                    // kept.
                    content = Owner.Placeholder + content.Substring(1, content.Length - 1);
                }
            }
            return content;
        }
        set {
            content = value;
        }
    }
}
