/*
 * Holds an object's number, generation, dictionary and byte data. Derived readers such as
 * ObjectStreamReader replace Data through its setter after decoding.
 */
using System;
using System.Collections.Generic;

internal class StreamObject
{
	private long objectNumber;
	private int generation;
	private int offset;
	private PdfDictionary dictionary;
	private byte[] data;
	private string comment;
	#region Properties
	public string Comment
	{
		get
		{
			return this.comment;
		}
		set
		{
			this.comment = value;
		}
	}
	#endregion
	#region .ctor
	public StreamObject(long objectNumber, int generation, PdfDictionary dictionary, byte[] data)
	{
		this.objectNumber = objectNumber;
		this.data = data;
		this.dictionary = dictionary;
		this.generation = generation;
	}
	/// <summary>
	/// Takes the generation from reference.Index and stores reference.Offset, which no property of
	/// this type exposes.
	/// </summary>
	public StreamObject(long objectNumber, ObjectRef reference, PdfDictionary dictionary, byte[] data)
	{
		this.objectNumber = objectNumber;
		this.data = data;
		this.dictionary = dictionary;
		this.generation = reference.Index;
		this.offset = reference.Offset;
	}
	#endregion
	#region Properties
	public long ObjectNumber
	{
		get
		{
			return this.objectNumber;
		}
	}
	public int Generation
	{
		get
		{
			return this.generation;
		}
	}
	public PdfDictionary Dictionary
	{
		get
		{
			return this.dictionary;
		}
		set
		{
			this.dictionary = null;
			this.dictionary = value;
		}
	}
	public byte[] Data
	{
		get
		{
			return this.data;
		}
		set
		{
			this.data = value;
		}
	}
	#endregion
}
