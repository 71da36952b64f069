/*
 * Reads six page-margin attributes given in inches, converts them to points and stores them on a
 * worksheet's print options. The writer converts the points back to inches and always writes all
 * six attributes. Both directions format and parse with the invariant culture, so values use a dot
 * decimal separator whatever the thread locale is.
 */
using System.Xml;
using System.Globalization;

internal class PageMarginsXml
{
	public static void ReadMargins(XmlReader tr, Worksheet sheet)
	{
		// Defaults apply to any attribute the element lacks. For example, an element carrying only
		// the first attribute keeps left at 0.7 and bottom at 0.75 before conversion.
		double top = 0.75;
		double left = 0.7;
		double right = 0.7;
		double bottom = 0.75;
		double paddingRight = 0.3;
		double paddingLeft = 0.3;
		// Attribute names that match none of the six branches are skipped.
		while (tr.MoveToNextAttribute())
		{
			string name = tr.Name;
			if (name == ResourceStrings.DecodeString("\"", 57616))
			{
				// A malformed number throws a FormatException here. Because the sheet is updated
				// only after the loop, a failure leaves all six print options unchanged.
				top = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (name == ResourceStrings.DecodeString(",", 62366))
			{
				paddingRight = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (name == ResourceStrings.DecodeString(";", 61070))
			{
				paddingLeft = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (name == ResourceStrings.DecodeString("(", 61993))
			{
				left = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (name == ResourceStrings.DecodeString("-", 63505))
			{
				right = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (name == ResourceStrings.DecodeString(")", 62031))
			{
				bottom = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		tr.MoveToElement();
		// Each inch value, defaults included, is converted with InchesToPoints before it is
		// stored.
		sheet.PrintOptions.MarginTop = SpreadsheetConversions.InchesToPoints(top);
		sheet.PrintOptions.MarginLeft = SpreadsheetConversions.InchesToPoints(left);
		sheet.PrintOptions.MarginRight = SpreadsheetConversions.InchesToPoints(right);
		sheet.PrintOptions.MarginBottom = SpreadsheetConversions.InchesToPoints(bottom);
		sheet.PrintOptions.PaddingRight = SpreadsheetConversions.InchesToPoints(paddingRight);
		sheet.PrintOptions.PaddingLeft = SpreadsheetConversions.InchesToPoints(paddingLeft);
	}

	public static void WriteMargins(XmlWriter tw, ExportOptions st)
	{
		tw.WriteStartElement(ResourceStrings.DecodeString("'", 57794));
		// Every margin is written, even when it equals its default. The order here differs from
		// the reading branches, which is harmless because attribute order does not matter to the
		// reader.
		tw.WriteAttributeString(ResourceStrings.DecodeString(")", 63346), SpreadsheetConversions.PointsToInches(st.MarginLeft).ToString(System.Globalization.CultureInfo.InvariantCulture));
		tw.WriteAttributeString(ResourceStrings.DecodeString(",", 61529), SpreadsheetConversions.PointsToInches(st.MarginRight).ToString(System.Globalization.CultureInfo.InvariantCulture));
		tw.WriteAttributeString(ResourceStrings.DecodeString("'", 63293), SpreadsheetConversions.PointsToInches(st.MarginBottom).ToString(System.Globalization.CultureInfo.InvariantCulture));
		tw.WriteAttributeString(ResourceStrings.DecodeString("+", 63619), SpreadsheetConversions.PointsToInches(st.MarginTop).ToString(System.Globalization.CultureInfo.InvariantCulture));
		tw.WriteAttributeString(ResourceStrings.DecodeString("$", 59374), SpreadsheetConversions.PointsToInches(st.PaddingLeft).ToString(System.Globalization.CultureInfo.InvariantCulture));
		tw.WriteAttributeString(ResourceStrings.DecodeString("/", 60857), SpreadsheetConversions.PointsToInches(st.PaddingRight).ToString(System.Globalization.CultureInfo.InvariantCulture));
		tw.WriteEndElement();
	}

	public PageMarginsXml()
	{
	}
}
