using System;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Directions to read barcodes in, one bit each. The scanner reads a rotated copy of the image
	/// for every direction that is set (the diagonals at 11.25, 22.5 and 45 degrees); zero reads
	/// nothing. VerticalFromBottomToTop is bit 15 (32768), which the barcode program reports as the
	/// vertical flip.
	/// </summary>
	[Flags]
	public enum OrientationType
	{
		HorizontalFromLeftToRight = 1,
		HorizontalFromRightToLeft = 2,
		VerticalFromTopToBottom = 4,
		DiagonalFromTopLeftToBottomRight11 = 8,
		DiagonalFromBottomRightToTopLeft11 = 16,
		DiagonalFromBottomLeftToTopRight11 = 32,
		DiagonalFromTopRightToBottomLeft11 = 64,
		DiagonalFromTopLeftToBottomRight22 = 128,
		DiagonalFromBottomRightToTopLeft22 = 256,
		DiagonalFromBottomLeftToTopRight22 = 512,
		DiagonalFromTopRightToBottomLeft22 = 1024,
		DiagonalFromTopLeftToBottomRight45 = 2048,
		DiagonalFromBottomRightToTopLeft45 = 4096,
		DiagonalFromBottomLeftToTopRight45 = 8192,
		DiagonalFromTopRightToBottomLeft45 = 16384,
		VerticalFromBottomToTop = 32768,

		/// <summary>
		/// Left to right only.
		/// </summary>
		Default = HorizontalFromLeftToRight,

		/// <summary>
		/// The four straight directions.
		/// </summary>
		HorizontalAndVertical = HorizontalFromLeftToRight | HorizontalFromRightToLeft | VerticalFromTopToBottom | VerticalFromBottomToTop
	}
}
