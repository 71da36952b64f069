/*
 * Wraps a label dictionary together with the page index at which the label starts. The properties
 * read and write entries of that dictionary, while PageIndex lives only in this object. The public
 * constructors build a new dictionary from their arguments. The internal constructor adopts an
 * existing dictionary, as LabelTree does when loading, so edits reach the tree. Clone copies the
 * known entries into a new dictionary, so the copy shares no dictionary with its source.
 */
using System;

internal class PageLabel
{
	private readonly PdfDictionary2 dictionary;

	private int pageIndex;

	/// <summary>
	/// Converts between the stored name and a BorderStyle through AnnotationConverters.
	/// </summary>
	public BorderStyle Style
	{
		get
		{
			return AnnotationConverters.NameToBorderStyle(dictionary[ResourceStrings.DecodeString("", 62957)] as PdfName);
		}
		set
		{
			dictionary.Set(ResourceStrings.DecodeString("", 63426), AnnotationConverters.BorderStyleToName(value));
		}
	}

	/// <summary>
	/// An absent or non-string entry reads as empty. Setting null stores an empty string rather
	/// than removing the entry.
	/// </summary>
	public string Prefix
	{
		get
		{
			PdfString text = dictionary[ResourceStrings.DecodeString("", 58011)] as PdfString;
			if (text == null)
			{
				return "";
			}
			return text.GetText();
		}
		set
		{
			if (value == null)
			{
				value = "";
			}
			dictionary.Set(ResourceStrings.DecodeString("", 59490), new PdfString(value));
		}
	}

	/// <summary>
	/// An absent entry reads as 1. Setting a value below 1 stores 1, so both 0 and -3 become 1.
	/// </summary>
	public int Start
	{
		get
		{
			PdfNumber number = dictionary[ResourceStrings.DecodeString("", 60938)] as PdfNumber;
			if (number == null)
			{
				return 1;
			}
			return (int)number.GetValue();
		}
		set
		{
			if (value < 1)
			{
				value = 1;
			}
			dictionary.Set(ResourceStrings.DecodeString("", 58338), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Negative values are clamped to 0 here, whereas every constructor throws on a negative index.
	/// </summary>
	public int PageIndex
	{
		get
		{
			return pageIndex;
		}
		set
		{
			if (value < 0)
			{
				value = 0;
			}
			pageIndex = value;
		}
	}

	public PageLabel(int pageIndex, BorderStyle range)
	{
		if (pageIndex < 0)
		{
			throw new IndexOutOfRangeException();
		}
		this.pageIndex = pageIndex;
		dictionary = new PdfDictionary2();
		dictionary.Set(ResourceStrings.DecodeString("", 59915), AnnotationConverters.BorderStyleToName(range));
	}

	/// <summary>
	/// Start must be at least 1. Unlike the Start setter, which clamps, this constructor throws on
	/// a smaller value.
	/// </summary>
	public PageLabel(int pageIndex, BorderStyle range, int start)
	{
		if (pageIndex < 0)
		{
			throw new IndexOutOfRangeException();
		}
		if (start < 1)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63079));
		}
		this.pageIndex = pageIndex;
		dictionary = new PdfDictionary2();
		dictionary.Set(ResourceStrings.DecodeString("", 59715), AnnotationConverters.BorderStyleToName(range));
		dictionary.Set(ResourceStrings.DecodeString("", 63131), new PdfNumber(start));
	}

	/// <summary>
	/// Stores only a prefix entry, with no style entry.
	/// </summary>
	public PageLabel(int pageIndex, string prefix)
	{
		if (pageIndex < 0)
		{
			throw new IndexOutOfRangeException();
		}
		if (prefix == null)
		{
			prefix = string.Empty;
		}
		this.pageIndex = pageIndex;
		dictionary = new PdfDictionary2();
		dictionary.Set(ResourceStrings.DecodeString("", 58365), new PdfString(prefix));
	}

	public PageLabel(int pageIndex, BorderStyle range, string prefix)
	{
		if (pageIndex < 0)
		{
			throw new IndexOutOfRangeException();
		}
		if (prefix == null)
		{
			prefix = string.Empty;
		}
		this.pageIndex = pageIndex;
		dictionary = new PdfDictionary2();
		dictionary.Set(ResourceStrings.DecodeString("", 60255), AnnotationConverters.BorderStyleToName(range));
		dictionary.Set(ResourceStrings.DecodeString("", 63282), new PdfString(prefix));
	}

	public PageLabel(int pageIndex, BorderStyle range, string prefix, int start)
	{
		if (pageIndex < 0)
		{
			throw new IndexOutOfRangeException();
		}
		if (prefix == null)
		{
			prefix = string.Empty;
		}
		if (start < 1)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63393));
		}
		this.pageIndex = pageIndex;
		dictionary = new PdfDictionary2();
		dictionary.Set(ResourceStrings.DecodeString("", 60880), AnnotationConverters.BorderStyleToName(range));
		dictionary.Set(ResourceStrings.DecodeString("", 59052), new PdfString(prefix));
		dictionary.Set(ResourceStrings.DecodeString("", 58944), new PdfNumber(start));
	}

	/// <summary>
	/// Adopts the target dictionary without copying it, so this label and its owner share a single
	/// dictionary.
	/// </summary>
	internal PageLabel(int pageIndex, PdfDictionary2 target)
	{
		if (pageIndex < 0)
		{
			throw new IndexOutOfRangeException();
		}
		this.pageIndex = pageIndex;
		dictionary = target;
	}

	/// <summary>
	/// Copies only the four entries it names, each through its own Clone. Entries of an unexpected
	/// type, and any other entries in the source, are dropped.
	/// </summary>
	internal static PdfDictionary2 CopyDictionary(PdfDictionary2 source)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		PdfName style = source[ResourceStrings.DecodeString("", 60122)] as PdfName;
		if (style != null)
		{
			copy.Set(ResourceStrings.DecodeString("", 60122), style.Clone());
		}
		PdfName type = source[ResourceStrings.DecodeString("", 61784)] as PdfName;
		if (type != null)
		{
			copy.Set(ResourceStrings.DecodeString("", 61784), type.Clone());
		}
		PdfString prefix = source[ResourceStrings.DecodeString("", 61926)] as PdfString;
		if (prefix != null)
		{
			copy.Set(ResourceStrings.DecodeString("", 61926), prefix.Clone());
		}
		PdfNumber start = source[ResourceStrings.DecodeString("", 62423)] as PdfNumber;
		if (start != null)
		{
			copy.Set(ResourceStrings.DecodeString("", 62423), start.Clone());
		}
		return copy;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}

	/// <summary>
	/// Keeps the page index and pairs it with a copied dictionary, so edits to the clone do not
	/// change the original's dictionary.
	/// </summary>
	internal PageLabel Clone()
	{
		return new PageLabel(pageIndex, CopyDictionary(GetDictionary()));
	}
}
