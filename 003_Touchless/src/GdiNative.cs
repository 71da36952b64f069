using System;
using System.Runtime.InteropServices;

/// <summary>
/// Declares gdi32 entry points for opening, reading, enumerating and releasing enhanced metafiles,
/// plus the structs used to read their records. MetafileReader opens a file with GetEnhMetaFile,
/// copies its header, has EnumEnhMetaFile call back once per record, then frees the handle with
/// DeleteEnhMetaFile. Records arrive as raw pointers and are read with Marshal.PtrToStructure, so
/// each struct's field order and types must match the native layout exactly.
/// </summary>
abstract class GdiNative
{
	
	[DllImport("gdi32", EntryPoint = "GetEnhMetaFileHeader")]
	public static extern uint GetEnhMetaFileHeader(IntPtr metafile, uint bufferSize, IntPtr header);

	[DllImport("gdi32", EntryPoint = "EnumEnhMetaFile")]
	public static extern bool EnumEnhMetaFile(IntPtr deviceContext, IntPtr metafile, EnumRecordCallback callback, IntPtr data, IntPtr rect);

	[DllImport("gdi32", EntryPoint = "GetEnhMetaFile")]
	public static extern IntPtr GetEnhMetaFile(string fileName);

	[DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
	public static extern bool DeleteEnhMetaFile(IntPtr metafile);

	public const uint EnhMetaSignature = 1179469088u;

	/// <summary>
	/// HeaderRecordType, EofRecordType and TargetRecordType hold the values that
	/// MetafileReader.OnRecord tests as literals, so a change here must also be made there.
	/// </summary>
	public const uint HeaderRecordType = 1u;

	public const uint TargetRecordType = 55u;

	public const uint EofRecordType = 14u;

	protected GdiNative()
	{
	}

	/// <summary>
	/// EnumEnhMetaFile keeps calling this callback for as long as it returns nonzero.
	/// </summary>
	public delegate int EnumRecordCallback(IntPtr deviceContext, IntPtr handleTable, IntPtr record, int handleCount, IntPtr data);

	public struct RecordHeader
	{
		public uint RecordType;

		public uint RecordSize;
	}

	public struct RecordWithBounds
	{
		public GdiNative.RecordHeader Header;

		public GdiNative.IntRect Bounds;

		public GdiNative.IntPoint PixelSize;

		public GdiNative.IntPoint MillimeterSize;
	}

	public struct IntRect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;
	}

	public struct IntSize
	{
		public int Width;

		public int Height;
	}

	public struct IntPoint
	{
		public int X;

		public int Y;
	}

	public struct EnhMetaHeader
	{
		public uint Type;

		public uint Size;

		public GdiNative.IntRect Bounds;

		public GdiNative.IntRect Frame;

		public uint Signature;

		public uint Version;

		public uint Bytes;

		public uint Records;

		public ushort Handles;

		public ushort Reserved;

		public uint DescriptionChars;

		public uint DescriptionOffset;

		public uint PaletteEntries;

		public GdiNative.IntSize DeviceSize;

		public GdiNative.IntSize MillimeterSize;

		public uint PixelFormatCount;

		public uint PixelFormatOffset;

		public uint OpenGlFlag;

		public GdiNative.IntSize MicrometerSize;
	}
}
