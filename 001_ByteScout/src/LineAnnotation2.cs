/*
 * Line shape annotation whose points come from ShapeAnnotation, and whose start and end
 * line-ending styles live in a lazily loaded options object backed by a property array. Setting
 * either style calls Reset, which removes one property entry. CreateFor clones the annotation when
 * it already has a page; otherwise it binds this instance to the given context and page.
 */
using System.Drawing;
using System.Collections.Generic;

class LineAnnotation2 : ShapeAnnotation
{
	LineEndingOptions ending;

	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.Line;
		}
	}
	public Bytescout.PDF.LineEndingStyle StartLineEnding
	{
		get
		{
			return this.Ending.StartStyle;
		}
		set
		{
			this.Ending.StartStyle = value;
			// Reset follows each style change so the entry it removes never outlives the new
			// setting.
			this.Reset();
		}
	}
	public Bytescout.PDF.LineEndingStyle EndLineEnding
	{
		get
		{
			return this.Ending.EndStyle;
		}
		set
		{
			this.Ending.EndStyle = value;
			this.Reset();
		}
	}
	internal LineEndingOptions Ending
	{
		get
		{
			// The options object is built once: an existing array is wrapped, otherwise new
			// options are created and their entries stored under the same key.
			if (this.ending == null)
			{
				PdfArray entries = this.Properties[ResourceStrings.DecodeString(@"+F,mK?", 57606)] as PdfArray;
				if (entries == null)
				{
					this.ending = new LineEndingOptions();
					this.Properties.Set(ResourceStrings.DecodeString(@"+F,mK?", 57606), this.ending.Entries);
				}
				else
				{
					this.ending = new LineEndingOptions(entries);
				}
			}
			return this.ending;
		}
	}
	public LineAnnotation2(PointPath points) : base(points, null)
	{
		this.Properties.Set(ResourceStrings.DecodeString(@"](5Un", 60205), new PdfName(ResourceStrings.DecodeString(@"z$d(=", 63270)));
	}
	internal LineAnnotation2(PdfDictionary2 properties, Context context) : base(properties, context)
	{
	}
	internal override LayoutElement CreateFor(Context context, Annotation page)
	{
		if (this.Page != null)
		{
			PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
			PropertyCopier2.CopyProperties(this.Properties, properties);
			ShapeAnnotation.CopyProperties(this.Properties, properties, this.Page, page);
			LineAnnotation2 copy = new LineAnnotation2(properties, context);
			copy.AttachToPage(this.Page, false);
			copy.AttachToPage(page, true);
			return copy;
		}
		// Points are copied out before Clear empties the path, then re-added after ClipBounds is
		// set to the target page.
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
		this.Properties.Remove(ResourceStrings.DecodeString(@"zVjw<", 58011));
	}
}
