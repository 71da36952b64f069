/*
 * Declares Windows GDI enhanced-metafile (EMF) entry points and the record layouts read from their
 * buffers. A caller opens a file with GetEnhMetaFile, copies the header with GetEnhMetaFileHeader,
 * walks the records through EnumEnhMetaFile with an EnumProc callback, and frees the handle with
 * DeleteEnhMetaFile. Marshal.PtrToStructure fills the structs from native memory.
 */
using System;
using System.Runtime.InteropServices;

internal abstract class EnhancedMetafileNative
{
    /// <summary>
    /// Common prefix of every record: Type selects which larger struct the same pointer is read as
    /// again.
    /// </summary>
    public struct RecordHeader
    {
        public uint Type;
        public uint Size;
    }

    public struct ArcToRecord
    {
        public RecordHeader Header;
        public RectL Bounds;
        public PointL Start;
        public PointL End;
    }

    public struct RectL
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public struct SizeL
    {
        public int Cx;
        public int Cy;
    }

    public struct PointL
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Field order and widths must match the native header layout, because Marshal.SizeOf gives the
    /// buffer size and the bytes are copied field by field.
    /// </summary>
    public struct MetafileHeader
    {
        public uint Type;
        public uint Size;
        public RectL Bounds;
        public RectL Frame;
        public uint Signature;
        public uint Version;
        public uint FileSize;
        public uint RecordCount;
        public ushort Handles;
        public ushort Reserved;
        public uint DescriptionLength;
        public uint DescriptionOffset;
        public uint PaletteEntries;
        public SizeL DeviceSize;
        public SizeL MillimeterSize;
        public uint PixelFormatSize;
        public uint PixelFormatOffset;
        public uint HasOpenGl;
        public SizeL MicrometerSize;
    }

    /// <summary>
    /// Callback shape for EnumEnhMetaFile: device context, handle table, record pointer, object
    /// count and caller data. A nonzero return continues the enumeration.
    /// </summary>
    public delegate int EnumProc(IntPtr p0, IntPtr p1, IntPtr p2, int p3, IntPtr p4);

    public const uint Signature = 1179469088u;

    /// <summary>
    /// Record type codes compared with RecordHeader.Type in the enumeration callback.
    /// </summary>
    public const uint HeaderType = 1u;

    public const uint ArcToType = 55u;

    public const uint EofType = 14u;

    [DllImport("gdi32", EntryPoint = "GetEnhMetaFileHeader")]
    public static extern uint GetEnhMetaFileHeader(IntPtr p0, uint p1, IntPtr p2);

    [DllImport("gdi32", EntryPoint = "EnumEnhMetaFile")]
    public static extern bool EnumEnhMetaFile(IntPtr p0, IntPtr p1, EnhancedMetafileNative.EnumProc p2, IntPtr p3, IntPtr p4);

    [DllImport("gdi32", EntryPoint = "GetEnhMetaFile")]
    public static extern IntPtr GetEnhMetaFile(string p0);

    [DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
    public static extern bool DeleteEnhMetaFile(IntPtr p0);

    protected EnhancedMetafileNative()
    { 
    }
}
