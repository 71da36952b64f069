/// <summary>
/// Internal. Do not use!
/// 
/// 
/// </summary>
internal abstract class CurveKindBase : CurveKind
{
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override string Name
    {
        get
        {
            return "Pattern";
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract PatternPaintKind Kind
    {
        get;
    }
}
