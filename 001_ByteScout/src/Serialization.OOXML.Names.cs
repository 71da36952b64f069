/*
 * Maps a defined-name XML element onto a BiffNameRecord and back. ReadDefinedName walks the
 * element's attributes, copies each recognized one into the record and ignores the rest, then
 * returns to the element and hands its text content to ParseFormula. Any failure except
 * DefinedNameException surfaces as a SpreadsheetException reading "Wrong XML". WriteDefinedName
 * emits the name, then each optional attribute only when it is set or non-empty, and writes the
 * rendered formula as the element text.
 */
using System;
using System.Globalization;
using System.Xml;

internal class DefinedNameXml
{

	/// <summary>
	/// The reader must be on the definedName start element; the attribute loop starts from there
	/// and ReadString then consumes its text content.
	/// </summary>
	public static BiffNameRecord ReadDefinedName(XmlReader reader, Workbook workbook)
	{
		var definedName = new BiffNameRecord(workbook);
		try
		{
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "name":
						// The name is handed to ParseBuiltInPrefix rather than stored directly.
						definedName.ParseBuiltInPrefix(reader.Value);
						break;
					case "comment":
						// The attribute "comment" fills Description while "description" fills
						// ToolTipText; WriteDefinedName reverses this same mapping.
						definedName.Description = reader.Value;
						break;
					case "customMenu":
						definedName.CustomMenuText = reader.Value;
						break;
					case "description":
						definedName.ToolTipText = reader.Value;
						break;
					case "help":
						definedName.HelpTopic = reader.Value;
						break;
					case "statusBar":
						definedName.StatusBarText = reader.Value;
						break;
					case "localSheetId":
						// A non-numeric or out-of-range value throws here, and the catch below
						// turns that into "Wrong XML".
						definedName.Index = int.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case "hidden":
						definedName.IsHidden = ColorUtility.ParseYesNo(reader.Value);
						break;
					case "function":
						definedName.IsFunction = ColorUtility.ParseYesNo(reader.Value);
						break;
					case "vbProcedure":
						definedName.IsProcedure = ColorUtility.ParseYesNo(reader.Value);
						break;
					case "xlm":
						definedName.IsMacro = ColorUtility.ParseYesNo(reader.Value);
						break;
					case "functionGroupId":
						definedName.FunctionGroup = uint.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
						break;
					case "shortcutKey":
						definedName.ParseShortcutKey(reader.Value);
						break;
					case "publishToServer":
						definedName.IsPublished = ColorUtility.ParseYesNo(reader.Value);
						break;
					case "workbookParameter":
						definedName.IsWorkbookParam = ColorUtility.ParseYesNo(reader.Value);
						break;
				}
			}
			// The attribute loop leaves the reader on the last attribute, so it must return to the
			// element before ReadString can read the formula text.
			reader.MoveToElement();
			definedName.ParseFormula(reader.ReadString());
		}
		catch (Bytescout.Spreadsheet.DefinedNameException) { throw; }
		catch { throw new Bytescout.Spreadsheet.SpreadsheetException("Wrong XML"); }
		return definedName;
	}
	public static void WriteDefinedName(XmlWriter writer, BiffNameRecord definedName, Worksheet worksheet, WorkbookFile file)
	{
		writer.WriteStartElement("definedName");
		{
			string name;
			if (definedName.IsBuiltIn)
			{
				// For built-in names a decoded resource string is placed before the stored Name.
				name = ResourceStrings.DecodeString("", 61057) + definedName.Name;
			}
			else
			{
				name = definedName.Name;
			}
			writer.WriteAttributeString("name", name);
			// Null and empty strings are both omitted, so each one reads back as absent.
			if (definedName.Description != null && definedName.Description.Length > 0)
			{
				writer.WriteAttributeString("comment", definedName.Description);
			}
			if (definedName.CustomMenuText != null && definedName.CustomMenuText.Length > 0)
			{
				writer.WriteAttributeString("customMenu", definedName.CustomMenuText);
			}
			if (definedName.HelpTopic != null && definedName.HelpTopic.Length > 0)
			{
				writer.WriteAttributeString("help", definedName.HelpTopic);
			}
			// Flags are written only when true, because an absent flag is treated as false.
			if (definedName.IsHidden)
			{
				writer.WriteAttributeString("hidden", "true");
			}
			if (definedName.IsFunction)
			{
				writer.WriteAttributeString("function", "true");
			}
			if (definedName.IsProcedure)
			{
				writer.WriteAttributeString("vbProcedure", "true");
			}
			// A FunctionGroup of 0 is omitted.
			if (definedName.FunctionGroup > 0u)
			{
				writer.WriteAttributeString("functionGroupId", definedName.FunctionGroup.ToString());
			}
			if (definedName.IsWorkbookParam)
			{
				writer.WriteAttributeString("workbookParameter", "true");
			}
			if (definedName.IsMacro)
			{
				writer.WriteAttributeString("xlm", "true");
			}
			if (definedName.IsPublished)
			{
				writer.WriteAttributeString("publishToServer", "true");
			}
			if (definedName.StatusBarText != null && definedName.StatusBarText.Length > 0)
			{
				writer.WriteAttributeString("statusBar", definedName.StatusBarText);
			}
			if (definedName.ToolTipText != null && definedName.ToolTipText.Length > 0)
			{
				writer.WriteAttributeString("description", definedName.ToolTipText);
			}
		}
		string text = "";
		// With no tokens, the element is written with empty text.
		if (definedName.FormulaTokens != null && definedName.FormulaTokens.Count > 0)
		{
			text = FormulaParser.Render(definedName.FormulaTokens, worksheet, file);
			// The rendered formula's first character is dropped before it becomes the element
			// text.
			text = text.Substring(1);
		}
		writer.WriteString(text);
		writer.WriteEndElement();
	}

}
