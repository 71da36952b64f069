/// <summary>
/// Angled join that accepts a pair only when the first segment is longer and the ratio of the
/// shorter to the longer lies strictly between 0.5 and 0.8. For example, lengths 100 and 60 give
/// 0.6.
/// </summary>
class GrowingAngleJoin : AngledJoin {
   
    public override Token GetIterator()
    {
        return Token.RectangleRotated;
    }
    protected override bool IsConvergent(Segment2 first, Segment2 second)
    {
        float firstLength = first.Length;
        float secondLength = second.Length;
        if (!(firstLength > secondLength))
        {
            return false;
        }
        float ratio = secondLength / firstLength;
        return ratio > 0.5f && ratio < 0.8f;
    }
}
