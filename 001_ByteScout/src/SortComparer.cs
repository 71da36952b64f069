/*
 * Orders spreadsheet cells for sorting through the non-generic IComparer, with the order,
 * collation and case sensitivity fixed at construction. CompareValues first puts empty cells last
 * and then ranks values by type. Under RowReference.Asc the ranking is double, then string, then
 * bool, then FormulaError, and any other order reverses it. With Collation.Descending, strings
 * that convert to numbers under the workbook locale are compared as doubles.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class SortComparer : IComparer
{
    Collation dataType;
    RowReference order = RowReference.Asc;
    bool caseSensitive = true;
    public SortComparer(RowReference newOrder, Collation fieldDataType, bool caseSensitive)
    {
        order = newOrder;
        dataType = fieldDataType;
        this.caseSensitive = caseSensitive;
    }
    int IComparer.Compare(Object x, Object y)
    {
        try
        {
            // Both arguments must be Cell objects; anything else raises a cast exception, which is
            // rethrown unchanged.
            return CompareValues((Cell)x, (Cell)y, order, dataType, caseSensitive);
        }
        catch (Exception)
        {
            throw;
        }
    }

    internal static int CompareValues(Cell a, Cell b, RowReference order, Collation fieldDataType, bool caseSensitive)
    {
        var o1 = a.Value;
        var o2 = b.Value;
        if (o1 == null && o2 == null) return 0;
        // Null results are not multiplied by iOrder, so empty cells go last under every order.
        if (o1 == null) return 1;
        if (o2 == null) return -1;
        var iOrder = (order == RowReference.Asc) ? 1 : -1;
        if (fieldDataType == Collation.Descending)
        {
            var culture = a.Worksheet.Workbook.Locale;
            if (o1 is string)
            {
                double doubleValue;
                if (SpreadsheetConversions.TryConvertToDouble(o1, culture, out doubleValue)) o1 = doubleValue;
            }
            if (o2 is string)
            {
                double doubleValue;
                if (SpreadsheetConversions.TryConvertToDouble(o2, culture, out doubleValue)) o2 = doubleValue;
            }
        }
        if (o1 is double)
        {
            if (o2 is double)
            {
                var v1 = (double)o1;
                var v2 = (double)o2;
                // Under Asc, 3.0 against 7.0 gives -1; under any other order the same pair gives
                // 1.
                if (v1 < v2) return -1 * iOrder;
                else if (v1 > v2) return 1 * iOrder;
                else return 0;
            }
            else if (o2 is string) return -1 * iOrder;
            else if (o2 is bool) return -1 * iOrder;
            else if (o2 is FormulaError) return -1 * iOrder;
        }
        else if (o1 is string)
        {
            // The third argument means ignore case, hence the negation of caseSensitive.
            if (o2 is string) return String.Compare((string)o1, (string)o2, !caseSensitive) * iOrder;
            else if (o2 is double) return 1 * iOrder;
            else if (o2 is bool) return -1 * iOrder;
            else if (o2 is FormulaError) return -1 * iOrder;
        }
        else if (o1 is bool)
        {
            if (o2 is bool)
            {
                var v1 = (bool)o1;
                var v2 = (bool)o2;
                if (v1 == true && v2 == false) return 1 * iOrder;
                else if (v1 == false && v2 == true) return -1 * iOrder;
                else return 0;
            }
            else if (o2 is double) return 1 * iOrder;
            else if (o2 is string) return 1 * iOrder;
            else if (o2 is FormulaError) return -1 * iOrder;
        }
        else if (o1 is FormulaError)
        {
            if (o2 is double) return 1 * iOrder;
            else if (o2 is string) return 1 * iOrder;
            else if (o2 is bool) return 1 * iOrder;
        }
        // Reached for two FormulaError values or for types not listed above, which are treated as
        // equal.
        return 0;
    }
}
