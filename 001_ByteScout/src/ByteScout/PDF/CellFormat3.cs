/*
 * Holds the display settings of one table cell: text, fill and border colors, font and alignment.
 * A new instance starts with empty text, an 8-point Helvetica font, a black border color and text
 * centered both horizontally and vertically; ColumnCollection2 and CellFormatMap create one for
 * each column key of a row.
 */
namespace Bytescout.PDF
{
	internal class CellFormat3
	{
		private ColorModel backColor;

		public ColorModel BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor = value;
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
				// A null value is ignored, so the border color never becomes null through this
				// setter.
				if (value != null)
				{
					this.borderColor = value;
				}
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

		private string text = "";
		private StyleSettings alignment = new StyleSettings();
		private PdfFont2 font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 8);
		private ColorModel borderColor = new RgbColor(0, 0, 0);

		public CellFormat3()
		{
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
		}

		public CellFormat3(string text)
		{
			this.text = text;
			this.alignment.Mode = TextAlignment2.Center;
			this.alignment.Border = VerticalAlignment2.Center;
		}
	}
}
