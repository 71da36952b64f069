/*
 * Abstract base for shapes whose geometry is a Limb: two origin coordinates, two lengths and an
 * angle, whose Points are stored as an array in Properties. The Content properties read and write
 * through Style, and every setter calls Reset. Style is created lazily from that array, or from a
 * default unit Limb stored back into Properties, and is resolved against the current Page.
 * CopyBounds remaps the bounds array when subclasses copy a shape into another container.
 */
using System.Drawing;

internal abstract class StyledShape : DocumentElement
{
	#region Public Properties
	/// <summary>
	/// Each Content setter edits the cached Limb and then calls Reset so the appearance is
	/// regenerated.
	/// </summary>
	public float ContentLeft
	{
		get { return this.Style.OriginX; }
		set
		{
			this.Style.OriginX = value;
			this.Reset();
		}
	}

	public float ContentTop
	{
		get { return this.Style.OriginY; }
		set
		{
			this.Style.OriginY = value;
			this.Reset();
		}
	}

	public float ContentWidth
	{
		get { return this.Style.FirstLength; }
		set
		{
			this.Style.FirstLength = value;
			this.Reset();
		}
	}

	public float ContentHeight
	{
		get { return this.Style.SecondLength; }
		set
		{
			this.Style.SecondLength = value;
			this.Reset();
		}
	}

	public float ContentRadius
	{
		get { return this.Style.Angle; }
		set
		{
			this.Style.Angle = value;
			this.Reset();
		}
	}
	#endregion
	#region Internal Properties
	/// <summary>
	/// Lazy: when no array is stored, a default Limb(0, 0, 1, 1, 0) is created and its Points are
	/// saved. Otherwise the Limb is built from the array and Page. Assigning a value replaces only
	/// the cache and never touches the dictionary.
	/// </summary>
	internal Limb Style
	{
		get
		{
			if (rect == null)
			{
				var points = Properties[ResourceStrings.DecodeString(@"ByteScout.PDFSDK", 62525)] as PdfArray;
				if (points == null)
				{
					rect = new Limb(0, 0, 1, 1, 0);
					Properties.Set(ResourceStrings.DecodeString(@"ByteScout.PDFSDK", 62525), rect.Points);
				}
				else
				{
					rect = new Limb(points, Page);
				}
			}

			return rect;
		}
		set { rect = value; }
	}
	#endregion

	#region Constructor
	/// <summary>
	/// A null rect falls back to the unit default. Its Points are stored at once, and the shape
	/// gets a red default color.
	/// </summary>
	internal StyledShape(Limb rect, Context document) : base(null)
	{
		if (rect == null)
		{
			this.rect = new Limb(0, 0, 1, 1, 0);
		}
		else
		{
			this.rect = rect;
		}

		Properties.Set(ResourceStrings.DecodeString(@"ByteScout.PDFSDK", 61790), this.rect.Points);

		Color = new RgbColor(255, 0, 0);
	}

	internal StyledShape(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}
	#endregion

	/// <summary>
	/// Cache behind Style. It is set by the Limb constructor, but it stays null after the
	/// dictionary constructor until Style is first read.
	/// </summary>
	private Limb rect;

	#region Public Static Methods
	/// <summary>
	/// Does nothing when the source has no bounds array. Otherwise ComputeLayout maps it from the
	/// source control's bounds (an empty rectangle when copyControl is null, with the last flag
	/// true) onto control.Bounds, so control must not be null.
	/// </summary>
	internal static void CopyBounds(PdfDictionary2 objDict, PdfDictionary2 copyObjDict, Annotation copyControl, Annotation control)
	{
		var rd = objDict[ResourceStrings.DecodeString(@"ByteScout.PDFSDK", 59141)] as PdfArray;
		if (rd != null)
		{
			copyObjDict.Set(ResourceStrings.DecodeString(@"ByteScout.PDFSDK", 59141), LayoutHelper.ComputeLayout(rd, (copyControl == null) ? new RectangleF() : copyControl.Bounds, control.Bounds, copyControl == null));
		}
	}
	#endregion
}
