using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

/// <summary>
/// Draws a page onto a bitmap through System.Drawing, from the elements the page's content reader
/// collects: vector paths and shadings through the layout's element renderer, images through the
/// image drawing of the HTML renderer, and text runs as plain text in the font family the page
/// names, at their position, size and colour. Zoom is the width of the target in pixels. Which
/// kinds are drawn follows the flags the callers set: SkipImages draws the text, HasSoftMask the
/// images and HasBlendMode the vector graphics.
/// </summary>
internal class PdfPageRenderer : HtmlPageRenderer
{
	/// <summary>
	/// A renderer for the page with the given object number.
	/// </summary>
	public PdfPageRenderer(int pageNumber, PdfDocument document, PdfUtil.ImageType imageType)
		: base(pageNumber, document)
	{
		Initialize(document, imageType);
		for (int i = 0; i < document.Pages.Count; i++)
		{
			if (document.Pages[i].ObjectNumber == pageNumber)
			{
				ContextId = i;
				break;
			}
		}
	}

	private PdfPageRenderer(PdfDictionary page, PdfDocument document, PdfUtil.ImageType imageType)
		: base(page, document)
	{
		Initialize(document, imageType);
	}

	private void Initialize(PdfDocument document, PdfUtil.ImageType imageType)
	{
		InitializeState();
		ContextId = -1;
		ImageFormat = imageType;
		Scale = Zoom / RotatedWidth;
	}

	/// <summary>
	/// A renderer for the page at the given index of the document's page list.
	/// </summary>
	public static PdfPageRenderer CreateForPage2(int pageIndex, PdfDocument document, PdfUtil.ImageType imageType)
	{
		PageNode page = document.Pages[pageIndex];
		PdfPageRenderer renderer;
		if (page.ObjectNumber == -1 && page.Dictionary != null)
		{
			renderer = new PdfPageRenderer(page.Dictionary, document, imageType);
		}
		else
		{
			renderer = new PdfPageRenderer(page.ObjectNumber, document, imageType);
		}
		renderer.ContextId = pageIndex;
		return renderer;
	}

	/// <summary>
	/// A renderer for the same page as the given layout, sharing its page settings (clip,
	/// rotation, field kind).
	/// </summary>
	public static PdfPageRenderer CreateFromForm(BlockLayout page, PdfDocument document, PdfUtil.ImageType imageType)
	{
		PdfPageRenderer renderer = CreateForPage2(page.ContextId, document, imageType);
		renderer.FieldKind = page.FieldKind;
		renderer.Rotation = page.Rotation;
		renderer.SetClipBounds(page.ClipLeft, page.ClipTop, page.ClipRight, page.ClipBottom);
		return renderer;
	}

	/// <summary>
	/// Draws the page onto graphics, whose target is bitmap. The bitmap is the one blend modes
	/// read back from.
	/// </summary>
	public void RenderPage(ref Graphics graphics, ref Bitmap bitmap)
	{
		SetPosition(0d);
		if (invertColors)
		{
			// Drawn in inverted colours: the background is inverted before and after, so it keeps
			// the colour the caller cleared it to.
			InvertColors(bitmap);
		}
		ApplyRenderingHints(graphics, RulesA, RulesB, RulesC);
		List<TextSegment> elements = ExtractElements(SkipImages, HasSoftMask, HasBlendMode, null);
		if (elements != null)
		{
			GraphicsState initial = graphics.Save();
			for (int i = 0; i < elements.Count; i++)
			{
				CheckCancelled();
				TextSegment element = elements[i];
				if (element == null)
				{
					continue;
				}
				try
				{
					if (element.IsImage || (element.IsText && element.index != -1))
					{
						if (HasSoftMask)
						{
							ApplyClipPath(element, null, graphics);
							object state = null;
							DrawElementImage(element, ref graphics, ref state);
						}
					}
					else if (element.IsText)
					{
						if (HasBlendMode && !element.IsSpaced && !element.IsLocked)
						{
							ApplyClipPath(element, null, graphics);
							RenderElement(ref element, ref graphics, bitmap);
						}
					}
					else if (SkipImages)
					{
						ApplyClipPath(element, null, graphics);
						DrawTextRun(element, graphics);
					}
				}
				finally
				{
					graphics.Restore(initial);
					initial = graphics.Save();
					ApplyRenderingHints(graphics, RulesA, RulesB, RulesC);
				}
			}
			graphics.Restore(initial);
		}
		graphics.Flush();
		if (invertColors)
		{
			InvertColors(bitmap);
		}
		SetPosition(100d);
	}

