/*
 * Stores a PDF dictionary as an ordered list of name/object pairs that is searched linearly, so
 * entries are written in insertion order. Lookups through the indexer resolve references and cache
 * the result in place. Accept gives every dictionary reached during a RecordTable walk a slot
 * number and prunes entries that cannot be resolved. Write later uses those numbers to emit nested
 * dictionaries and streams as indirect references.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Touchless.Vision.Camera
{
	internal class PdfDictionary2 : PdfObject
	{
		public int Count
		{
			get
			{
				return this.entries.Count;
			}
		}

		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		/// <summary>
		/// Starts at -1, which means not yet numbered; Accept sets it to the index of the
		/// dictionary's slot.
		/// </summary>
		public int ObjectNumber
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}

		/// <summary>
		/// Replaces the value of an existing key in its current position, otherwise appends the
		/// pair; a null value is ignored, so Set cannot delete a key.
		/// </summary>
		public void Set(string key, PdfObject value)
		{
			if (value == null)
			{
				return;
			}
			for (int i = 0; i < this.entries.Count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				if (keyValuePair.Key == key)
				{
					this.entries[i] = new KeyValuePair<string, PdfObject>(keyValuePair.Key, value);
					return;
				}
			}
			this.entries.Add(new KeyValuePair<string, PdfObject>(key, value));
		}

		/// <summary>
		/// Unlike Set, an existing key keeps its old value.
		/// </summary>
		public void Add(string key, PdfObject value)
		{
			if (value == null)
			{
				return;
			}
			for (int i = 0; i < this.entries.Count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				if (keyValuePair.Key == key)
				{
					return;
				}
			}
			this.entries.Add(new KeyValuePair<string, PdfObject>(key, value));
		}

		/// <summary>
		/// Because this is built on Add, keys already present here win over the same keys in other.
		/// </summary>
		public void Merge(PdfDictionary2 other)
		{
			List<KeyValuePair<string, PdfObject>> list = other.entries;
			for (int i = 0; i < list.Count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = list[i];
				this.Add(keyValuePair.Key, keyValuePair.Value);
			}
		}

		public void Remove(string key)
		{
			for (int i = 0; i < this.entries.Count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				if (keyValuePair.Key == key)
				{
					this.entries.RemoveAt(i);
					break;
				}
			}
		}

		public PdfObject this[string key]
		{
			get
			{
				return this.Resolve(key);
			}
		}

		/// <summary>
		/// Returns the first key whose value matches by ==; on failure, key is the empty string.
		/// </summary>
		public bool TryGetKey(PdfObject value, out string key)
		{
			for (int i = 0; i < this.entries.Count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				if (keyValuePair.Value == value)
				{
					key = keyValuePair.Key;
					return true;
				}
			}
			key = "";
			return false;
		}

		public string[] GetKeys()
		{
			string[] array = new string[this.entries.Count];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = this.entries[i].Key;
			}
			return array;
		}

		public void Write(PdfWriteContext context)
		{
			Stream stream = context.Output;
			stream.WriteByte(60);
			stream.WriteByte(60);
			int count = this.entries.Count;
			for (int i = 0; i < count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				PdfName.Write(stream, keyValuePair.Key);
				stream.WriteByte(32);
				PdfObject value = keyValuePair.Value;
				if (value is PdfDictionary2 || value is PdfStream2)
				{
					if (!context.IsEncryptDictionary)
					{
						TextHelpers.WriteNumber(value.ObjectNumber, stream);
						stream.WriteByte(32);
						stream.WriteByte(48);
						stream.WriteByte(32);
						stream.WriteByte(82);
					}
					else
					{
						value.Write(context);
					}
				}
				else
				{
					value.Write(context);
				}
				// Entries are separated by a newline, with none after the last one.
				if (i != count - 1)
				{
					stream.WriteByte(10);
				}
			}
			stream.WriteByte(62);
			stream.WriteByte(62);
		}

		public void Clear()
		{
			this.entries.Clear();
		}

		/// <summary>
		/// This copies the entries only, and shallowly; the copy's ObjectNumber is -1 and its Tag
		/// is null.
		/// </summary>
		public PdfObject Clone()
		{
			PdfDictionary2 copy = new PdfDictionary2();
			copy.Merge(this);
			return copy;
		}

		public override string ToString()
		{
			return StringTable.bdnr(277903);
		}

		public void Accept(RecordTable table)
		{
			// An already numbered dictionary returns here, which stops repeated work and endless
			// loops when dictionaries refer to each other.
			if (this.ObjectNumber != -1)
			{
				return;
			}
			CellEntry entry = new CellEntry(0, 0);
			entry.Value = this;
			table.Slots.Add(entry);
			// The number is the new slot's index; for example, with three slots already present,
			// this dictionary becomes number 3.
			this.ObjectNumber = table.Slots.Count - 1;
			List<int> list = new List<int>();
			int count = this.entries.Count;
			for (int i = 0; i < count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				if (keyValuePair.Value is PdfReference)
				{
					PdfObject resolved = (keyValuePair.Value as PdfReference).Resolve();
					// A reference that resolves to null stays stored as the reference and is
					// visited as it is.
					if (resolved != null)
					{
						this.entries[i] = new KeyValuePair<string, PdfObject>(keyValuePair.Key, resolved);
					}
				}
				KeyValuePair<string, PdfObject> keyValuePair2 = this.entries[i];
				PdfObject value = keyValuePair2.Value;
				if (value != null)
				{
					try
					{
						value.Accept(table);
					}
					catch (CacheException)
					{
						list.Add(i);
					}
				}
				else
				{
					list.Add(i);
				}
			}
			// Removing from the highest index down keeps the remaining indices valid; for failures
			// at 1 and 4, entry 4 is removed first, then entry 1.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				this.entries.RemoveAt(list[i]);
			}
		}

		private PdfObject Resolve(string key)
		{
			for (int i = 0; i < this.entries.Count; i++)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				if (keyValuePair.Key == key)
				{
					PdfObject value = keyValuePair.Value;
					if (value is PdfReference)
					{
						// The resolved object replaces the reference even when it is null, so
						// later reads return it directly.
						this.entries[i] = new KeyValuePair<string, PdfObject>(key, (value as PdfReference).Resolve());
					}
					return this.entries[i].Value;
				}
			}
			return null;
		}

		private readonly List<KeyValuePair<string, PdfObject>> entries = new List<KeyValuePair<string, PdfObject>>();

		private object tag;

		private int index = -1;
	}
}
