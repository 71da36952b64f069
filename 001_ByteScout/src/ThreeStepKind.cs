using System.IO;

/// <summary>
/// Internal. Do not use!
/// 
/// 
/// </summary>
internal class ThreeStepKind : CurveKind
{
    private readonly int count;
    private readonly string name;

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override string Name
    {
        get
        {
            return this.name;
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override int Count
    {
        get
        {
            return this.count;
        }
    }

    public ThreeStepKind()
    {
        this.count = 3;
        this.name = "Marked";
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override object Clone()
    {
        return this.MemberwiseClone();
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override void WriteNormal(MemoryStream memoryStream, FileOptions cls)
    {
        new SetStrokeColorSpace(this.name).DecodeFromStream(memoryStream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override void WriteAlternate(MemoryStream memoryStream, FileOptions cls)
    {
        new SetFillColorSpace(this.name).DecodeFromStream(memoryStream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override bool WriteNormalDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls)
    {
        ThreeStepKind other = obj as ThreeStepKind;
        if (other == null)
        {
            this.WriteNormal(memoryStream, cls);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override bool WriteAlternateDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls)
    {
        ThreeStepKind other = obj as ThreeStepKind;
        if (other == null)
        {
            this.WriteAlternate(memoryStream, cls);
            return true;
        }
        return false;
    }
}
