using System.Drawing;

/// <summary>
/// Polygon shape that inherits its bounded geometry, padding and lazy border and fill state from
/// BoundedShape. CreateFor attaches an unplaced instance directly. For a placed one it builds a
/// copy from extracted properties plus the BoundedShape entries, then attaches it to the source
/// page and the target container in turn.
/// </summary>
internal class PolygonShape : BoundedShape
{
	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.Polygon;
		}
	}

	internal PolygonShape(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}

	/// <summary>
	/// Sets a fixed type name and inherits BoundedShape's default blue color.
	/// </summary>
	public PolygonShape(float left, float top, float width, float height)
	: base(left, top, width, height, null)
	{
		Properties.Set(ResourceStrings.DecodeString(@"ByteScout.BarCode.Symbologies.MSI", 57927), new PdfName(ResourceStrings.DecodeString(@"ByteScout.BarCode.Symbologies.MSI", 60174)));
	}

	public PolygonShape(System.Drawing.RectangleF bbox)
	: this(bbox.Left, bbox.Top, bbox.Width, bbox.Height)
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
		// Adds the border-related entries and the nested dictionary that the generic copiers leave
		// out.
		BoundedShape.CopyProperties(Properties, copyObjDict);

		PolygonShape copy = new PolygonShape(copyObjDict, document);
		copy.AttachToPage(copyControl, false);
		copy.AttachToPage(parentContainer, true);
		return copy;
	}

	internal override void Attach(Context document)
	{
		this.Owner = document;
	}

	/// <summary>
	/// Removes the generated entry.
	/// </summary>
	internal override void Reset()
	{
		Properties.Remove(ResourceStrings.DecodeString(@"ByteScout.BarCode.Symbologies.MSI", 57775));
	}
}
