/// <summary>
/// Holds an annotation's pair of line-ending styles as a two-entry PdfArray of names, with the
/// start style at index 0 and the end style at index 1. Entries exposes that array directly, and
/// the array-taking constructor keeps the caller's reference instead of copying it. Before either
/// setter writes, an array whose count is not two is cleared and refilled with two None names. The
/// EndStyle setter removes index 1 and then appends, which puts the new name back at index 1 only
/// because the count is two at that point.
/// </summary>
internal sealed class LineEndingOptions
{
	public Bytescout.PDF.LineEndingStyle StartStyle
	{
		get
		{
			return AnnotationConverters.NameToLineEnding(entries[0] as PdfName);
		}
		set
		{
			if (entries.Count != 2)
			{
				ResetToDefaults();
			}
			entries.RemoveAt(0);
			entries.InsertAt(0, AnnotationConverters.LineEndingToName(value));
		}
	}

	public Bytescout.PDF.LineEndingStyle EndStyle
	{
		get
		{
			return AnnotationConverters.NameToLineEnding(entries[1] as PdfName);
		}
		set
		{
			if (entries.Count != 2)
			{
				ResetToDefaults();
			}
			entries.RemoveAt(1);
			entries.Add(AnnotationConverters.LineEndingToName(value));
		}
	}

	internal PdfArray Entries => entries;

	private readonly PdfArray entries;

	public LineEndingOptions()
	{
		entries = new PdfArray();
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
	}

	public LineEndingOptions(Bytescout.PDF.LineEndingStyle startStyle, Bytescout.PDF.LineEndingStyle endStyle)
	{
		entries = new PdfArray();
		entries.Add(new PdfName(startStyle.ToString()));
		entries.Add(new PdfName(endStyle.ToString()));
	}

	internal LineEndingOptions(PdfArray array)
	{
		entries = array;
	}

	private void ResetToDefaults()
	{
		entries.Clear();
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
		entries.Add(new PdfName(Bytescout.PDF.LineEndingStyle.None.ToString()));
	}
}
