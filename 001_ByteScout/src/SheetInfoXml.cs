/*
 * Reads and writes workbook window view settings as sheet view XML. The reader walks the
 * descendants of the current element and, for each selection element, copies its attributes into a
 * WorkbookView. It maps each attribute name to a property and parses numbers with the invariant
 * culture. The writer wraps one sheetView element in an outer element and writes the workbook's
 * View properties and its active tab index as attributes. Boolean settings are written only when
 * they differ from a default, while window position, size and tab selection are always written.
 */
using System;
using System.Globalization;
using System.Xml;

using Bytescout.Spreadsheet.Constants;

/// <summary>
/// The class has only static methods and holds no state; the reader must already be positioned on
/// the element whose children hold the settings.
/// </summary>
internal class SheetInfoXml
{
    #region Read sheetView

    /// <summary>
    /// Read the window view settings held in the child elements of the current element.
    /// </summary>
    /// <param name="reader">The XML Reader.</param>
    /// <param name="view">The workbook view to fill.</param>
    public static void ReadSheetInfo(XmlReader reader, WorkbookView view)
    {
        // An empty element has no children and no end tag, so returning early keeps the reader on
        // it instead of reading past it into the following content.
        bool isEmpty = reader.IsEmptyElement; // <element />
        if (isEmpty)
            return;

        // This is the depth of the start element; the first later node at this depth or shallower
        // is its end tag or something beyond it, which stops the loop.
        int depth = reader.Depth;

        // Read visits every descendant in document order, so a selection element is found at any
        // nesting depth.
        while (reader.Read())
        {
            if (reader.Depth <= depth) // end element, </element>
                break;

            if (reader.LocalName != "selection")
                continue;

            // ShowStatusBar is set to true for each selection before its attributes are read, so
            // it ends false only when an attribute sets it so. With several selection elements,
            // later values overwrite earlier ones.
            view.ShowStatusBar = true;

            while (reader.MoveToNextAttribute())
            {
                // LocalName ignores any namespace prefix, so prefixed attributes with these names
                // also match.
                string name = reader.LocalName;
                if (name == ResourceStrings.DecodeString("", 60705))
                    view.FirstVisibleTab = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == ResourceStrings.DecodeString("", 62849))
                    view.ShowStatusBar = ColorUtility.ParseYesNo(reader.Value);
                else if (name == "zoomScaleSheetLayoutView")
                    view.ActiveTab = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == ResourceStrings.DecodeString("", 61193))
                    view.Minimized = ColorUtility.ParseYesNo(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 60386))
                    view.ShowHorizontalScroll = ColorUtility.ParseYesNo(reader.Value);
                else if (name == "showRowColHeaders")
                    view.ShowSheetTabs = ColorUtility.ParseYesNo(reader.Value);
                else if (name == ResourceStrings.DecodeString("", 58398))
                    view.ShowVerticalScroll = ColorUtility.ParseYesNo(reader.Value);
                else if (name == "zoomScalePageLayoutView")
                    view.TabBarWidth = ushort.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == "view")
                {
                    // Only the two listed values map to a non-visible state; any other value gives
                    // visible.
                    string value = reader.Value;
                    if (value == "pageBreakPreview")
                        view.Visibility = VisibilityTypes.hidden;
                    else if (value == "pageLayout")
                        view.Visibility = VisibilityTypes.veryHidden;
                    else
                        view.Visibility = VisibilityTypes.visible;
                }
                else if (name == "zoomScale")
                    view.WindowHeight = uint.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == "zoomScaleNormal")
                    view.WindowWidth = uint.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == "workbookViewId")
                    view.WindowX = int.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == ResourceStrings.DecodeString("", 63367))
                    view.WindowY = int.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            // Returns the reader from the attributes to the element node so that the next Read
            // advances from the element.
            reader.MoveToElement();
        }
    }

    #endregion Read sheetView

    #region Write sheetView
    /// <summary>
    /// Write the window view settings of a workbook.
    /// </summary>
    /// <param name="writer">The XML Writer.</param>
    /// <param name="workbook">The workbook which owns the view.</param>
    public static void WriteSheetInfo(XmlWriter writer, Workbook workbook)
    {
        // The outer element is opened before sheetView, and both are closed at the end in reverse
        // order.
        writer.WriteStartElement(ResourceStrings.DecodeString("", 57782));
        writer.WriteStartElement("sheetView");
        #region Write Attribute
        // This attribute is always present, with one of two fixed texts chosen by ShowStatusBar.
        if (!workbook.View.ShowStatusBar)
        {
            writer.WriteAttributeString("rightToLeft", ResourceStrings.DecodeString("", 59785));
        }
        else
        {
            writer.WriteAttributeString("rightToLeft", ResourceStrings.DecodeString("", 61912));
        }

        // The three scroll and tab settings are written only when off, and Minimized only when on;
        // in the default state each of these attributes is left out.
        if (!workbook.View.ShowHorizontalScroll)
            writer.WriteAttributeString("showGridLines", ResourceStrings.DecodeString("", 59785));
        if (!workbook.View.ShowVerticalScroll)
            writer.WriteAttributeString("showRowColHeaders", ResourceStrings.DecodeString("", 59785));
        if (!workbook.View.ShowSheetTabs)
            writer.WriteAttributeString("showRuler", ResourceStrings.DecodeString("", 59785));
        if (workbook.View.Minimized)
            writer.WriteAttributeString("showWhiteSpace", ResourceStrings.DecodeString("", 61912));
        // Enum ToString writes the member name, such as hidden or veryHidden; visible is left out.
        if (workbook.View.Visibility != VisibilityTypes.visible)
            writer.WriteAttributeString("view", workbook.View.Visibility.ToString());

        // Window position and size are always written, even when zero.
        writer.WriteAttributeString("workbookViewId", workbook.View.WindowX.ToString());
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60879), workbook.View.WindowY.ToString());
        writer.WriteAttributeString("zoomScaleNormal", workbook.View.WindowWidth.ToString());
        writer.WriteAttributeString("zoomScale", workbook.View.WindowHeight.ToString());

        // The values 600 and 0 are treated as defaults and left out; for example, a TabBarWidth of
        // 600 writes nothing, while 750 writes 750.
        if (workbook.View.TabBarWidth != 600)
            writer.WriteAttributeString("zoomScalePageLayoutView", workbook.View.TabBarWidth.ToString());
        if (workbook.View.ActiveTab != 0)
            writer.WriteAttributeString("zoomScaleSheetLayoutView", workbook.View.ActiveTab.ToString());
        // ActiveTabIndex comes from the workbook rather than from View, and it is always written.
        writer.WriteAttributeString("tabSelected", workbook.ActiveTabIndex.ToString());
        #endregion Write Attribute

        // Closes sheetView first, then the outer element.
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    #endregion Write sheetView
}
