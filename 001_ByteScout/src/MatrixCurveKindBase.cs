/// <summary>
/// Internal. Do not use!
/// 
/// 
/// </summary>
internal abstract class MatrixCurveKindBase : CurveKindBase
{
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract CapStyle Mode
    {
        get;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract AffineTransform Kind2
    {
        get;
        set;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract float ScaleX
    {
        get;
        set;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract float ScaleY
    {
        get;
        set;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract float OffsetX
    {
        get;
        set;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract float OffsetY
    {
        get;
        set;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract float[] Matrix
    {
        get;
        set;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override PatternPaintKind Kind
    {
        get
        {
            return PatternPaintKind.Additional;
        }
    }
}
