using System;

/// <summary>
/// Timing of one read: how long the barcodes took to decode and how long the pages took to load
/// or render before that.
/// </summary>
internal class DecoderOptions
{
	public TimeSpan ReadingDuration { get; set; }

	public TimeSpan RenderingDuration { get; set; }
}
