using System;
using System.Collections;
using System.Diagnostics;

namespace Bytescout.PDF
{
	/// <summary>
	/// Class for storing the cell formats of a table row
	/// </summary>
	internal class CellFormatMap
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ColorModel borderColor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private float rowHeight = 20;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Hashtable formats = new Hashtable();

		/// <summary>
		/// Constructs new CellFormatMap.
		/// </summary>
		/// <param name="stringTable">Hashtable with the keys of the columns</param>
		/// <param name="collect">true if should create new cell formats for the keys, 
		/// false if should use the given hashtable</param>
		internal CellFormatMap(Hashtable stringTable, bool collect)
		{
			if (!collect)
			{
				this.formats = stringTable;
				return;
			}
			foreach (object obj in stringTable.Keys)
			{
				this.formats[obj] = new CellFormat3();
			}

		}

		/// <summary>
		/// Cell format
		/// </summary>
		/// <param name="key">Column key</param>
		/// <returns>Cell format</returns>
		public CellFormat3 this[string key]
		{
			get
			{
				if (!this.formats.ContainsKey(key))
				{
					return null;
				}
				return this.formats[key] as CellFormat3;
			}
			set
			{
				if (this.formats.ContainsKey(key))
				{
					this.formats[key] = value;
				}
			}
		}

		public float RowHeight
		{
			get
			{
				return this.rowHeight;
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				this.rowHeight = value;
			}
		}

		public int Count
		{
			get
			{
				return this.formats.Count;
			}
		}

		public ColorModel BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
			}
		}

		/// <summary>
		/// Hashtable of all the cell formats
		/// </summary>
		internal Hashtable FormatTable
		{
			get
			{
				return this.formats;
			}
		}
	}
}
