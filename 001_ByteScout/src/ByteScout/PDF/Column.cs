/*
 * Describes one table column: its key, header text, width, colors, font and alignment.
 * ColumnCollection2 uses the key to find the column's cell formats in each row. The parameterless
 * and single-argument constructors replace an empty or omitted key with a new GUID string, while
 * the key-and-header constructor stores the key as given.
 */
using System;

namespace Bytescout.PDF
{
	internal class Column
	{
		private ColorModel borderColor;

		public ColorModel Color
		{
			get
			{
				return this.color;
			}
			set
			{
				// Null is ignored, so Color keeps its previous value.
				if (value != null)
				{
					this.color = value;
				}
			}
		}

		public float Width
		{
			get
			{
				return this.width;
			}
			set
			{
				// Width must be positive; zero or a negative value throws and leaves the previous
				// width, 50 by default.
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				this.width = value;
			}
		}

		public string Header
		{
			get
			{
				return this.header;
			}
			set
			{
				this.header = value;
			}
		}

		/// <summary>
		/// Read-only: only the constructors set the key.
		/// </summary>
		public string Key
		{
			get
			{
				return this.key;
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

		private float width = 50;
		private string key = "";
		private string header = "";
		private StyleSettings alignment = new StyleSettings();
		private PdfFont2 font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 8);
		private ColorModel color = new RgbColor(0, 0, 0);

		public Column()
		{
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
			this.key = Guid.NewGuid().ToString();
		}

		public Column(string key)
		{
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
			if (key == "")
			{
				this.key = Guid.NewGuid().ToString();
				return;
			}
			this.key = key;
		}

		public Column(string key, string header)
		{
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
			this.key = key;
			this.header = header;
		}
	}
}
