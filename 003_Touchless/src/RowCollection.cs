/// <summary>
/// Keeps rows in insertion order behind a list, with a count, an indexer, appending, removal by
/// position and enumeration. A position below zero or at or above `Count` throws
/// `IndexOutOfRangeException` before the list is touched. Removing a row moves each later row down
/// one position, and enumeration passes through the list's own enumerator.
/// </summary>
internal class RowCollection : System.Collections.Generic.IEnumerable<Row> {
    private readonly System.Collections.Generic.List<Row> rows = new System.Collections.Generic.List<Row>();

    internal RowCollection() {
    }

    public Row this[int index] {
        get {
            if (index < 0 || index >= Count) {
                throw new System.IndexOutOfRangeException();
            }

            return rows[index];
        }
    }

    public int Count {
        get {
            return rows.Count;
        }
    }

    public void Add(Row row) {
        rows.Add(row);
    }

    public void RemoveRow( int index) {
        if (index < 0 || index >= Count) {
            throw new System.IndexOutOfRangeException();
        }

        rows.RemoveAt(index);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Collections.Generic.IEnumerator<Row> GetEnumerator() {
        return rows.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
