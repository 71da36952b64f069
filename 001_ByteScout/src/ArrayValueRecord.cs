/*
 * Decodes a block of typed values stored row by row after a three-byte header, and builds that
 * same layout from an item list. The header holds the last row index as one byte and the last
 * column index as a ushort, both stored as count minus one. Each value starts with a kind byte: 1
 * number, 2 text, 4 boolean, 16 error code; every kind except text takes nine bytes in all.
 */
using System;

internal class ArrayValueRecord
{
	internal ArrayValueRecord(byte[] data, int offset)
	{
		this.data = data;
		this.offset = offset;
	}

	internal byte RowCount
	{
		get
		{
			return this.data[this.offset];
		}
	}

	internal ushort ColumnCount
	{
		get
		{
			return BitConverter.ToUInt16(this.data, this.offset + 1);
		}
	}

	internal object[] Values
	{
		get
		{
			// Counts are stored minus one, so RowCount 1 and ColumnCount 2 give 2 × 3 = 6 values.
			object[] array = new object[((this.RowCount + 1) * (this.ColumnCount + 1))];
			int position = this.offset + 3;
			int index = 0;
			while (index < array.Length)
			{
				byte kind = this.data[position];
				switch (kind)
				{
				case 1:
					array[index] = BitConverter.ToDouble(this.data, position + 1);
					position += 9;
					break;
				case 2:
				{
					ValueRecord2 text = new ValueRecord2(this.data, (uint)(position + 1));
					array[index] = text.Text;
					// Text length varies, so the position moves by the string reader's EndOffset
					// plus one rather than a fixed nine.
					position += (int)text.EndOffset + 1;
					break;
				}
				case 4:
					if (this.data[position + 1] == 0)
					{
						array[index] = false;
					}
					else
					{
						array[index] = true;
					}
					position += 9;
					break;
				case 16:
					array[index] = (FormulaError)this.data[position + 1];
					position += 9;
					break;
				// Unknown kinds, including the all-zero blank written by EncodeCells, become null
				// and still consume nine bytes.
				default:
					array[index] = null;
					position += 9;
					break;
				}
				index++;
			}
			return array;
		}
	}

	internal static byte[] EncodeCells(ItemList items)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		// A null or empty list yields null, not a header with zero values.
		if (items != null)
		{
			if (items.Count > 0)
			{
				buffer.Add((byte)(items.Start - 1u));
				buffer.AddRange(BitConverter.GetBytes((ushort)(items.Span - 1u)));
				for (int i = 0; i < items.Count; i++)
				{
					Item item = items[i];
					switch (item.Kind)
					{
					case Hint.Option0:
						buffer.Add(2);
						buffer.AddRange(StringCodec.EncodeWordString(item.Text));
						break;
					case Hint.Option1:
						buffer.Add(1);
						buffer.AddRange(BitConverter.GetBytes(double.Parse(item.Text)));
						break;
					case Hint.Option2:
						buffer.Add(16);
						buffer.Add(ColorIndexCodes.ParseColorIndex(item.Text));
						// The seven zero bytes pad error and boolean values to the nine-byte width
						// that Values expects.
						buffer.AddRange(new byte[7]);
						break;
					case Hint.Option3:
						buffer.Add(4);
						if (ColorUtility.ParseYesNo(item.Text))
						{
							buffer.Add(1);
						}
						else
						{
							buffer.Add(0);
						}
						buffer.AddRange(new byte[7]);
						break;
					case Hint.Option4:
						buffer.AddRange(new byte[9]);
						break;
					}
				}
				return buffer.ToArray();
			}
		}
		return null;
	}

	protected byte[] data;

	protected int offset;
}
