/*
 * Converts one PDF page into absolutely positioned HTML. Text runs become styled spans, raster
 * images and blended vector groups become image files or base64 data URIs placed with CSS
 * transforms, and form widgets and annotations become HTML controls and popups. RenderPageHtml
 * drives a page: it writes form fields and annotations through RenderContent, then page content
 * through BuildContentHtml. Page elements are extracted once and cached in elements, while a
 * second cached list, imageElements, backs the index-based image accessors. Vector groups build up
 * on a shared page-sized canvas that is cropped and saved when a following text segment arrives
 * (bmp or webp) or at the end of the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using PDFCore.Font;

/// <summary>
/// Every method reads state inherited from BlockLayout: scales, clip and box bounds, page offsets,
/// the pageOffsets/pageIndexes sets and the Include* option flags.
/// </summary>
internal class HtmlPageRenderer : BlockLayout
{
	/// <summary>
	/// When set, text is extracted per character and each glyph gets its own absolutely positioned
	/// span; otherwise whole runs share one span.
	/// </summary>
	public bool SplitCharacters;

	/// <summary>
	/// When set, text fields are written as static spans holding their value instead of input or
	/// textarea controls, and top-level empty text widgets are skipped.
	/// </summary>
	public bool FlattenFields;

	/// <summary>
	/// When set, images are encoded in memory and placed inline as base64 data URIs; otherwise they
	/// are written to a '&lt;name&gt;.images' folder beside the source PDF.
	/// </summary>
	public bool EmbedImages;

	/// <summary>
	/// Lets SaveElementImage shrink bitmaps that are much larger than their on-page size before
	/// saving.
	/// </summary>
	public bool DownscaleImages = true;

	/// <summary>
	/// Maps an int derived from the MD5 of an image stream to a private Bitmap copy;
	/// DrawElementImage hands out copies, and Dispose frees the entries.
	/// </summary>
	private Hashtable imageCache = new Hashtable();

	/// <summary>
	/// Holds -1 until the first fixed-art image is saved, then the document's object count plus
	/// one, for file numbering.
	/// </summary>
	private int nextImageId = -1;

	/// <summary>
	/// Stacking order written into the stylesheet: controls on top, then annotation popups (7),
	/// annotations, text, images, vector images, and the page at the bottom.
	/// </summary>
	private const int ControlZIndex = 10;

	private const int AnnotationZIndex = 5;

	private const int TextZIndex = 3;

	private const int ImageZIndex = 2;

	private const int VectorZIndex = 1;

	private const int PageZIndex = 0;

	/// <summary>
	/// Lazily built list of page and annotation image segments served by the index-based accessors;
	/// ResetElements and Dispose drop it.
	/// </summary>
	private List<TextSegment> imageElements;

	/// <summary>
	/// Lazily extracted page elements; BuildContentHtml empties this list after it has used it.
	/// </summary>
	private List<TextSegment> elements;

	private bool disposed;

	protected HtmlPageRenderer(int pageNumber, PdfDocument document)
		: base(pageNumber, document)
	{
	}

	protected HtmlPageRenderer(PdfDictionary page, PdfDocument document)
		: base(page, document)
	{
	}

	/// <summary>
	/// The parameterless form applies the default output options; the two protected constructors
	/// above only forward to the base.
	/// </summary>
	protected HtmlPageRenderer()
	{
		InitializeState();
	}

	/// <summary>
	/// Used by the factory methods. It resolves the page's zero-based position in the document into
	/// ContextId (-1 when no page has that object number), and ContextId prefixes every saved image
	/// file name.
	/// </summary>
	private HtmlPageRenderer(int pageNumber, PdfDocument document, PdfUtil.ImageType imageType)
		: base(pageNumber, document)
	{
		InitializeState();
		ContextId = -1;
		for (int i = 0; i < document.Pages.Count; i++)
		{
			if (document.Pages[i].ObjectNumber == pageNumber)
			{
				ContextId = i;
				break;
			}
		}
		ImageFormat = imageType;
		// Scale is zoom per unit of rotated page width; for example, Zoom 1224 over a 612-wide
		// page gives 2.
		Scale = Zoom / RotatedWidth;
	}

	/// <summary>
	/// Default content switches: titles, annotations and appearances are included, markup is
	/// emitted, and hidden content is not skipped.
	/// </summary>
	public void InitializeState()
	{
		IncludeTitles = true;
		IncludeAnnotations = true;
		IncludeAppearance = true;
		EmitMarkup = true;
		SkipHidden = false;
	}

	/// <summary>
	/// Releases the cached element lists, disposes every cached bitmap and then lets the base
	/// release its resources. The bitmap cache is emptied on each call, whatever the disposed flag
	/// holds.
	/// </summary>
	public override void Dispose()
	{
		if (!disposed)
		{
			if (imageElements != null)
			{
				imageElements.Clear();
			}
			imageElements = null;
			if (elements != null)
			{
				elements.Clear();
				elements = null;
			}
		}
		foreach (DictionaryEntry item in imageCache)
		{
			Bitmap bitmap = (Bitmap)item.Value;
			PdfUtil.DisposeBitmap(ref bitmap);
		}
		imageCache.Clear();
		base.Dispose();
	}

	/// <summary>
	/// Decodes an element's image stream into a new 32-bit ARGB bitmap that the caller owns, or
	/// returns null when decoding fails. The image mask is applied before copying. The background
	/// is transparent for bmp and webp output and white otherwise. If DrawImage fails, the blank
	/// canvas is still returned. The intermediate bitmap is disposed on every path.
	/// </summary>
	public Bitmap RenderElementBitmap(TextSegment element)
	{
		StreamObject art = element.GetArt(Document);
		Bitmap bitmap = null;
		Bitmap result = null;
		try
		{
			try
			{
				// Any decoding exception is swallowed and treated like a null result.
				bitmap = ImageLoader.LoadBitmap(art, Document);
			}
			catch
			{
			}
			if (bitmap == null)
			{
				return null;
			}
			ImageLoader.ApplyImageMask(art.Dictionary, Document, ref bitmap, element);
			result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
			using (Graphics graphics = Graphics.FromImage(result))
			{
				BlockLayout.ApplyRenderingHints(graphics, RulesA, RulesB, RulesC);
				if (ImageFormat == PdfUtil.ImageType.bmp || ImageFormat == PdfUtil.ImageType.webp)
				{
					graphics.Clear(Color.Transparent);
				}
				else
				{
					graphics.Clear(Color.White);
				}
				try
				{
					graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
					return result;
				}
				catch (Exception)
				{
					return result;
				}
			}
		}
		finally
		{
			PdfUtil.DisposeBitmap(ref bitmap);
		}
	}

	/// <summary>
	/// Saves one image element to disk or to a data URI and returns the string to use as the img
	/// src. An empty string means nothing was saved, and callers use that to decide whether to
	/// record the image as written.
	/// </summary>
	private string SaveElementImage(TextSegment element, ref Bitmap canvas)
	{
		Bitmap bitmap = RenderElementBitmap(element);
		if (bitmap == null)
		{
			return "";
		}
		try
		{
			// Derived PdfPageRenderer instances do not save images here.
			if (this is PdfPageRenderer)
			{
				return "";
			}
			// A bitmap one pixel wide or tall is drawn onto the shared vector canvas instead. The
			// state left by RenderVectorImage is kept in element.Tag, and the caller gets an empty
			// string.
			if (bitmap.Width == 1 || bitmap.Height == 1)
			{
				object state = bitmap;
				RenderVectorImage(element, true, ref state, element.index, ref canvas);
				element.Tag = state;
				return "";
			}
			if (DownscaleImages)
			{
				Matrix2 matrix = element.StartMatrix.Clone();
				int targetHeight = PdfUtil.RoundToInt(matrix.Height * ScaleY);
				int targetWidth = PdfUtil.RoundToInt(matrix.Width * ScaleX);
				// Shrinks only when both sides exceed the on-page pixel size by more than 100. The
				// longer side is fitted and the other keeps the bitmap's aspect; for example,
				// 2000x1000 with a 400x300 target becomes 400x200.
				if (bitmap.Width > targetWidth + 100 && bitmap.Height > targetHeight + 100)
				{
					if (bitmap.Width > bitmap.Height)
					{
						targetHeight = (int)Math.Round(bitmap.Height * (double)targetWidth / Math.Max(1, bitmap.Width));
					}
					else
					{
						targetWidth = (int)Math.Round(bitmap.Width * (double)targetHeight / Math.Max(1, bitmap.Height));
					}
					Bitmap scaled = new Bitmap(targetWidth, targetHeight, PixelFormat.Format32bppArgb);
					using (Graphics graphics = Graphics.FromImage(scaled))
					{
						BlockLayout.ApplyRenderingHints(graphics, RulesA, RulesB, RulesC);
						if (ImageFormat == PdfUtil.ImageType.bmp || ImageFormat == PdfUtil.ImageType.webp)
						{
							graphics.Clear(Color.Transparent);
						}
						else
						{
							graphics.Clear(Color.White);
						}
						graphics.DrawImage(bitmap, new Rectangle(0, 0, targetWidth, targetHeight));
					}
					PdfUtil.DisposeBitmap(ref bitmap);
					bitmap = scaled;
				}
			}
			// File number is the element index for ordinary images. Fixed-art images use
			// nextImageId + 1, so the first gets 0 (nextImageId starts at -1) and later ones start
			// from the object count plus two.
			int number = !element.HasFixedArt ? element.index : element.Order;
			if (element.HasFixedArt)
			{
				number = nextImageId + 1;
				if (nextImageId == -1)
				{
					nextImageId = Document.ObjectCount + 1;
				}
			}
			Stream stream = null;
			string path = null;
			if (EmbedImages)
			{
				stream = new MemoryStream();
			}
			else
			{
				// Files go to '<PDF folder>/<PDF base name>.images', which is created on demand.
				string folder = Path.Combine(Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				// The name pattern is '<ContextId>i<number>.<format>', for example '0i12.png' for
				// image 12 on the first page; the loop raises the number while that name already
				// exists.
				path = folder + "\\" + ContextId + "i" + number + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
				int attempts = 100;
				while (attempts > 0 && File.Exists(path))
				{
					number++;
					path = folder + "\\" + ContextId + "i" + number + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
				}
				stream = File.OpenWrite(path);
			}
			// Every format except webp is encoded by GDI+. Webp is encoded at quality 75 through
			// the native encoder, and nothing is written when that library is missing.
			switch (ImageFormat)
			{
			case PdfUtil.ImageType.jpg:
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
				break;
			case PdfUtil.ImageType.bmp:
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
				break;
			case PdfUtil.ImageType.emf:
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Emf);
				break;
			case PdfUtil.ImageType.tif:
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
				break;
			case PdfUtil.ImageType.gif:
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
				break;
			case PdfUtil.ImageType.png:
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				break;
			case PdfUtil.ImageType.webp:
				if (NativeLibraryLoader.IsLibWebpAvailable())
				{
					using (WebpEncoder encoder = new WebpEncoder())
					{
						byte[] data = encoder.Encode(bitmap, 75);
						stream.Write(data, 0, data.Length);
					}
				}
				break;
			}
			stream.Flush();
			// The data URI uses the enum name as the MIME subtype, for example
			// 'data:image/png;base64,...'.
			if (EmbedImages)
			{
				path = "data:image/" + ImageFormat.ToString() + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
			}
			stream.Dispose();
			return path;
		}
		finally
		{
			PdfUtil.DisposeBitmap(ref bitmap);
		}
	}

	/// <summary>
	/// Two-phase vector rasterizer built around a page-sized canvas passed by reference. With
	/// renderOnly true it only draws the element onto the canvas, creating the canvas if it is
	/// null, and returns false. With renderOnly false it crops the canvas to its painted content
	/// and saves the crop as '&lt;ContextId&gt;v&lt;number&gt;'. It then stores {src, crop offset,
	/// crop size} into state, disposes the canvas and nulls it so the next group starts blank, and
	/// returns true. Callers pass a null element for this flush step.
	/// </summary>
	private bool RenderVectorImage(TextSegment element, bool renderOnly, ref object state, int number, ref Bitmap canvas)
	{
		bool result = false;
		if (element != null)
		{
			if (canvas == null)
			{
				// Canvas size is the rotated page in output pixels; for example, 612x792 at scale
				// 1.5 gives 918x1188.
				canvas = new Bitmap((int)(RotatedWidth * ScaleX), (int)(RotatedHeight * ScaleY), PixelFormat.Format32bppArgb);
				using (Graphics graphics = Graphics.FromImage(canvas))
				{
					if (ImageFormat == PdfUtil.ImageType.bmp || ImageFormat == PdfUtil.ImageType.webp)
					{
						graphics.Clear(Color.Transparent);
					}
					else
					{
						graphics.Clear(Color.White);
					}
				}
			}
			Graphics target = Graphics.FromImage(canvas);
			// The element's clip path limits what is drawn.
			PdfPageRenderer.ApplyClipPath(element, null, target);
			try
			{
				// Index -1 marks a vector element drawn through RenderElement, and it is skipped
				// when IsSpaced or IsLocked. Other elements are raster images drawn through
				// DrawElementImage, using the bitmap in state if there is one.
				if (element.index == -1)
				{
					if (!element.IsSpaced && !element.IsLocked)
					{
						RenderElement(ref element, ref target, null);
					}
				}
				else
				{
					DrawElementImage(element, ref target, ref state);
				}
			}
			finally
			{
				target.Dispose();
			}
		}
		if (renderOnly)
		{
			return result;
		}
		if (canvas == null)
		{
			return result;
		}
		Point offset;
		// A null crop means nothing was painted; nothing is saved and state keeps its previous
		// value.
		Image image = PdfUtil.CropToContent(canvas, out offset);
		if (image == null)
		{
			return result;
		}
		try
		{
			Stream stream = null;
			string path = null;
			if (EmbedImages)
			{
				stream = new MemoryStream();
			}
			else
			{
				string folder = Path.Combine(Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				path = Path.Combine(folder, ContextId + "v" + number + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat));
				stream = File.OpenWrite(path);
			}
			switch (ImageFormat)
			{
			case PdfUtil.ImageType.jpg:
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
				break;
			case PdfUtil.ImageType.bmp:
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
				break;
			case PdfUtil.ImageType.emf:
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Emf);
				break;
			case PdfUtil.ImageType.tif:
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
				break;
			case PdfUtil.ImageType.gif:
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
				break;
			case PdfUtil.ImageType.png:
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				break;
			case PdfUtil.ImageType.webp:
				if (NativeLibraryLoader.IsLibWebpAvailable())
				{
					using (WebpEncoder encoder = new WebpEncoder())
					{
						byte[] data = encoder.Encode((Bitmap)image, 75);
						stream.Write(data, 0, data.Length);
					}
				}
				break;
			}
			stream.Flush();
			if (EmbedImages)
			{
				path = "data:image/" + ImageFormat.ToString() + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
			}
			stream.Dispose();
			result = true;
			// BuildImageMarkup reads exactly this layout for floating elements: [0] src string,
			// [1] Point offset, [2] Size.
			state = new object[3]
			{
				path,
				offset,
				new Size(image.Width, image.Height)
			};
		}
		finally
		{
			// The crop may be the canvas itself, so it is disposed separately only when it is a
			// distinct image.
			if (image != canvas)
			{
				image.Dispose();
			}
			canvas.Dispose();
			canvas = null;
		}
		return result;
	}

	/// <summary>
	/// Draws an image element onto graphics at its page position. The bitmap comes from state if
	/// state holds one, otherwise from Picture or the element's image stream.
	/// </summary>
	protected void DrawElementImage(TextSegment element, ref Graphics graphics, ref object state)
	{
		DrawElementImage(element, ref graphics, false, default(Rectangle), ref state);
	}

	/// <summary>
	/// Maps the unit square through the element matrix to find where the image lands. It converts
	/// PDF's bottom-up coordinates to the top-down canvas and draws the bitmap as a parallelogram,
	/// so rotation, skew and flips carry over. The bitmap it used is disposed at the end, including
	/// one passed in state or taken from the element's Picture.
	/// </summary>
	private void DrawElementImage(TextSegment element, ref Graphics graphics, bool useRectangle, Rectangle destination, ref object state)
	{
		BlockLayout.ApplyRenderingHints(graphics, RulesA, RulesB, RulesC);
		Matrix2 matrix = element.StartMatrix.Clone();
		// Page offsets shift the placement before the corners are computed.
		matrix[2, 0] += OffsetX;
		matrix[2, 1] += OffsetY2;
		// Unit-square corners in the order top-left, top-right, bottom-right, bottom-left of the
		// image; image-space y=1 is its top.
		PointD[] corners = new PointD[4]
		{
			new PointD(0.0, 1.0),
			new PointD(1.0, 1.0),
			new PointD(1.0, 0.0),
			new PointD(0.0, 0.0)
		};
		corners[0] = matrix.Transform(corners[0]);
		corners[1] = matrix.Transform(corners[1]);
		corners[2] = matrix.Transform(corners[2]);
		corners[3] = matrix.Transform(corners[3]);
		// Box origin expressed along the rotated axes: at rotation 0 it is (BoxLeft, BoxHeight),
		// and at 90 or 270 the two swap.
		double boxOffsetY = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
		double boxOffsetX = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
		for (int i = 0; i < 4; i++)
		{
			corners[i].X -= boxOffsetX;
			// Flips y to a top-down origin; for example, a corner at y=700 on a 792-high page with
			// BoxHeight 0 lands at 92.
			corners[i].Y = (double)RotatedHeight + boxOffsetY - corners[i].Y;
		}
		Bitmap bitmap;
		if (state != null)
		{
			bitmap = state as Bitmap;
		}
		else if (element.IsImage)
		{
			bitmap = element.Picture;
		}
		else
		{
			StreamObject art = element.GetArt(Document);
			Bitmap loaded = null;
			try
			{
				if (element.HasFixedArt)
				{
					// Fixed-art images are cached under the first four bytes of the MD5 of their
					// raw data, read as an int. Callers get a copy, so the disposal at the end of
					// this method does not touch the cached bitmap.
					int key = BitConverter.ToInt32(new MD5CryptoServiceProvider().ComputeHash(art.Data), 0);
					Bitmap cached = (Bitmap)imageCache[key];
					if (cached != null)
					{
						loaded = new Bitmap(cached);
					}
					else
					{
						loaded = ImageLoader.LoadBitmap(art, Document);
						if (loaded != null)
						{
							imageCache[key] = new Bitmap(loaded);
						}
					}
				}
				else
				{
					loaded = ImageLoader.LoadBitmap(art, Document);
				}
				// An image that cannot be decoded is silently skipped.
				if (loaded == null)
				{
					return;
				}
				ImageLoader.ApplyImageMask(art.Dictionary, Document, ref loaded, element);
				bitmap = loaded;
			}
			catch (Exception innerException)
			{
				// Other failures surface as RenderException2 carrying the original exception.
				throw new RenderException2(innerException.Message, innerException);
			}
		}
		// Culls images whose top-left, top-right and bottom-left corners all lie beyond the same
		// page edge.
		if ((corners[0].X < 0.0 && corners[1].X < 0.0 && corners[3].X < 0.0) || (corners[0].X > (double)RotatedWidth && corners[1].X > (double)RotatedWidth && corners[3].X > (double)RotatedWidth) || (corners[0].Y < 0.0 && corners[1].Y < 0.0 && corners[3].Y < 0.0) || (corners[0].Y > (double)RotatedHeight && corners[1].Y > (double)RotatedHeight && corners[3].Y > (double)RotatedHeight))
		{
			return;
		}
		for (int j = 0; j < 4; j++)
		{
			// Corners become whole output pixels. PageScale is added to y, as it is to every other
			// top coordinate in this class.
			corners[j].X = PdfUtil.RoundToInt(corners[j].X * ScaleX);
			corners[j].Y = PdfUtil.RoundToInt(corners[j].Y * ScaleY + (double)PageScale);
		}
		if (!useRectangle)
		{
			try
			{
				// GDI+ maps the three points to the bitmap's upper-left, upper-right and
				// lower-left corners; drawing errors are ignored.
				graphics.DrawImage(bitmap, new PointF[3]
				{
					corners[0].ToPointF(),
					corners[1].ToPointF(),
					corners[3].ToPointF()
				});
			}
			catch (Exception)
			{
			}
		}
		else
		{
			graphics.DrawImage(bitmap, destination);
		}
		PdfUtil.DisposeBitmap(ref bitmap);
	}

	/// <summary>
	/// Builds one renderer per page in document order, each identified by the page's object number.
	/// </summary>
	public static HtmlPageRenderer[] CreateForDocument(PdfDocument document, PdfUtil.ImageType imageType)
	{
		List<HtmlPageRenderer> list = new List<HtmlPageRenderer>();
		for (int i = 0; i < document.Pages.Count; i++)
		{
			HtmlPageRenderer item = new HtmlPageRenderer(document.Pages[i].ObjectNumber, document, imageType);
			list.Add(item);
		}
		return list.ToArray();
	}

	/// <summary>
	/// The page is identified by its object number, not its position.
	/// </summary>
	public static HtmlPageRenderer CreateForPage(int pageNumber, PdfDocument document, PdfUtil.ImageType imageType)
	{
		return new HtmlPageRenderer(pageNumber, document, imageType);
	}

	/// <summary>
	/// Passes an empty path, so the file path is rebuilt from the element number.
	/// </summary>
	private string BuildImageMarkup(TextSegment element, object state)
	{
		return BuildImageMarkup(element, state, "");
	}

	/// <summary>
	/// Produces one absolutely positioned div holding an img for an image or vector element.
	/// Floating elements take src, position and size from the RenderVectorImage state. Raster
	/// images take their top-left from the element matrix plus a shift, because CSS places a box by
	/// its top-left corner while the PDF matrix anchors the image's bottom-left.
	/// </summary>
	private string BuildImageMarkup(TextSegment element, object state, string imagePath)
	{
		Matrix2 matrix = element.StartMatrix.Clone();
		int number = element.HasFixedArt ? element.Order : element.index;
		matrix[2, 0] += OffsetX;
		matrix[2, 1] += OffsetY2;
		string source = "";
		// Displayed size in pixels, at least 1, taken from the matrix's extent times the output
		// scale.
		double height = Math.Max(1.0, matrix.Height * ScaleY);
		double width = Math.Max(1.0, matrix.Width * ScaleX);
		double top = 0.0;
		double left = 0.0;
		int angle = 0;
		double radians = 0.0;
		bool flipH = false;
		bool flipV = false;
		double shiftX = 0.0;
		double shiftY = 0.0;
		double boxOffsetY = 0.0;
		double boxOffsetX = 0.0;
		if (element.IsFloating)
		{
			try
			{
				// state must be the {src, Point, Size} array; anything else produces an HTML
				// comment instead of an image.
				source = (string)((object[])state)[0];
				Point point = (Point)((object[])state)[1];
				left = point.X;
				top = point.Y;
				matrix[2, 0] = left + (double)OffsetX;
				matrix[2, 1] = top + (double)OffsetY2;
				Size size = (Size)((object[])state)[2];
				height = size.Height;
				width = size.Width;
			}
			catch
			{
				return "<!-- error converting vector to image for HTML -->";
			}
		}
		else
		{
			// Without an explicit path, the file name is rebuilt from the element number and
			// ContextId inside the images folder.
			if (string.IsNullOrEmpty(imagePath))
			{
				string folder = Path.Combine(Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images");
				source = folder + "\\\\" + ContextId + "i" + number + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
			}
			else
			{
				source = imagePath;
			}
			angle = matrix.Rotation;
			radians = angle * Math.PI / 180.0;
			flipH = matrix.IsFlippedHorizontally;
			flipV = matrix.IsFlippedVertically;
			shiftX = 0.0;
			// At angle 0 the top edge sits one image height above the anchor, so height 50 moves
			// the box up 50 px. A horizontal flip moves it left by its width, and a vertical flip
			// leaves it at the anchor.
			shiftY = -1.0 * height;
			if (angle == 0)
			{
				if (flipH)
				{
					shiftX -= width;
				}
				if (flipV)
				{
					shiftY = 0.0;
				}
			}
			else if (angle >= 0 && angle <= 90)
			{
				shiftY = -1.0 * height * Math.Cos(radians);
			}
			else if (angle < 0 && angle >= -90)
			{
				shiftX = height * Math.Sin(radians);
				shiftY = -1.0 * height * Math.Cos(radians) + width * Math.Sin(radians);
				if (flipV)
				{
					shiftX -= width * Math.Cos(radians);
				}
			}
			// For -90..-180 and -180..-270 the angle is reduced by 180 or 270, and the shift is
			// rebuilt from that reduced angle.
			if (angle < -90 && angle >= -180)
			{
				double reduced = (180f + angle) * Math.PI / 180.0;
				shiftY = -1.0 * width * Math.Sin(reduced);
				shiftX = -1.0 * width * Math.Cos(reduced) - height * Math.Sin(reduced);
				if (flipV)
				{
					shiftX += width * Math.Cos(reduced) + height * Math.Sin(reduced);
				}
				if (flipH)
				{
					shiftY += height * Math.Cos(reduced) - width * Math.Sin(reduced);
				}
			}
			if (angle < -180 && angle >= -270)
			{
				double reduced = (270f + angle) * Math.PI / 180.0;
				shiftX = -1.0 * width * Math.Sin(reduced);
				shiftY = 0.0;
			}
			// Box origin along the rotated axes, as in DrawElementImage.
			boxOffsetY = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
			boxOffsetX = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
		}
		string cssClass = "image";
		if (element.IsFloating)
		{
			// Vector crops already carry their page position, so only PageScale is added.
			top += PageScale;
			cssClass = "vector";
		}
		else
		{
			// Example: RotatedHeight 792, matrix y 100, box offset 0, scale 1, shiftY -50 and
			// PageScale 0 give top 642.
			top = ScaleY * (RotatedHeight - (matrix[2, 1] - boxOffsetY)) + shiftY + PageScale;
			left = ScaleX * (matrix[2, 0] - boxOffsetX) + shiftX;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;", new object[3]
		{
			cssClass,
			left,
			top
		});
		// CSS transforms are written only for fixed-art images; other images rely on the computed
		// left and top alone.
		if (element.HasFixedArt)
		{
			if (angle == 0)
			{
				// Unrotated flipped images are translated by their width and/or negative height
				// and mirrored with scaleX/scaleY. The same rule is repeated with the webkit, moz
				// and o prefixes and a legacy filter.
				if (flipH | flipV)
				{
					string translate;
					if (flipH)
					{
						translate = width.ToString(CultureInfo.InvariantCulture) + "px, ";
					}
					else
					{
						translate = "0px, ";
					}
					if (flipV)
					{
						translate += (-1.0 * height).ToString(CultureInfo.InvariantCulture) + "px";
					}
					else
					{
						translate += "0px";
					}
					stringBuilder.Append("transform-origin:left 0px 0px;transform:translate(" + translate + ")");
					if (flipH)
					{
						stringBuilder.Append(" scaleX(-1)");
					}
					if (flipV)
					{
						stringBuilder.Append(" scaleY(-1)");
					}
					stringBuilder.Append(";");
					stringBuilder.Append("-webkit-transform-origin:0px 0px;-webkit-transform:translate(" + translate + ")");
					if (flipH)
					{
						stringBuilder.Append(" scaleX(-1)");
					}
					if (flipV)
					{
						stringBuilder.Append(" scaleY(-1)");
					}
					stringBuilder.Append(";");
					stringBuilder.Append("-moz-transform-origin:0px 0px;-moz-transform:translate(" + translate + ")");
					if (flipH)
					{
						stringBuilder.Append(" scaleX(-1)");
					}
					if (flipV)
					{
						stringBuilder.Append(" scaleY(-1)");
					}
					stringBuilder.Append(";");
					stringBuilder.Append("-o-transform-origin:left 0%;-o-transform:translate(" + translate + ")");
					if (flipH)
					{
						stringBuilder.Append(" scaleX(-1)");
					}
					if (flipV)
					{
						stringBuilder.Append(" scaleY(-1)");
					}
					stringBuilder.Append(";");
					stringBuilder.Append("filter:");
					if (flipV)
					{
						stringBuilder.Append(" FlipV");
					}
					if (flipH)
					{
						stringBuilder.Append(" FlipH");
					}
					stringBuilder.Append(";");
				}
			}
			else
			{
				// Rotated images get rotate(angle) followed by a translate that brings the rotated
				// box back onto the anchor, rounded to whole pixels. For 0<angle≤90 and height h
				// it is (h·sin·cos, -h·sin²); for example, 90° with h 40 gives (0, -40).
				double offsetY = 0.0;
				double offsetX = 0.0;
				if (angle > 0 && angle <= 90)
				{
					double side = height * Math.Sin(radians);
					offsetY = -1.0 * side * Math.Sin(radians);
					offsetX = side * Math.Cos(radians);
				}
				if (angle < 0 && angle >= -90)
				{
					double side = -1.0 * width * Math.Sin(radians);
					offsetX = side * Math.Sin(radians);
					offsetY = side * Math.Cos(radians);
					if (flipV)
					{
						offsetX += width * Math.Cos(radians);
					}
				}
				if (angle < -90 && angle >= -180)
				{
					double reduced = (180f + angle) * Math.PI / 180.0;
					double along = height * Math.Cos(reduced) + width * Math.Sin(reduced);
					double across = width * Math.Cos(reduced);
					if (flipV)
					{
						across -= width * Math.Cos(reduced) + height * Math.Sin(reduced);
					}
					if (flipH)
					{
						along -= height * Math.Cos(reduced) - width * Math.Sin(reduced);
					}
					offsetX = -1.0 * across * Math.Cos(reduced);
					offsetY = across * Math.Sin(reduced);
					offsetY += -1.0 * along * Math.Sin(Math.PI / 2.0 - reduced);
					offsetX += -1.0 * along * Math.Cos(Math.PI / 2.0 - reduced);
				}
				if (angle < -180 && angle >= -270)
				{
					double reduced = (270f + angle) * Math.PI / 180.0;
					double along = height * Math.Sin(reduced);
					double across = width * Math.Sin(reduced) + height * Math.Cos(reduced);
					offsetX = -1.0 * across * Math.Sin(reduced);
					offsetY = -1.0 * across * Math.Cos(reduced);
					offsetX += along * Math.Cos(reduced);
					offsetY += -1.0 * along * Math.Sin(reduced);
				}
				string translate = ((int)Math.Round(offsetX, 0)).ToString() + "px, " + ((int)Math.Round(offsetY, 0)).ToString() + "px";
				CultureInfo invariantCulture = CultureInfo.InvariantCulture;
				stringBuilder.Append("transform-origin:left 0px 0px;transform:rotate(" + angle + "deg) translate(" + translate + ")");
				if (flipV)
				{
					stringBuilder.Append(" scaleX(-1)");
				}
				if (flipH)
				{
					stringBuilder.Append(" scaleY(-1)");
				}
				stringBuilder.Append(";");
				stringBuilder.Append("-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + angle + "deg) translate(" + translate + ")");
				if (flipV)
				{
					stringBuilder.Append(" scaleX(-1)");
				}
				if (flipH)
				{
					stringBuilder.Append(" scaleY(-1)");
				}
				stringBuilder.Append(";");
				stringBuilder.Append("-moz-transform-origin:0px 0px;-moz-transform:rotate(" + angle + "deg) translate(" + translate + ")");
				if (flipV)
				{
					stringBuilder.Append(" scaleX(-1)");
				}
				if (flipH)
				{
					stringBuilder.Append(" scaleY(-1)");
				}
				stringBuilder.Append(";");
				stringBuilder.Append("-o-transform-origin:left 0%;-o-transform:rotate(" + angle + "deg) translate(" + translate + ")");
				if (flipV)
				{
					stringBuilder.Append(" scaleX(-1)");
				}
				if (flipH)
				{
					stringBuilder.Append(" scaleY(-1)");
				}
				stringBuilder.Append(";");
				// Matrix filter coefficients are rounded to 12 decimals so values like cos 90°
				// print as 0 instead of a tiny exponent.
				double m11 = Math.Round(Math.Cos(radians), 12);
				double m12 = -1.0 * Math.Round(Math.Sin(radians), 12);
				double m21 = Math.Round(Math.Sin(radians), 12);
				double m22 = Math.Round(Math.Cos(radians), 12);
				stringBuilder.Append("filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + m11.ToString(invariantCulture) + ", M12=" + m12.ToString(invariantCulture) + ", M21=" + m21.ToString(invariantCulture) + ", M22=" + m22.ToString(invariantCulture) + ", sizingMethod='auto expand')");
				if (flipH)
				{
					stringBuilder.Append(" FlipV");
				}
				if (flipV)
				{
					stringBuilder.Append(" FlipH");
				}
				stringBuilder.Append(";");
			}
		}
		// Embedded images have no alt attribute. File images escape the path for the URI while
		// keeping backslashes, and use the file name as alt text.
		if (EmbedImages)
		{
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\"", new object[3]
			{
				PdfUtil.RoundToInt(width),
				PdfUtil.RoundToInt(height),
				source
			});
		}
		else
		{
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\" alt=\"{3}\"", new object[4]
			{
				PdfUtil.RoundToInt(width),
				PdfUtil.RoundToInt(height),
				Uri.EscapeUriString(source).Replace("%5C", "\\"),
				Path.GetFileName(source)
			});
		}
		stringBuilder.AppendLine("/></div>");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Writes form controls first, then annotation markup; returns an empty string when annotations
	/// are excluded.
	/// </summary>
	protected override string RenderContent()
	{
		if (IncludeAnnotations)
		{
			return BuildFormFieldsHtml() + BuildAnnotationsHtml();
		}
		return "";
	}

	/// <summary>
	/// Renders a stamp annotation's appearance stream, built by BuildStampAppearance at the given
	/// position, as one annotation div per segment. Contained images are saved and text is
	/// HTML-encoded. pageOffsets and pageIndexes are shared with BuildContentHtml, so an image
	/// already written for this page is not written again.
	/// </summary>
	protected string BuildAnnotationMarkup(PdfDictionary annotation, double top, double left)
	{
		List<TextSegment> list = BuildStampAppearance(annotation, top, left, null);
		string text = "";
		TextSegment pending = null;
		Bitmap canvas = null;
		foreach (TextSegment item in list)
		{
			// Segments flagged IsText with index -1 are skipped outright.
			if (item.IsText && item.index == -1)
			{
				continue;
			}
			string fontStyle = "";
			if (item.Font != null)
			{
				fontStyle = FontFamilyCss(item.Font);
			}
			// Each segment's div carries color, rotation, position, font size and font family
			// styles.
			text = text + "<div class=\"annotation\" style=\"" + BuildColorStyle(item) + BuildTextRotationStyle(item.StartMatrix, item, item.EndMatrix) + BuildPositionStyle(item.EndMatrix, item, item.StartMatrix) + BuildFontSizeStyle(item) + fontStyle + BuildColorStyle(item) + "\">";
			if (item.IsText)
			{
				if (item.index == -1)
				{
					object state = null;
					RenderVectorImage(item, true, ref state, item.Order, ref canvas);
					item.Tag = state;
					pending = item;
				}
				else if ((!item.HasFixedArt || !pageOffsets.Contains(item.Order)) && (item.HasFixedArt || !pageIndexes.Contains(item.index)) && SaveElementImage(item, ref canvas) != "")
				{
					if (item.HasFixedArt)
					{
						pageOffsets.Add(item.Order);
					}
					else
					{
						pageIndexes.Add(item.index);
					}
					item.Text = BuildImageMarkup(item, item.Tag);
					text += item.Text;
				}
			}
			else if (pending != null && (ImageFormat == PdfUtil.ImageType.bmp || ImageFormat == PdfUtil.ImageType.webp))
			{
				pending.Tag = null;
				if (RenderVectorImage(null, false, ref pending.Tag, pending.Order, ref canvas))
				{
					pending.Text = BuildImageMarkup(pending, pending.Tag);
					text += pending.Text;
				}
				pending = null;
			}
			else
			{
				item.Text = PdfUtil.CleanText(item.Text);
				text += PdfUtil.HtmlEncode(item.Text);
			}
			text += "</div>\r\n";
		}
		// A group still pending at the end is flushed, and the shared canvas is released.
		if (pending != null)
		{
			pending.Tag = null;
			if (RenderVectorImage(null, false, ref pending.Tag, pending.Order, ref canvas))
			{
				pending.Text = BuildImageMarkup(pending, pending.Tag);
				text += pending.Text;
			}
		}
		PdfUtil.DisposeBitmap(ref canvas);
		return text;
	}

	/// <summary>
	/// Walks the page's annotations in order and writes three kinds of markup. Stamps become boxes
	/// with hover titles plus their rendered appearance. Comment-like markup annotations become
	/// clickable popups. URI links become clickable overlays.
	/// </summary>
	private string BuildAnnotationsHtml()
	{
		if (Annotations == null)
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		PdfDictionary[] array = Annotations;
		foreach (PdfDictionary annotation in array)
		{
			if (annotation.HasSubtype("/Stamp"))
			{
				if (!IncludeTitles && !IncludeAnnotations && !IncludeAppearance)
				{
					continue;
				}
				// A stamp gets a box sized from the parsed /Rect, with /T and /Contents as the
				// tooltip.
				string text = annotation["/Rect"];
				double[] rect = ParseRectangle(text);
				stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" title=\"{5}\r\n {6}\"></div>", new object[7]
				{
					BuildRotationStyle(Rotation2, rect[2], rect[3]),
					rect[0],
					rect[1],
					rect[2],
					rect[3],
					PdfUtil.HtmlEncode(Document.DecodeText(annotation["/T"])),
					PdfUtil.HtmlEncode(Document.DecodeText(annotation["/Contents"]))
				}).AppendLine();
				if (annotation["/AP"] == null)
				{
					continue;
				}
				// The raw /Rect '[x1 y1 x2 y2]' is stripped of its brackets, and its first two
				// numbers are passed as the appearance's left and top.
				text = text.Substring(1, text.Length - 2).Trim();
				string[] parts = text.Split(new char[1]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				double left = PdfUtil.ParseDouble(parts[0]);
				double top = PdfUtil.ParseDouble(parts[1]);
				stringBuilder.Append(BuildAnnotationMarkup(annotation, top, left));
			}
			else if (annotation.HasSubtype("/Text") || annotation.HasSubtype("/Line") || annotation.HasSubtype("/Square") || annotation.HasSubtype("/Circle") || annotation.HasSubtype("/Polygon") || annotation.HasSubtype("/PolyLine") || annotation.HasSubtype("/Highlight") || annotation.HasSubtype("/Underline") || annotation.HasSubtype("/Squiggly") || annotation.HasSubtype("/Strikeout"))
			{
				if (!IncludeTitles && !IncludeAnnotations && !IncludeAppearance)
				{
					continue;
				}
				double[] rect = ParseRectangle(annotation["/Rect"]);
				// Popups are placed 200 scaled units left of the annotation, with the opener link
				// 130 px further right; annotations without text contents are skipped.
				rect[0] -= 200.0 * ScaleX;
				string contents = PdfUtil.HtmlEncode(Document.DecodeText(annotation["/Contents"])).Trim();
				string author = PdfUtil.HtmlEncode(Document.DecodeText(annotation["/T"]));
				string id = "annot" + annotation["/MyAdictId"];
				if (contents.Length <= 0)
				{
					continue;
				}
				// Every line-break style is normalized to \n and then turned into <p/>.
				contents = contents.Replace("\r\n", "\n");
				contents = contents.Replace("\r", "\n");
				contents = contents.Replace("\n", "<p/>");
				// The opener shows a hidden 197x240 popup found by the id 'annot' plus /MyAdictId;
				// the author link inside the popup hides it again.
				stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" style=\"left:{0:F1}px;top:{1:F1}px;\"><a href=\"#\" onclick=\"document.getElementById('{2}').style.visibility='visible';return false;\">Annotation</a></div>", new object[3]
				{
					rect[0] + 130.0,
					rect[1],
					id
				}).AppendLine().AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" id=\"{0}\" style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;left:{1:F1}px;top:{2:F1}px;width:197px;height:240px;\">", new object[3]
				{
					id,
					rect[0],
					rect[1]
				})
					.AppendFormat("<a href=\"#\" onclick=\"document.getElementById('{0}').style.visibility='hidden';return false;\">{1}</a><p/><hr/><p/>{2}</div>", id, author, contents)
					.AppendLine();
			}
			else
			{
				// Only links with an /A action, no /Dest, and IncludeLinkTargets set are
				// considered.
				if (!annotation.HasSubtype("/Link") || annotation["/Dest"] != null || annotation["/A"] == null || !IncludeLinkTargets)
				{
					continue;
				}
				string actionText = annotation["/A"];
				PdfDictionary action = null;
				// /A is either an inline dictionary or an indirect reference whose first token is
				// the object number.
				if (PdfUtil.StartsWithText(actionText, "<<"))
				{
					action = new PdfDictionary(actionText);
				}
				else
				{
					action = Document.GetObject(PdfUtil.ParseInt(actionText.Split(new char[2]
					{
						' ',
						'\n'
					})[0]));
				}
				// The URI must pass HasSafeScheme. It is HTML-encoded for the title and passed
				// through EscapeScriptString for the single-quoted script in onclick.
				if (action["/URI"] != null && HasSafeScheme(Document.DecodeText(action["/URI"])))
				{
					double[] rect = ParseRectangle(annotation["/Rect"]);
					// An overlay div the size of the link rectangle holds an inline image of the
					// same size, so the whole area can be clicked.
					stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"cursor:pointer;{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" ", new object[5]
					{
						BuildRotationStyle(Rotation2, rect[2], rect[3]),
						rect[0],
						rect[1],
						rect[2],
						rect[3]
					}).AppendFormat("title=\"{0}\" onclick=\"document.location='{1}';\"><img class=\"dummyimg\" width=\"{2}\" height=\"{3}\" src=\"data:image/gif;base64,R0lGODlhAQABAJH/AP///wAAAMDAwAAAACH5BAEAAAIALAAAAAABAAEAQAICVAEAOw==\" /></div>", PdfUtil.HtmlEncode(Document.DecodeText(action["/URI"])), EscapeScriptString(Document.DecodeText(action["/URI"])), PdfUtil.RoundToInt(rect[2]), PdfUtil.RoundToInt(rect[3]))
						.AppendLine();
				}
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Converts widget annotations into HTML form controls. Widgets with their own /FT become
	/// select, input or textarea elements, or buttons. Widgets without /FT are kids, whose field
	/// type, and for text fields the value and name, come from the /Parent object.
	/// </summary>
	private string BuildFormFieldsHtml()
	{
		if (Annotations == null)
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		PdfDictionary[] array = Annotations;
		foreach (PdfDictionary field in array)
		{
			if (!field.HasSubtype("/Widget"))
			{
				continue;
			}
			if (field["/FT"] != null)
			{
				if (field["/FT"] == "/Ch")
				{
					List<string> options = new List<string>();
					if (field["/Opt"] != null)
					{
						string optionsText = field["/Opt"];
						// An indirect /Opt is resolved by its object number before parsing.
						if (!PdfUtil.StartsWithChar(optionsText, '['))
						{
							optionsText = Document.FormatReference(PdfUtil.ParseInt(optionsText.Split(new char[2]
							{
								' ',
								'\n'
							})[0]));
						}
						// Collects the contents of every parenthesized literal, keeping backslash
						// escapes as two characters so an escaped ')' does not end the literal;
						// for example, '[(Red)(A\)B)]' yields 'Red' and 'A\)B'.
						bool inString = false;
						string current = "";
						for (int i = 0; i < optionsText.Length; i++)
						{
							char c = optionsText[i];
							if (!inString && c == '(')
							{
								inString = true;
								continue;
							}
							if (!inString)
							{
								continue;
							}
							if (c == ')')
							{
								options.Add(current);
								current = "";
								inString = false;
							}
							else if (c == '\\')
							{
								current += c;
								current += optionsText[i + 1];
								i++;
							}
							else
							{
								current += c;
							}
						}
					}
					string[] values = new string[options.Count];
					for (int j = 0; j < options.Count; j++)
					{
						// Each option is wrapped in parentheses again so DecodeText handles it as
						// a PDF string, then HTML-encoded.
						values[j] = PdfUtil.HtmlEncode(Document.DecodeText("(" + options[j] + ")"));
					}
					if (!IncludeComboBoxValues && !IncludeComboBoxTitles && !IncludeComboBoxAppearance)
					{
						continue;
					}
					double[] rect = ParseRectangle(field["/Rect"]);
					// Font size is the field height less 5, replaced by 10·FontScale (truncated)
					// when it exceeds 12·FontScale (truncated). For example, at FontScale 1 a
					// height of 30 gives 10 and a height of 14 gives 9.
					double fontSize = rect[3] - 5.0;
					if (fontSize > (int)(12.0 * FontScale))
					{
						fontSize = (int)(10.0 * FontScale);
					}
					string flagsText = ((field["/Ff"] != null) ? field["/Ff"] : "0");
					// Zero-based bit 17 is PDF choice flag 18 (Combo); the select gets the
					// multiple attribute when that bit is clear.
					string multiple = (!new BitArray(new int[1]
					{
						PdfUtil.ParseInt(flagsText)
					})[17] ? "multiple " : "");
					stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<select class=\"control\" style=\"font-size:{0:F1}px;{1}left:{2:F1}px;top:{3:F1}px;font-size:{4:F1}px;width:{5:F1}px;height:{6:F1}px;\" {7}name=\"{8}\">", new object[9]
					{
						fontSize,
						BuildRotationStyle(Rotation2, rect[2], rect[3]),
						rect[0],
						rect[1],
						fontSize,
						rect[2],
						rect[3],
						multiple,
						PdfUtil.HtmlEncode(Document.DecodeText(field["/T"]))
					}).AppendLine();
					// /V overrides /DV as the selected value.
					string selectedValue = "";
					if (field["/DV"] != null)
					{
						selectedValue = PdfUtil.HtmlEncode(Document.DecodeText(field["/DV"]));
					}
					if (field["/V"] != null)
					{
						selectedValue = PdfUtil.HtmlEncode(Document.DecodeText(field["/V"]));
					}
					// /I lists selected option indexes, possibly through a reference. When it has
					// entries it decides the selection, and the value comparison is not used.
					List<int> selectedIndexes = new List<int>();
					if (field["/I"] != null)
					{
						string indexesText = field["/I"];
						if (!PdfUtil.StartsWithChar(indexesText, '['))
						{
							indexesText = Document.FormatReference(PdfUtil.ParseInt(indexesText.Split(new char[2]
							{
								' ',
								'\n'
							})[0]));
						}
						indexesText = indexesText.Substring(1, indexesText.Length - 2).Trim();
						string[] indexParts = indexesText.Split(new char[1]
						{
							' '
						}, StringSplitOptions.RemoveEmptyEntries);
						foreach (string indexText in indexParts)
						{
							selectedIndexes.Add(PdfUtil.ParseInt(indexText));
						}
					}
					if (selectedIndexes.Count > 0)
					{
						int optionIndex = 0;
						foreach (string value in values)
						{
							stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", new object[1]
							{
								fontSize
							});
							if (selectedIndexes.Contains(optionIndex))
							{
								stringBuilder.Append(" selected");
							}
							stringBuilder.AppendFormat(" value=\"{0}\">{0}</option>", value).AppendLine();
							optionIndex++;
						}
					}
					else
					{
						foreach (string value in values)
						{
							stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", new object[1]
							{
								fontSize
							});
							if (value == selectedValue)
							{
								stringBuilder.Append(" selected");
							}
							stringBuilder.AppendFormat(" value=\"{0}\">{0}</option>", value).AppendLine();
						}
					}
					stringBuilder.AppendLine("</select>");
				}
				else if (field["/FT"] == "/Tx")
				{
					// Top-level text widgets are written only when titles are on and fields are
					// not flattened, and only when both /DV and /V are blank.
					if (!IncludeTextBoxTitles || FlattenFields)
					{
						continue;
					}
					string defaultValue = Document.DecodeText(field["/DV"]);
					string value = Document.DecodeText(field["/V"]);
					if (!string.IsNullOrEmpty(defaultValue) && defaultValue.Trim().Length > 0)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0)
					{
						continue;
					}
					double[] rect = ParseRectangle(field["/Rect"]);
					double fontSize = rect[3] - 5.0;
					if (fontSize > 12.0 * FontScale)
					{
						fontSize = 10.0 * FontScale;
					}
					string flagsText = ((field["/Ff"] != null) ? field["/Ff"] : "0");
					BitArray flags = new BitArray(new int[1]
					{
						PdfUtil.ParseInt(flagsText)
					});
					// Zero-based bits 12 and 13 are PDF text-field flags 13 (Multiline) and 14
					// (Password); multiline takes precedence and becomes a textarea.
					bool multiline = flags[12];
					bool password = flags[13];
					string inputType = ((!multiline) ? (password ? "password" : "text") : "");
					string name = PdfUtil.HtmlEncode(Document.DecodeText(field["/T"]));
					if (multiline)
					{
						stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", new object[7]
						{
							BuildRotationStyle(Rotation2, rect[2], rect[3]),
							fontSize,
							rect[0],
							rect[1],
							rect[2],
							rect[3],
							name
						}).AppendLine("</textarea>");
					}
					else
					{
						stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" />", new object[8]
						{
							BuildRotationStyle(Rotation2, rect[2], rect[3]),
							fontSize,
							rect[0],
							rect[1],
							rect[2],
							rect[3],
							name,
							inputType
						}).AppendLine();
					}
				}
				else if (field["/FT"] == "/Btn")
				{
					string flagsText = ((field["/Ff"] != null) ? field["/Ff"] : "0");
					BuildButtonHtml(field, flagsText, stringBuilder);
				}
			}
			else
			{
				// A widget without /FT is a kid; the first token of its /Parent reference is the
				// object number of the field that holds /FT, /V and /T.
				if (field["/Parent"] == null)
				{
					continue;
				}
				string parentText = field["/Parent"];
				parentText = parentText.Split(new char[2]
				{
					' ',
					'\n'
				})[0];
				PdfDictionary parent = Document.GetObject(PdfUtil.ParseInt(parentText));
				if (parent["/FT"] == "/Tx")
				{
					if (!IncludeTextBoxTitles && !IncludeTextBoxValues && !IncludeTextBoxAppearance)
					{
						continue;
					}
					double[] rect = ParseRectangle(field["/Rect"]);
					double fontSize = rect[3] - 5.0;
					if (fontSize > 12.0 * FontScale)
					{
						fontSize = 10.0 * FontScale;
					}
					// Flattened fields become a span showing /DV, or /V when /DV is blank, or
					// nothing.
					if (FlattenFields)
					{
						stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", new object[6]
						{
							BuildRotationStyle(Rotation2, rect[2], rect[3]),
							fontSize,
							rect[0],
							rect[1],
							rect[2],
							rect[3]
						});
						string value = Document.DecodeText(parent["/DV"]);
						if (value == null || value.Trim().Length == 0)
						{
							value = Document.DecodeText(parent["/V"]);
						}
						if (value == null)
						{
							value = "";
						}
						stringBuilder.Append(PdfUtil.HtmlEncode(value)).AppendLine("</span>");
					}
					else
					{
						// Otherwise the field becomes an editable textarea with the same value
						// rule, named by the parent's /T.
						stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;", new object[6]
						{
							BuildRotationStyle(Rotation2, rect[2], rect[3]),
							fontSize,
							rect[0],
							rect[1],
							rect[2],
							rect[3]
						});
						string value = Document.DecodeText(parent["/DV"]);
						if (value == null || value.Trim().Length == 0)
						{
							value = Document.DecodeText(parent["/V"]);
						}
						if (value == null)
						{
							value = "";
						}
						stringBuilder.Append("\" name=\"").Append(PdfUtil.HtmlEncode(Document.DecodeText(parent["/T"]))).Append("\">")
							.Append(PdfUtil.HtmlEncode(value))
							.AppendLine("</textarea>");
					}
				}
				else if (parent["/FT"] == "/Btn")
				{
					// Button flags come from the parent, but the widget's own dictionary supplies
					// the rectangle, name and appearance.
					string flagsText = ((parent["/Ff"] != null) ? parent["/Ff"] : "0");
					BuildButtonHtml(field, flagsText, stringBuilder);
				}
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Chooses the button kind from the field flags. Zero-based bit 16 (PDF pushbutton flag 17)
	/// gives a plain button with the /MK caption, bit 15 (PDF radio flag 16) gives a radio input,
	/// and anything else gives a checkbox.
	/// </summary>
	private void BuildButtonHtml(PdfDictionary field, string flagsText, StringBuilder builder)
	{
		BitArray flags = new BitArray(new int[1]
		{
			PdfUtil.ParseInt(flagsText)
		});
		if (flags[16])
		{
			if (!IncludeRadioTitles && !IncludeRadioValues && !IncludeRadioAppearance)
			{
				return;
			}
			double[] rect = ParseRectangle(field["/Rect"]);
			// Font size is the height less 6, capped at 10·FontScale.
			double fontSize = rect[3] - 6.0;
			if (fontSize > 10.0 * FontScale)
			{
				fontSize = 10.0 * FontScale;
			}
			PdfDictionary appearance = Document.ResolveDictionary(field["/MK"]);
			string caption = ((appearance != null) ? Document.DecodeText(appearance["/CA"]) : "");
			builder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"button\" class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{7}\"/>", new object[8]
			{
				BuildRotationStyle(Rotation2, rect[2], rect[3]),
				fontSize,
				rect[0],
				rect[1],
				rect[2],
				rect[3],
				PdfUtil.HtmlEncode(Document.DecodeText(field["/T"])),
				PdfUtil.HtmlEncode(caption)
			}).AppendLine();
		}
		else if (flags[15])
		{
			if (!IncludeListBoxTitles && !IncludeListBoxValues && !IncludeListBoxAppearance)
			{
				return;
			}
			double[] rect = ParseRectangle(field["/Rect"]);
			PdfDictionary parent = Document.ResolveDictionary(field["/Parent"]);
			// Radio name and current value come from the parent when /Parent resolves; otherwise
			// both come from the widget's /T.
			string name = Document.DecodeText((parent != null) ? parent["/T"] : field["/T"]);
			string selected = Document.DecodeText((parent != null) ? parent["/V"] : field["/T"]);
			if (selected != null)
			{
				selected = selected.TrimStart('/');
			}
			PdfDictionary appearance = Document.ResolveDictionary(field["/AP"]);
			// The radio's state is the first key of its /AP /N dictionary without the leading
			// slash. It is checked when that state equals the selected value, also stripped of its
			// slash; for example, /V '/Yes' and key '/Yes' match.
			string state = Document.ResolveDictionary(appearance["/N"]).GetFirstKey().TrimStart('/');
			string checkedAttribute = ((selected == state) ? " checked=\"checked\"" : "");
			builder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"radio\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />", new object[7]
			{
				BuildRotationStyle(Rotation2, rect[2], rect[3]),
				rect[0] - 4.0,
				rect[1],
				rect[3],
				PdfUtil.HtmlEncode(name),
				PdfUtil.HtmlEncode(state),
				checkedAttribute
			}).AppendLine();
		}
		else
		{
			if (!IncludeCheckBoxTitles && !IncludeCheckBoxValues && !IncludeCheckBoxAppearance)
			{
				return;
			}
			double[] rect = ParseRectangle(field["/Rect"]);
			string name = field["/T"];
			// Checked unless /AS is exactly /Off, so a checkbox without /AS shows as checked. The
			// name is the raw /T string, not decoded, and both radios and checkboxes are shifted 4
			// px left.
			int isChecked = 1;
			if (field["/AS"] != null && field["/AS"] == "/Off")
			{
				isChecked = 0;
			}
			string checkedAttribute = ((isChecked == 1) ? "checked=\"checked\" " : "");
			builder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" {5}/>", new object[6]
			{
				BuildRotationStyle(Rotation2, rect[2], rect[3]),
				rect[0] - 4.0,
				rect[1],
				rect[3],
				PdfUtil.HtmlEncode(name),
				checkedAttribute
			}).AppendLine();
		}
	}

	/// <summary>
	/// Assembles a page: a page-sized div holding form and annotation markup first, then text,
	/// images and vectors. The div sits between comments numbered from 1 and is followed by an
	/// empty paragraph.
	/// </summary>
	public virtual string RenderPageHtml(int pageIndex)
	{
		StringBuilder stringBuilder = new StringBuilder();
		double height = ScaleY * (float)RotatedHeight;
		double width = ScaleX * (float)RotatedWidth;
		stringBuilder.AppendLine(string.Format("<!-- page {0} begin -->", pageIndex + 1)).AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width:{0:F1}px;height:{1:F1}px;\">", new object[2]
		{
			width,
			height
		})
			.AppendLine()
			.AppendLine(RenderContent())
			.AppendLine(BuildContentHtml())
			.AppendLine("</div>")
			.AppendLine(string.Format("<!-- page {0} end -->", pageIndex + 1))
			.AppendLine("<p></p>");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Extracts the elements once and caches them; SplitCharacters selects the third
	/// ExtractElements argument.
	/// </summary>
	private List<TextSegment> GetElements()
	{
		if (elements == null)
		{
			if (SplitCharacters)
			{
				elements = ExtractElements(AlternateOrder, false, false);
			}
			else
			{
				elements = ExtractElements(AlternateOrder, false, true);
			}
		}
		return elements;
	}

	/// <summary>
	/// Sorts the cached elements into text segments, saved images and vector groups. It then writes
	/// text as spans grouped by shared appearance, followed by image divs (when HasSoftMask) and
	/// vector divs (when HasBlendMode). Images are saved during the scan. Text outside the clip is
	/// dropped; with KeepAllText and a partial clip, it is trimmed to the visible characters
	/// instead.
	/// </summary>
	private string BuildContentHtml()
	{
		// When the clip covers the whole page, no clip tests are applied to images and text
		// trimming is skipped.
		bool ignoreClip = CoversFullPage();
		GetElements();
		List<TextSegment> textSegments = new List<TextSegment>();
		List<KeyValuePair<TextSegment, string>> images = new List<KeyValuePair<TextSegment, string>>();
		List<TextSegment> vectors = new List<TextSegment>();
		double left = ClipLeft;
		double right = ClipRight;
		double top = ClipTop;
		double bottom = ClipBottom;
		double textTop = ClipTop;
		double textBottom = ClipBottom;
		// With a negative BoxHeight, text y values are flipped into positive space, so the text
		// bounds are negated too.
		if (BoxHeight < 0.0)
		{
			textTop = 0.0 - ClipTop;
			textBottom = 0.0 - ClipBottom;
		}
		TextSegment pending = null;
		Bitmap canvas = null;
		for (int i = 0; i < elements.Count; i++)
		{
			TextSegment segment = elements[i];
			if (segment.IsText)
			{
				if (segment.index != -1)
				{
					// An image is saved only when HasSoftMask is set, it lies inside the clip (or
					// clipping is off), and this page has not already written it.
					if (HasSoftMask && (ignoreClip || (!(segment.StartMatrix[2, 0] < left) && !(segment.StartMatrix[2, 0] > right) && !(segment.StartMatrix[2, 1] < top) && !(segment.StartMatrix[2, 1] > bottom))) && ((segment.HasFixedArt && !pageOffsets.Contains(segment.Order)) || (!segment.HasFixedArt && !pageIndexes.Contains(segment.index))))
					{
						string path = SaveElementImage(segment, ref canvas);
						if (path != "")
						{
							if (segment.HasFixedArt)
							{
								pageOffsets.Add(segment.Order);
							}
							else
							{
								pageIndexes.Add(segment.index);
							}
							images.Add(new KeyValuePair<TextSegment, string>(segment, path));
						}
					}
				}
				else if (HasBlendMode)
				{
					object state = null;
					RenderVectorImage(segment, true, ref state, segment.Order, ref canvas);
					segment.Tag = state;
					pending = segment;
				}
				continue;
			}
			if (pending != null && (ImageFormat == PdfUtil.ImageType.bmp || ImageFormat == PdfUtil.ImageType.webp))
			{
				pending.Tag = null;
				if (RenderVectorImage(null, false, ref pending.Tag, pending.Order, ref canvas))
				{
					vectors.Add(pending);
				}
				pending = null;
			}
			// For a negative BoxHeight, text y is shifted by the rotated height, changing the
			// segment in place.
			if (BoxHeight < 0.0)
			{
				segment.StartMatrix.Y = RotatedHeight + segment.StartMatrix.Y;
				segment.EndMatrix.Y = RotatedHeight + segment.EndMatrix.Y;
			}
			if (!KeepAllText && (segment.StartMatrix[2, 0] < left || segment.StartMatrix[2, 0] > right || segment.StartMatrix[2, 1] < textTop || segment.StartMatrix[2, 1] > textBottom))
			{
				continue;
			}
			// Segments made only of spaces produce no markup.
			bool blank = true;
			string content = segment.Text;
			for (int j = 0; j < content.Length; j++)
			{
				if (content[j] != ' ')
				{
					blank = false;
					break;
				}
			}
			if (blank)
			{
				continue;
			}
			if (SplitCharacters)
			{
				textSegments.Add(segment);
				continue;
			}
			// With a partial clip and KeepAllText, walks the glyph advances and keeps the run of
			// characters whose start and end lie inside. StartMatrix moves to the first kept glyph
			// and EndMatrix to where the run leaves; for example, 'Hello' with 'He' left of the
			// clip becomes 'llo'.
			if (!ignoreClip && KeepAllText)
			{
				Matrix2 matrix = segment.StartMatrix.Clone();
				double x = segment.StartMatrix[2, 0];
				double y = segment.StartMatrix[2, 1];
				BlockLayout.ComputeRotatedOffset(Rotation2, segment, ref x, ref y);
				bool started = false;
				StringBuilder visible = new StringBuilder();
				for (int k = 0; k < segment.Advances.Count; k++)
				{
					bool inside = false;
					if (matrix[2, 0] >= left && matrix[2, 0] <= right && y >= textTop && matrix[2, 1] <= textBottom)
					{
						inside = true;
					}
					else if (started)
					{
						segment.EndMatrix = matrix.Clone();
						break;
					}
					Matrix2 previous = matrix.Clone();
					matrix = matrix.Advance((double)segment.Advances[k]);
					if (inside && matrix[2, 0] >= left && matrix[2, 0] <= right && y >= textTop && matrix[2, 1] <= textBottom)
					{
						if (!started)
						{
							started = true;
							segment.StartMatrix = previous.Clone();
						}
						visible.Append(segment.Builder[k]);
					}
					else if (started)
					{
						segment.EndMatrix = previous.Clone();
						break;
					}
				}
				if (visible.Length > 0)
				{
					segment.Text = visible.ToString();
					textSegments.Add(segment);
				}
			}
			else
			{
				textSegments.Add(segment);
			}
		}
		if (pending != null)
		{
			pending.Tag = null;
			if (RenderVectorImage(null, false, ref pending.Tag, pending.Order, ref canvas))
			{
				vectors.Add(pending);
			}
		}
		// The cached element list is emptied here, so later GetElements calls return the empty
		// list rather than extracting again.
		elements.Clear();
		TextSegment last = null;
		StringBuilder stringBuilder = new StringBuilder();
		for (int l = 0; l < textSegments.Count; l++)
		{
			TextSegment segment = textSegments[l];
			// A new span opens only when the appearance differs from the previous segment, so
			// consecutive runs with the same color, size and font share one span.
			if (!segment.IsSameAppearance(last, true))
			{
				if (last != null)
				{
					stringBuilder.AppendLine("</span>");
				}
				stringBuilder.Append("<span style=\"");
				stringBuilder.Append(BuildColorStyle(segment));
				stringBuilder.Append(BuildFontSizeStyle(segment));
				stringBuilder.Append(FontFamilyCss(segment.Font));
				stringBuilder.Append(segment.Font.GetCssFontStyle());
				stringBuilder.Append(segment.Font.GetCssFontWeight());
				stringBuilder.AppendLine("\">");
			}
			AppendTextElement(ref segment, ref last, ref stringBuilder);
			last = segment;
		}
		if (last != null)
		{
			stringBuilder.AppendLine("</span>");
		}
		// Images and vectors come after all text spans in the markup; the stylesheet's z-index,
		// not document order, keeps text above them.
		if (HasSoftMask)
		{
			for (int m = 0; m < images.Count; m++)
			{
				KeyValuePair<TextSegment, string> image = images[m];
				stringBuilder.Append(BuildImageMarkup(image.Key, image.Key.Tag, image.Value));
			}
		}
		if (HasBlendMode)
		{
			for (int n = 0; n < vectors.Count; n++)
			{
				TextSegment vector = vectors[n];
				stringBuilder.Append(BuildImageMarkup(vector, vector.Tag));
			}
		}
		PdfUtil.DisposeBitmap(ref canvas);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Builds, once, the list used by the index-based accessors. It holds page image segments
	/// inside the clip plus image segments from the appearance streams of markup, ink and
	/// file-attachment annotations.
	/// </summary>
	private List<TextSegment> GetImageElements()
	{
		if (imageElements != null)
		{
			return imageElements;
		}
		bool ignoreClip = CoversFullPage();
		double left = ClipLeft;
		double right = ClipRight;
		double top = ClipTop;
		double bottom = ClipBottom;
		GetElements();
		imageElements = new List<TextSegment>();
		for (int i = 0; i < elements.Count; i++)
		{
			TextSegment segment = elements[i];
			if (segment.IsText && segment.index != -1)
			{
				if (ignoreClip || (!(segment.StartMatrix.X < left) && !(segment.StartMatrix.X > right) && !(segment.StartMatrix.Y < top) && !(segment.StartMatrix.Y > bottom)))
				{
					imageElements.Add(segment);
				}
			}
		}
		if (Annotations != null)
		{
			PdfDictionary[] array = Annotations;
			foreach (PdfDictionary annotation in array)
			{
				if (!annotation.HasSubtype("/Text") && !annotation.HasSubtype("/Line") && !annotation.HasSubtype("/Square") && !annotation.HasSubtype("/Circle") && !annotation.HasSubtype("/Polygon") && !annotation.HasSubtype("/PolyLine") && !annotation.HasSubtype("/Underline") && !annotation.HasSubtype("/Squiggly") && !annotation.HasSubtype("/Strikeout") && !annotation.HasSubtype("/Ink") && !annotation.HasSubtype("/FileAttachment"))
				{
					continue;
				}
				// /Rect may be an indirect reference; after resolving, the four bracketed numbers
				// are split.
				string rectText = annotation["/Rect"];
				if (PdfUtil.IsReferenceValue(rectText))
				{
					rectText = Document.ResolveIndirect(rectText).Trim();
				}
				rectText = rectText.Substring(1, rectText.Length - 2).Trim();
				string[] parts = rectText.Split(new char[1]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				double x = 0.0;
				double y = 0.0;
				// Uses the smaller of each coordinate pair, so a rectangle given with reversed
				// corners still yields its lower-left, then subtracts the box origin.
				if (PdfUtil.ParseDouble(parts[0]) < PdfUtil.ParseDouble(parts[2]))
				{
					x = PdfUtil.ParseDouble(parts[0]) - BoxLeft;
				}
				else
				{
					x = PdfUtil.ParseDouble(parts[2]) - BoxLeft;
				}
				if (PdfUtil.ParseDouble(parts[1]) < PdfUtil.ParseDouble(parts[3]))
				{
					y = PdfUtil.ParseDouble(parts[1]) - BoxHeight;
				}
				else
				{
					y = PdfUtil.ParseDouble(parts[3]) - BoxHeight;
				}
				// AutoSize maps the point into the rotated page before y is flipped to top-down.
				if (AutoSize)
				{
					Matrix2 position = new Matrix2();
					position[2, 0] = x;
					position[2, 1] = y;
					Matrix2 rotated = position.Rotate(Width, Height, Rotation2);
					x = rotated[2, 0];
					y = rotated[2, 1];
				}
				y = RotatedHeight - y;
				List<TextSegment> list = null;
				if (annotation["/AP"] != null)
				{
					list = BuildStampAppearance(annotation, y, x, null);
				}
				if (list == null || list.Count <= 0)
				{
					continue;
				}
				foreach (TextSegment item in list)
				{
					if (item.IsText && (item.index >= 0 || item.Picture != null))
					{
						PointD corner = new PointD(PdfUtil.ParseDouble(parts[0]), PdfUtil.ParseDouble(parts[1]));
						// The clip test uses the raw /Rect lower-left, not the converted position.
						if (ignoreClip || (!(corner.X < left) && !(corner.X > right) && !(corner.Y < top) && !(corner.Y > bottom)))
						{
							imageElements.Add(item);
						}
					}
				}
			}
		}
		return imageElements;
	}

	/// <summary>
	/// Builds the image list on first use; the count includes annotation images.
	/// </summary>
	public int GetElementCount()
	{
		if (imageElements == null)
		{
			GetImageElements();
		}
		return imageElements.Count;
	}

	/// <summary>
	/// Only the image list is dropped; the next accessor call rebuilds it from GetElements.
	/// </summary>
	public void ResetElements()
	{
		imageElements = null;
	}

	/// <summary>
	/// When original is true, returns the decoded bitmap at its native size. When false, the bitmap
	/// is resized to the placement's proportions and turned by its quadrant. The caller owns the
	/// result, which is null when decoding fails.
	/// </summary>
	public Bitmap GetElementBitmap(int index, bool original)
	{
		if (imageElements == null)
		{
			GetImageElements();
		}
		if (!original)
		{
			return RenderScaledBitmap(imageElements[index]);
		}
		return RenderElementBitmap(imageElements[index]);
	}

	/// <summary>
	/// Returns the raw image stream. The image list must already exist, because unlike the other
	/// accessors this one does not build it.
	/// </summary>
	public StreamObject GetElementImageData(int index)
	{
		return imageElements[index].GetArt(Document);
	}

	/// <summary>
	/// With useMatrix, the rectangle runs from StartMatrix to EndMatrix, with zero size when
	/// EndMatrix is null. Otherwise it is the axis-aligned bounds of the rotated quad.
	/// </summary>
	public RectangleF GetElementBounds(int index, bool useMatrix)
	{
		if (imageElements == null)
		{
			GetImageElements();
		}
		TextSegment element = imageElements[index];
		if (useMatrix)
		{
			return new RectangleF((float)element.StartMatrix.X, (float)element.StartMatrix.Y, (element.EndMatrix != null) ? ((float)(element.EndMatrix.X - element.StartMatrix.X)) : 0f, (element.EndMatrix != null) ? ((float)(element.EndMatrix.Y - element.StartMatrix.Y)) : 0f);
		}
		PointD[] corners = GetRotatedQuad(element);
		PointF[] points = new PointF[4]
		{
			corners[0].ToPointF(),
			corners[1].ToPointF(),
			corners[2].ToPointF(),
			corners[3].ToPointF()
		};
		// Path point types: 0 starts the figure, and 1 draws a line to each following corner.
		byte[] types = new byte[4]
		{
			0,
			1,
			1,
			1
		};
		GraphicsPath graphicsPath = new GraphicsPath(points, types);
		return graphicsPath.GetBounds();
	}

	/// <summary>
	/// Rescales the decoded bitmap to the placement matrix's proportions at about the bitmap's
	/// resolution. The factor is bitmap pixels per matrix unit along whichever side is larger,
	/// defaulting to width. For example, a 1000x500 bitmap placed in a 200x200 matrix gives factor
	/// 5 and a 1000x1000 result.
	/// </summary>
	private Bitmap RenderScaledBitmap(TextSegment element)
	{
		Bitmap bitmap = RenderElementBitmap(element);
		if (bitmap == null)
		{
			return null;
		}
		Matrix2 matrix = element.StartMatrix.Clone();
		double factor;
		if (bitmap.Width > matrix.Width)
		{
			factor = bitmap.Width / matrix.Width;
		}
		else if (bitmap.Height > matrix.Height)
		{
			factor = bitmap.Height / matrix.Height;
		}
		else
		{
			factor = bitmap.Width / matrix.Width;
		}
		int width = Math.Max(1, PdfUtil.RoundToInt(matrix.Width * factor));
		int height = Math.Max(1, PdfUtil.RoundToInt(matrix.Height * factor));
		Bitmap scaled = new Bitmap(width, height, PixelFormat.Format32bppArgb);
		using (Graphics graphics = Graphics.FromImage(scaled))
		{
			BlockLayout.ApplyRenderingHints(graphics, RulesA, RulesB, RulesC);
			// Only bmp gets a transparent background here.
			if (ImageFormat == PdfUtil.ImageType.bmp)
			{
				graphics.Clear(Color.Transparent);
			}
			else
			{
				graphics.Clear(Color.White);
			}
			graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height));
		}
		PdfUtil.DisposeBitmap(ref bitmap);
		bitmap = scaled;
		// Quadrant-rotated elements are turned: 90° for vertical text, 270° for upside-down text,
		// otherwise 180°.
		if (element.HasQuadrant)
		{
			if (element.IsVerticalText)
			{
				bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			else if (element.IsUpsideDown)
			{
				bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			else
			{
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
		}
		return bitmap;
	}

	/// <summary>
	/// Appends the markup for one text segment. Form-control segments are delegated, Type3 fonts
	/// are rendered glyph by glyph from their procedures, and ordinary text becomes either one span
	/// per run or, with SplitCharacters, one span per non-space character.
	/// </summary>
	private void AppendTextElement(ref TextSegment element, ref TextSegment previous, ref StringBuilder builder)
	{
		if (element.ControlKind == Step.TextBox)
		{
			AppendTextField(ref element, ref builder);
			return;
		}
		if (element.ControlKind == Step.CheckBox)
		{
			AppendCheckBox(ref element, ref builder);
			return;
		}
		if (element.Font.Kind == FontType.Type3)
		{
			Matrix2 position = element.StartMatrix.Clone();
			// The font matrix pre-positions the pen only when it is a pure ±1 scale on both axes.
			if (Math.Abs(element.Font.Transform[0, 0]) == 1.0 && Math.Abs(element.Font.Transform[1, 1]) == 1.0)
			{
				position = element.Font.Transform * position;
			}
			for (int i = 0; i < Math.Min(element.Codes.Count, element.Advances.Count); i++)
			{
				Matrix2 glyphStart = position.Clone();
				// The pen advances before the glyph lookup, so glyphs without a name still take up
				// their space.
				position = position.Advance((double)element.Advances[i]);
				if (element.Font.GlyphNames[Convert.ToInt32(element.Codes[i])] == null)
				{
					continue;
				}
				// Each glyph's procedure is parsed as a small content stream: its object number
				// goes into a synthetic /Contents array, which a new PageContentReader runs with
				// the element's fill and stroke colors.
				int procNumber = element.Font.CharProcs[element.Font.GlyphNames[Convert.ToInt32(element.Codes[i])]];
				PageContentReader reader = new PageContentReader(ResourceTag, false, Rotation2, Width, Height, RotatedHeight, BoxLeft, BoxRight, BoxHeight, BoxBottom, ScaleX, ScaleY, PageScale, false);
				PdfDictionary resources = new PdfDictionary("<</Resources <<>>>>");
				resources.Add("/Contents", "[" + procNumber + " 0 obj]");
				Matrix2 matrix = element.StartMatrix.Clone();
				Matrix2 fontMatrix = element.Font.Transform.Clone();
				// The horizontal scale also includes Quality/100. When the result is not a plain
				// ±1 scale, the glyph matrix is combined with it and offset from the glyph start.
				fontMatrix[0, 0] *= element.Style.ZoomX * (element.Style.Quality / 100.0);
				fontMatrix[1, 1] *= element.Style.ZoomX;
				if (Math.Abs(fontMatrix[0, 0]) != 1.0 || Math.Abs(fontMatrix[1, 1]) != 1.0 || fontMatrix[0, 1] != 0.0 || fontMatrix[1, 0] != 0.0)
				{
					matrix *= fontMatrix;
					matrix[2, 0] = fontMatrix.X + glyphStart.X;
					matrix[2, 1] = fontMatrix.Y + glyphStart.Y;
				}
				else
				{
					matrix[2, 0] = glyphStart.X;
					matrix[2, 1] = glyphStart.Y;
				}
				reader.UseCachedState = true;
				List<TextSegment> glyphElements = reader.ParseContentWithOptions(ref resources, ref Document, false, matrix, element.Scheme.FillColor, element.Scheme.StrokeColor, false, null, null);
				TextSegment last = null;
				Bitmap canvas = null;
				foreach (TextSegment glyphElement in glyphElements)
				{
					TextSegment current = glyphElement;
					// Non-image results recurse through this method. Floating ones become vector
					// images saved immediately, and image results are saved from a duplicate.
					if (!glyphElement.IsText)
					{
						AppendTextElement(ref current, ref last, ref builder);
					}
					else if (glyphElement.IsFloating)
					{
						object state = null;
						if (RenderVectorImage(glyphElement, false, ref state, glyphElement.Order, ref canvas))
						{
							glyphElement.Text = BuildImageMarkup(glyphElement, state);
							builder.Append(glyphElement.Text);
						}
						PdfUtil.DisposeBitmap(ref canvas);
					}
					else
					{
						TextSegment copy = glyphElement.Duplicate();
						string path = SaveElementImage(copy, ref canvas);
						if (path != "")
						{
							copy.Text = BuildImageMarkup(copy, copy.Tag, path);
							builder.Append(copy.Text);
						}
					}
					last = current;
				}
			}
			return;
		}
		// Fonts flagged IsStandardUnembedded that have no /Encoding have their codes mapped to
		// Unicode before HTML encoding.
		if (element.Font.IsStandardUnembedded && element.Font.Dictionary["/Encoding"] == null)
		{
			StringBuilder mapped = new StringBuilder();
			string text = element.Text;
			foreach (char character in text)
			{
				mapped.Append(element.Font.MapToUnicode(character));
			}
			element.Text = mapped.ToString();
		}
		if (!SplitCharacters)
		{
			builder.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}\">", BuildTextRotationStyle(element.StartMatrix, element, element.EndMatrix), BuildPositionStyle(element.EndMatrix, element, element.StartMatrix), TextDecorationCss(element)).Append(Searchable ? PdfUtil.ToNonBreakingSpaces(PdfUtil.HtmlEncode(element.Text)) : PdfUtil.HtmlEncode(element.Text))
				.AppendLine("</span>");
			return;
		}
		Matrix2 charPosition = element.StartMatrix.Clone();
		// A negative horizontal zoom mirrors the start matrix before character positions are
		// advanced.
		if (element.Style.ZoomX < 0.0)
		{
			Matrix2 mirror = new Matrix2();
			mirror[0, 0] = -1.0;
			mirror[1, 1] = 1.0;
			charPosition = mirror * charPosition;
		}
		for (int j = 0; j < element.Advances.Count; j++)
		{
			bool startInside = charPosition[2, 0] >= ClipLeft && charPosition[2, 0] <= ClipRight && charPosition[2, 1] >= ClipTop && charPosition[2, 1] <= ClipBottom;
			Matrix2 charStart = charPosition.Clone();
			charPosition = charPosition.Advance((double)element.Advances[j]);
			// With KeepAllText, characters that start or end outside the clip are dropped. Spaces
			// are skipped because every glyph is placed absolutely.
			if (KeepAllText && (!startInside || !(charPosition[2, 0] >= ClipLeft) || !(charPosition[2, 0] <= ClipRight) || !(charPosition[2, 1] >= ClipTop) || !(charPosition[2, 1] <= ClipBottom)))
			{
				continue;
			}
			if (element.Builder[j] == ' ')
			{
				continue;
			}
			builder.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}\">", BuildTextRotationStyle(charStart, element, charPosition), BuildPositionStyle(charPosition, element, charStart), TextDecorationCss(element)).Append(PdfUtil.HtmlEncode(element.Builder[j].ToString()))
				.AppendLine("</span>");
		}
	}

	/// <summary>
	/// Writes a checkbox input for a checkbox segment, placed like AppendTextField, shifted 2 px
	/// left and checked when CheckState is 1.
	/// </summary>
	private void AppendCheckBox(ref TextSegment element, ref StringBuilder builder)
	{
		if (!IncludeCheckBoxTitles && !IncludeCheckBoxValues && !IncludeCheckBoxAppearance)
		{
			return;
		}
		// Position is the start matrix relative to the box origin; width and height are the
		// start-to-end span in pixels.
		double x = element.StartMatrix.X - BoxLeft;
		double y = element.StartMatrix.Y - BoxHeight;
		double width = (element.EndMatrix.X - element.StartMatrix.X) * ScaleX;
		double height = Math.Abs((element.EndMatrix.Y - element.StartMatrix.Y) * ScaleY);
		if (AutoSize)
		{
			Matrix2 position = new Matrix2();
			position[2, 0] = x;
			position[2, 1] = y;
			Matrix2 rotated = position.Rotate(Width, Height, Rotation2);
			x = rotated[2, 0];
			y = rotated[2, 1];
		}
		y = (float)RotatedHeight - y;
		// A rotation above 90 is expressed as a negative angle before the offsets are computed;
		// for example, 270 becomes -90.
		int angle = Rotation2;
		if (angle > 90)
		{
			angle -= 360;
		}
		double offsetX = RotationOffsetX(angle, width, height);
		double offsetY = RotationOffsetY(angle, width, height);
		double left = ScaleX * (x + (float)OffsetX) + offsetX;
		double top = ScaleY * (y + (float)OffsetY2) + offsetY + (float)PageScale;
		builder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\"style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\"", new object[5]
		{
			BuildRotationStyle(Rotation2, width, height),
			left - 2.0,
			top,
			height,
			PdfUtil.HtmlEncode(element.FieldName)
		});
		if (element.CheckState == 1)
		{
			builder.Append(" checked=\"true\"");
		}
		builder.AppendLine("/>");
	}

	/// <summary>
	/// Writes a text-field segment as a span (FlattenFields), a textarea (multiline) or an input,
	/// with its text as the content or value.
	/// </summary>
	private void AppendTextField(ref TextSegment element, ref StringBuilder builder)
	{
		if (!IncludeTextBoxTitles && !IncludeTextBoxValues && !IncludeTextBoxAppearance)
		{
			return;
		}
		double x = element.StartMatrix.X - BoxLeft;
		double y = element.StartMatrix.Y - BoxHeight;
		double width = (element.EndMatrix.X - element.StartMatrix.X) * ScaleX;
		double height = Math.Abs((element.EndMatrix.Y - element.StartMatrix.Y) * ScaleY);
		if (AutoSize)
		{
			Matrix2 position = new Matrix2();
			position[2, 0] = x;
			position[2, 1] = y;
			Matrix2 rotated = position.Rotate(Width, Height, Rotation2);
			x = rotated[2, 0];
			y = rotated[2, 1];
		}
		y = (float)RotatedHeight - y;
		int angle = Rotation2;
		if (angle > 90)
		{
			angle -= 360;
		}
		double offsetX = RotationOffsetX(angle, width, height);
		double offsetY = RotationOffsetY(angle, width, height);
		double left = Math.Round(ScaleX * (x + (float)OffsetX) + offsetX, 1);
		double top = Math.Round(ScaleY * (y + (float)OffsetY2) + offsetY + (float)PageScale, 1);
		// Font size is the height less 5, replaced by 10·FontScale when it exceeds 12·FontScale.
		double fontSize = height - 5.0;
		if (fontSize > 12.0 * FontScale)
		{
			fontSize = 10.0 * FontScale;
		}
		if (FlattenFields)
		{
			builder.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"text\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", new object[6]
			{
				BuildRotationStyle(Rotation2, width, height),
				fontSize,
				left,
				top,
				width,
				height
			}).Append(PdfUtil.HtmlEncode(element.Text)).Append("</span>");
			return;
		}
		// Multiline and password come from the Group flags; multiline takes precedence.
		bool multiline = (element.Group & ImageFlags2.Multiline) != 0;
		bool password = (element.Group & ImageFlags2.Password) != 0;
		string inputType = (multiline ? "" : (password ? "password" : "text"));
		if (multiline)
		{
			builder.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", new object[7]
			{
				BuildRotationStyle(Rotation2, width, height),
				fontSize,
				left,
				top,
				width,
				height,
				PdfUtil.HtmlEncode(element.FieldName)
			}).Append(PdfUtil.HtmlEncode(element.Text)).AppendLine("</textarea>");
		}
		else
		{
			// The value attribute is XML-escaped through SecurityElement.Escape, while the name is
			// HTML-encoded.
			builder.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{8}\" />", new object[9]
			{
				BuildRotationStyle(Rotation2, width, height),
				fontSize,
				left,
				top,
				width,
				height,
				PdfUtil.HtmlEncode(element.FieldName),
				inputType,
				SecurityElement.Escape(element.Text)
			}).AppendLine();
		}
	}

	/// <summary>
	/// Returns CSS that rotates a box about its top-left corner by the given angle and translates
	/// it by an offset derived from its width and height. An angle that normalizes to 0 (0 or 360)
	/// returns an empty string. Angles above 90 have 360 subtracted for the offset math. For
	/// example, 90° with height 20 gives 'rotate(90deg) translate(0px, -20px)'.
	/// </summary>
	private string BuildRotationStyle(int angle, double width, double height)
	{
		string text = "";
		int normalized = angle;
		if (normalized > 90)
		{
			normalized -= 360;
		}
		if (normalized == 0)
		{
			return "";
		}
		double offsetY = 0.0;
		double offsetX = 0.0;
		double radians = normalized * Math.PI / 180.0;
		double angleRadians = angle * Math.PI / 180.0;
		if (normalized > 0 && normalized <= 90)
		{
			double side = height * Math.Sin(radians);
			offsetY = -1.0 * side * Math.Sin(radians);
			offsetX = side * Math.Cos(radians);
		}
		if (normalized < 0 && normalized >= -90)
		{
			double side = -1.0 * width * Math.Sin(radians);
			offsetX = side * Math.Sin(radians);
			offsetY = side * Math.Cos(radians);
		}
		if (normalized < -90 && normalized >= -180)
		{
			double reduced = (180f + normalized) * Math.PI / 180.0;
			double across = width * Math.Cos(reduced);
			double along = width * Math.Sin(reduced) + height * Math.Cos(reduced);
			offsetY = -1.0 * across * Math.Sin(radians);
			offsetX = across * Math.Cos(radians);
			offsetY += along * Math.Cos(radians);
			offsetX += along * Math.Sin(radians);
		}
		if (normalized < -180 && normalized >= -270)
		{
			double across = -1.0 * (width * Math.Cos(radians)) + height * Math.Sin(radians);
			double along = -1.0 * height * Math.Cos(radians);
			offsetY = -1.0 * across * Math.Sin(radians);
			offsetX = across * Math.Cos(radians);
			offsetY += along * Math.Cos(radians);
			offsetX += along * Math.Sin(radians);
		}
		// Offsets are rounded to whole pixels. rotate() uses the unnormalized angle, which is the
		// same modulo 360.
		string translate = ((int)Math.Round(offsetX, 0)).ToString() + "px, " + ((int)Math.Round(offsetY, 0)).ToString() + "px";
		text = "transform-origin:0px 0px;transform:rotate(" + angle + "deg) translate(" + translate + ");";
		text += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + angle + "deg) translate(" + translate + ");";
		text += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + angle + "deg) translate(" + translate + ");";
		text += "-o-transform-origin:0px 0px;-o-transform:rotate(" + angle + "deg) translate(" + translate + ");";
		// Uses the same 12-decimal rounding as BuildImageMarkup for the legacy matrix filter.
		double m11 = Math.Round(Math.Cos(angleRadians), 12);
		double m12 = -1.0 * Math.Round(Math.Sin(angleRadians), 12);
		double m21 = Math.Round(Math.Sin(angleRadians), 12);
		double m22 = Math.Round(Math.Cos(angleRadians), 12);
		CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		text = text + "filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + m11.ToString(invariantCulture) + ", M12=" + m12.ToString(invariantCulture) + ", M21=" + m21.ToString(invariantCulture) + ", M22=" + m22.ToString(invariantCulture) + ", sizingMethod='auto expand');";
		return text;
	}

	/// <summary>
	/// Computes the rotation CSS for a text run. The font matrix is rescaled by a power of ten
	/// chosen from AverageWidth (×100 for Type3 fonts between 1 and 160, ×1000 above 160) and by
	/// the style zoom, then composed with the start matrix to get the angle. The box width is the
	/// pixel distance from start to end, and its height is the scaled font size.
	/// </summary>
	private string BuildTextRotationStyle(Matrix2 start, TextSegment element, Matrix2 end)
	{
		PdfFont font = element.Font;
		if (font == null)
		{
			return string.Empty;
		}
		if (element.Font.Transform == null)
		{
			return string.Empty;
		}
		Matrix2 matrix = element.Font.Transform.Clone();
		if (element.Font.AverageWidth > 1.0 && element.Font.AverageWidth < 160.0 && element.Font.Kind == FontType.Type3)
		{
			matrix[0, 0] *= 100.0;
			matrix[1, 1] *= 100.0;
		}
		else if (element.Font.AverageWidth > 160.0)
		{
			matrix[0, 0] *= 1000.0;
			matrix[1, 1] *= 1000.0;
		}
		matrix[0, 0] *= element.Style.ZoomX * (element.Style.Quality / 100.0);
		matrix[1, 1] *= element.Style.ZoomX;
		matrix *= start.Clone();
		double fontSize = GetScaledFontSize(element);
		double dx = (end[2, 0] - start[2, 0]) * ScaleX;
		double dy = (end[2, 1] - start[2, 1]) * ScaleY;
		double length = Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(dy, 2.0));
		int angle = matrix.Rotation;
		// A Style.ScaleX of exactly 3 makes the span fully transparent while keeping it in the
		// page.
		string prefix = ((element.Style.ScaleX != 3.0) ? string.Empty : "opacity:0;filter:alpha(opacity=0);");
		return prefix + BuildRotationStyle(angle, length, fontSize);
	}

	/// <summary>
	/// Accepts a link target unless its scheme is javascript, vbscript or data. Control characters
	/// and whitespace are removed first, and the scheme is compared case-insensitively. A value
	/// with no colon, or with '/', '?' or '#' before the first colon, counts as relative and is
	/// accepted. For example, ' Java Script:x' becomes 'JavaScript:x' and is rejected, 'a/b:c' is
	/// accepted, and null is rejected.
	/// </summary>
	internal static bool HasSafeScheme(string uri)
	{
		if (uri == null)
		{
			return false;
		}
		StringBuilder compact = new StringBuilder(uri.Length);
		foreach (char c in uri)
		{
			if (c > ' ' && !char.IsWhiteSpace(c))
			{
				compact.Append(c);
			}
		}
		string value = compact.ToString();
		int colon = value.IndexOf(':');
		if (colon < 0 || value.IndexOfAny(new char[3] { '/', '?', '#' }, 0, colon) >= 0)
		{
			return true;
		}
		string scheme = value.Substring(0, colon).ToLowerInvariant();
		return scheme != "javascript" && scheme != "vbscript" && scheme != "data";
	}

	private static string EscapeScriptString(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder(value.Length);
		foreach (char c in value)
		{
			if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || ":/.?=-_~%#+,;@!*()$".IndexOf(c) >= 0)
			{
				builder.Append(c);
			}
			else
			{
				builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Returns the style block for the generated pages. Classes take their z-index from the
	/// constants, so controls sit above popups, annotations, text, images and vectors, all above
	/// the page background. The caller's extra CSS comes last and can override these rules; null or
	/// empty adds nothing.
	/// </summary>
	public static string BuildStylesheet(string additionalStyles)
	{
		return string.Format("<style>\r\n.page {{ background-color:white; position:relative; z-index:{0}; }}\r\n.vector {{ position:absolute; z-index:{1}; }}\r\n.image {{ position:absolute; z-index:{2}; }}\r\n.text {{ position:absolute; z-index:{3}; opacity:inherit; white-space:nowrap; }}\r\n.annotation {{ position:absolute; z-index:{4}; }}\r\n.control {{ position:absolute; z-index:{5}; }}\r\n.annotation2 {{ position:absolute; z-index:{6}; }}\r\n.dummyimg {{ vertical-align: top; border: none; }}\r\n{7}\r\n</style>", PageZIndex, VectorZIndex, ImageZIndex, TextZIndex, AnnotationZIndex, ControlZIndex, 7, (!string.IsNullOrEmpty(additionalStyles)) ? additionalStyles : string.Empty);
	}
}
