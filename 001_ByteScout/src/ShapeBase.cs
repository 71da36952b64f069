/// <summary>
/// Contract for shapes: copy via Duplicate, write full output, or write a delta against another.
/// </summary>
internal abstract class ShapeBase
{
    public abstract object Duplicate();
    internal abstract void WriteTo(System.IO.MemoryStream stream, FileOptions options);
    internal abstract void WriteDelta(ShapeBase other, System.IO.MemoryStream stream, FileOptions options);
    protected ShapeBase()
    {
    }
}
