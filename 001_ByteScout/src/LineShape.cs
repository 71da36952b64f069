using System.Drawing;

/// <summary>
/// Point-like element: it is placed at X, Y with a fixed 1x1 size and defaults to a yellow color.
/// Enabled and Tint are kept as a boolean entry and a font name entry in Properties. CreateFor
/// adopts an unplaced instance, or copies a placed one with an extra cloned entry, attaching the
/// copy to the source page and then to the target container. Reset removes one generated entry.
/// </summary>
internal class LineShape : DocumentElement
{
	public override ElementKind2 Appearance
	{
		get { return ElementKind2.Line; }
	}

	#region Public Properties
	public float StartX
	{
		get { return this.X; }
		set { this.X = value; }
	}

	public float StartY
	{
		get { return this.Y; }
		set { this.Y = value; }
	}

	/// <summary>
	/// An absent or non-boolean entry reads as false. The setter stores a new PdfBoolean and does
	/// not call Reset.
	/// </summary>
	public bool Enabled
	{
		get
		{
			var flag = Properties[ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 61127)] as PdfBoolean;
			if (flag == null)
				return false;

			return flag.GetValue();
		}
		set
		{
			Properties.Set(ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 58037), new PdfBoolean(value));
		}
	}

	/// <summary>
	/// Maps between the font name entry and StandardFont through AnnotationConverters; a change
	/// calls Reset.
	/// </summary>
	public StandardFont Tint
	{
		get { return AnnotationConverters.NameToStandardFont(Properties[ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 62723)] as PdfName); }
		set
		{
			Properties.Set(ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 60778), AnnotationConverters.StandardFontToName(value));
			this.Reset();
		}
	}
	#endregion

	#region Constructor
	/// <summary>
	/// Width and height are always passed as 1. Only the position comes from the caller.
	/// </summary>
	public LineShape(float x, float y)
	: base(x, y, 1, 1, null)
	{
		Properties.Set(ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 61280), new PdfName(ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 57604)));
		Color = new RgbColor(255, 255, 0);
	}

	public LineShape(System.Drawing.PointF point)
	: this(point.X, point.Y)
	{
	}

	internal LineShape(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}
	#endregion
	#region Internal Overrides
	/// <summary>
	/// An unplaced element is attached and returned as is. Otherwise a new dictionary gets the
	/// common entries plus an optional cloned one, and the copy wraps it.
	/// </summary>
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

		// Cloned separately because the shared copiers do not include it; when it is absent, the
		// copy simply lacks it.
		PdfObject popup = this.Properties[ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 62630)];
		if (popup != null)
		{
			copyObjDict.Set(ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 62630), popup.Clone());
		}

		LineShape copy = new LineShape(copyObjDict, document);
		// Attached first to the source page and then to the target container, matching
		// ImageShape2.
		copy.AttachToPage(copyControl, false);
		copy.AttachToPage(parentContainer, true);

		return copy;
	}

	internal override void Attach(Context document)
	{
		this.Owner = document;
	}

	/// <summary>
	/// Drops the stored appearance entry.
	/// </summary>
	internal override void Reset()
	{
		Properties.Remove(ResourceStrings.DecodeString(@"ByteScout.Barcode.Symbologies.Code128", 62901));
	}
	#endregion
}
