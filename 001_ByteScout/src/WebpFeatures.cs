/// <summary>
/// What libwebp reports of a WebP bitstream before decoding it (the header of DecodeContext):
/// size, alpha, animation and format. The five reserved words pad the struct to libwebp's size and
/// must stay in place.
/// </summary>
internal struct WebpFeatures
{
	public int Width;

	public int Height;

	/// <summary>
	/// Non-zero when the bitstream holds an alpha channel.
	/// </summary>
	public int HasAlpha;

	/// <summary>
	/// Non-zero when the bitstream is an animation.
	/// </summary>
	public int HasAnimation;

	/// <summary>
	/// 0 for mixed or undefined, 1 for lossy, 2 for lossless.
	/// </summary>
	public int Format;

	private readonly uint Reserved0;

	private readonly uint Reserved1;

	private readonly uint Reserved2;

	private readonly uint Reserved3;

	private readonly uint Reserved4;
}
