/// <summary>
/// Colour space built from a profile read from a path or a stream. Load checks the four-byte fields
/// at offsets 12 and 16 against known values. From them it derives a channel count, an alternate
/// name and a 0 to 1 range per channel, writes these into a stream dictionary and copies the whole
/// source into the stream's data. The Write and Match methods wrap Name and that stream in an
/// array, register it under ContextKey.ColorSpace and keep the returned name.
/// </summary>
internal class SampledFunction : FunctionBase {
	private int channelCount;

	private string resourceName;

	private System.IO.MemoryStream data;

	private PdfStream2 stream;

	private string[] alternates;

	private float[] range;

	public override int ChannelCount {
		get {
			return channelCount;
		}
	}

	public override string Name {
		get {
			return StringTable.Get(283054);
		}
	}

	public SampledFunction(string path) {
		System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
		Load(file);
		file.Close();
	}

	public SampledFunction(System.IO.Stream source) {
		Load(source);
	}

	public override object Clone() {
		// MemberwiseClone is shallow, so the copy shares stream, data, alternates and range with
		// this instance.
		return MemberwiseClone();
	}

	internal override void WriteDirect(System.IO.MemoryStream output, ExportProfile profile) {
		PdfArray array = new PdfArray();
		array.Add(new PdfName(Name));
		array.Add(stream);
		resourceName = profile.SetValue(ContextKey.ColorSpace, array);
		new SetStrokeColorSpaceOperator(resourceName).WriteTo(output);
	}

	internal override void WriteReverse(System.IO.MemoryStream output, ExportProfile profile) {
		PdfArray array = new PdfArray();
		array.Add(new PdfName(Name));
		array.Add(stream);
		resourceName = profile.SetValue(ContextKey.ColorSpace, array);
		new SetFillColorSpaceOperator(resourceName).WriteTo(output);
	}

	/// <summary>
	/// Registers this function's array first. When previous is not a SampledFunction,
	/// previous.WriteDirect is called and true is returned. When it is one, a stroke operator
	/// naming previous's registered name is written only if the two names differ, and false is
	/// returned.
	/// </summary>
	internal override bool MatchesDirect(FunctionBase previous, System.IO.MemoryStream output, ExportProfile profile) {
		PdfArray array = new PdfArray();
		array.Add(new PdfName(Name));
		array.Add(stream);
		resourceName = profile.SetValue(ContextKey.ColorSpace, array);
		SampledFunction other = previous as SampledFunction;
		if (other == null) {
			previous.WriteDirect(output, profile);
			return true;
		}
		if (!resourceName.Equals(other.resourceName)) {
			new SetStrokeColorSpaceOperator(other.resourceName).WriteTo(output);
		}
		return false;
	}

	/// <summary>
	/// Fill counterpart of MatchesDirect, with the same branches.
	/// </summary>
	internal override bool MatchesReverse(FunctionBase previous, System.IO.MemoryStream output, ExportProfile profile) {
		PdfArray array = new PdfArray();
		array.Add(new PdfName(Name));
		array.Add(stream);
		resourceName = profile.SetValue(ContextKey.ColorSpace, array);
		SampledFunction other = previous as SampledFunction;
		if (other == null) {
			previous.WriteReverse(output, profile);
			return true;
		}
		if (!resourceName.Equals(other.resourceName)) {
			new SetFillColorSpaceOperator(other.resourceName).WriteTo(output);
		}
		return false;
	}

	/// <summary>
	/// Maps the four-byte value to a FunctionKind; a value matching none of the four entries throws
	/// CacheErrorEleven.
	/// </summary>
	private FunctionKind ParseProfileClass(string value) {
		if (value == StringTable.Get(283039)) {
			return FunctionKind.Display;
		}
		if (value == StringTable.Get(283028)) {
			return FunctionKind.Input;
		}
		if (value == StringTable.Get(283025)) {
			return FunctionKind.Output;
		}
		if (value != StringTable.Get(283118)) {
			throw new CacheErrorEleven();
		}
		return FunctionKind.ColorSpace;
	}

	/// <summary>
	/// Same approach for the colour space: four accepted values, and anything else throws
	/// CacheErrorEleven.
	/// </summary>
	private MethodKind ParseColorSpace(string value) {
		if (value == StringTable.Get(283115)) {
			return MethodKind.Cmyk;
		}
		if (value == StringTable.Get(283104)) {
			return MethodKind.Gray;
		}
		if (value == StringTable.Get(283133)) {
			return MethodKind.Lab;
		}
		if (value != StringTable.Get(283130)) {
			throw new CacheErrorEleven();
		}
		return MethodKind.Rgb;
	}

	private void Load(System.IO.Stream source) {
		data = new System.IO.MemoryStream();
		stream = new PdfStream2(new PdfDictionary2(), data);
		alternates = new string[1];
		byte[] buffer = new byte[4];
		source.Position = 12L;
		source.Read(buffer, 0, 4);
		// Only the check matters here: an unknown value at offset 12 throws before anything else
		// is read.
		ParseProfileClass(ByteConverter.BytesToString(buffer));
		source.Position = 16L;
		source.Read(buffer, 0, 4);
		channelCount = 0;
		PdfArray array;
		MethodKind colorSpace = ParseColorSpace(ByteConverter.BytesToString(buffer));
		// Lab passes ParseColorSpace but has no alternate here, so loading it is rejected.
		switch (colorSpace) {
		case MethodKind.Lab:
			throw new CacheErrorEleven();
		case MethodKind.Rgb:
			alternates[0] = StringTable.Get(283127);
			channelCount = 3;
			break;
		case MethodKind.Cmyk:
			alternates[0] = StringTable.Get(283081);
			channelCount = 4;
			break;
		case MethodKind.Gray:
			alternates[0] = StringTable.Get(283100);
			channelCount = 1;
			break;
		}
		// Two entries per channel, low then high; e.g. three channels give [0 1 0 1 0 1], which is
		// written below as a flat array.
		range = new float[channelCount * 2];
		for (int i = 0; i < channelCount; i++) {
			range[i * 2] = 0f;
			range[i * 2 + 1] = 1f;
		}
		stream.Dictionary.Set(StringTable.Get(283095), new PdfNumber(channelCount));
		array = new PdfArray();
		array.Add(new PdfName(alternates[0]));
		stream.Dictionary.Set(StringTable.Get(283089), array);
		array = new PdfArray();
		for (int i = 0; i < channelCount; i++) {
			array.Add(new PdfNumber(range[i * 2]));
			array.Add(new PdfNumber(range[i * 2 + 1]));
		}
		stream.Dictionary.Set(StringTable.Get(282923), array);
		// The whole source from position 0 is copied, so the stored data includes the header
		// fields read above.
		buffer = new byte[source.Length];
		source.Position = 0L;
		source.Read(buffer, 0, (int)source.Length);
		data.Write(buffer, 0, buffer.Length);
		// Stays empty until a Write or Match call registers the colour space.
		resourceName = "";
	}
}
