/*
 * Computes the union of spreadsheet references for a binary formula token, giving the smallest
 * rectangle that covers both operands. Evaluate spreads the operation across an OperandList by
 * folding Union over its items. Union takes one of two paths. When either operand is an
 * AreaReferenceToken or MultiRangeEntry, it builds an AreaReferenceToken and merges the operands'
 * worksheet arrays. Otherwise it builds an AreaToken from RangeEntry and AreaToken bounds. In both
 * paths the right operand seeds the result and the left operand only widens it, so argument order
 * decides which worksheet list and SourceSheet come first.
 */
using System;
using System.Resources;

internal class AggregateOperation : BinaryOperatorToken
{
    internal AggregateOperation(byte[] data, ushort offset) : base(data, offset) { }
    internal AggregateOperation() : base(0x11) { tagValue = 11; }

    /// <summary>
    /// Returns null when both operands are lists. Otherwise the result is whatever Union returns:
    /// an AreaReferenceToken, an AreaToken or the left operand itself.
    /// </summary>
    internal override object Evaluate(object left, object right, Cell cell)
    {
        if (left is OperandList && right is OperandList)
        {
            return null;
        }
        else if (left is OperandList)
        {
            // Folds from the first item: with items [A, B, C] and right R, the calls are Union(A,
            // R), then Union(B, that), then Union(C, that), so the running result is always the
            // right argument. An empty list throws ArgumentOutOfRangeException at Items[0].
            OperandList list = (OperandList)left;
            object result = Union(list.Items[0], right);
            for (int i = 1; i < list.Items.Count; i++)
                result = Union(list.Items[i], result);
            return result;
        }
        else if (right is OperandList)
        {
            // Mirror of the left-list case: the running result stays on the left, so each later
            // item seeds the next Union and the accumulated box only widens it.
            OperandList list = (OperandList)right;
            object result = Union(left, list.Items[0]);
            for (int i = 1; i < list.Items.Count; i++)
                result = Union(result, list.Items[i]);
            return result;
        }
        else
        {
            return Union(left, right);
        }
    }