	/// <summary>
	/// Limits drawing on target to the element's clip paths (already in output units) and to
	/// extraClip when one is given.
	/// </summary>
	public static void ApplyClipPath(TextSegment element, GraphicsPath extraClip, Graphics target)
	{
		if (element != null && element.Scheme != null && element.Scheme.Paths != null)
		{
			foreach (GraphicsPath path in element.Scheme.Paths)
			{
				if (path != null && path.PointCount > 0)
				{
					target.SetClip(path, CombineMode.Intersect);
				}
			}
		}
		if (extraClip != null && extraClip.PointCount > 0)
		{
			target.SetClip(extraClip, CombineMode.Intersect);
		}
	}

	/// <summary>
	/// Draws a text run as plain text: in the family of its font, at its scaled size, position and
	/// angle, in its display colour. Invisible text (render mode 3) is not drawn.
	/// </summary>
	private void DrawTextRun(TextSegment element, Graphics graphics)
	{
		if (string.IsNullOrEmpty(element.Text) || element.Style == null || element.Style.ScaleX == 3.0)
		{
			return;
		}
		double size = GetScaledFontSize(element);
		if (size <= 0.0 || double.IsNaN(size) || double.IsInfinity(size))
		{
			return;
		}
		double top;
		double left;
		ComputePosition(element.EndMatrix, element, element.StartMatrix, out top, out left);
		string family = null;
		if (element.Font != null)
		{
			family = GetFontName(element.Font);
		}
		Color color = element.GetDisplayColor();
		// The angle of the run's baseline; y grows downward in the bitmap, so it is turned the
		// other way.
		double angle = Math.Atan2(element.StartMatrix[0, 1], element.StartMatrix[0, 0]) * 180.0 / Math.PI;
		using (Font font = CreateFont(family, (float)size))
		using (Brush brush = new SolidBrush(color))
		{
			GraphicsState saved = graphics.Save();
			try
			{
				graphics.TranslateTransform((float)left, (float)top);
				if (Math.Abs(angle) > 0.01)
				{
					graphics.RotateTransform((float)-angle);
				}
				graphics.DrawString(element.Text, font, brush, 0f, 0f, StringFormat.GenericTypographic);
			}
			finally
			{
				graphics.Restore(saved);
			}
		}
	}

	/// <summary>
	/// A font of the family at the size in pixels; a family that is not installed falls back to
	/// the generic sans-serif family.
	/// </summary>
	private static Font CreateFont(string family, float size)
	{
		if (!string.IsNullOrEmpty(family))
		{
			try
			{
				using (System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily(family))
				{
					return new Font(fontFamily, size, FontStyle.Regular, GraphicsUnit.Pixel);
				}
			}
			catch (ArgumentException)
			{
			}
		}
		return new Font(System.Drawing.FontFamily.GenericSansSerif, size, FontStyle.Regular, GraphicsUnit.Pixel);
	}

	/// <summary>
	/// Inverts the colour channels of every pixel, leaving alpha as it is.
	/// </summary>
	private static void InvertColors(Bitmap bitmap)
	{
		if (bitmap == null)
		{
			return;
		}
		Rectangle area = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
		BitmapData data = bitmap.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		try
		{
			int count = Math.Abs(data.Stride) * bitmap.Height;
			byte[] pixels = new byte[count];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, count);
			for (int i = 0; i + 3 < count; i += 4)
			{
				pixels[i] = (byte)(255 - pixels[i]);
				pixels[i + 1] = (byte)(255 - pixels[i + 1]);
				pixels[i + 2] = (byte)(255 - pixels[i + 2]);
			}
			System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, count);
		}
		finally
		{
			bitmap.UnlockBits(data);
		}
	}
}
