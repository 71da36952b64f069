/*
 * Holds the drawing and output options for page rendering as plain properties over private fields.
 * The attributes provide descriptions, categories and default values for property grids and
 * serialisation. Setters store values as given, with no range checks.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using Bytescout.PDFRenderer;

internal class RenderSettings : RenderOptionsBase
{
	/// <summary>
	/// DefaultValue attributes do not assign values, so the real starting value of each property is
	/// its field initialiser or the type's zero value.
	/// </summary>
	[Description("Sets the text smoothing mode.")]
	[Category("Drawing")]
	[DefaultValue(GraphicsTransformationQuality.HighQuality)]
	public GraphicsTransformationQuality TextSmoothingMode
	{
		get
		{
			return this.textSmoothingMode;
		}
		set
		{
			this.textSmoothingMode = value;
		}
	}

	[Description("Sets the vector smoothing mode.")]
	[Category("Drawing")]
	[DefaultValue(GraphicsTransformationQuality.HighQuality)]
	public GraphicsTransformationQuality VectorSmoothingMode
	{
		get
		{
			return this.vectorSmoothingMode;
		}
		set
		{
			this.vectorSmoothingMode = value;
		}
	}

	[Category("Drawing")]
	[Description("Sets the image interpolation mode.")]
	[DefaultValue(GraphicsTransformationQuality.HighQuality)]
	public GraphicsTransformationQuality ImageInterpolationMode
	{
		get
		{
			return this.imageInterpolationMode;
		}
		set
		{
			this.imageInterpolationMode = value;
		}
	}

	[Description("Sets whether to render text objects.")]
	[Category("Drawing")]
	[DefaultValue(true)]
	public bool RenderText
	{
		get
		{
			return this.renderText;
		}
		set
		{
			this.renderText = value;
		}
	}

	[DefaultValue(true)]
	[Category("Drawing")]
	[Description("Sets whether to render vector objects.")]
	public bool RenderVector
	{
		get
		{
			return this.renderVector;
		}
		set
		{
			this.renderVector = value;
		}
	}

	[Description("Sets whether to render image objects.")]
	[Category("Drawing")]
	[DefaultValue(true)]
	public bool RenderImages
	{
		get
		{
			return this.renderImages;
		}
		set
		{
			this.renderImages = value;
		}
	}

	[Description("Sets whether to render curve vector objects. Set 'false' if you need to hide curves but keep straight lines.")]
	[Category("Drawing")]
	[DefaultValue(true)]
	public bool RenderCurves
	{
		get
		{
			return this.renderCurves;
		}
		set
		{
			this.renderCurves = value;
		}
	}

	/// <summary>
	/// Browsable(false) hides this property from property grids, and Obsolete makes the compiler
	/// warn at every use.
	/// </summary>
	[Browsable(false)]
	[Obsolete]
	public bool LegacyOption
	{
		get
		{
			return this.legacyOption;
		}
		set
		{
			this.legacyOption = value;
		}
	}

	/// <summary>
	/// The setter does not enforce the documented 0 to 100 range, so any int is stored.
	/// </summary>
	[DefaultValue(80)]
	[Category("Output")]
	[Description("Sets quality of output JPEG images. From 0 to 100 (0 - lowest quality, smallest file size; 100 - best quality, largest file size).")]
	public int JpegQuality
	{
		get
		{
			return this.jpegQuality;
		}
		set
		{
			this.jpegQuality = value;
		}
	}

	[Category("Output")]
	[Description("Sets the compression type of output TIFF images.")]
	[DefaultValue(TIFFCompression.LZW)]
	public TIFFCompression TiffCompression
	{
		get
		{
			return this.tiffCompression;
		}
		set
		{
			this.tiffCompression = value;
		}
	}

	/// <summary>
	/// The field's zero default matches this attribute, because Rotate180FlipXY has the same value
	/// as RotateNoneFlipNone, meaning no rotation.
	/// </summary>
	[Category("Output")]
	[Description("Sets the rotation of output image.")]
	[DefaultValue(RotateFlipType.Rotate180FlipXY)]
	public RotateFlipType OutputRotation
	{
		get
		{
			return this.outputRotation;
		}
		set
		{
			this.outputRotation = value;
		}
	}

	[Description("Sets output images pixel format (bits per pixel).")]
	[DefaultValue(ImageBitsPerPixel.BPP24)]
	[Category("Output")]
	public ImageBitsPerPixel BitsPerPixel
	{
		get
		{
			return this.bitsPerPixel;
		}
		set
		{
			this.bitsPerPixel = value;
		}
	}

	[Category("Output")]
	[DefaultValue(OneBitConversionAlgorithm.OtsuThreshold)]
	[Description("The algorithm to use for conversion to 1-bit (black and white) image.")]
	public OneBitConversionAlgorithm OneBitAlgorithm
	{
		get
		{
			return this.oneBitAlgorithm;
		}
		set
		{
			this.oneBitAlgorithm = value;
		}
	}

	[DefaultValue(FontHintingMode.Default)]
	[Category("Drawing")]
	[Description("Sets the font hinting mode. Affects the appearance of small fonts.")]
	public FontHintingMode FontHinting
	{
		get
		{
			return this.fontHinting;
		}
		set
		{
			this.fontHinting = value;
		}
	}

	[DefaultValue(0f)]
	[Category("Output")]
	[Description("se this property if you need to override the resolution field of the generated image.")]
	public float OutputResolution
	{
		get
		{
			return this.outputResolution;
		}
		set
		{
			this.outputResolution = value;
		}
	}

	[DefaultValue(false)]
	[Category("Output")]
	[Description("Gets or sets whether the 'Night Mode' is enabled. In the night mode document is rendered with black background, black text becomes white, images are dimmed.")]
	public bool NightMode
	{
		get
		{
			return this.nightMode;
		}
		set
		{
			this.nightMode = value;
		}
	}

	private GraphicsTransformationQuality textSmoothingMode;

	private GraphicsTransformationQuality vectorSmoothingMode;

	private GraphicsTransformationQuality imageInterpolationMode;

	/// <summary>
	/// The four render flags start as true, matching their DefaultValue attributes.
	/// </summary>
	private bool renderText = true;

	private bool renderVector = true;

	private bool renderImages = true;

	private bool renderCurves = true;

	private bool legacyOption;

	private int jpegQuality = 80;

	private TIFFCompression tiffCompression = TIFFCompression.LZW;

	private RotateFlipType outputRotation;

	private ImageBitsPerPixel bitsPerPixel = ImageBitsPerPixel.BPP24;

	private OneBitConversionAlgorithm oneBitAlgorithm;

	private FontHintingMode fontHinting;

	/// <summary>
	/// Starts at 0, the same value as its DefaultValue attribute.
	/// </summary>
	private float outputResolution;

	private bool nightMode;
}
