/*
 * Rounded-rectangle form of StyledShape. The constructor builds a Limb from bounds and padding,
 * then stores a fixed type name. CreateFor adopts an unplaced instance after rebuilding its Limb
 * against the new Page, or returns a copy whose bounds array is recomputed for the target
 * container. Reset clears one stored entry.
 */
using System.Drawing;
using System.Collections.Generic;

internal class RoundedRectangleShape : StyledShape
{
	public override ElementKind2 Appearance
	{
		get { return ElementKind2.RoundedRectangle; }
	}

	public RoundedRectangleShape(float left, float bottom, float right, float top, float padding)
	: base(new Limb(left, bottom, right, top, padding), null)
	{
		Properties.Set(ResourceStrings.DecodeString(@"ByteScout.BarCode.Symbologies.MSI", 62161), new PdfName(ResourceStrings.DecodeString(@"ByteScout.BarCode.Symbologies.MSI", 60844)));
	}

	/// <summary>
	/// Overload with zero padding.
	/// </summary>
	public RoundedRectangleShape(float left, float bottom, float right, float top)
	: this(left, bottom, right, top, 0)
	{
	}

	public RoundedRectangleShape(System.Drawing.RectangleF bbox, float padding)
	: this(bbox.Left, bbox.Top, bbox.Width, bbox.Height, padding)
	{
	}

	public RoundedRectangleShape(System.Drawing.RectangleF bbox)
	: this(bbox.Left, bbox.Top, bbox.Width, bbox.Height, 0)
	{
	}

	internal RoundedRectangleShape(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}

	/// <summary>
	/// Without a Page, this instance is attached and its geometry is saved. Style is nulled so the
	/// getter reloads the Limb from the stored array with the current Page, and the saved values
	/// are then reassigned to it.
	/// </summary>
	internal override LayoutElement CreateFor(Context document, Annotation parentContainer)
	{
		var copyControl = Page;
		if (copyControl == null)
		{
			Attach(document);
			AttachToPage(parentContainer, true);

			float left = ContentLeft;
			float top = ContentTop;
			float width = ContentWidth;
			float height = ContentHeight;
			float radius = ContentRadius;
			// Setting null forces the next Style read to rebuild from Properties.
			Style = null;
			Style.OriginX = left;
			Style.OriginY = top;
			Style.FirstLength = width;
			Style.SecondLength = height;
			Style.Angle = radius;
			return this;
		}

		// Copy path: base entries are copied, then the bounds array is remapped from the source
		// page to parentContainer.
		PdfDictionary2 copyObjDict = PropertyCopier.ExtractProperties(Properties);

		PropertyCopier2.CopyProperties(Properties, copyObjDict);
		StyledShape.CopyBounds(Properties, copyObjDict, copyControl, parentContainer);

		RoundedRectangleShape copy = new RoundedRectangleShape(copyObjDict, document);
		// Attached to the target container only.
		copy.AttachToPage(parentContainer, true);

		return copy;
	}

	internal override void Attach(Context document)
	{
		this.Owner = document;
	}

	/// <summary>
	/// Invalidates the stored entry so it is rebuilt.
	/// </summary>
	internal override void Reset()
	{
		Properties.Remove(ResourceStrings.DecodeString(@"ByteScout.BarCode.Symbologies.MSI", 61117));
	}
}
