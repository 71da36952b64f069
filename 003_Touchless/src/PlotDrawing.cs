using System;
using System.IO;

/// <summary>
/// Builds a pattern whose settings are kept twice: in fields and in the dictionary of
/// patternStream, which the constructor fills and which each setter updates under its own key.
/// Drawing goes through Writer, a PdfGraphics that writes into a private MemoryStream. WriteReverse
/// and WriteDirect register the pattern stream with the ExportProfile to get its name, then write
/// fill or stroke operators. The Matches methods compare against a following PlotDrawing and emit
/// only what changed.
/// </summary>
class PlotDrawing : ShadingPatternBase
{
	/// <summary>
	/// Its Space supplies ChannelCount and the second entry of the color space array.
	/// </summary>
	private ColorModel color;

	private readonly PdfGraphics graphics;

	private readonly ExportProfile profile;

	private readonly MemoryStream stream;

	private readonly PdfStream2 patternStream;

	private readonly ExtendFlags extendMode;

	private BlendKind blendMode;

	private float boxHeight;

	private float boxWidth;

	private float stepX;

	private float stepY;

	private float[] matrix;

	/// <summary>
	/// Stays empty until a Write or Matches method registers the pattern, or until Clone copies a
	/// name into it.
	/// </summary>
	private string patternName;

	public override int ChannelCount
	{
		get
		{
			return this.color.Space.ChannelCount;
		}
	}

	public ColorModel Model
	{
		get
		{
			return this.color;
		}
		set
		{
			this.color = value;
		}
	}

	public PdfGraphics Writer
	{
		get
		{
			return this.graphics;
		}
	}

	public override ExtendFlags ExtendMode
	{
		get
		{
			return this.extendMode;
		}
	}

	public override BlendKind BlendMode
	{
		get
		{
			return this.blendMode;
		}
		set
		{
			this.blendMode = value;
			this.patternStream.Dictionary.Set(StringTable.bdnr(284297), new PdfNumber((int)this.blendMode));
		}
	}

	public override float OriginX
	{
		get
		{
			return this.boxHeight;
		}
		set
		{
			this.boxHeight = value;
			// The box is rebuilt from both fields, so the other side is kept: with width 100 and
			// height 50, setting OriginX to 80 stores [0 0 100 80].
			PdfArray box = new PdfArray();
			box.Add(new PdfNumber(0.0));
			box.Add(new PdfNumber(0.0));
			box.Add(new PdfNumber(boxWidth));
			box.Add(new PdfNumber(boxHeight));
			this.patternStream.Dictionary.Set(StringTable.bdnr(284316), box);
		}
	}

	public override float OriginY
	{
		get
		{
			return this.boxWidth;
		}
		set
		{
			this.boxWidth = value;
			PdfArray box = new PdfArray();
			box.Add(new PdfNumber(0.0));
			box.Add(new PdfNumber(0.0));
			box.Add(new PdfNumber(boxWidth));
			box.Add(new PdfNumber(boxHeight));
			this.patternStream.Dictionary.Set(StringTable.bdnr(284313), box);
		}
	}

	public override float RadiusStart
	{
		get
		{
			return this.stepX;
		}
		set
		{
			this.stepX = value;
			this.patternStream.Dictionary.Set(StringTable.bdnr(284310), new PdfNumber(stepX));
		}
	}

	public override float RadiusEnd
	{
		get
		{
			return this.stepY;
		}
		set
		{
			this.stepY = value;
			this.patternStream.Dictionary.Set(StringTable.bdnr(284396), new PdfNumber(stepY));
		}
	}

	public override float[] Matrix
	{
		get
		{
			return this.matrix;
		}
		set
		{
			// Any length other than six throws CacheException before any state changes; the array
			// itself is kept, not a copy.
			if (value.Length != 6)
			{
				throw new CacheException();
			}
			this.matrix = value;
			PdfArray values = new PdfArray();
			for (int i = 0; i < 6; i++)
			{
				values.Add(new PdfNumber(this.matrix[i]));
			}
			this.patternStream.Dictionary.Set(StringTable.bdnr(284394), values);
		}
	}

	public PlotDrawing(float a, float b)
	{
		this.stream = new MemoryStream();
		this.profile = new ExportProfile();
		this.graphics = new PdfGraphics(this.stream, this.profile, a, b);
		this.patternStream = new PdfStream2(new PdfDictionary2(), this.stream);
		this.extendMode = ExtendFlags.Uncolored;
		this.blendMode = BlendKind.ConstantSpacing;
		this.boxHeight = b;
		this.boxWidth = a;
		// Starts as the identity matrix [1 0 0 1 0 0].
		this.matrix = new float[6];
		this.matrix[0] = 1f;
		this.matrix[1] = 0f;
		this.matrix[2] = 0f;
		this.matrix[3] = 1f;
		this.matrix[4] = 0f;
		this.matrix[5] = 0f;
		this.stepX = a;
		this.stepY = b;
		// The default color is RGB black, so ChannelCount first comes from a TriFormat space.
		this.color = new RgbColor(0, 0, 0);
		PdfDictionary2 dictionary = this.patternStream.Dictionary;
		dictionary.Set(StringTable.bdnr(284385), new PdfName(base.Name));
		dictionary.Set(StringTable.bdnr(284414), new PdfNumber(1.0));
		dictionary.Set(StringTable.bdnr(284402), new PdfNumber((int)this.extendMode));
		dictionary.Set(StringTable.bdnr(284356), new PdfNumber((int)this.blendMode));
		PdfArray box = new PdfArray();
		box.Add(new PdfNumber(0.0));
		box.Add(new PdfNumber(0.0));
		box.Add(new PdfNumber(boxWidth));
		box.Add(new PdfNumber(boxHeight));
		dictionary.Set(StringTable.bdnr(284383), box);
		dictionary.Set(StringTable.bdnr(284372), new PdfNumber(stepX));
		dictionary.Set(StringTable.bdnr(284370), new PdfNumber(stepY));
		dictionary.Set(StringTable.bdnr(284200), this.profile.Root);
		PdfArray values = new PdfArray();
		for (int i = 0; i < 6; i++)
		{
			values.Add(new PdfNumber(this.matrix[i]));
		}
		dictionary.Set(StringTable.bdnr(284194), values);
		this.patternName = "";
	}

