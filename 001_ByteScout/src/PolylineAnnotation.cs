/*
 * Polyline shape annotation built on ShapeAnnotation, with an extra lazily loaded stroke object of
 * type ScaleState kept in a property dictionary. Any change raised by that stroke calls Reset, as
 * the base does for path and state changes. CreateFor uses the same clone-or-bind rule as
 * LineAnnotation2.
 */
using System.Drawing;
using System.Collections.Generic;

class PolylineAnnotation : ShapeAnnotation
{
	ScaleState stroke;

	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.Polyline;
		}
	}
	public ScaleState Stroke
	{
		get
		{
			// LoadStroke runs on first access only; after that the same instance is returned.
			if (this.stroke == null)
				this.LoadStroke();
			return this.stroke;
		}
	}
	public PolylineAnnotation(PointPath points) : base(points, null)
	{
		this.Properties.Set(ResourceStrings.DecodeString(@"am^&)", 59088), new PdfName(ResourceStrings.DecodeString(@"],6WM", 59594)));
	}
	internal PolylineAnnotation(PdfDictionary2 properties, Context context) : base(properties, context)
	{
	}
	/// <summary>
	/// When the annotation is already on a page, a new PolylineAnnotation is built from copied
	/// properties and attached to both pages; otherwise this instance is rebound to the target page
	/// and returned.
	/// </summary>
	internal override LayoutElement CreateFor(Context context, Annotation page)
	{
		if (this.Page != null)
		{
			PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
			PropertyCopier2.CopyProperties(this.Properties, properties);
			ShapeAnnotation.CopyProperties(this.Properties, properties, this.Page, page);
			PolylineAnnotation copy = new PolylineAnnotation(properties, context);
			copy.AttachToPage(this.Page, false);
			copy.AttachToPage(page, true);
			return copy;
		}
		System.Drawing.PointF[] points = this.PointsData.ToArray();
		this.Attach(context);
		this.AttachToPage(page, true);
		this.PointsData.Clear();
		this.PointsData.ClipBounds = page;
		this.PointsData.AddRange(points);
		return this;
	}
	internal override void Attach(Context context)
	{
		this.Owner = context;
	}
	internal override void Reset()
	{
		this.Properties.Remove(ResourceStrings.DecodeString(@"{2/mW", 57479));
	}
	void LoadStroke()
	{
		PdfDictionary2 properties = this.Properties[ResourceStrings.DecodeString(@"2K+U!", 61837)] as PdfDictionary2;
		if (properties == null)
		{
			this.stroke = new ScaleState();
			this.Properties.Set(ResourceStrings.DecodeString(@"2K+U!", 61837), this.stroke.GetProperties());
		}
		else
		{
			this.stroke = new ScaleState(properties);
		}
		// The Changed subscription is made on both load paths, so edits to a new or an existing
		// stroke both trigger Reset.
		this.stroke.Changed += new FillChangedHandler(this.OnStrokeChanged);
	}
	void OnStrokeChanged(object sender)
	{
		this.Reset();
	}
}
