/*
 * Wraps a page dictionary and, when built with one, collects the object numbers of XObjects
 * reachable from its resources. /Resources is looked up on the page first, then up its /Parent
 * chain through document.GetObject. Both /Resources and /XObject may be an inline dictionary (text
 * starting with '<') or a reference resolved by object number. The ids come from each XObject
 * value that PdfUtil.TryParseReference accepts.
 */
using System.Collections;
using System.Collections.Generic;

internal class PageNode
{
	private int objectNumber;
	private PdfDictionary dictionary;
	private PdfDocument document;

	private int[] xObjectIds;
	#region Properties
	public int ObjectNumber
	{
		get
		{
			return this.objectNumber;
		}
	}
	public PdfDictionary Dictionary
	{
		get
		{
			return this.dictionary;
		}
	}
	#endregion
	#region .ctor
	public PageNode(int objectNumber, PdfDocument document)
	{
		this.objectNumber = objectNumber;
		this.document = document;
		this.dictionary = document.GetObject(this.objectNumber);
		this.xObjectIds = this.CollectXObjectIds();
	}
	public PageNode(PdfDictionary dictionary, PdfDocument document)
	{
		// -1 marks a page that came as a dictionary rather than by object number.
		this.objectNumber = -1;
		this.document = document;
		this.dictionary = dictionary;
		this.xObjectIds = this.CollectXObjectIds();
	}
	/// <summary>
	/// This constructor leaves the dictionary and XObjectIds null.
	/// </summary>
	public PageNode(PdfDocument document)
	{
		this.document = document;
	}
	#endregion
	#region Properties
	public int[] XObjectIds
	{
		get
		{
			return this.xObjectIds;
		}
	}

	#endregion
	#region Protected Methods
	protected int[] CollectXObjectIds()
	{
		List<int> ids = new List<int>();
		PdfDictionary resources = null;
		PdfDictionary node = this.dictionary;
		// The first node with /Resources wins, so a page's own resources hide its ancestors'. The
		// walk ends at a node without /Parent or when resolution returns null.
		while(node != null)
		{
			if(node["/Resources"] != null)
			{
				string text = node["/Resources"];
				if(!PdfUtil.StartsWithChar(text, '<'))
				{
					int resourcesNumber = PdfUtil.GetObjectNumber(text);
					resources = this.document.GetObject(resourcesNumber);
					break;
				}
				resources = new PdfDictionary(node["/Resources"]);
				break;
			}
			if(node["/Parent"] == null)
			{
				break;
			}
			node = this.ResolveDictionary(node["/Parent"]);
		}
		// With no resources or no /XObject entry, an empty array is returned.
		if(resources != null && resources["/XObject"] != null)
		{
			string xObjectText = resources["/XObject"];
			PdfDictionary xObjects;
			if(!PdfUtil.StartsWithChar(xObjectText, '<'))
			{
				int xObjectsNumber = PdfUtil.GetObjectNumber(xObjectText);
				xObjects = this.document.GetObject(xObjectsNumber);
			}
			else
			{
				xObjects = new PdfDictionary(xObjectText);
			}
			// Values that do not parse as references are skipped, and the ids keep the
			// dictionary's enumeration order.
			foreach(DictionaryEntry entry in xObjects)
			{
				int id;
				if(PdfUtil.TryParseReference((string)entry.Value, out id))
				{
					ids.Add(id);
				}
			}
		}
		return ids.ToArray();
	}
	protected PdfDictionary ResolveDictionary(string reference)
	{
		int number = PdfUtil.GetObjectNumber(reference);
		return this.document.GetObject(number);
	}
	#endregion
}
