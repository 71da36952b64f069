using System;
using System.IO;

/// <summary>
/// Internal. Do not use!
/// 
/// 
/// </summary>
internal abstract class CurveKind : ICloneable
{
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract string Name
    {
        get;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract int Count
    {
        get;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public abstract object Clone();

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal abstract void WriteNormal(MemoryStream memoryStream, FileOptions cls);

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal abstract void WriteAlternate(MemoryStream memoryStream, FileOptions cls);

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal abstract bool WriteNormalDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls);

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal abstract bool WriteAlternateDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls);
}
