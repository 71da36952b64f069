/// <summary>
/// Holds a text override; the base is always built with NodeKind.Tag.
/// </summary>
internal class TextOverride : ValueHolderBase
{
    internal TextOverride(ValueSource a)
        : base(a, NodeKind.Tag)
    {
    }

    /// <summary>
    /// Reads and writes the base Text.
    /// </summary>
    public string Value
    {
        get
        {
            return this.Text;
        }
        set
        {
            this.Text = value;
        }
    }
}
