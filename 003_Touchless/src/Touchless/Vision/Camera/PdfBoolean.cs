/*
 * Wraps a bool as a PDF object that is always written inline; it has no object number and nothing
 * to visit in Accept.
 */
using System.IO;

namespace Touchless.Vision.Camera
{
	internal class PdfBoolean : PdfObject
	{
		public int ObjectNumber
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		public PdfBoolean(bool value)
		{
			this.value = value;
		}

		public bool GetValue()
		{
			return this.value;
		}

		public PdfObject Clone()
		{
			return new PdfBoolean(this.value);
		}

		/// <summary>
		/// Writes the PDF keyword true or false as raw ASCII bytes, with no separator before or
		/// after.
		/// </summary>
		public void Write(PdfWriteContext context)
		{
			Stream stream = context.Output;
			if (this.value)
			{
				stream.WriteByte(116);
				stream.WriteByte(114);
				stream.WriteByte(117);
				stream.WriteByte(101);
				return;
			}
			stream.WriteByte(102);
			stream.WriteByte(97);
			stream.WriteByte(108);
			stream.WriteByte(115);
			stream.WriteByte(101);
		}

		public override string ToString()
		{
			if (!this.value)
			{
				return StringTable.bdnr(277937);
			}
			return StringTable.bdnr(277940);
		}

		public void Accept(RecordTable table)
		{
		}

		private bool value;
	}
}
