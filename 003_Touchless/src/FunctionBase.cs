/// <summary>
/// Base for colour functions written into a content stream. The Direct methods work with stroke
/// operators and the Reverse methods with fill operators. The Match methods take the previously
/// used function, may write to the output, and return a bool.
/// </summary>
internal abstract class FunctionBase : System.ICloneable {
	public abstract string Name {
		get;
	}

	public abstract int ChannelCount {
		get;
	}

	public abstract object Clone();

	internal abstract void WriteDirect(System.IO.MemoryStream output, ExportProfile profile);

	internal abstract void WriteReverse(System.IO.MemoryStream output, ExportProfile profile);

	internal abstract bool MatchesDirect(FunctionBase previous, System.IO.MemoryStream output, ExportProfile profile);

	internal abstract bool MatchesReverse(FunctionBase previous, System.IO.MemoryStream output, ExportProfile profile);

	protected FunctionBase() {
	}
}
