/*
 * Holds seven text-layout values, copied from a cell, column, styled range or border format or
 * read from the attributes of an XML element, and writes them back out as a "Style" element. The
 * == and != operators and Equals compare all seven fields, and Clone builds a new instance through
 * the full constructor. ColorUtility converts the enum and boolean values to and from their XML
 * text in both directions.
 */
using System;
using System.Xml;

internal class AlignmentSettings: ICloneable
{
	private Flavor _mode;
	private VerticalAlignment _alignment = VerticalAlignment.Bottom;
	private byte _level;
	private AlignmentFlags _format;
	private byte _weight;
	private bool _visible;
	private bool _enabled;
	
	/// <summary>
	/// Vertical alignment starts at Bottom, the same value as the field initializer; every other
	/// value starts at zero, default or false.
	/// </summary>
	public AlignmentSettings() : this(default(Flavor), VerticalAlignment.Bottom, 0, default(AlignmentFlags), 0, false, false)
	{
	}

	/// <summary>
	/// ShrinkToFit lands in the enabled slot and WrapText in the visible slot; the other three
	/// copying constructors keep the same order.
	/// </summary>
	public AlignmentSettings(Cell t) : this(t.Alignment, t.VerticalAlignment, t.Indent, t.TextDirection, t.Rotation, t.ShrinkToFit, t.WrapText)
	{
	}
	
	public AlignmentSettings(SheetColumn f) : this(f.Alignment, f.VerticalAlignment, f.Indent, f.TextDirection, f.Rotation, f.ShrinkToFit, f.WrapText)
	{
	}
	
	public AlignmentSettings(StyledRange c) : this(c.Alignment, c.VerticalAlignment, c.Indent, c.TextDirection, c.Rotation, c.ShrinkToFit, c.WrapText)
	{
	}
	
	public AlignmentSettings(BorderFormat2 w) : this(w.HorizontalAlignment, w.VerticalAlignment, w.IndentLevel, w.TextDirection, w.Rotation, w.ShrinkToFit, w.WrapText)
	{
	}

	public AlignmentSettings(Flavor mode, VerticalAlignment alignment, byte level, AlignmentFlags format, byte weight, bool enabled, bool visible)
	{
		_mode = mode;
		_alignment = alignment;
		_level = level;
		_format = format;
		_weight = weight;
		_enabled = enabled;
		_visible = visible;
	}

	/// <summary>
	/// Reads only the attributes of the element the reader is on, matched by name in any order;
	/// unknown names are skipped. Any attribute that is absent leaves its field at the default, so
	/// a missing "effect" keeps Bottom.
	/// </summary>
	public AlignmentSettings(System.Xml.XmlReader r)
	{
		while (r.MoveToNextAttribute())
		{
			var aName = r.Name;
			
			switch (aName)
			{
				case "type":
					Mode = ColorUtility.ParseBorderStyle(r.Value);
					break;
					
				case "effect":
					Alignment = ColorUtility.ParseVerticalAlign(r.Value);
					break;
				
				case "color":
					Format = ColorUtility.ParseAlignmentFlags(r.Value);
					break;
					
				case "italic":
					// Only the exact text "true" sets this; "True" or "1" give false.
					Visible = r.Value == "true";
					break;
				
				case "id":
					// byte.Parse throws on text that is not a whole number from 0 to 255, such as
					// "300".
					Level = byte.Parse(r.Value);
					break;
					
				case "size":
					Weight = byte.Parse(r.Value);
					break;
					
				case "bold":
					Enabled = r.Value == "true";
					break;
			}
		}
		// Moves the reader from the last attribute back to its element, so the caller can go on
		// reading from there.
		r.MoveToElement();
	}
	
	public override int GetHashCode()
	{
		return (byte)_mode + (byte)_alignment << 8 + _level << 16 + (byte)_format << 24 ^ _weight + _enabled.GetHashCode() << 8 + _visible.GetHashCode() << 9;
	}
	
	public static bool operator == (AlignmentSettings left, AlignmentSettings right)
	{
		// Covers the case where both are null or both are the same object, before any field is
		// read.
		if (System.Object.ReferenceEquals(left, right))
		{
			return true;
		}
		
		if (((object)left == null) || ((object)right == null))
		{
			return false;
		}
		
		if (left._mode != right._mode || 
			left._alignment != right._alignment ||
			left._level != right._level || 
			left._format != right._format)
		{
			return false;
		}
		
		if (left._weight != right._weight)
		{
			return false;
		}
		
		if (left._visible != right._visible)
		{
			return false;
		}
		
		if (left._enabled != right._enabled)
		{
			return false;
		}
		
		return true;
	}

	public static bool operator != (AlignmentSettings left, AlignmentSettings right)
	{
		return !(left == right);
	}

	public override bool Equals (System.Object obj)
	{
		System.Object objT = obj;

		if (objT == null)
		{
			return false;
		}

		// An object of another type gives false rather than an exception.
		AlignmentSettings p = obj as AlignmentSettings;

		if ((object)p == null)
		{
			return false;
		}
		return this == p;
	}
	public System.Object Clone()
	{
		// Passes enabled before visible, in the constructor's parameter order, so the copy keeps
		// both flags in place.
		return new AlignmentSettings(_mode, _alignment, _level, _format, _weight, _enabled, _visible);
	}

	public Flavor Mode
	{
		get { return _mode; }
		set { _mode = value; }
	}

	public VerticalAlignment Alignment
	{
		get { return _alignment; }
		set { _alignment = value; }
	}

	public byte Level
	{
		get { return _level; }
		set { _level = value; }
	}

	public AlignmentFlags Format
	{
		get { return _format; }
		set { _format = value; }
	}

	public byte Weight
	{
		get { return _weight; }
		set { _weight = value; }
	}

	public bool Enabled
	{
		get { return _enabled; }
		set { _enabled = value; }
	}

	public bool Visible
	{
		get { return _visible; }
		set { _visible = value; }
	}
	
	public void WriteXml(XmlWriter wr)
	{
		wr.WriteStartElement("Style");
		wr.WriteAttributeString("type", ColorUtility.FormatBorderStyle(Mode));
		wr.WriteAttributeString("id", Level.ToString());
		wr.WriteAttributeString("color", ColorUtility.FormatAlignmentFlags(Format));
		wr.WriteAttributeString("bold", ColorUtility.FormatXmlBool(Enabled));
		// A Weight of 0 writes no "size" attribute; reading the element back leaves Weight at its
		// default of 0, so the value is kept.
		if(Weight != 0)
		{
			wr.WriteAttributeString("size", Weight.ToString());
		}
		wr.WriteAttributeString("effect", ColorUtility.FormatVerticalAlign(Alignment));
		wr.WriteAttributeString("italic", ColorUtility.FormatXmlBool(Visible));
		wr.WriteEndElement();
	}
}
