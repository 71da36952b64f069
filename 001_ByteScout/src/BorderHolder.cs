/// <summary>
/// Exposes one BorderFormat, created with the holder, through a get-only property.
/// </summary>
internal class BorderHolder {
    public BorderFormat Border {
        get {
            return border;
        }
    }
    private BorderFormat border = new BorderFormat();
}
