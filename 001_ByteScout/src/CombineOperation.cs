/*
 * Computes the intersection of spreadsheet references for a binary formula token. Evaluate either
 * intersects two plain operands directly or applies Intersect to each item of an OperandList in
 * place and returns that same list. An empty result is written as ColumnFirst 1, ColumnLast 0,
 * RowFirst 1, RowLast 0, a span whose first index is past its last. AreaReferenceTokens intersect
 * only with each other; pairing one with any other operand yields the empty AreaToken.
 */
using System;
using System.Resources;

internal class CombineOperation : BinaryOperatorToken
{
    internal CombineOperation(byte[] data, ushort offset) : base(data, offset) { }

    /// <summary>
    /// Returns null when both operands are lists. A list operand is changed in place: each item is
    /// replaced by its intersection with the other operand, so anyone holding the list sees the new
    /// items.
    /// </summary>
    internal override object Evaluate(object left, object right, Cell cell)
    {
        if (left is OperandList && right is OperandList)
        {
            return null;
        }
        else if (left is OperandList)
        {
            OperandList list = (OperandList)left;
            for (int i = 0; i < list.Items.Count; i++)
                list.Items[i] = Intersect(list.Items[i], right);
            return list;
        }
        else if (right is OperandList)
        {
            OperandList list = (OperandList)right;
            for (int i = 0; i < list.Items.Count; i++)
                list.Items[i] = Intersect(left, list.Items[i]);
            return list;
        }
        else
        {
            return Intersect(left, right);
        }
    }

    private object Intersect(object left, object right)
    {
        if (left is AreaReferenceToken && right is AreaReferenceToken)
        {
            AreaReferenceToken first = (AreaReferenceToken)left;
            AreaReferenceToken result = new AreaReferenceToken();
            AreaReferenceToken second = (AreaReferenceToken)right;
            result.ColumnFirst = second.ColumnFirst;
            result.ColumnLast = second.ColumnLast;
            result.RowFirst = second.RowFirst;
            result.RowLast = second.RowLast;
            result.Parts = second.Parts;
            // empty unless the overlap of second and first is found below
            result.ColumnFirst = 1;
            result.ColumnLast = 0;
            result.RowFirst = 1;
            result.RowLast = 0;
            // Both sides need at least one worksheet. The loop keeps the sheets of first that also
            // appear in second, in first's order.
            if (result.Parts != null && result.Parts.Length > 0 && first.Parts != null && first.Parts.Length > 0)
            {
                WorksheetList shared = new WorksheetList();
                for (int i = 0; i < first.Parts.Length; i++)
                {
                    if (Array.IndexOf<Worksheet>(result.Parts, first.Parts[i]) > -1)
                    {
                        shared.Add(first.Parts[i]);
                    }
                }
                // Two spans overlap when each starts no later than the other ends; the
                // intersection then takes the larger start and the smaller end. Example: B2:D4
                // (columns 1–3, rows 1–3) with C3:E5 (columns 2–4, rows 2–4) gives columns 2–3 and
                // rows 2–3, which is C3:D4.
                if (shared.Count > 0 && second.ColumnFirst <= first.ColumnLast && second.ColumnLast >= first.ColumnFirst && second.RowFirst <= first.RowLast && second.RowLast >= first.RowFirst)
                {
                    result.Parts = shared.ToArray();
                    result.ColumnFirst = second.ColumnFirst > first.ColumnFirst ? second.ColumnFirst : first.ColumnFirst;
                    result.ColumnLast = second.ColumnLast < first.ColumnLast ? second.ColumnLast : first.ColumnLast;
                    result.RowFirst = second.RowFirst > first.RowFirst ? second.RowFirst : first.RowFirst;
                    result.RowLast = second.RowLast < first.RowLast ? second.RowLast : first.RowLast;
                }
            }
            return result;
        }
        else if (left is AreaReferenceToken || right is AreaReferenceToken)
        {
            // A multi-sheet reference paired with a plain cell or area gets the empty marker here,
            // with no bounds compared.
            return new AreaToken() { ColumnFirst = 1, ColumnLast = 0, RowFirst = 1, RowLast = 0 };
        }
        else
        {
            AreaToken area = new AreaToken();
            if (right is RangeEntry)
            {
                RangeEntry entry = (RangeEntry)right;
                area.ColumnFirst = entry.Column;
                area.ColumnLast = entry.Column;
                area.RowFirst = entry.Row;
                area.RowLast = entry.Row;
                area.SourceSheet = entry.Table;
            }
            else if (right is AreaToken)
            {
                AreaToken other = (AreaToken)right;
                area.ColumnFirst = other.ColumnFirst;
                area.ColumnLast = other.ColumnLast;
                area.RowFirst = other.RowFirst;
                area.RowLast = other.RowLast;
                area.SourceSheet = other.SourceSheet;
            }
            // A single cell inside the area becomes the whole result; a cell outside it empties
            // the area.
            if (left is RangeEntry)
            {
                RangeEntry entry = (RangeEntry)left;
                if (area.ColumnFirst > entry.Column || area.ColumnLast < entry.Column || area.RowFirst > entry.Row || area.RowLast < entry.Row)
                {
                    area.ColumnFirst = 1;
                    area.ColumnLast = 0;
                    area.RowFirst = 1;
                    area.RowLast = 0;
                }
                else
                {
                    area.ColumnFirst = entry.Column;
                    area.ColumnLast = entry.Column;
                    area.RowFirst = entry.Row;
                    area.RowLast = entry.Row;
                }
            }
            else if (left is AreaToken)
            {
                AreaToken other = (AreaToken)left;
                // Separation test: the spans miss each other if, on either axis, one ends before
                // the other starts.
                if (area.ColumnFirst > other.ColumnLast || area.ColumnLast < other.ColumnFirst || area.RowFirst > other.RowLast || area.RowLast < other.RowFirst)
                {
                    area.ColumnFirst = 1;
                    area.ColumnLast = 0;
                    area.RowFirst = 1;
                    area.RowLast = 0;
                }
                else
                {
                    area.ColumnFirst = area.ColumnFirst > other.ColumnFirst ? area.ColumnFirst : other.ColumnFirst;
                    area.ColumnLast = area.ColumnLast < other.ColumnLast ? area.ColumnLast : other.ColumnLast;
                    area.RowFirst = area.RowFirst > other.RowFirst ? area.RowFirst : other.RowFirst;
                    area.RowLast = area.RowLast < other.RowLast ? area.RowLast : other.RowLast;
                }
            }
            // When a RangeEntry took part and the area has neither ColumnFirst 1 nor ColumnLast 0,
            // the RangeEntry operand is returned in place of the AreaToken; left is chosen if both
            // are RangeEntry.
            if ((left is RangeEntry || right is RangeEntry) && area.ColumnFirst != 1 && area.ColumnLast != 0)
            {
                return left is RangeEntry ? left : right;
            }
            else
            {
                return area;
            }
        }
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("iAzCB", 60827);
    }
}
