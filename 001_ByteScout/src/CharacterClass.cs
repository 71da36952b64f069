using System.Text;

/// <summary>
/// How shaped Arabic text joins (TextLayout puts kashidas, U+0640, between two letters that join).
/// BidiText.ProcessWords leaves the letters as presentation forms (U+FE70 - U+FEFC); the forms of a
/// letter stand one after another in the order isolated, final, initial, medial, and all of them
/// decompose (compatibility decomposition) to the same letter. A final or medial form joins the
/// letter before it, an initial or medial form the letter after it.
/// </summary>
internal static class CharacterClass
{
	private const char FormsStart = '\uFE70';

	private const char FormsEnd = '\uFEFC';

	private const int FinalForm = 1;

	private const int InitialForm = 2;

	private const int MedialForm = 3;

	/// <summary>
	/// True for an initial or medial presentation form: it joins the letter that follows it.
	/// </summary>
	internal static bool JoinsToNext(char c)
	{
		int form = GetForm(c);
		return form == InitialForm || form == MedialForm;
	}

	/// <summary>
	/// True for a final or medial presentation form: it joins the letter that comes before it.
	/// </summary>
	internal static bool JoinsToPrevious(char c)
	{
		int form = GetForm(c);
		return form == FinalForm || form == MedialForm;
	}

	/// <summary>
	/// The place of c among the presentation forms of its letter (0 isolated, 1 final, 2 initial,
	/// 3 medial), or -1 when c is not a presentation form.
	/// </summary>
	private static int GetForm(char c)
	{
		if (c < FormsStart || c > FormsEnd)
		{
			return -1;
		}
		string letter = c.ToString().Normalize(NormalizationForm.FormKD);
		int form = 0;
		for (char other = FormsStart; other < c; other++)
		{
			if (other.ToString().Normalize(NormalizationForm.FormKD) == letter)
			{
				form++;
			}
		}
		return form;
	}
}
