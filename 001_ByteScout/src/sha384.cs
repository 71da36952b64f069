/// <summary>
/// Plain value structs holding pointers, sizes and reserved words. DecodeContext bundles a
/// WebpFeatures header, a NativeNode cursor and an ImageMetadata layout, and NativeNode carries a
/// PayloadUnion that overlays two buffer views.
/// </summary>
internal struct DecodeContext
{
	public WebpFeatures Header;

	public NativeNode Cursor;

	public ImageMetadata Layout;
}

/// <summary>
/// Offset, Length and Capacity are ints; four reserved uints sit between Payload and Handle in
/// declaration order.
/// </summary>
internal struct NativeNode
{
	public WebpColorMode Owner;

	public int Offset;

	public int Length;

	public int Capacity;

	public PayloadUnion Payload;

	private readonly uint Reserved0;

	private readonly uint Reserved1;

	private readonly uint Reserved2;

	private readonly uint Reserved3;

	public System.IntPtr Handle;
}

/// <summary>
/// Explicit layout puts Primary and Secondary both at offset 0, so writing one overwrites the
/// leading bytes of the other.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct PayloadUnion
{
	[System.Runtime.InteropServices.FieldOffset(0)]
	public BufferSlice Primary;

	[System.Runtime.InteropServices.FieldOffset(0)]
	public NativeBufferInfo Secondary;
}

/// <summary>
/// Four pointers, for Data, Image, Mask and ColorMap, each with a matching UIntPtr size.
/// </summary>
internal struct NativeBufferInfo
{
	public System.IntPtr DataPointer;

	public System.IntPtr ImagePointer;

	public System.IntPtr MaskPointer;

	public System.IntPtr ColorMapPointer;

	public int Width;

	public int Height;

	public int Depth;

	public int Stride;

	public System.UIntPtr DataSize;

	public System.UIntPtr ImageSize;

	public System.UIntPtr MaskSize;

	public System.UIntPtr ColorMapSize;
}

/// <summary>
/// A pointer with an int Length and a UIntPtr Capacity.
/// </summary>
internal struct BufferSlice
{
	public System.IntPtr Pointer;

	public int Length;

	public System.UIntPtr Capacity;
}

/// <summary>
/// Integer edges Left, Top, Right and Bottom among other counts, followed by five reserved uints.
/// </summary>
internal struct ImageMetadata
{
	public int PixelDepth;

	public int Channels;

	public int Compression;

	public int Orientation;

	public int ResolutionX;

	public int ResolutionY;

	public int Left;

	public int Top;

	public int Right;

	public int Bottom;

	public int SampleCount;

	public int RowBytes;

	public int Padding;

	public int Extra;

	private readonly uint Reserved0;

	private readonly uint Reserved1;

	private readonly uint Reserved2;

	private readonly uint Reserved3;

	private readonly uint Reserved4;
}
