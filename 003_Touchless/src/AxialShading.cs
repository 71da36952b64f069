/// <summary>
/// Registers a shading stream as a pattern resource and selects it as the fill or stroke colour.
/// The constructor hands one MemoryStream to both a PdfStream2 and a PdfGraphics. It then fills the
/// stream dictionary with blend, extend, bounds, radii, the profile root and an identity matrix.
/// Each property setter rewrites its own dictionary entry so the entry keeps up with the field.
/// Write and Match calls register the stream with the target ExportProfile and keep the returned
/// name in resourceName, which is compared with the previous function's name.
/// </summary>
internal class AxialShading : ShadingPatternBase {
	private readonly PdfGraphics graphics;

	private readonly ExportProfile profile;

	private readonly System.IO.MemoryStream data;

	private readonly PdfStream2 stream;

	private readonly ExtendFlags extendMode;

	private BlendKind blendMode;

	private float originX;

	private float originY;

	private float radiusStart;

	private float radiusEnd;

	private float[] matrix;

	private string resourceName;

	public override int ChannelCount {
		get {
			return 0;
		}
	}

	public PdfGraphics Content {
		get {
			return graphics;
		}
	}

	public override PatternKind PatternType {
		get {
			return PatternKind.Shading;
		}
	}

	public override ExtendFlags ExtendMode {
		get {
			return extendMode;
		}
	}

	public override BlendKind BlendMode {
		get {
			return blendMode;
		}
		set {
			blendMode = value;
			stream.Dictionary.Set(StringTable.Get(282881), new PdfNumber((int)blendMode));
		}
	}

	public override float OriginX {
		get {
			return originX;
		}
		set {
			originX = value;
			// Bounds are rebuilt from both fields as [0, 0, originY, originX]; e.g. originX 200
			// and originY 100 give [0 0 100 200].
			PdfArray bounds = new PdfArray();
			bounds.Add(new PdfNumber(0d));
			bounds.Add(new PdfNumber(0d));
			bounds.Add(new PdfNumber(originY));
			bounds.Add(new PdfNumber(originX));
			stream.Dictionary.Set(StringTable.Get(282900), bounds);
		}
	}

	public override float OriginY {
		get {
			return originY;
		}
		set {
			originY = value;
			PdfArray bounds = new PdfArray();
			bounds.Add(new PdfNumber(0d));
			bounds.Add(new PdfNumber(0d));
			bounds.Add(new PdfNumber(originY));
			bounds.Add(new PdfNumber(originX));
			stream.Dictionary.Set(StringTable.Get(282897), bounds);
		}
	}

	public override float RadiusStart {
		get {
			return radiusStart;
		}
		set {
			radiusStart = value;
			stream.Dictionary.Set(StringTable.Get(282990), new PdfNumber(radiusStart));
		}
	}

	public override float RadiusEnd {
		get {
			return radiusEnd;
		}
		set {
			radiusEnd = value;
			stream.Dictionary.Set(StringTable.Get(282980), new PdfNumber(radiusEnd));
		}
	}

	public override float[] Matrix {
		get {
			return matrix;
		}
		set {
			// Any length other than six throws CacheException before the field or the dictionary
			// changes.
			if (value.Length != 6) {
				throw new CacheException();
			}
			// The caller's array is kept by reference, so later edits to it change Matrix but not
			// the dictionary, which holds numbers copied here.
			matrix = value;
			PdfArray values = new PdfArray();
			for (int i = 0; i < 6; i++) {
				values.Add(new PdfNumber(matrix[i]));
			}
			stream.Dictionary.Set(StringTable.Get(282978), values);
		}
	}