    /// <summary>
    /// The right operand is copied into a new result and the left one stretches its bounds.
    /// Example: left A1 (column 0, row 0) and right area C3:D4 (columns 2–3, rows 2–3) give columns
    /// 0–3 and rows 0–3, which is A1:D4.
    /// </summary>
    private object Union(object left, object right)
    {
        // Reference path: taken if either side is a multi-sheet token, and it returns an
        // AreaReferenceToken even when the result covers a single cell.
        if (left is AreaReferenceToken || right is AreaReferenceToken || left is MultiRangeEntry || right is MultiRangeEntry)
        {
            AreaReferenceToken result = new AreaReferenceToken();
            CellTokenBase cellToken;
            AreaTokenBase areaToken;
            if (right is CellTokenBase)
            {
                cellToken = (CellTokenBase)right;
                result.ColumnFirst = cellToken.Column;
                result.ColumnLast = cellToken.Column;
                result.RowFirst = cellToken.Row;
                result.RowLast = cellToken.Row;
                if (right is MultiRangeEntry)
                {
                    // The result holds the same Cells array reference as the right operand; a
                    // left-side merge below assigns Parts again from a WorksheetList.
                    result.Parts = ((MultiRangeEntry)right).Cells;
                }
            }
            else if (right is AreaTokenBase)
            {
                areaToken = (AreaTokenBase)right;
                result.ColumnFirst = areaToken.ColumnFirst;
                result.ColumnLast = areaToken.ColumnLast;
                result.RowFirst = areaToken.RowFirst;
                result.RowLast = areaToken.RowLast;
                if (right is AreaReferenceToken)
                {
                    result.Parts = ((AreaReferenceToken)right).Parts;
                }
            }
            if (left is CellTokenBase)
            {
                CellTokenBase other = (CellTokenBase)left;
                // A single cell's column can only lie before the span or after it, not both, so
                // else-if is enough while ColumnFirst <= ColumnLast; the row checks below follow
                // the same rule.
                if (result.ColumnFirst > other.Column)
                {
                    result.ColumnFirst = other.Column;
                }
                else if (result.ColumnLast < other.Column)
                {
                    result.ColumnLast = other.Column;
                }
                if (result.RowFirst > other.Row)
                {
                    result.RowFirst = other.Row;
                }
                else if (result.RowLast < other.Row)
                {
                    result.RowLast = other.Row;
                }
                if (left is MultiRangeEntry)
                {
                    MultiRangeEntry multi = (MultiRangeEntry)left;
                    WorksheetList sheets;
                    // Existing parts keep their order and the left operand's sheets not already
                    // present are appended, so right [S1, S2] with left [S2, S3] gives [S1, S2,
                    // S3].
                    if (result.Parts != null && result.Parts.Length > 0)
                    {
                        sheets = new WorksheetList(result.Parts);
                        if (multi.Cells != null)
                        {
                            for (int i = 0; i < multi.Cells.Length; i++)
                            {
                                if (!sheets.Contains(multi.Cells[i]))
                                {
                                    sheets.Add(multi.Cells[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no parts from the right side, the left operand's Cells are added as
                        // they are, with no duplicate check.
                        sheets = new WorksheetList();
                        if (multi.Cells != null)
                        {
                            for (int i = 0; i < multi.Cells.Length; i++)
                            {
                                sheets.Add(multi.Cells[i]);
                            }
                        }
                    }
                    result.Parts = sheets.ToArray();
                }
            }
            else if (left is AreaTokenBase)
            {
                AreaTokenBase other = (AreaTokenBase)left;
                // Area against area uses four independent checks because each edge of the left
                // span may stick out on its own.
                if (result.ColumnFirst > other.ColumnFirst)
                {
                    result.ColumnFirst = other.ColumnFirst;
                }
                if (result.ColumnLast < other.ColumnLast)
                {
                    result.ColumnLast = other.ColumnLast;
                }
                if (result.RowFirst > other.RowFirst)
                {
                    result.RowFirst = other.RowFirst;
                }
                if (result.RowLast < other.RowLast)
                {
                    result.RowLast = other.RowLast;
                }
                if (left is AreaReferenceToken)
                {
                    // Same merge as the MultiRangeEntry case above, using the left reference's
                    // Parts instead of Cells.
                    AreaReferenceToken reference = (AreaReferenceToken)left;
                    WorksheetList sheets;
                    if (result.Parts != null && result.Parts.Length > 0)
                    {
                        sheets = new WorksheetList(result.Parts);
                        if (reference.Parts != null)
                        {
                            for (int i = 0; i < reference.Parts.Length; i++)
                            {
                                if (!sheets.Contains(reference.Parts[i]))
                                {
                                    sheets.Add(reference.Parts[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        sheets = new WorksheetList();
                        if (reference.Parts != null)
                        {
                            for (int i = 0; i < reference.Parts.Length; i++)
                            {
                                sheets.Add(reference.Parts[i]);
                            }
                        }
                    }
                    result.Parts = sheets.ToArray();
                }
            }
            return result;
        }
        else
        {
            // Non-reference path: only RangeEntry and AreaToken operands set the bounds, and
            // SourceSheet comes from the right operand alone; the left operand never changes it.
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
            if (left is RangeEntry)
            {
                RangeEntry entry = (RangeEntry)left;
                if (area.ColumnFirst > entry.Column)
                {
                    area.ColumnFirst = entry.Column;
                }
                else if (area.ColumnLast < entry.Column)
                {
                    area.ColumnLast = entry.Column;
                }
                if (area.RowFirst > entry.Row)
                {
                    area.RowFirst = entry.Row;
                }
                else if (area.RowLast < entry.Row)
                {
                    area.RowLast = entry.Row;
                }
            }
            else if (left is AreaToken)
            {
                AreaToken other = (AreaToken)left;
                if (area.ColumnFirst > other.ColumnFirst)
                {
                    area.ColumnFirst = other.ColumnFirst;
                }
                if (area.ColumnLast < other.ColumnLast)
                {
                    area.ColumnLast = other.ColumnLast;
                }
                if (area.RowFirst > other.RowFirst)
                {
                    area.RowFirst = other.RowFirst;
                }
                if (area.RowLast < other.RowLast)
                {
                    area.RowLast = other.RowLast;
                }
            }
            // A box that collapsed to one cell, as when both operands are the same cell, is
            // answered with the left operand itself rather than the new AreaToken.
            if ((left is RangeEntry || right is RangeEntry) && area.ColumnFirst == area.ColumnLast && area.RowFirst == area.RowLast)
            {
                return left;
            }
            else
            {
                return area;
            }
        }
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("iKJLD", 59367);
    }
}
