/*
 * Holds an ordered list of PDF objects and writes it in PDF array syntax. References stored in the
 * list are resolved on first read and replaced in place by the object they point to. Nested
 * dictionaries and streams are written as indirect references through their ObjectNumber, so they
 * need numbers before Write runs, such as the ones PdfDictionary2.Accept assigns during a
 * RecordTable walk.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Touchless.Vision.Camera
{
	internal class PdfArray : PdfObject
	{
		public PdfObject this[int index]
		{
			get
			{
				return this.GetItem(index);
			}
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		/// <summary>
		/// Arrays are always written inline, so the number is fixed at -1 and assignments are
		/// ignored.
		/// </summary>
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

		public void Add(PdfObject item)
		{
			if (item == null)
			{
				return;
			}
			this.items.Add(item);
		}

		public void RemoveAt(int index)
		{
			if (index >= this.items.Count || index < 0)
			{
				return;
			}
			this.items.RemoveAt(index);
		}

		/// <summary>
		/// Null items are skipped, but an index outside 0..Count is passed on to List.Insert, which
		/// throws.
		/// </summary>
		public void Insert(int index, PdfObject item)
		{
			if (item == null)
			{
				return;
			}
			this.items.Insert(index, item);
		}

		public void Write(PdfWriteContext context)
		{
			Stream stream = context.Output;
			stream.WriteByte(91);
			int i = 0;
			while (i < this.items.Count)
			{
				if (i > 0)
				{
					stream.WriteByte(32);
				}
				PdfObject item = this.items[i];
				// Outside an encryption dictionary, these are written as "N 0 R", which points at
				// the object's numbered entry; inside one, they are written out in full.
				if (item is PdfDictionary2 || item is PdfStream2)
				{
					if (!context.IsEncryptDictionary)
					{
						TextHelpers.WriteNumber(item.ObjectNumber, stream);
						stream.WriteByte(32);
						stream.WriteByte(48);
						stream.WriteByte(32);
						stream.WriteByte(82);
					}
					else
					{
						item.Write(context);
					}
				}
				else
				{
					item.Write(context);
				}
				i++;
			}
			stream.WriteByte(93);
		}

		/// <summary>
		/// This is a shallow copy: both arrays share the same item objects.
		/// </summary>
		public PdfObject Clone()
		{
			PdfArray copy = new PdfArray();
			copy.items.AddRange(this.items);
			return copy;
		}

		public override string ToString()
		{
			string text = StringTable.bdnr(277929);
			int i = 0;
			while (i < this.items.Count)
			{
				if (i > 0)
				{
					text += StringTable.bdnr(277931);
				}
				text += this.items[i].ToString();
				i++;
			}
			return text + StringTable.bdnr(277925);
		}

		public void Accept(RecordTable table)
		{
			int i = 0;
			while (i < this.Count)
			{
				PdfObject item = this.GetItem(i);
				if (item == null)
				{
					// A null item here means a reference resolved to nothing;
					// PdfDictionary2.Accept catches this exception and drops the entry that holds
					// this array.
					throw new CacheException(StringTable.bdnr(277927));
				}
				item.Accept(table);
				i++;
			}
		}

		public void Clear()
		{
			this.items.Clear();
		}

		internal int IndexOf(PdfObject item)
		{
			return this.items.IndexOf(item);
		}

		private PdfObject GetItem(int index)
		{
			if (index >= this.items.Count || index < 0)
			{
				return null;
			}
			PdfObject item = this.items[index];
			// Swapping the resolved object into the list means later reads and Write see it
			// directly, without resolving again.
			if (item is PdfReference)
			{
				item = (item as PdfReference).Resolve();
				this.items.RemoveAt(index);
				this.items.Insert(index, item);
			}
			return item;
		}

		private readonly List<PdfObject> items = new List<PdfObject>();
	}
}
