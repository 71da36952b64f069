using System.Drawing;

/// <summary>
/// Text shape on BoundedShape. The constructor sets a fixed type name, and CreateFor either
/// attaches an unplaced instance or copies a placed one with the base and BoundedShape entries,
/// attaching the copy to the source page and then the target container.
/// </summary>
internal class TextShape : BoundedShape
{
	public override ElementKind2 Appearance
	{
		get { return ElementKind2.Text; }
	}

	public TextShape(float left, float top, float width, float height)
	: base(left, top, width, height, null)
	{
		Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 57431), new PdfName(ResourceStrings.DecodeString(@"ZXing.QrCode", 62265)));
	}

	public TextShape(System.Drawing.RectangleF bbox)
	: this(bbox.Left, bbox.Top, bbox.Width, bbox.Height)
	{
	}

	internal TextShape(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}

	/// <summary>
	/// An unplaced element is returned after attaching. Otherwise a copy is built from extracted,
	/// common and BoundedShape entries.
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
		BoundedShape.CopyProperties(Properties, copyObjDict);

		TextShape copy = new TextShape(copyObjDict, document);
		copy.AttachToPage(copyControl, false);
		copy.AttachToPage(parentContainer, true);

		return copy;
	}

	internal override void Attach(Context document)
	{
		this.Owner = document;
	}

	/// <summary>
	/// Removes the generated appearance entry.
	/// </summary>
	internal override void Reset()
	{
		Properties.Remove(ResourceStrings.DecodeString(@"ZXing.QrCode", 63296));
	}
}
