/// <summary>
/// Holds a text override; the base is always built with Mode3.CALL_BITMAP.
/// </summary>
internal class TextOverride : ValueHolderBase
{
    internal TextOverride(ValueSource a)
        : base(a, Mode3.CALL_BITMAP)
    {
    }

    /// <summary>
    /// Reads and writes the base field ccaq directly.
    /// </summary>
    public string Value
    {
        get
        {
            return this.ccaq;
        }
        set
        {
            this.ccaq = value;
        }
    }
}
