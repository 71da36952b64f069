using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal static partial class PdfUtil
{
	/// <summary>
	/// Turns every space of HTML-encoded text into a non-breaking space, so that a browser keeps
	/// the runs of spaces the page shows instead of folding them into one (the HTML writers do
	/// this for text when their Searchable switch is on, and take the &amp;nbsp; that then starts
	/// a line off again).
	/// </summary>
	public static string ToNonBreakingSpaces(string html)
	{
		if (html == null)
		{
			return "";
		}
		return html.Replace(" ", "&nbsp;");
	}

	/// <summary>
	/// The part of a page-sized canvas that the HTML page renderer drew vector graphics on. The
	/// canvas is cleared to transparent or to white before drawing, so those pixels are background;
	/// the result is the smallest rectangle around all other pixels, and offset its top-left corner
	/// on the canvas. Gives null when nothing was drawn, and the canvas itself when the drawing
	/// reaches all four edges.
	/// </summary>
	public static Image CropToContent(Bitmap canvas, out Point offset)
	{
		offset = Point.Empty;
		int width = canvas.Width;
		int height = canvas.Height;
		int left = width;
		int top = height;
		int right = -1;
		int bottom = -1;
		BitmapData data = canvas.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		try
		{
			int[] row = new int[width];
			for (int y = 0; y < height; y++)
			{
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, width);
				for (int x = 0; x < width; x++)
				{
					int argb = row[x];
					// Fully transparent (alpha 0) or opaque white.
					if ((argb & unchecked((int)0xFF000000)) == 0 || argb == -1)
					{
						continue;
					}
					if (x < left)
					{
						left = x;
					}
					if (x > right)
					{
						right = x;
					}
					if (y < top)
					{
						top = y;
					}
					bottom = y;
				}
			}
		}
		finally
		{
			canvas.UnlockBits(data);
		}
		if (right < 0)
		{
			return null;
		}
		offset = new Point(left, top);
		if (left == 0 && top == 0 && right == width - 1 && bottom == height - 1)
		{
			return canvas;
		}
		return canvas.Clone(new Rectangle(left, top, right - left + 1, bottom - top + 1), canvas.PixelFormat);
	}
}
