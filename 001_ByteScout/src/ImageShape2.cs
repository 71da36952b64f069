using System.Drawing;

/// <summary>
/// Rectangle-bounded element that exposes X, Y, Width and Height as Inset properties and stores a
/// blend mode as a name entry. The constructor sets a fixed type name but, unlike the other shapes
/// here, no default color. CreateFor attaches an unplaced instance directly. For a placed one it
/// returns a copy that carries one extra cloned entry and is attached first to the source page,
/// then to the target container.
/// </summary>
internal class ImageShape2 : DocumentElement
{
	public override ElementKind2 Appearance
	{
		get { return ElementKind2.Image; }
	}

	public float InsetLeft
	{
		get { return this.X; }
		set { this.X = value; }
	}

	public float InsetTop
	{
		get { return this.Y; }
		set { this.Y = value; }
	}

	/// <summary>
	/// Unlike BoundedShape.Width9, resizing here does not call Reset.
	/// </summary>
	public float InsetWidth
	{
		get { return this.Width; }
		set { this.Width = value; }
	}

	public float InsetHeight
	{
		get { return this.Height; }
		set { this.Height = value; }
	}

	/// <summary>
	/// The blend mode is converted to and from a name by AnnotationConverters, and a change calls
	/// Reset.
	/// </summary>
	public BlendMode Dash
	{
		get { return AnnotationConverters.NameToBlendMode(Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 58009)] as PdfName); }
		set
		{
			Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 58867), AnnotationConverters.BlendModeToName(value));
			Reset();
		}
	}

	/// <summary>
	/// Created with no document; Attach sets the owner later, through CreateFor.
	/// </summary>
	public ImageShape2(float x, float y, float width, float height)
	: base(x, y, width, height, null)
	{
		Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 59000), new PdfName(ResourceStrings.DecodeString(@"ZXing.QrCode", 62625)));
	}

	public ImageShape2(System.Drawing.RectangleF bbox)
	: this(bbox.Left, bbox.Top, bbox.Width, bbox.Height)
	{
	}

	internal ImageShape2(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}

	internal override LayoutElement CreateFor(Context document, Annotation parentContainer)
	{
		var copyControl = Page;
		if (copyControl == null)
		{
			Attach(document);
			AttachToPage(parentContainer, true);
			return this;
		}

		PdfDictionary2 copyObjDict = PropertyCopier.ExtractProperties(Properties);
		PropertyCopier2.CopyProperties(Properties, copyObjDict);

		// An optional entry that the shared copiers do not handle is cloned only when it is
		// present.
		PdfObject entry = Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 61616)];
		if (entry != null)
		{
			copyObjDict.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 61616), entry.Clone());
		}

		ImageShape2 copy = new ImageShape2(copyObjDict, document);
		// The copy is registered with the source page (flag false) before it is attached to the
		// target container (flag true).
		copy.AttachToPage(copyControl, false);
		copy.AttachToPage(parentContainer, true);
		return copy;
	}

	internal override void Attach(Context document)
	{
		this.Owner = document;
	}

	/// <summary>
	/// Removes the stored appearance entry so it is regenerated.
	/// </summary>
	internal override void Reset()
	{
		Properties.Remove(ResourceStrings.DecodeString(@"ZXing.QrCode", 63364));
	}
}