	/// <summary>
	/// The copy gets its own graphics writer, data and pattern stream, so the merge and content
	/// copy below leave the original untouched.
	/// </summary>
	public override object Clone()
	{
		// The constructor rebuilds the dictionary from width and height, and the setters below run
		// only for values that differ from those defaults.
		PlotDrawing copy = new PlotDrawing(this.boxWidth, this.boxHeight);
		copy.color = (this.color.Clone() as ColorModel);
		if (copy.blendMode != this.blendMode)
		{
			copy.BlendMode = this.blendMode;
		}
		if (copy.stepX != this.stepX)
		{
			copy.RadiusStart = this.stepX;
		}
		if (copy.stepY != this.stepY)
		{
			copy.RadiusEnd = this.stepY;
		}
		for (int i = 0; i < 6; i++)
		{
			if (copy.matrix[i] != this.matrix[i])
			{
				// One differing entry is enough to replace the whole matrix, so the loop stops
				// there; a cloned array keeps the two instances from sharing it.
				copy.Matrix = (float[])this.matrix.Clone();
				break;
			}
		}
		// Copying the name lets a Matches call see the clone as the same pattern until either one
		// registers again.
		copy.patternName = this.patternName;
		copy.graphics.Resources.Root.Merge(this.graphics.Resources.Root);
		byte[] array = new byte[this.graphics.Content.Length];
		// Position is reset so that the whole content is read; after the read, the original's
		// Position sits at its end.
		this.graphics.Content.Position = 0L;
		this.graphics.Content.Read(array, 0, array.Length);
		copy.graphics.Content.Position = 0L;
		copy.graphics.Content.Write(array, 0, array.Length);
		return copy;
	}

	internal override void WriteReverse(MemoryStream output, ExportProfile context)
	{
		// The name the profile returns is kept for later Matches comparisons.
		this.patternName = context.SetValue(ContextKey.Pattern, this.patternStream);
		PdfArray space = new PdfArray();
		space.Add(new PdfName(base.Name));
		space.Add(new PdfName(this.color.Space.Name));
		// The color space array pairs base.Name with the color's own space name and is registered
		// to get the name the operator refers to.
		new SetFillColorSpaceOperator(context.SetValue(ContextKey.ColorSpace, space)).WriteTo(output);
		new SetFillColorNamedOperator(this.color.ToComponents(), this.patternName).WriteTo(output);
	}

	internal override void WriteDirect(MemoryStream output, ExportProfile context)
	{
		this.patternName = context.SetValue(ContextKey.Pattern, this.patternStream);
		PdfArray space = new PdfArray();
		space.Add(new PdfName(base.Name));
		space.Add(new PdfName(this.color.Space.Name));
		new SetStrokeColorSpaceOperator(context.SetValue(ContextKey.ColorSpace, space)).WriteTo(output);
		new SetStrokeColorNamedOperator(this.color.ToComponents(), this.patternName).WriteTo(output);
	}

	/// <summary>
	/// Registers its own pattern first. If next is another PlotDrawing with a different pattern
	/// name, next writes its full fill setup and the result is false. With the same name but
	/// another color, only next's fill color is written and the result is true. With the same name
	/// and color, nothing is written and the result is false. If next is not a PlotDrawing, it
	/// writes its full setup and the result is true.
	/// </summary>
	internal override bool MatchesReverse(FunctionBase next, MemoryStream output, ExportProfile context)
	{
		string text = context.SetValue(ContextKey.Pattern, this.patternStream);
		this.patternName = text;
		PlotDrawing other = next as PlotDrawing;
		if (other != null)
		{
			// other.patternName is whatever other last registered or was cloned with, and empty if
			// neither has happened.
			bool flag = this.patternName.Equals(other.patternName);
			if (!flag)
			{
				next.WriteReverse(output, context);
				return false;
			}
			if (!this.color.Equals(other.color))
			{
				new SetFillColorNamedOperator(other.color.ToComponents(), other.patternName).WriteTo(output);
				return true;
			}
			return false;
		}
		next.WriteReverse(output, context);
		return true;
	}

	/// <summary>
	/// Mirrors MatchesReverse using the stroke operators and WriteDirect.
	/// </summary>
	internal override bool MatchesDirect(FunctionBase next, MemoryStream output, ExportProfile context)
	{
		string text = context.SetValue(ContextKey.Pattern, this.patternStream);
		this.patternName = text;
		PlotDrawing other = next as PlotDrawing;
		if (other != null)
		{
			bool flag = this.patternName.Equals(other.patternName);
			if (!flag)
			{
				next.WriteDirect(output, context);
				return false;
			}
			if (!this.color.Equals(other.color))
			{
				new SetStrokeColorNamedOperator(other.color.ToComponents(), other.patternName).WriteTo(output);
				return true;
			}
			return false;
		}
		next.WriteDirect(output, context);
		return true;
	}
}
