/*
 * Reads and writes a worksheet layout as a dataFields element. ReadCellFormat resets a ClipTrack's
 * flags, fills them from the element's attributes, and passes address and pasteCondition children
 * to StyleOptionsXml and RuleSerializer. WriteCellFormat emits only the attributes that differ
 * from those reset values, then the child elements. For the flags the reader resets, the writer's
 * omission rules and the reader's defaults match, so an absent attribute reads back as the value
 * that caused it to be left out. The reader must start positioned on the element's start tag.
 */
#pragma warning disable 1591

using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// Utility for serializing/deserializing the layout of a worksheet.
/// </summary>
internal class CellFormatXml
{
	public static void ReadCellFormat(XmlReader r, ClipTrack track)
	{
		// Holds the fillStack value; only Option1 later sets Italic.
		Wrap st = Wrap.Option0;

		// The loop body runs once and leaves through a break, either on an empty element or after
		// reading its children.
		for(;;)
		{
			st = Wrap.Option0;

			// Defaults for attributes that may be absent: Enabled and Bold start true and the
			// other flags false, which are exactly the values WriteCellFormat leaves out.
			track.Highlighted = track.Hidden = false;

			track.Visible = false;
			track.Enabled = true;
			track.Expanded = false;
			track.Bold = true;
			track.Pinned = false;

			while(r.MoveToNextAttribute())
			{
				switch(r.Name)
				{
					case "muted":
						track.Muted = r.Value == "1";
						break;
					case "cols":
						// The attribute holds a palette index parsed with the invariant culture; a
						// non-number or a value outside 0 to 65535 makes UInt16.Parse throw.
						ushort cols = UInt16.Parse(r.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						track.TintColor = PaletteColors.FromIndex(cols);
						break;
					case "vCtrHor":
						track.Highlighted = r.Value == "1";
						break;
					case "hCtrHor":
						track.Hidden = r.Value == "1";
						break;
					case "showHeadersAsText":
						track.Visible = r.Value == "1";
						break;
					case "enabled":
						track.Enabled = r.Value == "1";
						break;
					case "autoPart":
						track.Expanded = r.Value == "1";
						break;
					case "showOutliningSymbols":
						track.Bold = r.Value == "1";
						break;
					case "visible":
						track.Pinned = r.Value == "1";
						break;
					case "autoFmtId":
						// autoFmtId and applyNumberFormats carry the horizontal and vertical
						// scales; the writer omits them at 100, and the reader then keeps whatever
						// value the track already had.
						track.HorizontalScale = UInt32.Parse(r.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case "applyNumberFormats":
						track.VerticalScale = UInt32.Parse(r.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case "fillStack":
						// Example: fillStack="2" gives Option2, which leaves Italic false; any
						// value other than 1 or 2 falls back to Option0.
						switch(r.Value)
						{
							case "1":
								st = Wrap.Option1;
								break;
							case "2":
								st = Wrap.Option2;
								break;
							default:
								st = Wrap.Option0;
								break;
						}
						break;
				}
			}

			track.Italic = st == Wrap.Option1;
			// Returns from the last attribute to the element itself, so IsEmptyElement and Depth
			// below describe the element and not an attribute node.
			r.MoveToElement();

			if(r.IsEmptyElement)
				break;

			int d = r.Depth;
			// Reads descendants until the depth drops back to the element's own, so nested content
			// of unrecognised children is consumed and skipped as well.
			while(r.Read() && r.Depth > d)
			{
				if(r.IsStartElement())
				{
					switch(r.LocalName)
					{
						case "address":
							StyleOptionsXml.ReadStyleOptions(r, track);
							break;
						case "pasteCondition":
							RuleSerializer.ReadAttributes(r, track);
							break;
					}
				}
			}
			break;
		}
	}

	public static void WriteCellFormat(XmlWriter w, Worksheet sheet)
	{
		// Each attribute below is written only when it differs from the reader's default, apart
		// from layoutId, which is always written.
		w.WriteStartElement("dataFields");
		// showHeaders
		if(sheet.Workbook.LockWindows)
			w.WriteAttributeString("showHeaders", ColorUtility.FormatXmlBool(sheet.Workbook.LockWindows));
		// enabled
		if(!sheet.Layout.Enabled)
			w.WriteAttributeString("enabled", ColorUtility.FormatXmlBool(sheet.Layout.Enabled));
		// muted, cols
		if(!sheet.Layout.Muted)
		{
			// muted is written as 0 together with the palette index nearest to TintColor, so the
			// colour read back is a palette entry rather than the exact colour.
			w.WriteAttributeString("muted", "0");
			int cols = PaletteColors.NearestPaletteIndex(sheet.Layout.TintColor);
			w.WriteAttributeString("cols", cols.ToString(NumberFormatInfo.InvariantInfo));
		}
		// vCtrHor
		if(sheet.Layout.Highlighted)
			w.WriteAttributeString("vCtrHor", ColorUtility.FormatXmlBool(sheet.Layout.Highlighted));
		// hCtrHor
		if(sheet.Layout.Hidden)
			w.WriteAttributeString("hCtrHor", ColorUtility.FormatXmlBool(sheet.Layout.Hidden));
		// showHeadersAsText
		if(sheet.Layout.Visible)
			w.WriteAttributeString("showHeadersAsText", ColorUtility.FormatXmlBool(sheet.Layout.Visible));
		// autoPart
		if(sheet.Layout.Expanded)
			w.WriteAttributeString("autoPart", ColorUtility.FormatXmlBool(sheet.Layout.Expanded));
		// showOutliningSymbols
		if(!sheet.Layout.Bold)
			w.WriteAttributeString("showOutliningSymbols", ColorUtility.FormatXmlBool(sheet.Layout.Bold));
		// visible
		if(sheet.Layout.Pinned)
			w.WriteAttributeString("visible", ColorUtility.FormatXmlBool(sheet.Layout.Pinned));
		// fillStack
		if(sheet.Layout.Italic)
			w.WriteAttributeString("fillStack", "1");
		// autoFmtId
		if(sheet.Layout.HorizontalScale != 100)
			w.WriteAttributeString("autoFmtId", sheet.Layout.HorizontalScale.ToString(NumberFormatInfo.InvariantInfo));
		// applyNumberFormats
		if(sheet.Layout.VerticalScale != 100)
			w.WriteAttributeString("applyNumberFormats", sheet.Layout.VerticalScale.ToString(NumberFormatInfo.InvariantInfo));
		// layoutId
		w.WriteAttributeString("layoutId", "0");

		// With both tick values zero, only formula state 0 is written; otherwise the style options
		// come first, then state 0.
		if(sheet.Layout.StartTicks == 0 && sheet.Layout.EndTicks == 0)
		{
			RuleSerializer.WriteElement( w, sheet.Layout.GetFormulaState( 0 ) );
		}
		else
		{
			StyleOptionsXml.WriteStyleOptions( w, sheet.Layout );

			RuleSerializer.WriteElement( w, sheet.Layout.GetFormulaState( 0 ) );

			// The range from StartIndex to EndIndex + 1 is formatted as an A1 address and parsed
			// back; a nonzero column adds state 1, a nonzero row adds state 2, and both together
			// add state 3, in that order.
			CellAddress f = CellAddress.ParseA1( ColorUtility.FormatCellAddress( sheet.Layout.StartIndex, sheet.Layout.EndIndex + 1 ) );

			if(f.Column != 0)
				RuleSerializer.WriteElement(w, sheet.Layout.GetFormulaState( 1 ) );

			if(f.Row != 0)
				RuleSerializer.WriteElement(w, sheet.Layout.GetFormulaState( 2 ) );

			if(f.Row != 0 && f.Column != 0)
				RuleSerializer.WriteElement(w, sheet.Layout.GetFormulaState( 3 ) );
		}
		w.WriteEndElement();
	}
}
