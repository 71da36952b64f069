/*
 * Holds a table's title, default colors, font, alignment, padding and row height, plus its columns
 * and rows. The column collection is created on first access and given this table, so adding or
 * removing a column updates the cell formats of every row already in Rows. CreateCellFormatMap
 * builds the formats for a new row, with one fresh CellFormat3 for each current column key; the
 * map is returned, not added to Rows.
 */
using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// Class to store the structure of a table
	/// </summary>
	internal class Table
	{
		private ColorModel textColor;
		private BorderStyle2 border;
		private ColumnCollection2 columns;
		
		/// <summary>
		/// Title of the table
		/// </summary>
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public ColorModel TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				this.textColor = value;
			}
		}

		public ColorModel FillColor
		{
			get
			{
				return this.fillColor;
			}
			set
			{
				this.fillColor = value;
			}
		}

		public BorderStyle2 Border
		{
			get
			{
				return this.border;
			}
			set
			{
				this.border = value;
			}
		}

		/// <summary>
		/// Cell padding
		/// </summary>
		public float CellPadding
		{
			get
			{
				return this.cellPadding;
			}
			set
			{
				// Padding must be positive; zero or less throws and keeps the old value, 1 by
				// default.
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				this.cellPadding = value;
			}
		}

		/// <summary>
		/// Row height
		/// </summary>
		public float RowHeight
		{
			get
			{
				return this.rowHeight;
			}
			set
			{
				// Row height must be positive; the default is 20.
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				this.rowHeight = value;
			}
		}


		public StyleSettings Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				this.alignment = value;
			}
		}

		public PdfFont2 Font
		{
			get
			{
				return this.font;
			}
			set
			{
				this.font = value;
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
				// Null is ignored, so BorderColor stays non-null.
				if (value != null)
				{
					this.borderColor = value;
				}
			}
		}

		public ColumnCollection2 Columns
		{
			get
			{
				// The collection is created lazily and holds a reference to this table so it can
				// reach Rows.
				if (this.columns == null)
				{
					this.columns = new ColumnCollection2(this);
				}
				return this.columns;
			}
		}

		public RowCollection2 Rows
		{
			get
			{
				return this.rows;
			}
		}

		private string title = "";
		private ColorModel fillColor = new RgbColor(0, 0, 0);
		private float cellPadding = 1;
		private float rowHeight = 20;
		private StyleSettings alignment = new StyleSettings();
		private PdfFont2 font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 8);
		private ColorModel borderColor = new RgbColor(0, 0, 0);
		private readonly RowCollection2 rows = new RowCollection2();

		public Table()
		{
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
		}

		/// <summary>
		/// Creates table with the specified title
		/// </summary>
		/// <param name="title">table title</param>
		public Table(string title)
		{
			this.title = title;
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
		}

		public CellFormatMap CreateCellFormatMap()
		{
			// Because collect is true, the map builds its own Hashtable with a new CellFormat3 per
			// column key instead of reusing the collection's key table; with no columns, the map
			// is empty.
			return new CellFormatMap(this.Columns.CellFormatsByKey, true);
		}
	}
}
