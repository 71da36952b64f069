/// <summary>
/// The Trioptic Code 39 reader the scanner takes when it is set to the alternative readers; it
/// reads as TriopticReader does.
/// </summary>
internal class TriopticAltReader : TriopticReader
{
    public TriopticAltReader() : this(null) { }

    public TriopticAltReader(IMatcher matcher) : base(matcher)
    {
    }
}
