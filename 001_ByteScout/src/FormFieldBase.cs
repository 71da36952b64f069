/*
 * Holds the state shared by form fields: a font, a border colour model and a lazily loaded option
 * list, all kept in step with the field's property dictionary. Changing the font or border
 * rebuilds a default-appearance string through UpdateDefaultAppearance and then calls Reset so the
 * drawn appearance follows. The font's SizeChanged event is wired to do the same, and each path
 * that swaps the font first unsubscribes the old one. Boolean properties map to single bits of
 * Flags3 through GetFlag and SetFlag. Fields loaded from a dictionary get their font and colour by
 * parsing stored appearance operators, or fall back to the owner's catalog value and then to 12pt
 * Helvetica in black.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using Bytescout.PDF;

internal abstract partial class FormFieldBase : FormField
{
	/// <summary>
	/// The instance held here is the one subscribed to SizeChanged, so replacing it must go through
	/// code that moves the subscription.
	/// </summary>
	private PdfFont2 font;
	private ColorModel border;
	private OptionCollection options;
	/// <summary>
	/// Flag numbers are 1-based bit positions, so bit 20 means the mask 1u &lt;&lt; 19.
	/// </summary>
	public bool IsReadOnly
	{
		get
		{
			return this.GetFlag(20);
		}
		set
		{
			this.SetFlag(20, value);
		}
	}
	public bool IsVisible
	{
		get
		{
			// Bit 23 is stored inverted: set means hidden, which is why both the getter and the
			// setter negate.
			return !this.GetFlag(23);
		}
		set
		{
			this.SetFlag(23, !value);
		}
	}
	public bool IsRequired
	{
		get
		{
			return this.GetFlag(27);
		}
		set
		{
			this.SetFlag(27, value);
		}
	}
	public PdfFont2 Font
	{
		get
		{
			return this.font;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			// Unsubscribing the old font first stops a later size change on a discarded font from
			// still resetting this field.
			if (this.font != null)
			{
				this.font.SizeChanged -= new ActionHandler(this.OnFontChanged);
			}
			this.font = value;
			this.UpdateDefaultAppearance();
			this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
			// Every existing option, and the text of a combo field, is registered with the new
			// font's backend before Reset redraws.
			int index = 0;
			while (index < this.Options.Count)
			{
				this.font.Backend.RegisterText(this.Options[index]);
				index++;
			}
			if (this is ComboField)
			{
				this.font.Backend.RegisterText(((ComboField)this).Text);
			}
			this.Reset();
		}
	}
	public ColorModel Border
	{
		get
		{
			return this.border;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			this.border = value;
			this.UpdateDefaultAppearance();
			this.Reset();
		}
	}
	public Alignment3 DefaultValue
	{
		get
		{
			return AnnotationConverters.NumberToMultiplicity(this.Properties[ResourceStrings.DecodeString("", 57548)] as PdfNumber);
		}
		set
		{
			this.Properties.Set(ResourceStrings.DecodeString("", 62482), AnnotationConverters.MultiplicityToNumber(value));
			this.Reset();
		}
	}
	public OptionCollection Options
	{
		get
		{
			// LoadOptions creates and stores an empty array when the dictionary has none, so after
			// the first read this never returns null.
			if (this.options == null)
			{
				this.LoadOptions();
			}
			return this.options;
		}
	}
	internal bool IsCombField
	{
		get
		{
			return this.GetFlag(22);
		}
		set
		{
			this.SetFlag(22, value);
		}
	}
	internal bool IsMultiSelect
	{
		get
		{
			return this.GetFlag(18);
		}
		set
		{
			this.SetFlag(18, value);
		}
	}
	internal bool IsFileSelect
	{
		get
		{
			return this.GetFlag(19);
		}
		set
		{
			this.SetFlag(19, value);
		}
	}
	internal FormFieldBase(float left, float top, float width, float height, string name, Context owner) : base(left, top, width, height, name, owner)
	{
		this.Properties.Set(ResourceStrings.DecodeString("", 63492), new PdfName(ResourceStrings.DecodeString("", 63623)));
		// New fields start with 12pt Helvetica and a black RGB border. No default-appearance
		// string is written here; one appears once Font, Border or SetAppearance is assigned or
		// the font size changes.
		this.font = new PdfFont2(StandardFonts.Helvetica, 12f);
		this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
		this.border = new RgbColor(0, 0, 0);
	}
	internal FormFieldBase(PdfDictionary2 dictionary, Context owner) : base(dictionary, owner)
	{
		this.ReadDefaultAppearance();
	}
	/// <summary>
	/// Copies only those listed keys that exist in source, cloning each so target shares no objects
	/// with source. Absent keys leave target as it was.
	/// </summary>
	internal static void CopyEntries(PdfDictionary2 source, PdfDictionary2 target)
	{
		string[] keys = new string[]
		{
			ResourceStrings.DecodeString("", 61750),
			ResourceStrings.DecodeString("", 59930),
			ResourceStrings.DecodeString("", 57520),
			ResourceStrings.DecodeString("", 59345),
			ResourceStrings.DecodeString("", 60327)
		};
		for (int index = 0; index < keys.Length; index++)
		{
			PdfObject entry = source[keys[index]];
			if (entry != null)
			{
				target.Set(keys[index], entry.Clone());
			}
		}
	}
	/// <summary>
	/// Unlike the Font and Border setters, this skips option registration and Reset. newFont must
	/// be non-null because it is subscribed to straight away.
	/// </summary>
	internal void SetAppearance(PdfFont2 newFont, ColorModel newBorder)
	{
		if (this.font != null)
		{
			this.font.SizeChanged -= new ActionHandler(this.OnFontChanged);
		}
		this.font = newFont;
		this.border = newBorder;
		this.UpdateDefaultAppearance();
		this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
	}
	private void UpdateDefaultAppearance()
	{
		// Returns early until owner, border and font all exist, so calls made before these are set
		// write nothing.
		if (this.Owner == null || this.border == null || this.font == null)
		{
			return;
		}
		string fontName = this.Owner.DescribeFont(this.font);
		string text = ResourceStrings.DecodeString("", 63501) + fontName + ResourceStrings.DecodeString("", 63652) + DataFormatting.FormatInvariant(this.font.Size) + ResourceStrings.DecodeString("", 60594) + this.border;
		// One, three and four colour components each append their own operator suffix; any other
		// count appends none.
		switch (this.border.Space.Count)
		{
		case 1:
			text += ResourceStrings.DecodeString("", 63233);
			break;
		case 3:
			text += ResourceStrings.DecodeString("", 59315);
			break;
		case 4:
			text += ResourceStrings.DecodeString("", 59504);
			break;
		}
		this.Properties.Set(ResourceStrings.DecodeString("", 63349), new PdfString(Encoding.ASCII.GetBytes(text), false));
	}
	private bool GetFlag(byte bit)
	{
		// Example: for bit 20, Flags3 is shifted right by 19 and the low bit is tested with % 2.
		return (this.Flags3 >> (bit - 1)) % 2u != 0u;
	}
	private void SetFlag(byte bit, bool value)
	{
		if (value)
		{
			this.Flags3 |= 1u << (bit - 1);
			return;
		}
		// Clears the bit by ANDing with a mask that has all other bits set: for bit 20 the mask is
		// 0xFFF7FFFF.
		this.Flags3 &= uint.MaxValue ^ 1u << (bit - 1);
	}
	private void LoadOptions()
	{
		PdfArray existing = this.Properties[ResourceStrings.DecodeString("", 60490)] as PdfArray;
		if (existing == null)
		{
			PdfArray created = new PdfArray();
			this.Properties.Set(ResourceStrings.DecodeString("", 60490), created);
			this.options = new OptionCollection(created);
		}
		else
		{
			this.options = new OptionCollection(existing);
		}
		// Each added option registers its text with the current font, and every event raised as
		// Cleared resets the field.
		this.options.ItemAdded += new ItemAddedHandler(this.OnOptionAdded);
		this.options.Cleared += new ClearedHandler(this.OnOptionsCleared);
	}
	private void OnOptionsCleared(object sender)
	{
		this.Reset();
	}
	private void OnOptionAdded(object sender, ItemEventArgs e)
	{
		this.font.Backend.RegisterText(e.Value);
	}
	private void ReadDefaultAppearance()
	{
		if (this.Owner == null)
		{
			return;
		}
		byte[] data = null;
		// Lookup order is the field's own string, then the owner's font catalog, then the
		// hard-coded defaults below.
		PdfString appearance = this.Properties[ResourceStrings.DecodeString("", 59741)] as PdfString;
		if (appearance != null)
		{
			data = appearance.GetBytes();
		}
		else
		{
			PdfString catalogAppearance = this.Owner.GetFontCatalog();
			if (catalogAppearance != null)
			{
				data = catalogAppearance.GetBytes();
			}
		}
		if (data == null)
		{
			this.border = new RgbColor(0, 0, 0);
			this.font = new PdfFont2(StandardFonts.Helvetica, 12f);
			this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
			return;
		}
		// The whole string is parsed into one list first because both the font reader and the
		// colour reader scan the same operators.
		ContentParser parser = new ContentParser(new MemoryStream(data));
		List<IContentOperator> list = new List<IContentOperator>();
		IContentOperator item;
		while ((item = parser.ReadOperation()) != null)
		{
			list.Add(item);
		}
		this.ApplyFontOperators(list);
		this.ApplyColorOperators(list);
	}
	private void OnFontChanged(object sender)
	{
		// Reset runs before the appearance string is rebuilt from the new size.
		this.Reset();
		this.UpdateDefaultAppearance();
	}
	private void ApplyFontOperators(List<IContentOperator> operators)
	{
		// No earlier subscription is removed here. This runs only from ReadDefaultAppearance
		// during construction, when the font field has not yet been set.
		this.font = DefaultAppearance.ReadFont(operators, this.Owner);
		this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
	}
	private void ApplyColorOperators(List<IContentOperator> operators)
	{
		this.border = DefaultAppearance.ReadColor(operators);
	}
}
