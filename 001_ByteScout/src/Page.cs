/*
 * Models a text-box element whose font, color, alignment, border, fill and inner bounds live in
 * its property dictionary. Setting the font or color rebuilds a default-appearance string made of
 * a font name, the size, "Tf", the color and a color operator. Each visual change then calls
 * Reset, which removes one stored entry. Pages loaded from existing properties recover their font
 * and color by parsing stored operator bytes. CreateFor either clones this element for an
 * annotation or attaches this same instance to it.
 */
using System;

internal partial class Page : DocumentElement
{
	public Page(float x, float y, float width, float height) : base(x, y, width, height, null)
	{
		this.Properties.Set("\u0001", new PdfName("\u0002"));
		this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
		// Subscribing lets a later font size change rebuild the appearance string and call Reset
		// without reassigning Font.
		this.font.SizeChanged += this.OnFontChanged;
		this.color = new RgbColor(0, 0, 0);
	}

	public Page(System.Drawing.RectangleF bounds) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	internal Page(PdfDictionary2 properties, Context context) : this(properties, context, true)
	{
	}

	/// <summary>
	/// CreateFor passes false because it copies the font and color across itself right after
	/// construction.
	/// </summary>
	internal Page(PdfDictionary2 properties, Context context, bool load) : base(properties, context)
	{
		if (load)
		{
			this.LoadDefaultAppearance();
		}
	}

	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.TextBox;
		}
	}

	public float OriginX
	{
		get
		{
			return base.X;
		}
		set
		{
			base.X = value;
		}
	}

	public float OriginY
	{
		get
		{
			return base.Y;
		}
		set
		{
			base.Y = value;
		}
	}

	public new float Width
	{
		get
		{
			return base.Width;
		}
		set
		{
			base.Width = value;
			this.Reset();
		}
	}

	public new float Height
	{
		get
		{
			return base.Height;
		}
		set
		{
			base.Height = value;
			this.Reset();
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
			PdfFont2 previous = this.font;
			if (previous != null)
			{
				// Detaching the old font keeps its later size changes from touching this page.
				this.font.SizeChanged -= this.OnFontChanged;
			}
			this.font = value;
			this.UpdateDefaultAppearance();
			// Registers the current contents with the new font's backend.
			this.font.Backend.RegisterText(base.Contents);
			this.font.SizeChanged += this.OnFontChanged;
			this.Reset();
		}
	}

	public ColorModel Color
	{
		get
		{
			return this.color;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			this.color = value;
			this.UpdateDefaultAppearance();
			this.Reset();
		}
	}

	public Alignment3 Alignment
	{
		get
		{
			PdfNumber number = this.Properties["\u000b"] as PdfNumber;
			if (number != null)
			{
				return AnnotationConverters.NumberToMultiplicity(number);
			}
			// Left is returned when the entry is missing or is not a number.
			return Alignment3.Left;
		}
		set
		{
			this.Properties.Set("\u0006", new PdfNumber((int)value));
			this.Reset();
		}
	}

	public StrokeState Border
	{
		get
		{
			if (this.border != null)
			{
				// The border is created once and cached, so its Changed handler is subscribed only
				// once.
				return this.border;
			}
			PdfDictionary2 dictionary = this.Properties["\f"] as PdfDictionary2;
			if (dictionary == null)
			{
				this.border = new StrokeState();
				// A missing border gets a default stroke state, which is stored in the properties
				// straight away.
				this.Properties.Set("\f", this.border.GetProperties());
			}
			else
			{
				this.border = new StrokeState(dictionary);
			}
			this.border.Changed += this.OnBorderChanged;
			return this.border;
		}
	}

	public ScaleState Fill
	{
		get
		{
			if (this.fill != null)
			{
				return this.fill;
			}
			PdfDictionary2 dictionary = this.Properties["\t"] as PdfDictionary2;
			if (dictionary == null)
			{
				this.fill = new ScaleState();
				this.Properties.Set("\t", this.fill.GetProperties());
			}
			else
			{
				this.fill = new ScaleState(dictionary);
			}
			this.fill.Changed += this.OnFillChanged;
			return this.fill;
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public System.Drawing.RectangleF Bounds
	{
		get
		{
			PdfArray array = this.Properties["\u0002"] as PdfArray;
			if (array != null)
			{
				try
				{
					float x = (float)((PdfNumber)array[0]).GetValue();
					float y = (float)((PdfNumber)array[1]).GetValue();
					float num = (float)((PdfNumber)array[2]).GetValue();
					float num2 = (float)((PdfNumber)array[3]).GetValue();
					// The four numbers are insets from the left, top, right and bottom. With Width
					// 200, Height 100 and [10, 20, 30, 100], the result is x 10, y 100-20=80,
					// width 200-30-10=160 and height 100-80=20.
					return new System.Drawing.RectangleF(x, this.Height - y, this.Width - num - x, num2 - (this.Height - y));
				}
				catch
				{
				}
			}
			return new System.Drawing.RectangleF(0f, 0f, this.Width, this.Height);
		}
		set
		{
			PdfArray array = new PdfArray();
			array.Add(new PdfNumber(value.Left));
			array.Add(new PdfNumber(this.Height - value.Top));
			array.Add(new PdfNumber(this.Width - (value.Left + value.Width)));
			array.Add(new PdfNumber(value.Bottom));
			this.Properties.Set("\u0011", array);
			this.Reset();
		}
	}

	internal override LayoutElement CreateFor(Context context, Annotation annotation)
	{
		// On a page, a separate Page is built from copied properties; otherwise this instance is
		// reused.
		if (this.Page != null)
		{
			PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
			PropertyCopier2.CopyProperties(this.Properties, properties);
			string[] array = new string[]
			{
				"\005",
				"\u001e",
				"\n",
				"\u0012",
				"\u0004",
				"\u0013",
				"\u0001",
				"\u0007"
			};
			// Each listed entry is cloned, so the new element does not share these objects with
			// this one.
			for (int i = 0; i < array.Length; i++)
			{
				PdfObject value = this.Properties[array[i]];
				if (value != null)
				{
					properties.Set(array[i], value.Clone());
				}
			}
			PdfArray layout = this.Properties["\u0016"] as PdfArray;
			if (layout != null)
			{
				// The stored layout is recomputed against the page bounds and the annotation
				// bounds.
				properties.Set("\u0016", LayoutHelper.ComputeLayout(layout, (this.Page == null) ? default(System.Drawing.RectangleF) : this.Page.Bounds, annotation.Bounds, this.Page == null));
			}
			PdfDictionary2 stroke = this.Properties["\u0001"] as PdfDictionary2;
			if (stroke != null)
			{
				properties.Set("\u0001", StrokeState.CloneProperties(stroke));
			}
			// Passing false skips parsing, because font and color are copied next.
			Page page = new Page(properties, context, false);
			page.AttachToPage(this.Page, false);
			page.AttachToPage(annotation, true);
			page.font = this.font;
			// Both elements share one font object, so a size change refreshes each of them.
			page.font.SizeChanged += page.OnFontChanged;
			page.color = this.color;
			page.UpdateDefaultAppearance();
			return page;
		}
		this.Attach(context);
		this.AttachToPage(annotation, true);
		return this;
	}

	internal override void Attach(Context context)
	{
		this.Owner = context;
		this.UpdateDefaultAppearance();
	}

	internal override void Reset()
	{
		this.Properties.Remove("\u0007");
	}

	private void UpdateDefaultAppearance()
	{
		// Nothing is written until Attach has set Owner and both font and color exist.
		if (this.Owner != null && this.font != null && this.color != null)
		{
			string text = this.Owner.DescribeFont(this.font);
			string text2 = string.Concat(new string[]
			{
				"/",
				text,
				" ",
				DataFormatting.FormatInvariant(this.font.Size),
				" Tf ",
				this.color.ToString()
			});
			// The operator follows the color's component count: 1 gives rg, 3 gives RG, 4 gives k,
			// and any other count adds no operator.
			switch (this.color.Space.Count)
			{
			case 1:
				text2 += " rg";
				break;
			case 3:
				text2 += " RG";
				break;
			case 4:
				text2 += " k";
				break;
			}
			// The string is stored as ASCII bytes.
			this.Properties.Set("\u0004", new PdfString(System.Text.Encoding.ASCII.GetBytes(text2), false));
		}
	}

	private void OnFontChanged(object sender)
	{
		this.UpdateDefaultAppearance();
		this.Reset();
	}

	private void LoadDefaultAppearance()
	{
		// Without an owner, nothing is loaded and the font and color fields stay null.
		if (this.Owner != null)
		{
			byte[] array = null;
			PdfString stored = this.Properties["\u0006"] as PdfString;
			// The element's own stored string wins; the owner's font catalog is used only when
			// that string is absent.
			if (stored != null)
			{
				array = stored.GetBytes();
			}
			else
			{
				PdfString catalog = this.Owner.GetFontCatalog();
				if (catalog != null)
				{
					array = catalog.GetBytes();
				}
			}
			if (array == null)
			{
				// When no bytes are found, it falls back to the same black Helvetica 12 that the
				// public constructor uses.
				this.color = new RgbColor(0, 0, 0);
				this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
				this.font.SizeChanged += this.OnFontChanged;
				return;
			}
			ContentParser parser = new ContentParser(new System.IO.MemoryStream(array));
			System.Collections.Generic.List<IContentOperator> list = new System.Collections.Generic.List<IContentOperator>();
			IContentOperator item;
			// Operators are read until the parser returns null, then both readers scan the same
			// list.
			while ((item = parser.ReadOperation()) != null)
			{
				list.Add(item);
			}
			this.ApplyFont(list);
			this.ApplyColor(list);
		}
	}

	private void OnBorderChanged(object sender)
	{
		this.Reset();
	}

	private void OnFillChanged(object sender)
	{
		this.Reset();
	}

	private PdfFont2 font;

	private ColorModel color;

	private StrokeState border;

	private ScaleState fill;

	private void ApplyFont(System.Collections.Generic.List<IContentOperator> operators)
	{
		this.font = DefaultAppearance.ReadFont(operators, this.Owner);
		// Subscribing to the parsed font makes its size changes refresh the appearance.
		this.font.SizeChanged += this.OnFontChanged;
	}

	private void ApplyColor(System.Collections.Generic.List<IContentOperator> operators)
	{
		this.color = DefaultAppearance.ReadColor(operators);
	}
}
