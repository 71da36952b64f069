/*
 * Rectangular annotation placed by left, top, width and height, carrying a StreamParser marker
 * whose content is stored in its properties. Setting width, height or the label calls Reset, while
 * setting Left or Top does not. CreateFor either builds a copy with copied properties for another
 * page or binds this instance to the context and page. A marker is read lazily from existing
 * properties and stays null when the stored entry is not a stream.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

class RectangleAnnotation : DocumentElement
{
	StreamParser marker;

	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.Sound;
		}
	}
	public float Left
	{
		get
		{
			return this.X;
		}
		set
		{
			base.X = value;
		}
	}
	public float Top
	{
		get
		{
			return this.Y;
		}
		set
		{
			base.Y = value;
		}
	}
	public float Width8
	{
		get
		{
			return this.Width;
		}
		set
		{
			base.Width = value;
			this.Reset();
		}
	}
	public float Height7
	{
		get
		{
			return this.Height;
		}
		set
		{
			base.Height = value;
			this.Reset();
		}
	}
	public Phase2 Label
	{
		get
		{
			return AnnotationConverters.NameToPhase(this.Properties[ResourceStrings.DecodeString(@"U0kbK", 58819)] as PdfName);
		}
		set
		{
			this.Properties.Set(ResourceStrings.DecodeString(@"qIc.N", 61379), AnnotationConverters.PhaseToName(value));
			this.Reset();
		}
	}
	public StreamParser Marker
	{
		get
		{
			if (this.marker == null)
				this.LoadMarker();
			return this.marker;
		}
	}
	public RectangleAnnotation(StreamParser marker, float left, float top, float width, float height) : base(left, top, width, height, null)
	{
		// A null marker is rejected before any property is written.
		if (marker == null)
			throw new System.ArgumentNullException(ResourceStrings.DecodeString(@"d8'o", 57925));
		this.Properties.Set(ResourceStrings.DecodeString(@"lE8{D", 58150), new PdfName(ResourceStrings.DecodeString(@"r),/n", 57544)));
		this.marker = marker;
		this.Properties.Set(ResourceStrings.DecodeString(@"r),/n", 57544), this.marker.GetContent());
		// New instances get a default colour with components 0, 255, 0.
		this.Color = new RgbColor(0, 255, 0);
	}
	public RectangleAnnotation(StreamParser marker, System.Drawing.RectangleF bounds) : this(marker, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}
	internal RectangleAnnotation(PdfDictionary2 properties, Context context) : base(properties, context)
	{
	}
	internal override LayoutElement CreateFor(Context context, Annotation page)
	{
		if (this.Page != null)
		{
			PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
			PropertyCopier2.CopyProperties(this.Properties, properties);
			// The label entry is cloned, while the content entry below is passed on without a
			// Clone call.
			PdfObject label = this.Properties[ResourceStrings.DecodeString(@"Er^I\", 61388)];
			if (label != null)
			{
				properties.Set(ResourceStrings.DecodeString(@"Er^I\", 61388), label.Clone());
			}
			PdfObject content = this.Properties[ResourceStrings.DecodeString(@"jlb9e", 58072)];
			if (content != null)
			{
				properties.Set(ResourceStrings.DecodeString(@"jlb9e", 58072), content);
			}
			RectangleAnnotation copy = new RectangleAnnotation(properties, context);
			copy.AttachToPage(this.Page, false);
			copy.AttachToPage(page, true);
			return copy;
		}
		// With no page yet, this instance itself is bound, and there is no point handling because
		// position is held in X, Y, Width and Height.
		this.Attach(context);
		this.AttachToPage(page, true);
		return this;
	}
	internal override void Attach(Context context)
	{
		this.Owner = context;
	}
	internal override void Reset()
	{
		this.Properties.Remove(ResourceStrings.DecodeString(@"$brGg", 59741));
	}
	void LoadMarker()
	{
		PdfStream stream = this.Properties[ResourceStrings.DecodeString(@"'[;v;", 60413)] as PdfStream;
		// If no stream is found, marker stays null, so Marker returns null and LoadMarker runs
		// again on the next access.
		if (stream != null)
		{
			this.marker = new StreamParser(stream);
		}
	}
}
