using System;
using System.Drawing;

/// <summary>
/// A picture as rows of 8-bit gray samples, the input of the samplers that threshold it into
/// bits.
/// </summary>
internal interface ISampleSource : IDisposable
{
	int Width { get; }

	int Height { get; }

	/// <summary>
	/// The bitmap the samples were taken from.
	/// </summary>
	Bitmap SourceBitmap { get; }

	/// <summary>
	/// One row of samples, Width long.
	/// </summary>
	byte[] GetRow(int index);

	ISampleSource Clone();
}
