/*
 * Stores CellValue objects keyed by Name in a SortedList whose comparer orders keys by their
 * numeric tail first and by their letter prefix second. For names like A1 or B10, GetByIndex and
 * GetKey therefore walk row by row, and left to right within a row. The string indexer returns
 * null for an absent key, and Add throws ArgumentException when the comparer finds an equal key
 * already present.
 */
using System;
using System.Collections;

class KeyedCellValueList
{
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public CellValue this[string key]
    {
        get
        {
            return (CellValue)(entries[key]);
        }
    }
    public void Add(CellValue value)
    {
        entries.Add(value.Name, value);
    }
    public int Count
    {
        get
        {
            return entries.Count;
        }
    }

    public bool ContainsKey(string key)
    {
        return entries.ContainsKey(key);
    }

    public CellValue GetByIndex(int index)
    {
        return (CellValue)entries.GetByIndex(index);
    }

    public System.String GetKey(int index)
    {
        return (string)entries.GetKey(index);
    }

    public virtual System.Collections.ICollection Keys
    {
        get
        {
            return entries.Keys;
        }
    }

    private System.Collections.SortedList entries = new System.Collections.SortedList(new KeyedCellValueList.NaturalKeyComparer());

    class NaturalKeyComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(Object xx, Object yy)
        {
            String x = (string)xx, y = (string)yy;
            // Finds the first digit of each key. A key with no digit leaves the index at its
            // length, so the whole key becomes the prefix.
            int sx_startsWithNumberIndex = 0;
            while ((sx_startsWithNumberIndex < x.Length && !Char.IsDigit(x[sx_startsWithNumberIndex]))) sx_startsWithNumberIndex++;
            int sy_startsWithNumberIndex = 0;
            while ((sy_startsWithNumberIndex < y.Length && !Char.IsDigit(y[sy_startsWithNumberIndex]))) sy_startsWithNumberIndex++;
            // Everything from the first digit to the end must parse as an Int32, or Int32.Parse
            // throws FormatException; a key with no digit counts as 0. For "B10" against "AA2"
            // this gives 10 and 2, so AA2 sorts first.
            int px = ((sx_startsWithNumberIndex < x.Length ) ? Int32.Parse(x.Substring(sx_startsWithNumberIndex)) : 0);
            int py = ((sy_startsWithNumberIndex < y.Length ) ? Int32.Parse(y.Substring(sy_startsWithNumberIndex)) : 0);
            if (px < py)
            {
                return -1; // X comes before Y
            }
            else if (px > py)
            {
                return 1; // X comes after Y
            }
            else
            {
                // Only when the numbers are equal do the letter prefixes decide, compared by the
                // numbers ColumnNameToIndex returns for them.
                UInt16 sx = SpreadsheetConversions.ColumnNameToIndex(x.Substring(0, sx_startsWithNumberIndex));
                UInt16 sy = SpreadsheetConversions.ColumnNameToIndex(y.Substring(0, sy_startsWithNumberIndex));
                if (sx < sy)
                {
                    return -1; // X comes before Y
                }
                else if (sx > sy)
                {
                    return 1; // X comes after Y
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
