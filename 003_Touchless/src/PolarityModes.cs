/// <summary>
/// Two ModeBase variants that differ only in which polarity flag they set, positive or negative,
/// each reporting its own kind.
/// </summary>
class PositiveMode : ModeBase
{
    public PositiveMode()
    {
        acceptPositive = true;
        acceptNegative = false;
    }
    public override ShapeKind Kind()
    {
        return ShapeKind.Positive;
    }
}

class NegativeMode : ModeBase
{
    public NegativeMode()
    {
        acceptPositive = false;
        acceptNegative = true;
    }
    public override ShapeKind Kind()
    {
        return ShapeKind.Negative;
    }
}