	public AxialShading(float width, float height) {
		data = new System.IO.MemoryStream();
		profile = new ExportProfile();
		graphics = new PdfGraphics(data, profile, width, height);
		stream = new PdfStream2(new PdfDictionary2(), data);
		extendMode = ExtendFlags.Start;
		blendMode = BlendKind.Normal;
		// originX takes the height and originY the width, so bounds start as [0, 0, width,
		// height]; e.g. 300 by 200 gives [0 0 300 200].
		originX = height;
		originY = width;
		matrix = new float[6];
		matrix[0] = 1f;
		matrix[1] = 0f;
		matrix[2] = 0f;
		matrix[3] = 1f;
		matrix[4] = 0f;
		matrix[5] = 0f;
		radiusStart = width;
		radiusEnd = height;
		PdfDictionary2 dictionary = stream.Dictionary;
		dictionary.Set(StringTable.Get(283001), new PdfName(Name));
		dictionary.Set(StringTable.Get(282998), new PdfNumber((int)PatternType));
		dictionary.Set(StringTable.Get(282954), new PdfNumber((int)extendMode));
		dictionary.Set(StringTable.Get(282972), new PdfNumber((int)blendMode));
		PdfArray bounds = new PdfArray();
		bounds.Add(new PdfNumber(0d));
		bounds.Add(new PdfNumber(0d));
		bounds.Add(new PdfNumber(originY));
		bounds.Add(new PdfNumber(originX));
		dictionary.Set(StringTable.Get(282967), bounds);
		dictionary.Set(StringTable.Get(284332), new PdfNumber(radiusStart));
		dictionary.Set(StringTable.Get(284330), new PdfNumber(radiusEnd));
		dictionary.Set(StringTable.Get(284320), profile.Root);
		PdfArray values = new PdfArray();
		for (int i = 0; i < 6; i++) {
			values.Add(new PdfNumber(matrix[i]));
		}
		dictionary.Set(StringTable.Get(284346), values);
		resourceName = "";
	}

	public override object Clone() {
		// The copy gets its own graphics, data and stream, so the merge and the content write
		// below leave the original untouched.
		AxialShading copy = new AxialShading(originY, originX);
		// Setters run only for values that differ from the copy's defaults, which its dictionary
		// already holds.
		if (copy.blendMode != blendMode) {
			copy.BlendMode = blendMode;
		}
		if (copy.radiusStart != radiusStart) {
			copy.RadiusStart = radiusStart;
		}
		if (copy.radiusEnd != radiusEnd) {
			copy.RadiusEnd = radiusEnd;
		}
		for (int i = 0; i < 6; i++) {
			if (copy.matrix[i] != matrix[i]) {
				// A fresh array is passed so the two instances never share one matrix.
				copy.Matrix = (float[])matrix.Clone();
				break;
			}
		}
		copy.resourceName = resourceName;
		copy.graphics.Resources.Root.Merge(graphics.Resources.Root);
		byte[] content = new byte[graphics.Content.Length];
		// Both positions are set to 0 so the entire source content is copied, wherever earlier
		// writes left them.
		graphics.Content.Position = 0L;
		graphics.Content.Read(content, 0, content.Length);
		copy.graphics.Content.Position = 0L;
		copy.graphics.Content.Write(content, 0, content.Length);
		return copy;
	}

	/// <summary>
	/// Registers the stream under ContextKey.Pattern. It then writes a fill colour space operator
	/// with Name and a fill colour operator with no components and the registered name.
	/// </summary>
	internal override void WriteReverse(System.IO.MemoryStream output, ExportProfile target) {
		resourceName = target.SetValue(ContextKey.Pattern, stream);
		new SetFillColorSpaceOperator(Name).WriteTo(output);
		new SetFillColorNamedOperator(new float[0], resourceName).WriteTo(output);
	}

	internal override void WriteDirect(System.IO.MemoryStream output, ExportProfile target) {
		resourceName = target.SetValue(ContextKey.Pattern, stream);
		new SetStrokeColorSpaceOperator(Name).WriteTo(output);
		new SetStrokeColorNamedOperator(new float[0], resourceName).WriteTo(output);
	}

	/// <summary>
	/// Registers first so resourceName is current for the comparison. If previous is an
	/// AxialShading holding the same name, nothing is written and false is returned; otherwise
	/// previous.WriteReverse is called and true is returned.
	/// </summary>
	internal override bool MatchesReverse(FunctionBase previous, System.IO.MemoryStream output, ExportProfile target) {
		resourceName = target.SetValue(ContextKey.Pattern, stream);
		AxialShading other = previous as AxialShading;
		if (other != null && resourceName.Equals(other.resourceName)) {
			return false;
		}
		previous.WriteReverse(output, target);
		return true;
	}

	/// <summary>
	/// Stroke counterpart of MatchesReverse, calling previous.WriteDirect instead.
	/// </summary>
	internal override bool MatchesDirect(FunctionBase previous, System.IO.MemoryStream output, ExportProfile target) {
		resourceName = target.SetValue(ContextKey.Pattern, stream);
		AxialShading other = previous as AxialShading;
		if (other != null && resourceName.Equals(other.resourceName)) {
			return false;
		}
		previous.WriteDirect(output, target);
		return true;
	}
}
