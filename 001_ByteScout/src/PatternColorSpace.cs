/*
 * Turns a PDF pattern colour space into a GDI+ brush for filling and stroking. The constructor
 * finds the pattern stream (inline dictionary or indirect reference), and LoadPattern decodes it,
 * applies its /ExtGState and finds its /Shading. Lazy properties read pattern and shading entries
 * on first use and cache them. CreateBrush then branches: tiling patterns are drawn by
 * RenderPatternImage into a bitmap wrapped in a tiled TextureBrush, while shading patterns go to
 * ShadingBrushFactory or become a plain brush. RenderPatternImage parses the pattern's content
 * stream into segments and paints images, fills and strokes onto a tile clipped to the bounding
 * box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

internal class PatternColorSpace
{
	/// <summary>
	/// The pattern's own stream; every lazy property reads its dictionary, so the constructor must
	/// set it before any of them runs.
	/// </summary>
	private StreamObject patternStream;

	/// <summary>
	/// Stays null when the pattern has no /Shading, which makes ShadingType return 0 and sends
	/// CreateBrush to its throwing default branch.
	/// </summary>
	private StreamObject shadingStream;

	private PdfDocument document;

	/// <summary>
	/// Transform passed in by the caller; shading type 2 falls back to it when the pattern's own
	/// Matrix compares equal to a fresh Matrix2.
	/// </summary>
	private Matrix2 baseMatrix;

	private const int MaxTileSize = 3000;

	/// <summary>
	/// Receives the pattern's /ExtGState settings in LoadPattern.
	/// </summary>
	private GraphicsStyle graphicsStyle = new GraphicsStyle();

	private bool shadingTypeLoaded;

	private int shadingType;

	private Color firstColor = Color.Black;

	private Color secondColor = Color.Black;

	private bool secondColorLoaded;

	private bool firstColorLoaded;

	private double[] coords;

	private PdfFunction function;

	/// <summary>
	/// Supplies the scale factors, rotated page height and box edges that turn pattern space into
	/// device space for the brushes.
	/// </summary>
	private BlockLayout layout;

	private PdfDictionary resources;

	private bool xStepLoaded;

	private double xStep;

	private bool yStepLoaded;

	private double yStep;

	private bool boundingBoxLoaded;

	private RectangleF boundingBox;

	private Matrix2 matrix;

	public enum PatternType2
	{
		Shading,
		Tiling
	}

	public int ShadingType
	{
		get
		{
			// The loop body runs at most once: it either breaks on a missing shading or sets the
			// flag. A missing value leaves 0 uncached, so the dictionary is checked again on the
			// next read.
			while (!shadingTypeLoaded)
			{
				if (shadingStream == null)
				{
					break;
				}
				if (shadingStream.Dictionary["/ShadingType"] == null)
				{
					break;
				}
				shadingType = (int)PdfUtil.ParseFloat(shadingStream.Dictionary["/ShadingType"]);
				shadingTypeLoaded = true;
			}
			return shadingType;
		}
	}

	public PatternType2 PatternType
	{
		get
		{
			// Only /PatternType 1 counts as tiling; any other value, including an absent one, is
			// treated as shading.
			if (PdfUtil.ParseFloat(patternStream.Dictionary["/PatternType"]) == 1f)
			{
				return PatternType2.Tiling;
			}
			return PatternType2.Shading;
		}
	}

	public int TilingType => patternStream.Dictionary["/PaintType"] != null ? ((int)PdfUtil.ParseFloat(patternStream.Dictionary["/TilingType"])) : (-1);

	public int PaintType => patternStream.Dictionary["/PaintType"] != null ? ((int)PdfUtil.ParseFloat(patternStream.Dictionary["/PaintType"])) : (-1);

	public double XStep
	{
		get
		{
			// A missing /XStep leaves 0 and the flag unset, so the lookup repeats on each read.
			// The sign is kept here; RenderPatternImage takes the absolute value when sizing the
			// image.
			if (!xStepLoaded)
			{
				if (patternStream.Dictionary["/XStep"] != null)
				{
					xStep = PdfUtil.ParseFloat(patternStream.Dictionary["/XStep"]);
					xStepLoaded = true;
				}
			}
			return xStep;
		}
	}

	public double YStep
	{
		get
		{
			if (!yStepLoaded)
			{
				if (patternStream.Dictionary["/YStep"] != null)
				{
					// Unlike XStep, the vertical step is stored as an absolute value.
					yStep = Math.Abs(PdfUtil.ParseFloat(patternStream.Dictionary["/YStep"]));
					yStepLoaded = true;
				}
			}
			return yStep;
		}
	}

	public RectangleF BoundingBox
	{
		get
		{
			if (!boundingBoxLoaded)
			{
				if (patternStream.Dictionary["/BBox"] != null)
				{
					string box = patternStream.Dictionary["/BBox"];
					box = document.ResolveIndirect(box);
					// The array is read as x1 y1 x2 y2 and rewritten in place to x, y, width,
					// height. For example, [10 20 110 70] gives a rectangle at (10,20) of size 100
					// by 50.
					double[] values = PdfUtil.ParseDoubleArray(box);
					values[2] -= values[0];
					values[3] -= values[1];
					// When x2 is left of x1, as in [110 20 10 70], the width -100 becomes 100 and
					// x becomes 110 - 100 = 10, so the rectangle starts at its left edge.
					if (values[2] < 0.0)
					{
						values[2] = Math.Abs(values[2]);
						values[0] -= values[2];
					}
					boundingBox = new RectangleF((float)values[0], (float)values[1], (float)values[2], (float)values[3]);
					boundingBoxLoaded = true;
				}
			}
			return boundingBox;
		}
	}

	public Matrix2 Matrix
	{
		get
		{
			if (matrix == null)
			{
				// Built once. The six /Matrix numbers a b c d e f fill the linear part in rows 0
				// and 1 and the translation in row 2.
				matrix = new Matrix2();
				if (patternStream.Dictionary["/Matrix"] != null)
				{
					string text = patternStream.Dictionary["/Matrix"];
					text = document.ResolveIndirect(text);
					double[] values = PdfUtil.ParseDoubleArray(text);
					matrix[0, 0] = values[0];
					matrix[0, 1] = values[1];
					matrix[1, 0] = values[2];
					matrix[1, 1] = values[3];
					matrix[2, 0] = values[4];
					matrix[2, 1] = values[5];
				}
			}
			// The cached matrix is returned through Matrix, and callers use that result rather than
			// the field itself.
			return matrix.Clone();
		}
	}

	public PdfDictionary Resources
	{
		get
		{
			if (resources == null)
			{
				if (patternStream.Dictionary["/Resources"] != null)
				{
					string text;
					// The empty-bodied loop keeps collapsing double spaces until none remain, so
					// that an "N G R" reference splits into exactly three tokens.
					for (text = patternStream.Dictionary["/Resources"].Replace("  ", " "); text.IndexOf("  ") > -1; text = text.Replace("  ", " "))
					{
					}
					string[] parts = text.Split(' ');
					int objectNumber = 0;
					// A three-token form ending in R loads the referenced object. Anything else,
					// such as an inline << >> dictionary, is parsed directly.
					if (parts.Length == 3 && parts[2] == "R" && PdfUtil.TryParseInt(parts[0], ref objectNumber))
					{
						resources = document.GetObject(objectNumber);
					}
					else
					{
						resources = new PdfDictionary(patternStream.Dictionary["/Resources"]);
					}
				}
			}
			return resources;
		}
	}

	public PatternColorSpace(string patternName, PdfDocument document, Matrix2 baseMatrix, BlockLayout layout)
	{
		string text;
		// Same space-collapsing loop as in Resources, applied to the trimmed pattern name before
		// splitting it into tokens.
		for (text = patternName.Trim(); text.IndexOf("  ") > -1; text = text.Replace("  ", " "))
		{
		}
		string[] parts = text.Split(' ');
		int objectNumber = 0;
		this.layout = layout;
		this.baseMatrix = baseMatrix;
		this.document = document;
		try
		{
			// A trailing R means the object number sits three tokens from the end. Other text is
			// parsed as an inline dictionary wrapped in a stream with no object number or data.
			if (parts[parts.Length - 1] == "R" && PdfUtil.TryParseInt(parts[parts.Length - 3], ref objectNumber))
			{
				patternStream = document.GetStreamByNumber(objectNumber);
				LoadPattern();
				return;
			}
			PdfDictionary pattern = new PdfDictionary(text);
			patternStream = new StreamObject(-1L, -1, pattern, null);
			LoadPattern();
		}
		catch (Exception ex)
		{
			// Any failure, including an index error from too few tokens or a parse error, is
			// rethrown with the pattern text attached.
			throw new ControlException("Cannot create Pattern Colorspace, Invalid String: " + patternName, ex);
		}
	}

	private void LoadPattern()
	{
		StreamObject pattern = patternStream;
		// Only non-empty stream data is decoded. The decoded bytes replace the raw data, so later
		// parsing sees content operators.
		if (pattern.Data != null && pattern.Data.Length != 0)
		{
			pattern.Data = PdfFilterDecoder.DecodeStreamData(patternStream, document);
		}
		if (patternStream.Dictionary["/ExtGState"] != null)
		{
			PageContentReader.ApplyGraphicsState(ref graphicsStyle, ref document, new PdfDictionary(patternStream.Dictionary["/ExtGState"]));
		}
		// A /Shading value starting with '<' is an inline dictionary. Otherwise its first token,
		// split on space or newline, is taken as the object number of a shading stream.
		if (patternStream.Dictionary["/Shading"] != null && PdfUtil.StartsWithChar(patternStream.Dictionary["/Shading"], '<'))
		{
			shadingStream = new StreamObject(-1L, -1, new PdfDictionary(patternStream.Dictionary["/Shading"]), null);
		}
		else if (patternStream.Dictionary["/Shading"] != null)
		{
			shadingStream = document.GetStreamByNumber(PdfUtil.ParseInt(patternStream.Dictionary["/Shading"].Split(' ', '\n')[0]));
		}
		// Records the shading's colour space name in its dictionary under a private key, so it is
		// available to later readers of that dictionary such as ShadingBrushFactory.
		shadingStream?.Dictionary.Add("/MyAltColorSpace", document.GetColorSpaceName(ref shadingStream));
	}

	public Brush CreateBrush(Color fillColor, Color strokeColor)
	{
		switch (PatternType)
		{
		case PatternType2.Tiling:
		{
			// For tiling, the rendered pattern image repeats across the fill area. Its transform
			// is the pattern Matrix followed by the layout's X and Y scaling.
			TextureBrush brush = new TextureBrush(RenderPatternImage(fillColor, strokeColor), WrapMode.Tile);
			Matrix2 scaling = new Matrix2();
			scaling[0, 0] = layout.ScaleX;
			scaling[1, 1] = layout.ScaleY;
			// The vertical offset flips pattern space to the top-down device space. For example,
			// with rotated height 800, Matrix.Y 100, box height 50 and Matrix.Height 2, it gives
			// 800 - 100 - 100 = 600. The box height is capped at 3000 to match the tile size.
			double offset = layout.RotatedHeight - Matrix.Y - (double)Math.Min(BoundingBox.Height, 3000f) * Matrix.Height;
			// Writes into the cached field, so the next Matrix read returns a clone carrying the
			// new offset. The offset must be computed before this line, because it reads the old
			// Y.
			matrix.Y = offset;
			brush.Transform = (Matrix * scaling).ToMatrix();
			return brush;
		}
		default:
			switch (ShadingType)
			{
			// Shading types 1 and 6 are not rendered as gradients here; they become a solid white
			// brush.
			case 1:
				return new SolidBrush(Color.White);
			case 2:
				if (shadingStream != null)
				{
					ShadingBrushFactory factory = new ShadingBrushFactory(shadingStream, ref document);
					// Compares the pattern matrix with a fresh Matrix2 and uses the caller's
					// baseMatrix when they are equal. The stroke colour's alpha is passed on as
					// the brush opacity.
					Matrix2 shadingMatrix = ((Matrix == new Matrix2()) ? baseMatrix : Matrix);
					return factory.CreateBrush(shadingMatrix, layout.ScaleX, layout.ScaleY, layout.RotatedHeight, layout.BoxLeft, layout.BoxHeight, strokeColor.A);
				}
				return new LinearGradientBrush(new PointF((float)(Coords[0] * layout.ScaleX), (float)(Coords[1] * layout.ScaleY)), new PointF((float)(Coords[2] * layout.ScaleX), (float)(Coords[3] * layout.ScaleY)), FirstColor, SecondColor);
			case 3:
				if (shadingStream != null)
				{
					return new ShadingBrushFactory(shadingStream, ref document).CreateBrush(Matrix, layout.ScaleX, layout.ScaleY, layout.RotatedHeight, layout.BoxLeft, layout.BoxHeight, strokeColor.A);
				}
				throw new Exception("Unknown Pattern Type");
			case 6:
				return new SolidBrush(Color.White);
			default:
				throw new Exception("Unknown Pattern Type");
			}
		}
	}

	public Color FirstColor
	{
		get
		{
			// Either colour getter fills both colours, so reading one marks the other as loaded
			// too. Without a /Function, both stay black.
			if (!firstColorLoaded)
			{
				if (Function != null)
				{
					LoadColors(Function);
				}
			}
			return firstColor;
		}
	}

	public Color SecondColor
	{
		get
		{
			if (!secondColorLoaded)
			{
				if (Function != null)
				{
					LoadColors(Function);
				}
			}
			return secondColor;
		}
	}

	private void LoadColors(PdfFunction shadingFunction)
	{
		// Evaluates the shading function at both ends of its domain. For a domain of [0 1], the
		// gradient runs from f(0) to f(1), both fully opaque.
		int[] first = shadingFunction.EvaluateRgb(shadingFunction.Domain[0]);
		int[] second = shadingFunction.EvaluateRgb(shadingFunction.Domain[1]);
		firstColor = Color.FromArgb(byte.MaxValue, first[0], first[1], first[2]);
		secondColor = Color.FromArgb(byte.MaxValue, second[0], second[1], second[2]);
		firstColorLoaded = true;
		secondColorLoaded = true;
	}

	public double[] Coords
	{
		get
		{
			// Cached after the first successful read. Coords stays null when there is no shading
			// or no /Coords entry.
			if (coords == null && shadingStream != null)
			{
				if (shadingStream.Dictionary["/Coords"] != null)
				{
					string text = shadingStream.Dictionary["/Coords"];
					text = document.ResolveIndirect(text);
					coords = PdfUtil.ParseDoubleArray(text);
				}
			}
			return coords;
		}
	}

	public PdfFunction Function
	{
		get
		{
			// Reads shadingStream without a null check, so a shading must already be loaded. A
			// missing /Function leaves null, and the lookup repeats on later reads.
			if (function == null)
			{
				if (shadingStream.Dictionary["/Function"] != null)
				{
					int objectNumber = 0;
					// A reference loads the function object by number; anything else is treated as
					// an inline function definition.
					if (PdfUtil.TryParseReference(shadingStream.Dictionary["/Function"], out objectNumber))
					{
						function = new PdfFunction(objectNumber, document);
					}
					else
					{
						function = new PdfFunction(shadingStream.Dictionary["/Function"], document);
					}
				}
				else
				{
					function = null;
				}
			}
			return function;
		}
	}

	public Image RenderPatternImage(Color fillColor, Color strokeColor)
	{
		// Shading patterns have no content to paint, so they yield no image.
		if (PatternType == PatternType2.Shading)
		{
			return null;
		}
		PageContentReader reader = new PageContentReader("?", true, 0, XStep, YStep, YStep, BoundingBox.X, BoundingBox.X + BoundingBox.Width, BoundingBox.Y, BoundingBox.Y + BoundingBox.Height, 1.0, 1.0, 0.0, false);
		// Wraps the pattern's /Resources and a /Contents entry built from patternStream.Generation
		// in a page-like dictionary, so the reader can parse the pattern content as a page.
		PdfDictionary contents = new PdfDictionary("<</Resources " + patternStream.Dictionary["/Resources"] + ">>");
		contents.Add("/Contents", "[" + patternStream.Generation + " 0 obj]");
		// PaintType 1 (coloured) parses with the pattern's own colours and routes form XObjects to
		// the layout. Other paint types parse with the caller's fill and stroke colours.
		List<TextSegment> segments = ((PaintType == 1) ? reader.ParseContentWithOptions(ref contents, ref document, false, new Matrix2(), null, null, false, new PageContentReader.FormXObjectHandler(layout.HandleFormXObject), null) : reader.ParseContentWithOptions(ref contents, ref document, false, new Matrix2(), fillColor, strokeColor, false, null, null));
		// The image spans box origin plus step, clamped to 0.5 to 3000. For example, left 0 with
		// XStep 120 gives 120, and XStep 5000 gives 3000. The area beyond the drawn tile stays
		// transparent and becomes the gap between repeats.
		float imageWidth = Math.Max(0.5f, Math.Min(Math.Abs((float)((double)BoundingBox.Left + XStep)), 3000f));
		float imageHeight = Math.Max(0.5f, Math.Min(Math.Abs((float)((double)BoundingBox.Top + YStep)), 3000f));
		// The tile itself is the bounding box size under the same 0.5 to 3000 clamp.
		float tileWidth = Math.Max(0.5f, Math.Min(Math.Min(BoundingBox.Width, 3000f), 3000f));
		float tileHeight = Math.Max(0.5f, Math.Min(Math.Min(BoundingBox.Height, 3000f), 3000f));
		Bitmap tile = new Bitmap(PdfUtil.RoundToInt(tileWidth), PdfUtil.RoundToInt(tileHeight), PixelFormat.Format32bppArgb);
		using (Graphics graphics = Graphics.FromImage(tile))
		{
			graphics.Clear(Color.Transparent);
			BlockLayout.ApplyRenderingHints(graphics, WriteMode.HighQuality, WriteMode.HighQuality, WriteMode.HighQuality);
			Region clip = null;
			for (int i = 0; i < segments.Count; i++)
			{
				// The current clip is saved before each segment and put back at the end of the
				// loop, so a segment cannot leave its clip on the next one.
				clip = graphics.Clip.Clone();
				TextSegment segment = segments[i];
				// Segments flagged as text with a positive index are drawn as images. A negative
				// index marks a path, handled in the else branch.
				if (segment.IsText && segment.index > 0)
				{
					Matrix2 segmentMatrix = segment.StartMatrix.Clone();
					double height = segmentMatrix.Height;
					double width = segmentMatrix.Width;
					int angle = segmentMatrix.Rotation;
					double radians = (angle * Math.PI) / 180.0;
					double offsetX = 0.0;
					// By default the image's top is one image height above its PDF origin, because
					// PDF places images from the bottom-left corner.
					double offsetY = -1.0 * height;
					// Catches a pure horizontal mirror (negative a, positive d, no shear).
					// mirroredY also covers a pure vertical flip and two rotated-and-flipped sign
					// patterns.
					bool mirroredX = segmentMatrix[0, 0] < 0.0 && segmentMatrix[0, 1] == 0.0 && segmentMatrix[1, 0] == 0.0 && segmentMatrix[1, 1] > 0.0;
					bool mirroredY = segmentMatrix[1, 1] < 0.0 && segmentMatrix[1, 0] == 0.0 && segmentMatrix[0, 1] == 0.0 && segmentMatrix[0, 0] > 0.0 || (segmentMatrix[0, 0] < 0.0 && segmentMatrix[0, 1] > 0.0 && segmentMatrix[1, 0] < 0.0 && segmentMatrix[1, 1] > 0.0) || (segmentMatrix[0, 0] > 0.0 && segmentMatrix[0, 1] < 0.0 && segmentMatrix[1, 0] < 0.0 && segmentMatrix[1, 1] < 0.0);
					if (angle == 0)
					{
						if (mirroredX)
						{
							offsetX -= width;
						}
						if (mirroredY)
						{
							offsetY = 0.0;
						}
					}
					else if (angle >= 0 && angle <= 90)
					{
						offsetY = -1.0 * height * Math.Cos(radians);
					}
					else if (angle < 0 && angle >= -90)
					{
						offsetX = height * Math.Sin(radians);
						offsetY = -1.0 * height * Math.Cos(radians) + width * Math.Sin(radians);
						if (segmentMatrix.IsFlippedVertically)
						{
							offsetX -= width * Math.Cos(radians);
						}
					}
					else if (angle < -90 && angle >= -180)
					{
						// Angles from -90 to -180 are measured from -180, so the sines and cosines
						// stay within one quadrant.
						double shiftedRadians = ((180 + angle) * Math.PI) / 180.0;
						offsetY = -1.0 * width * Math.Sin(shiftedRadians);
						offsetX = -1.0 * width * Math.Cos(shiftedRadians) - height * Math.Sin(shiftedRadians);
						if (segmentMatrix.IsFlippedVertically)
						{
							offsetX += width * Math.Cos(shiftedRadians) + height * Math.Sin(shiftedRadians);
						}
						if (segmentMatrix.IsFlippedHorizontally)
						{
							offsetY += height * Math.Cos(shiftedRadians) - width * Math.Sin(shiftedRadians);
						}
					}
					else if (angle < -180 && angle >= -270)
					{
						double shiftedRadians = ((270 + angle) * Math.PI) / 180.0;
						offsetX = -1.0 * width * Math.Sin(shiftedRadians);
						offsetY = 0.0;
					}
					// Converts PDF's bottom-up y to the tile's top-down y. For example, tile
					// height 100, translation y 20 and offset -30 give top 50.
					double top = (double)tileHeight - segmentMatrix[2, 1] + offsetY;
					double left = segmentMatrix[2, 0] + offsetX;
					// An index of int.MaxValue selects the segment's own FixedArt stream instead
					// of a document object.
					StreamObject imageStream = ((segment.index == int.MaxValue) ? segment.FixedArt : document.GetStreamByNumber(segment.index));
					Bitmap image = ImageLoader.LoadBitmap(imageStream, document);
					try
					{
						if (image == null)
						{
							continue;
						}
						ImageLoader.ApplyImageMask(imageStream.Dictionary, document, ref image, segment);
						// Which flip applies depends on whether the segment is rotated: a mirror
						// in one axis becomes the opposite axis after rotation.
						if ((mirroredY && angle == 0) || (mirroredX && angle != 0))
						{
							image.RotateFlip(RotateFlipType.Rotate180FlipX);
						}
						if ((mirroredX && angle == 0) || (mirroredY && angle != 0))
						{
							image.RotateFlip(RotateFlipType.RotateNoneFlipX);
						}
						PointD[] corners = new PointD[4]
						{
							new PointD(0.0, 0.0),
							new PointD(segment.StartMatrix.Width, 0.0),
							new PointD(segment.StartMatrix.Width, segment.StartMatrix.Height),
							new PointD(0.0, segment.StartMatrix.Height)
						};
						// Each corner is pushed out to at least one unit, so a tiny image still
						// covers at least one pixel.
						if (corners[1].X < 1.0)
						{
							corners[1].X = 1.0;
						}
						if (corners[2].X < 1.0)
						{
							corners[2].X = 1.0;
						}
						if (corners[2].Y < 1.0)
						{
							corners[2].Y = 1.0;
						}
						if (corners[3].Y < 1.0)
						{
							corners[3].Y = 1.0;
						}
						if (angle != 0)
						{
							// Rotates the corners, then shifts them so the smallest x and y are
							// zero. The top-left of the rotated shape then sits at left, top.
							AffineMatrix rotation = new AffineMatrix();
							rotation.Rotate(angle);
							rotation.TransformPoints(corners);
							double minX = double.MaxValue;
							double minY = double.MaxValue;
							for (int j = 0; j < 4; j++)
							{
								if (minX > corners[j].X)
								{
									minX = corners[j].X;
								}
								if (minY > corners[j].Y)
								{
									minY = corners[j].Y;
								}
							}
							for (int k = 0; k < 4; k++)
							{
								corners[k].X -= minX;
								corners[k].Y -= minY;
							}
						}
						for (int l = 0; l < 4; l++)
						{
							corners[l].X += left;
							corners[l].Y += top;
						}
						double limitX = tileWidth;
						double limitY = tileHeight;
						// Skips the image when the three corners used for drawing all lie beyond
						// the same tile edge.
						if (corners[0].X < 0.0 && corners[1].X < 0.0 && corners[3].X < 0.0 || (corners[0].X > limitX && corners[1].X > limitX && corners[3].X > limitX) || (corners[0].Y < 0.0 && corners[1].Y < 0.0 && corners[3].Y < 0.0) || (corners[0].Y > limitY && corners[1].Y > limitY && corners[3].Y > limitY))
						{
							continue;
						}
						// GDI+ reads the three points as upper-left, upper-right and lower-left,
						// mapping the image onto that parallelogram.
						graphics.DrawImage(image, new PointF[3]
						{
							corners[0].ToPointF(),
							corners[1].ToPointF(),
							corners[3].ToPointF()
						});
					}
					finally
					{
						// The image is disposed on every path through the block, including the
						// continue statements.
						PdfUtil.DisposeBitmap(ref image);
					}
				}
				else
				{
					if (segment.IsText && segment.index < 0)
					{
						// Builds the path in tile coordinates, with y flipped by the tile height.
						ShadingPaths paths = PathConverter.BuildPath(ref segment, 0.0, tileWidth, 0.0, tileHeight, 1.0, 1.0, tileHeight, 0, 0.0);
						if ((segment.Orientation & PdfUtil.ItemFlags.EvenOddFill) == PdfUtil.ItemFlags.EvenOddFill || (segment.Orientation & PdfUtil.ItemFlags.Fill) == PdfUtil.ItemFlags.Fill)
						{
							// A fill in a /Pattern colour space builds a nested PatternColorSpace
							// from the name after the last slash. Other fills use a solid brush of
							// the segment's fill colour.
							Brush brush = ((!PdfUtil.StartsWithText(segment.Scheme.ColorSpace, "/Pattern")) ? new SolidBrush(segment.Scheme.FillColor) : new PatternColorSpace(segment.Scheme.ColorSpace.Substring(segment.Scheme.ColorSpace.LastIndexOf("/", StringComparison.Ordinal) + 1), document, segment.StartMatrix, layout).CreateBrush(segment.Scheme.FillColor, segment.Scheme.StrokeColor));
							// The even-odd flag selects Alternate; a plain fill uses nonzero
							// Winding.
							paths.OutlinePath.FillMode = (((segment.Orientation & PdfUtil.ItemFlags.EvenOddFill) == PdfUtil.ItemFlags.EvenOddFill) ? FillMode.Alternate : FillMode.Winding);
							graphics.FillPath(brush, paths.OutlinePath);
							brush.Dispose();
						}
						if ((segment.Orientation & PdfUtil.ItemFlags.Stroke) == PdfUtil.ItemFlags.Stroke)
						{
							// The pen width scales the line width by the layout scale and by the
							// mean of the segment's horizontal and vertical scales.
							double lineWidth = segment.Scheme.Scale * layout.Scale * (segment.StartMatrix.Width + segment.StartMatrix.Height) / 2.0;
							// Uncoloured patterns (PaintType other than 1) stroke in the caller's
							// fill colour. Coloured ones use the segment's own stroke colour.
							Pen pen = ((PaintType != 1) ? new Pen(fillColor, (float)lineWidth) : new Pen(segment.Scheme.StrokeColor, (float)lineWidth));
							switch (segment.Scheme.Cap)
							{
							case 0:
								pen.StartCap = LineCap.Flat;
								pen.EndCap = LineCap.Flat;
								pen.DashCap = DashCap.Flat;
								break;
							case 1:
								pen.StartCap = LineCap.Round;
								pen.DashCap = DashCap.Round;
								pen.EndCap = LineCap.Round;
								break;
							case 2:
								pen.StartCap = LineCap.Square;
								pen.EndCap = LineCap.Square;
								pen.DashCap = DashCap.Flat;
								break;
							}
							switch (segment.Scheme.Join)
							{
							case 0:
								pen.LineJoin = LineJoin.Miter;
								break;
							case 1:
								pen.LineJoin = LineJoin.Round;
								break;
							case 2:
								// A bevel join also forces flat start and end caps, overriding the
								// cap set above.
								pen.LineJoin = LineJoin.Bevel;
								pen.EndCap = LineCap.Flat;
								pen.StartCap = LineCap.Flat;
								break;
							}
							if (segment.Scheme.DashPattern != null && segment.Scheme.DashPattern.Length > 1)
							{
								pen.DashStyle = DashStyle.Custom;
								// The last entry of the stored dash array is the phase; the rest
								// are dash lengths. All are divided by the line scale, so [3 2 0]
								// at scale 1 gives dashes [3 2] and offset 0.
								float[] dashPattern = segment.Scheme.DashPattern;
								float[] dashes = new float[dashPattern.Length - 1];
								for (int m = 0; m < dashes.Length; m++)
								{
									dashes[m] = dashPattern[m] / segment.Scheme.Scale;
								}
								pen.DashOffset = dashPattern[dashPattern.Length - 1] / segment.Scheme.Scale;
								// A zero-length first dash in a two-entry pattern is widened to
								// match the gap. For example, [0 4] becomes [4 4].
								if (dashes[0] == 0.0 && dashes.Length == 2)
								{
									dashes[0] = dashes[1] * 1f;
								}
								pen.DashPattern = dashes;
								// An odd-length pattern is repeated once, so [3] becomes [3 3] and
								// the on and off roles alternate as in PDF.
								if (dashes.Length % 2 == 1)
								{
									float[] doubled = new float[dashes.Length * 2];
									Array.Copy(dashes, 0, doubled, 0, dashes.Length);
									Array.Copy(dashes, 0, doubled, dashes.Length, dashes.Length);
									pen.DashPattern = doubled;
								}
							}
							graphics.DrawPath(pen, paths.FillPath);
						}
						paths.Dispose();
					}
				}
				graphics.Clip = clip;
			}
		}
		// Copies the tile into the larger step-sized image. The extra width and height beyond the
		// box stay transparent.
		Bitmap result = new Bitmap(PdfUtil.RoundToInt(imageWidth), PdfUtil.RoundToInt(imageHeight), PixelFormat.Format32bppArgb);
		using (Graphics target = Graphics.FromImage(result))
		{
			target.Clear(Color.Transparent);
			BlockLayout.ApplyRenderingHints(target, WriteMode.HighQuality, WriteMode.HighQuality, WriteMode.HighQuality);
			// The tile's pixels already sit at their pattern-space places (x from 0, y down from
			// the box height, as the brush maps the image), so it is drawn unshifted, leaving the
			// step gap transparent so tiling reproduces XStep and YStep spacing.
			target.DrawImage(tile, 0f, 0f, tile.Width, tile.Height);
		}
		tile.Dispose();
		return result;
	}
}
