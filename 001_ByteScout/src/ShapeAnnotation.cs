/*
 * Abstract base for point-based shape annotations: it owns a PointPath, a lazily loaded
 * StrokeState and an optional fill colour, all kept in the annotation's property dictionary. Path
 * changes, stroke-state changes and fill colour changes each call the overridable Reset, which
 * lets subclasses remove one property entry. Subclasses use the static CopyProperties helper when
 * cloning an annotation onto another page. It clones selected entries and recomputes a layout
 * array from the source page bounds to the target page bounds.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

abstract class ShapeAnnotation : DocumentElement
{
	PointPath points;

	StrokeState stateInfo;


	public StrokeState StateInfo
	{
		get
		{
			if (this.stateInfo == null)
				this.LoadStateInfo();
			return this.stateInfo;
		}
	}
	public PointPath PointsData
	{
		get
		{
			// On first access the coordinate array is taken from the properties, or created empty
			// and stored. It is then wrapped with the current page and hooked to OnPathChanged.
			if (this.points == null)
			{
				PdfArray coordinates = this.Properties[ResourceStrings.DecodeString(@"MqD1i", 62247)] as PdfArray;
				if (coordinates == null)
				{
					coordinates = new PdfArray();
					this.Properties.Set(ResourceStrings.DecodeString(@"MqD1i", 62247), coordinates);
				}
				this.points = new PointPath(coordinates, this.Page);
				this.points.PathChanged += new PathChangedHandler(this.OnPathChanged);
			}
			return this.points;
		}
	}
	public ColorModel FillColor
	{
		get
		{
			if (this.Properties[ResourceStrings.DecodeString(@"cy@tj", 59475)] == null)
				return null;
			return AnnotationConverters.ColorComponentsToColor(this.Properties[ResourceStrings.DecodeString(@"cy@tj", 59475)] as PdfArray);
		}
		set
		{
			if (value != null)
				this.Properties.Set(ResourceStrings.DecodeString(@"JL	[", 58617), AnnotationConverters.ColorToComponents(value));
			else
				this.Properties.Remove(ResourceStrings.DecodeString(@"JL	[", 58617));
			this.Reset();
		}
	}
	internal ShapeAnnotation(PointPath points, Context context) : base(null)
	{
		if (points == null)
			throw new System.ArgumentNullException(ResourceStrings.DecodeString(@"l4'", 60788));
		// A path that already has clip bounds is copied point by point into a fresh PointPath
		// instead of being shared.
		if (points.ClipBounds != null)
		{
			this.points = new PointPath();
			this.points.AddRange(points.ToArray());
		}
		else
		{
			this.points = points;
		}
		this.points.PathChanged += new PathChangedHandler(this.OnPathChanged);
		this.Properties.Set(ResourceStrings.DecodeString(@"JL	[", 59122), this.points.Coordinates);
		this.Color = new RgbColor(0, 0, 0);
	}
	internal ShapeAnnotation(PdfDictionary2 properties, Context context) : base(properties, context)
	{
	}
	internal static void CopyProperties(PdfDictionary2 source, PdfDictionary2 target, Annotation sourcePage, Annotation targetPage)
	{
		string[] keys = new string[]
		{
			ResourceStrings.DecodeString(@"iJy""9jf", 58181),
			ResourceStrings.DecodeString(@"iJdv7jTz1", 62980),
			ResourceStrings.DecodeString(@"iJhE3{q", 62123),
			ResourceStrings.DecodeString("", 59441)
		};
		// Each listed key present in the source is copied as a clone; absent keys are skipped, so
		// the target keeps whatever it had for them.
		for (int i = 0; i < keys.Length; i++)
		{
			PdfObject value = source[keys[i]];
			if (value != null)
				target.Set(keys[i], value.Clone());
		}
		PdfDictionary2 stroke = source[ResourceStrings.DecodeString(@",dWB", 58750)] as PdfDictionary2;
		if (stroke != null)
		{
			target.Set(ResourceStrings.DecodeString(@",dWB", 58750), StrokeState.CloneProperties(stroke));
		}
		PdfArray layout = source[ResourceStrings.DecodeString(@",dcS?", 59450)] as PdfArray;
		if (layout != null)
		{
			System.Drawing.RectangleF bounds;
			// Without a source page, empty bounds are passed and the final flag is true.
			// targetPage must not be null, because its Bounds are read.
			if (sourcePage != null)
				bounds = sourcePage.Bounds;
			else
				bounds = new System.Drawing.RectangleF();
			target.Set(ResourceStrings.DecodeString(@",dcS?", 59450), LayoutHelper.ComputeLayout(layout, bounds, targetPage.Bounds, sourcePage == null));
		}
		PdfDictionary2 geometry = source[ResourceStrings.DecodeString(@",drUB0", 62423)] as PdfDictionary2;
		if (geometry != null)
		{
			target.Set(ResourceStrings.DecodeString(@",drUB0", 62423), GeometryCopier.CopyGeometry(geometry));
		}
	}
	void LoadStateInfo()
	{
		PdfDictionary2 properties = this.Properties[ResourceStrings.DecodeString(@"XbyP", 61497)] as PdfDictionary2;
		if (properties == null)
		{
			this.stateInfo = new StrokeState();
			this.Properties.Set(ResourceStrings.DecodeString(@"XbyP", 61497), this.stateInfo.GetProperties());
		}
		else
		{
			this.stateInfo = new StrokeState(properties);
		}
		// The handler is attached whether the state was loaded or newly created.
		this.stateInfo.Changed += new BorderChangedHandler(this.OnStateChanged);
	}
	void OnStateChanged(object sender)
	{
		this.Reset();
	}
	void OnPathChanged(object sender)
	{
		this.Reset();
	}
}
