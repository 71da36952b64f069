/*
 * Common contract for brushes: clone, write full state to a stream, or write the change to a
 * following brush.
 */
using System.IO;

internal abstract class BrushBase
{
    public abstract object Clone();

    internal abstract void WriteTo(MemoryStream stream, ExportProfile profile);

    internal abstract void WriteTransition(BrushBase next, MemoryStream stream, ExportProfile profile);
}
