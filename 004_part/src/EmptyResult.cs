/// <summary>
/// A NodeResult with no data, returned for unrecognized report node kinds.
/// </summary>
internal class EmptyResult :NodeResult
{
    public EmptyResult()
    {
    }
}
