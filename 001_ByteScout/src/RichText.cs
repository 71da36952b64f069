/*
 * Holds a cell's text either as a plain string or as a collection of formatted runs; when runs
 * exist, ToString, GetFormattedText, WriteXml and equality use them first. Instances come from a
 * Cell, whose markup is parsed into runs, or from an XML element, where a leading value child
 * supplies plain text and any run child switches to run mode. WriteXml emits a text element that
 * LoadFrom reads back, marking edge spaces so they survive the trim on load.
 */
#pragma warning disable 1591

using System;
using System.Text;
using System.Xml;

/// <summary>
/// Text of a cell, either plain or made of formatted runs.
/// </summary>
internal class RichText
{
	//-----------------------------------------------------------------------
	public RichText(Cell cell)
	{
		InitFromCell(cell);
	}

	//-----------------------------------------------------------------------
	public RichText(XmlReader r, OrderedNamedColorList list)
	{
		LoadFrom(r, list);
	}

	//-----------------------------------------------------------------------
	public string Text
	{
		get { return _text; }
		set { _text = value; }
	}

	//-----------------------------------------------------------------------
	public ContentEntryCollection Runs
	{
		get { return _formattingRuns; }
		set { _formattingRuns = value; }
	}

	//-----------------------------------------------------------------------
	public override string ToString()
	{
		// Runs are joined in order with no separator; otherwise the plain text is returned, which
		// may be null.
		if(_formattingRuns != null)
		{
			StringBuilder s = new StringBuilder();
			foreach(ContentEntry r in _formattingRuns)
				s.Append(r.Value);

			return s.ToString();
		}
		return _text;
	}

	//-----------------------------------------------------------------------
	public override int GetHashCode()
	{
		// The hash follows the same precedence as equality: runs first, then text, and 0 when
		// there is neither.
		if(_formattingRuns != null)
			return _formattingRuns.GetHashCode();
		else if(_text == null)
			return 0;
		else
			return _text.GetHashCode();
	}

	//-----------------------------------------------------------------------
	public static bool operator ==(RichText left, RichText right)
	{
		// The same reference, including both being null, counts as equal.
		if(Object.ReferenceEquals(left, right))
			return true;

		if((! Object.ReferenceEquals(left, null) ) && ( ! Object.ReferenceEquals(right, null) ) )
		{
			// The text must match by string value first; then either both run lists are absent, or
			// they have equal counts and pairwise equal entries under ContentEntry's != operator.
			if(left._text == right._text)
			{
				if(left._formattingRuns == null && right._formattingRuns == null)
					return true;
				else if(left._formattingRuns == null || right._formattingRuns == null)
					return false;
				else
				{
					if(left._formattingRuns.Count != right._formattingRuns.Count)
						return false;
					for(int i = 0 ; i < left._formattingRuns.Count; i ++)
					{
						if(left._formattingRuns[i] != right._formattingRuns[i])
							return false;
					}
					return true;
				}
			}
		}
		return false;
	}

	//-----------------------------------------------------------------------
	public static bool operator !=(RichText left, RichText right)
	{
		return ! (left == right);
	}
	
	//-----------------------------------------------------------------------
	public override bool Equals(object right)
	{
		if(Object.ReferenceEquals(right, null))
			return false;
		if(Object.ReferenceEquals(this, right))
			return true;
		// as yields null for a non-RichText argument, and == then returns false because this is
		// not null.
		return this == (right as RichText);
	}
		
	//-----------------------------------------------------------------------
	public void WriteXml(XmlWriter w)
	{
		w.WriteStartElement("text");

		if(_formattingRuns != null)
		{
			foreach(object o in _formattingRuns)
				((ContentEntry)o).WriteTo(w);
		}
		else if(_text != null && _text.Length > 0 && (_text[0] == ' ' || _text[_text.Length - 1] == ' '))
		{
			// Example: " total" starts with a space, so it gets spacing="keep"; without that mark,
			// LoadFrom would trim it to "total".
			w.WriteStartElement("value");
			w.WriteAttributeString("spacing", "keep");
			w.WriteString(_text);
			w.WriteEndElement();
		}
		else
			w.WriteElementString("value", _text);

		w.WriteEndElement();
	}

	//-----------------------------------------------------------------------
	public string GetFormattedText(Font2 font)
	{
		if(_formattingRuns != null)
		{
			StringBuilder s = new StringBuilder();
			foreach(ContentEntry r in _formattingRuns)
				s.Append(r.Resolve(font));

			return s.ToString();
		}
		return _text;
	}

#region private
	//-----------------------------------------------------------------------
	private void InitFromCell(Cell cell)
	{
		_formattingRuns = null;
		_text = null;

		// No markup means the cell is plain text only, and the runs stay null.
		if(cell.Markup == null || cell.Markup.Length == 0)
		{
			_text = cell.Text;
			return;
		}

		StringList parts = new StringList();
		UniqueItemList3 fonts = new UniqueItemList3();
		TextMeasurer.ParseMarkup(cell.Markup, cell.fontFormat, out parts, out fonts);

		_formattingRuns = new ContentEntryCollection();
		// Empty parts are dropped, but fonts is indexed by part position, so fonts[i] stays paired
		// with parts[i]; fonts needs an entry for every part.
		for(int i = 0 ; i < parts.Count ; i ++)
		{
			if(parts[i] != "")
				_formattingRuns.Add(new ContentEntry(parts[i], fonts[i]));
		}
	}

	//-----------------------------------------------------------------------
	private void LoadFrom(XmlReader r, OrderedNamedColorList list)
	{
		bool hasRuns = false;
		ContentEntryCollection runs = new ContentEntryCollection();
		string text = null;
		bool first = true;

		if(!r.IsEmptyElement)
		{
			int d = r.Depth;
			while(r.Read() && r.Depth > d)
			{
				if(r.IsStartElement())
				{
					// Only the first child element is checked for value; its text is trimmed
					// unless spacing is keep.
					if(first)
					{
						if(r.LocalName == "value")
						{
							string spacing = r.GetAttribute("spacing");
							if(spacing != null && spacing == "keep")
								text = r.ReadString();
							else
								text = r.ReadString().Trim();
						}
						first = false;
					}

					// Every child start element becomes a ContentEntry, but the collection is kept
					// only if at least one child is named run.
					if(r.LocalName == "run")
						hasRuns = true;

					runs.Add(new ContentEntry(r, list));
				}
			}
		}

		if(hasRuns)
		{
			_text = null;
			_formattingRuns = runs;
			return;
		}

		// Without run children the result is plain text, which stays null if the element was empty
		// or did not start with a value child.
		_formattingRuns = null;
		_text = text;
	}

#endregion

	private ContentEntryCollection _formattingRuns = null;
	private string _text = null;
}
