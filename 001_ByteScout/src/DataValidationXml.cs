/*
 * Converts a worksheet's data validation rules between OpenXML markup and DataValidation objects
 * in both directions. ReadDataValidation is handed a reader sitting on a dataValidations or
 * dataValidation element. It builds one DataValidation per entry from its attributes and its
 * formula1 and formula2 children, and appends each to the worksheet's Groups list.
 * WriteDataValidations emits the container with a count and calls WriteDataValidation for each
 * entry. The writer omits every attribute that still holds the reader's starting value, so a rule
 * written by one side reads back the same through the other.
 */
using Bytescout.Spreadsheet;
using System;
using System.Text;
using System.Xml;

/// <summary>
/// Stateless helper holding only static methods; the only shared data is the exception message
/// constant.
/// </summary>
class DataValidationXml
{
    /// <summary>
    /// Single message used for every exception the writer throws when a value has no OpenXML
    /// spelling.
    /// </summary>
    const string ERROR_MESSAGE = "Error writing DataValidation to OpenXML";

    /// <summary>
    /// Expects the reader positioned on the element's start tag. For a container it loops over
    /// children and recurses; for an entry it consumes the element through its end tag and leaves
    /// the reader on that end tag.
    /// </summary>
    public static void ReadDataValidation(
        XmlReader reader,
        Worksheet worksheet
        )
    {
        // The container: each of its dataValidation entries is read on its own.
        if (reader.LocalName == "dataValidations")
        {
            // A self-closing dataValidations element has no children, and reading past it would
            // consume sibling content, so it is skipped.
            if (!reader.IsEmptyElement)
            {
                // Depth of the container start tag; any node deeper than this belongs to it.
                int depth = reader.Depth;
                // Stops at the container's end tag, which is back at the saved depth. Each
                // recursive call leaves the reader on a dataValidation end tag, which is still
                // deeper, so the loop keeps going.
                while (reader.Read() && reader.Depth > depth)
                    if (reader.IsStartElement() && reader.LocalName == "dataValidation")
                        ReadDataValidation(reader, worksheet);
            }
        }
        else if (reader.LocalName == "dataValidation")
        {
            // Captured before moving to attributes, because IsEmptyElement describes the element
            // node and not its attributes.
            bool hasChildElements = !reader.IsEmptyElement;

            // Starting values for every setting, used when an attribute is absent. They match the
            // values the writer omits, so absent and default mean the same thing.
            EncodingKind type = EncodingKind.InputOnly;
            ValueKind dataValidationOperator = ValueKind.Between;
            ErrorStyleKind invalidDataType = ErrorStyleKind.Stop;
            StyleKind imeMode = StyleKind.NoControl;
            string errorTitle = string.Empty;
            string promptTitle = string.Empty;
            string errorText = string.Empty;
            string promptText = string.Empty;
            bool allowBlank = false;
            bool showDropDown = false;
            bool errorBoxShow = false;
            bool promptBoxShow = false;
            CellRange2Collection ranges = new CellRange2Collection();

            // Saved while still on the element, because once the reader moves onto an attribute
            // its Depth is one greater.
            int currentDepth = reader.Depth;

            // Read DataValidation attributes
            while (reader.MoveToNextAttribute())
            {
                // Attribute names are compared by their full name, prefix included, while element
                // names elsewhere use LocalName.
                switch (reader.Name)
                {
                    case "allowBlank":
                        // Both the numeric and the word form of an XML boolean are accepted; any
                        // other value, such as "0" or "false", gives false.
                        allowBlank = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "error":
                        errorText = reader.Value;
                        break;
                    case "errorStyle":
                        // Any unrecognised value, including "stop", falls back to Stop, so this
                        // attribute always overwrites the default.
                        switch (reader.Value)
                        {
                            case "information":
                                invalidDataType = ErrorStyleKind.Information;
                                break;
                            case "warning":
                                invalidDataType = ErrorStyleKind.Warning;
                                break;
                            default:
                                invalidDataType = ErrorStyleKind.Stop;
                                break;
                        }
                        break;
                    case "errorTitle":
                        errorTitle = reader.Value;
                        break;
                    case "imeMode":
                        // Compared one by one against decoded resource strings; a value that
                        // matches none leaves imeMode at NoControl.
                        string imeValue = reader.Value;
                        if (imeValue == ResourceStrings.DecodeString("", 57819))
                            imeMode = StyleKind.NoControl;
                        else if (imeValue == ResourceStrings.DecodeString("", 60404))
                            imeMode = StyleKind.On;
                        else if (imeValue == ResourceStrings.DecodeString("", 63658))
                            imeMode = StyleKind.Off;
                        else if (imeValue == ResourceStrings.DecodeString("", 61569))
                            imeMode = StyleKind.Disable;
                        else if (imeValue == ResourceStrings.DecodeString("", 60483))
                            imeMode = StyleKind.Hiragana;
                        else if (imeValue == ResourceStrings.DecodeString("", 60011))
                            imeMode = StyleKind.Katakana;
                        else if (imeValue == ResourceStrings.DecodeString("", 58979))
                            imeMode = StyleKind.KatakanaHalf;
                        else if (imeValue == ResourceStrings.DecodeString("", 59952))
                            imeMode = StyleKind.AlphaFull;
                        else if (imeValue == ResourceStrings.DecodeString("", 60624))
                            imeMode = StyleKind.Alpha;
                        else if (imeValue == ResourceStrings.DecodeString("", 57364))
                            imeMode = StyleKind.HangulFull;
                        else if (imeValue == ResourceStrings.DecodeString("", 58594))
                            imeMode = StyleKind.Hangul;
                        break;
                    case "operator":
                        // This switch has no default, so an unknown operator keeps the Between
                        // starting value.
                        switch (reader.Value)
                        {
                            case "between":
                                dataValidationOperator = ValueKind.Between;
                                break;
                            case "notBetween":
                                dataValidationOperator = ValueKind.NotBetween;
                                break;
                            case "equal":
                                dataValidationOperator = ValueKind.Equal;
                                break;
                            case "notEqual":
                                dataValidationOperator = ValueKind.NotEqual;
                                break;
                            case "greaterThan":
                                dataValidationOperator = ValueKind.Greater;
                                break;
                            case "lessThan":
                                dataValidationOperator = ValueKind.Less;
                                break;
                            case "greaterThanOrEqual":
                                dataValidationOperator = ValueKind.GreaterOrEqual;
                                break;
                            case "lessThanOrEqual":
                                dataValidationOperator = ValueKind.LessOrEqual;
                                break;
                        }
                        break;
                    case "prompt":
                        promptText = reader.Value;
                        break;
                    case "promptTitle":
                        promptTitle = reader.Value;
                        break;
                    case "showDropDown":
                        showDropDown = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "showErrorMessage":
                        errorBoxShow = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "showInputMessage":
                        promptBoxShow = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "sqref":
                        // Ranges in sqref are separated by single spaces, for example "A1:B5 D2"
                        // gives two CellRange2 entries. Consecutive spaces would produce an empty
                        // piece that is passed to CellRange2 as-is.
                        string[] strRanges = reader.Value.Split(' ');
                        for (int i = 0; i < strRanges.Length; i++)
                            ranges.Add(new CellRange2(strRanges[i]));
                        break;
                    case "type":
                        // An unknown type keeps InputOnly, the same value as "none".
                        switch (reader.Value)
                        {
                            case "none":
                                type = EncodingKind.InputOnly;
                                break;
                            case "whole":
                                type = EncodingKind.WholeNumber;
                                break;
                            case "decimal":
                                type = EncodingKind.Decimal;
                                break;
                            case "list":
                                type = EncodingKind.List;
                                break;
                            case "date":
                                type = EncodingKind.Date;
                                break;
                            case "time":
                                type = EncodingKind.Time;
                                break;
                            case "textLength":
                                type = EncodingKind.TextLength;
                                break;
                            case "custom":
                                type = EncodingKind.Custom;
                                break;
                        }
                        break;
                }
            }

            // Kind, error style and operator go through the constructor; everything else is set
            // afterwards.
            DataValidation v = new DataValidation(type, invalidDataType, dataValidationOperator);
            // The workbook is attached here because the writer later renders formulas through
            // dataValidation.Workbook.Sheets[0].
            v.Workbook = worksheet.Workbook;
            v.Ranges = ranges;
            v.AllowBlank = allowBlank;
            v.SuppressDropDown = showDropDown;
            v.Style = imeMode;
            v.ShowError = errorBoxShow;
            v.ShowPrompt = promptBoxShow;
            v.ErrorTitle = errorTitle;
            v.PromptTitle = promptTitle;
            v.ErrorText = errorText;
            v.PromptText = promptText;

            // Read elements
            if (hasChildElements)
            {
                // Reading starts from the last attribute node. The first Read moves past the start
                // tag into its children.
                while (reader.Read())
                {
                    // The dataValidation end tag sits at the saved depth, so reaching it ends the
                    // loop and leaves the reader there for the caller.
                    if (reader.Depth <= currentDepth)
                        break;

                    if (reader.IsStartElement() && reader.LocalName == "formula1")
                    {
                        // ReadString returns the element's text content and moves the reader to
                        // the formula's end tag. That tag is still deeper than the entry, so the
                        // loop continues.
                        v.X_ReadFormula1(reader.ReadString());
                        continue;
                    }

                    // Both formulas are handed over as raw text; turning them into the byte form
                    // the writer expects is left to the X_Read methods.
                    if (reader.IsStartElement() && reader.LocalName == "formula2")
                        v.X_ReadFormula2(reader.ReadString());
                }
            }

            // The worksheet's list is created on first use, so a sheet with no validations keeps
            // Groups as null.
            if (worksheet.Groups == null)
                worksheet.Groups = new DataValidationList();
            worksheet.Groups.Add(v);
        }
    }

