/*
 * Keeps a table's columns in order, together with a set of their keys, and keeps every row's
 * cell-format table in step. Adding a column gives each existing row a new CellFormat3 under the
 * column's key, and removing one deletes that entry from each row. Table.CreateCellFormatMap also
 * reads the key set to build the formats for a new row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	internal class ColumnCollection2 : IEnumerable<Column>
	{
		private readonly Table table;

		public Column this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					throw new IndexOutOfRangeException();
				}
				return this.columns[index];
			}
		}

		public int Count
		{
			get
			{
				return this.columns.Count;
			}
		}

		internal Hashtable CellFormatsByKey
		{
			get
			{
				return this.keys;
			}
		}

		private readonly List<Column> columns = new List<Column>();
		private readonly Hashtable keys = new Hashtable();

		internal ColumnCollection2(Table table)
		{
			this.table = table;
		}

		public void Add(Column column)
		{
			// A column whose key is already present is silently skipped, so keys stay unique.
			if (this.keys.Contains(column.Key))
			{
				return;
			}
			this.columns.Add(column);
			for (int i = 0; i < this.table.Rows.Count; i++)
			{
				// Hashtable.Add throws if a row already holds this key.
				this.table.Rows[i].FormatTable.Add(column.Key, new CellFormat3());
			}
			this.keys[column.Key] = "";
		}

		public void RemoveColumn(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new IndexOutOfRangeException();
			}
			for (int i = 0; i < this.table.Rows.Count; i++)
			{
				this.table.Rows[i].FormatTable.Remove(this.columns[index].Key);
			}
			// The key is read from the list before RemoveAt, so the list removal has to come last.
			this.keys.Remove(this.columns[index].Key);
			this.columns.RemoveAt(index);
		}

		[ComVisible(false)]
		public IEnumerator<Column> GetEnumerator()
		{
			return this.columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
