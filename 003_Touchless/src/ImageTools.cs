using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Image encoding helpers for image XObjects.
/// </summary>
internal static class ImageTools
{
	/// <summary>
	/// Replaces the target's content with the image encoded as JPEG at the given quality
	/// (0..100).
	/// </summary>
	public static void WriteJpeg(Image image, MemoryStream target, int quality)
	{
		ImageCodecInfo jpegCodec = null;
		foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
		{
			if (codec.FormatID == ImageFormat.Jpeg.Guid)
			{
				jpegCodec = codec;
				break;
			}
		}
		target.SetLength(0L);
		if (jpegCodec == null)
		{
			image.Save(target, ImageFormat.Jpeg);
		}
		else
		{
			using (EncoderParameters parameters = new EncoderParameters(1))
			{
				parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
				image.Save(target, jpegCodec, parameters);
			}
		}
		target.Position = 0L;
	}
}
