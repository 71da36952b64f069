/*
 * Keeps a worksheet's hyperlinks in insertion order and mirrors them in the sheet's formatting.
 * Adding a link to an empty anchor cell styles the anchor range as a link and writes display text.
 * Removing a link clears that styling before dropping the entry. The indexer reads and replaces
 * list entries directly and does not touch the sheet.
 */
#region Using directives
using System;
using System.Collections;
using System.Drawing;
#endregion

#pragma warning disable 1591

#region HyperLinkCollection

internal class HyperlinkCollection : IHyperlinkList
{
    private Worksheet worksheet;
    private ArrayList items = new ArrayList();

    internal HyperlinkCollection(Worksheet sheet)
    {
        worksheet = sheet;
    }

#region HyperLinkCollection Properties

    public CellReference this[int index]
    {
        get
        {
            return (CellReference)items[index];
        }

        set
        {
            items[index] = value;
        }
    }

    public int Count
    {
        get
        {
            return items.Count;
        }
    }
#endregion

#region HyperLinkCollection Methods

    public void Add(CellReference item)
    {
        items.Add(item);

        CellRange range = worksheet.GetRange(item.Owner.FirstRow, item.Owner.FirstColumn,
            item.Owner.LastRow, item.Owner.LastColumn);
        Cell cell = worksheet[item.Owner.FirstRow, item.Owner.FirstColumn];

        // Styling and text are applied only when the anchor's top-left cell is empty, so a cell
        // with existing content keeps its font and value.
        if (cell.Value == null)
        {
            range.FontUnderline = Bytescout.Spreadsheet.Constants.FontUnderlineStyle.Single;
            range.FontColor = Color.Blue;

            // A non-empty Tag becomes the cell's text; otherwise the sheet name is written into
            // the cell.
            if (item.Tag != null &&
                item.Tag != String.Empty)
            {
                cell.Value = item.Tag;
                return;
            }
            if (cell.Value == null ||
                (cell.Value is string && cell.ValueAsString == String.Empty))
            {
                cell.Value = item.SheetName;
            }
        }
    }

    public void Add(CellRange2 Anchor, string Address, string SubAddress, string
        ScreenTip, string TextToDisplay)
    {
        Add(new CellReference(Anchor, Address, SubAddress, ScreenTip, TextToDisplay));
    }

    public void RemoveHyperlink(int index)
    {
        CellReference link = this[index];

        CellRange range = worksheet.GetRange(link.Owner.FirstRow, link.Owner.FirstColumn,
            link.Owner.LastRow, link.Owner.LastColumn);

        // Resets the whole anchor range to no underline and black text, whatever font it had
        // before the link was added, then removes the entry.
        range.FontUnderline = Bytescout.Spreadsheet.Constants.FontUnderlineStyle.None;
        range.FontColor = Color.Black;

        items.RemoveAt(index);
    }
#endregion
}
#endregion