    // Writes the sheet's data validations in one dataValidations element, nothing when there are none.
    public static void WriteDataValidations(
        WorkbookFile openXml,
        XmlWriter writer,
        DataValidationList dataValidations
        )
    {
        // A null list and an empty list are treated alike, and neither writes any markup.
        if (dataValidations == null || dataValidations.Count == 0)
            return;

        writer.WriteStartElement("dataValidations");
        // The count attribute is the number of entries written below, for example 3 rules give
        // count="3".
        writer.WriteAttributeString("count", dataValidations.Count.ToString());
        for (int i = 0; i < dataValidations.Count; i++)
            WriteDataValidation(openXml, writer, dataValidations[i]);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes one complete dataValidation element: attributes first, then the optional formula
    /// children, then the end tag. An enum value with no OpenXML spelling throws
    /// SpreadsheetException.
    /// </summary>
    public static void WriteDataValidation(
        WorkbookFile openXml,
        XmlWriter writer,
        DataValidation dataValidation
        )
    {
        XmlWriter xw = writer;

        xw.WriteStartElement("dataValidation");

        #region Write attributes

        string attrValue = string.Empty;

        // InputOnly is the reader's default and maps to "none", so it is omitted rather than
        // written.
        if (dataValidation.Kind != EncodingKind.InputOnly)
        {
            switch (dataValidation.Kind)
            {
                case EncodingKind.Custom:
                    attrValue = "custom";
                    break;
                case EncodingKind.Date:
                    attrValue = "date";
                    break;
                case EncodingKind.Decimal:
                    attrValue = "decimal";
                    break;
                case EncodingKind.List:
                    attrValue = "list";
                    break;
                case EncodingKind.TextLength:
                    attrValue = "textLength";
                    break;
                case EncodingKind.Time:
                    attrValue = "time";
                    break;
                case EncodingKind.WholeNumber:
                    attrValue = "whole";
                    break;
                default:
                    // Any Kind outside the listed values cannot be written.
                    throw new SpreadsheetException(ERROR_MESSAGE);
            }

            if (attrValue != string.Empty)
                writer.WriteAttributeString("type", attrValue);
            else
                throw new SpreadsheetException(ERROR_MESSAGE);
        }

        // Between is the default operator on read, so it is only implied and never written out.
        if (dataValidation.Comparison != ValueKind.Between)
        {
            attrValue = string.Empty;

            switch (dataValidation.Comparison)
            {
                case ValueKind.NotBetween:
                    attrValue = "notBetween";
                    break;
                case ValueKind.Equal:
                    attrValue = "equal";
                    break;
                case ValueKind.NotEqual:
                    attrValue = "notEqual";
                    break;
                case ValueKind.Greater:
                    attrValue = "greaterThan";
                    break;
                case ValueKind.Less:
                    attrValue = "lessThan";
                    break;
                case ValueKind.GreaterOrEqual:
                    attrValue = "greaterThanOrEqual";
                    break;
                case ValueKind.LessOrEqual:
                    attrValue = "lessThanOrEqual";
                    break;
                default:
                    throw new SpreadsheetException(ERROR_MESSAGE);
            }

            if (attrValue != string.Empty)
                writer.WriteAttributeString("operator", attrValue);
            else
                throw new SpreadsheetException(ERROR_MESSAGE);
        }

        // Stop is the default error style on read and is therefore left out.
        if (dataValidation.ErrorStyle != ErrorStyleKind.Stop)
        {
            attrValue = string.Empty;

            switch (dataValidation.ErrorStyle)
            {
                case ErrorStyleKind.Information:
                    attrValue = "information";
                    break;
                case ErrorStyleKind.Warning:
                    attrValue = "warning";
                    break;
                default:
                    throw new SpreadsheetException(ERROR_MESSAGE);
            }

            if (attrValue != string.Empty)
                writer.WriteAttributeString("errorStyle", attrValue);
            else
                throw new SpreadsheetException(ERROR_MESSAGE);
        }

        // NoControl is the reader's default imeMode and is not written.
        if (dataValidation.Style != StyleKind.NoControl)
        {
            attrValue = string.Empty;

            // There is no default branch here. A StyleKind outside the listed cases leaves
            // attrValue empty, and the check below then throws.
            switch (dataValidation.Style)
            {
                case StyleKind.Alpha:
                    attrValue = ResourceStrings.DecodeString("", 63353);
                    break;
                case StyleKind.AlphaFull:
                    attrValue = ResourceStrings.DecodeString("", 58496);
                    break;
                case StyleKind.Disable:
                    attrValue = ResourceStrings.DecodeString("", 61152);
                    break;
                case StyleKind.Hangul:
                    attrValue = ResourceStrings.DecodeString("", 58003);
                    break;
                case StyleKind.HangulFull:
                    attrValue = ResourceStrings.DecodeString("", 61915);
                    break;
                case StyleKind.Hiragana:
                    attrValue = ResourceStrings.DecodeString("", 60380);
                    break;
                case StyleKind.Katakana:
                    attrValue = ResourceStrings.DecodeString("", 63739);
                    break;
                case StyleKind.KatakanaHalf:
                    attrValue = ResourceStrings.DecodeString("", 62682);
                    break;
                case StyleKind.Off:
                    attrValue = ResourceStrings.DecodeString("", 63695);
                    break;
                case StyleKind.On:
                    attrValue = ResourceStrings.DecodeString("", 58157);
                    break;
            }

            if (attrValue != string.Empty)
                writer.WriteAttributeString("imeMode", attrValue);
            else
                throw new SpreadsheetException(ERROR_MESSAGE);
        }

        // The boolean flags are written only when true, as "1"; a false flag is left out, matching
        // the reader's false default.
        if (dataValidation.AllowBlank)
            writer.WriteAttributeString("allowBlank", "1");

        if (dataValidation.ShowError)
            writer.WriteAttributeString("showErrorMessage", "1");

        if (dataValidation.ShowPrompt)
            writer.WriteAttributeString("showInputMessage", "1");

        // SuppressDropDown is stored under the showDropDown attribute, mirroring the mapping in
        // the reader.
        if (dataValidation.SuppressDropDown)
            writer.WriteAttributeString("showDropDown", "1");

        // Null and empty texts are both left out; the reader turns a missing attribute back into
        // an empty string.
        if (dataValidation.ErrorTitle != null && dataValidation.ErrorTitle != string.Empty)
            writer.WriteAttributeString("errorTitle", dataValidation.ErrorTitle);

        if (dataValidation.PromptTitle != null && dataValidation.PromptTitle != string.Empty)
            writer.WriteAttributeString("promptTitle", dataValidation.PromptTitle);

        if (dataValidation.PromptText != null && dataValidation.PromptText != string.Empty)
            writer.WriteAttributeString("prompt", dataValidation.PromptText);

        if (dataValidation.ErrorText != null && dataValidation.ErrorText != string.Empty)
            writer.WriteAttributeString("error", dataValidation.ErrorText);

        // sqref is always written, even when Ranges is empty, in which case its value is the empty
        // string.
        StringBuilder sqref = new StringBuilder();
        for (int i = 0; i < dataValidation.Ranges.Count; i++)
        {
            sqref.Append(dataValidation.Ranges[i].FormatAddress());
            // The separator goes only between ranges. Two ranges A1:B2 and D4 give "A1:B2 D4", the
            // form the reader splits on spaces.
            if (i + 1 < dataValidation.Ranges.Count)
                sqref.Append(" ");
        }
        writer.WriteAttributeString("sqref", sqref.ToString());

        #endregion

        string formula;
        // A null or zero-length byte form means the validation has no first formula, so formula1
        // is not written.
        if (dataValidation.FirstFormula != null && dataValidation.FirstFormula.Length > 0)
        {
            // The formula bytes are rendered against the workbook's first sheet, whichever sheet
            // the validation belongs to.
            formula = FormulaParser.RenderBytes(dataValidation.FirstFormula, dataValidation.Workbook.Sheets[0], openXml);
            // Null, empty or "0" rendered text produces no formula1 element.
            if ((formula != null) && (formula != string.Empty) && (formula != "0"))
            {
                writer.WriteStartElement("formula1");
                // The first character of the rendered text is dropped, so only the remainder
                // becomes the element's text.
                writer.WriteString(formula.Substring(1));
                writer.WriteEndElement();
            }
        }
        if (dataValidation.SecondFormula != null && dataValidation.SecondFormula.Length > 0)
        {
            // The second formula takes the same path as the first: it is rendered against the
            // first sheet, skipped when empty or "0", and has its first character dropped.
            formula = FormulaParser.RenderBytes(dataValidation.SecondFormula, dataValidation.Workbook.Sheets[0], openXml);
            if ((formula != null) && (formula != string.Empty) && (formula != "0"))
            {
                writer.WriteStartElement("formula2");
                writer.WriteString(formula.Substring(1));
                writer.WriteEndElement();
            }
        }

        // Closes dataValidation after both optional formula children, so they end up nested inside
        // it.
        writer.WriteEndElement();
    }
}
