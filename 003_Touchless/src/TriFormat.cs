/// <summary>
/// Three-channel colour space identified only by its fixed name. WriteDirect and WriteReverse emit
/// the stroke or fill colour space operator with that name. If the previous function is also a
/// TriFormat, the Match methods write nothing and return false; otherwise they write this one and
/// return true, so a repeated space adds no operator.
/// </summary>
internal class TriFormat : FunctionBase {
	private readonly int channelCount;

	private readonly string name;

	public override string Name {
		get {
			return name;
		}
	}

	public override int ChannelCount {
		get {
			return channelCount;
		}
	}

	public TriFormat() {
		channelCount = 3;
		name = StringTable.Get(282895);
	}

	public override object Clone() {
		return MemberwiseClone();
	}

	internal override void WriteDirect(System.IO.MemoryStream output, ExportProfile profile) {
		new SetStrokeColorSpaceOperator(name).WriteTo(output);
	}

	internal override void WriteReverse(System.IO.MemoryStream output, ExportProfile profile) {
		new SetFillColorSpaceOperator(name).WriteTo(output);
	}

	internal override bool MatchesDirect(FunctionBase previous, System.IO.MemoryStream output, ExportProfile profile) {
		if (previous is TriFormat) {
			return false;
		}
		WriteDirect(output, profile);
		return true;
	}

	internal override bool MatchesReverse(FunctionBase previous, System.IO.MemoryStream output, ExportProfile profile) {
		if (previous is TriFormat) {
			return false;
		}
		WriteReverse(output, profile);
		return true;
	}
}
