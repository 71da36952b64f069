using System;
using System.Collections.Generic;

/// <summary>
/// Reads what a default appearance string such as "/Helv 12 Tf 0 g" selects, from the operators
/// parsed out of it: the font with its size and the text colour. Form fields and free-text boxes
/// use it when they are loaded from an existing dictionary.
/// </summary>
internal static class DefaultAppearance
{
	/// <summary>
	/// The font of the last Tf operator, at that operator's size: the font dictionary of that name
	/// among the form's default resources when the document has it, else the standard font of that
	/// name, else Helvetica. Without a Tf operator, Helvetica at 12 points.
	/// </summary>
	internal static PdfFont2 ReadFont(List<IContentOperator> operators, Context owner)
	{
		for (int i = operators.Count - 1; i >= 0; i--)
		{
			if (!(operators[i] is SetFontAndSize))
			{
				continue;
			}
			SetFontAndSize operation = (SetFontAndSize)operators[i];
			NodeAccessor accessor = owner as NodeAccessor;
			PdfDictionary2 dictionary = (accessor != null && operation.FontName != null) ? accessor.CreateFontFace(operation.FontName) : null;
			if (dictionary != null)
			{
				PdfFont2 font = new PdfFont2(FontBackend.CreateBackend(dictionary));
				font.Size = operation.FontSize;
				return font;
			}
			foreach (Bytescout.PDF.StandardFonts standardFont in Enum.GetValues(typeof(Bytescout.PDF.StandardFonts)))
			{
				if (string.Compare(standardFont.ToString(), operation.FontName, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return new PdfFont2(standardFont, operation.FontSize);
				}
			}
			return new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, operation.FontSize);
		}
		return new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
	}

	/// <summary>
	/// The colour of the last g, rg or k operator (gray, RGB or CMYK); black when there is none.
	/// </summary>
	internal static ColorModel ReadColor(List<IContentOperator> operators)
	{
		for (int i = operators.Count - 1; i >= 0; i--)
		{
			if (operators[i] is SetFillGray)
			{
				SetFillGray gray = (SetFillGray)operators[i];
				return new GrayColor((byte)(gray.Gray * 255));
			}
			if (operators[i] is SetFillRgb)
			{
				SetFillRgb rgb = (SetFillRgb)operators[i];
				return new RgbColor((byte)(rgb.Red * 255), (byte)(rgb.Green * 255), (byte)(rgb.Blue * 255));
			}
			if (operators[i] is CmykFillColor)
			{
				CmykFillColor cmyk = (CmykFillColor)operators[i];
				return new ArgbColor((byte)(cmyk.Cyan * 255), (byte)(cmyk.Magenta * 255), (byte)(cmyk.Yellow * 255), (byte)(cmyk.Black * 255));
			}
		}
		return new RgbColor(0, 0, 0);
	}
}
