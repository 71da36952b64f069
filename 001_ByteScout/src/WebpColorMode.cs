/// <summary>
/// The pixel layout libwebp decodes into (the owner mode of a NativeNode). The values are
/// libwebp's own, so none may be renumbered. Modes up to Rgba4444Premultiplied fill the
/// BufferSlice view of the payload; Yuv and Yuva fill the NativeBufferInfo view.
/// </summary>
internal enum WebpColorMode
{
	Rgb = 0,
	Rgba = 1,
	Bgr = 2,
	Bgra = 3,
	Argb = 4,
	Rgba4444 = 5,
	Rgb565 = 6,
	RgbaPremultiplied = 7,
	BgraPremultiplied = 8,
	ArgbPremultiplied = 9,
	Rgba4444Premultiplied = 10,
	Yuv = 11,
	Yuva = 12
}
