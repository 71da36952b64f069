/*
 * Models one cross-reference entry: a byte offset, a generation, a type character, the owning
 * object number and a mark flag. TypeCode maps 'f' to 0, 'c' to 2 and any other character to 1.
 * Equals and GetHashCode look only at Offset and Generation, so entries with different object
 * numbers can compare equal.
 */
using System;

internal class XRefEntry
{
	private long offset;
	private int generation;
	private char entryType;
	/// <summary>
	/// -1 means no object number has been assigned. Reference then returns (-1, -1).
	/// </summary>
	private int objectNumber = -1;
	private bool isMarked;
	#region Properties
	public long Offset
	{
		get
		{
			return this.offset;
		}
		set
		{
			this.offset = value;
		}
	}
	public int Generation
	{
		get
		{
			return this.generation;
		}
		set
		{
			this.generation = value;
		}
	}
	public char EntryType
	{
		get
		{
			return this.entryType;
		}
		set
		{
			this.entryType = value;
		}
	}
	public byte TypeCode
	{
		get
		{
			switch (this.entryType)
			{
				case 'f':
					return 0;
				case 'c':
					return 2;
				default:
					return 1;
			}
		}
	}
	public int ObjectNumber
	{
		get
		{
			return this.objectNumber;
		}
		set
		{
			this.objectNumber = value;
		}
	}
	public bool IsMarked
	{
		get
		{
			return this.isMarked;
		}
		set
		{
			this.isMarked = value;
		}
	}

	#endregion
	#region .ctor
	public XRefEntry(long offset, int generation, char entryType)
	{
		this.Offset = offset;
		this.Generation = generation;
		// An 'n' entry with a generation above 65535 is stored as 'f'. For example, (100, 70000,
		// 'n') becomes type 'f' while keeping generation 70000.
		if(generation <= 65535 || entryType != 'n')
		{
			this.EntryType = entryType;
			return;
		}
		this.EntryType = 'f';
	}
	public XRefEntry(XRefEntry source)
	{
		this.ObjectNumber = source.ObjectNumber;
		this.Offset = source.Offset;
		this.Generation = source.Generation;
		this.EntryType = source.EntryType;
		this.IsMarked = source.IsMarked;
	}

	#endregion
	#region Properties
	public ObjectRef Reference
	{
		get
		{
			int num = this.objectNumber;
			int num2 = -1;
			if(num > num2)
			{
				// A 'c' entry gets Offset 0 in its reference, and others carry Generation. Object
				// 7 with generation 2 and type 'n' gives ObjectRef(7, 2).
				if(this.entryType == 'c')
				{
					return new ObjectRef(this.ObjectNumber, 0);
				}
				return new ObjectRef(this.ObjectNumber, this.Generation);
			}
			return new ObjectRef(-1, -1);
		}
	}
	#endregion
	#region Methods
	public override int GetHashCode()
	{
		// The offset is shifted five bits left before the cast to int, so its high bits are lost
		// from the hash.
		return (int)(this.Offset << 5) ^ this.Generation;
	}
	public override bool Equals(object obj)
	{
		XRefEntry entry = obj as XRefEntry;
		if(entry != null)
		{
			XRefEntry other = (XRefEntry)obj;
			if(this.Offset == other.Offset)
			{
				return this.Generation == other.Generation;
			}
		}
		return false;
	}
	public override string ToString()
	{
		// Prints the object number and offset, for example "-1 1234" for an unassigned entry.
		return this.objectNumber + " " + this.Offset;
	}
	#endregion
}
