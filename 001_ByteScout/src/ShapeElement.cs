/// <summary>
/// Layout element drawn from one of two sources: a LabelPlacement held as brush or an ActionBase
/// held as pen. Each setter stores the serialized form in Properties and clears the other source,
/// so after any setter call at most one of them is set. The public constructors reject null and
/// write a fixed name entry. The internal constructor reloads both sources from an existing
/// dictionary. CreateFor either reuses this element when it has no Page, or builds a copy bound to
/// the new context and annotation.
/// </summary>
internal class ShapeElement : LayoutElement
{
	private LabelPlacement brush;

	private ActionBase pen;

	public override ElementKind2 Appearance => ElementKind2.Shape;

	public float X2
	{
		get
		{
			return X;
		}
		set
		{
			X = value;
		}
	}

	public float Y2
	{
		get
		{
			return Y;
		}
		set
		{
			Y = value;
		}
	}

	public float Width3
	{
		get
		{
			return Width;
		}
		set
		{
			Width = value;
		}
	}

	public float Height2
	{
		get
		{
			return Height;
		}
		set
		{
			Height = value;
		}
	}

	public ColorModel Background
	{
		get
		{
			// A missing entry returns null. A present entry that is not an array reaches the
			// converter as null.
			if (Properties[ResourceStrings.DecodeString("", 61364)] == null)
			{
				return null;
			}
			return AnnotationConverters.ColorComponentsToColor(Properties[ResourceStrings.DecodeString("", 61364)] as PdfArray);
		}
		set
		{
			if (value == null)
			{
				Properties.Remove(ResourceStrings.DecodeString("", 63670));
			}
			else
			{
				Properties.Set(ResourceStrings.DecodeString("", 63670), AnnotationConverters.ColorToComponents(value));
			}
		}
	}

	public LabelPlacement Brush
	{
		get
		{
			return brush;
		}
		set
		{
			SetBrush(value);
		}
	}

	public ActionBase Pen
	{
		get
		{
			return pen;
		}
		set
		{
			SetPen(value);
		}
	}

	public BlendMode2 BlendMode
	{
		get
		{
			return AnnotationConverters.NameToTarget(Properties[ResourceStrings.DecodeString("", 61459)] as PdfName);
		}
		set
		{
			Properties.Set(ResourceStrings.DecodeString("", 60231), AnnotationConverters.TargetToName(value));
		}
	}

	public ShapeElement(LabelPlacement placement, float x, float y, float width, float height)
		: base(x, y, width, height, null)
	{
		// The name entry is written first, then Brush, whose setter also clears any pen. A null
		// argument throws only after the base constructor has run.
		if (placement != null)
		{
			Properties.Set(ResourceStrings.DecodeString("", 59637), new PdfName(ResourceStrings.DecodeString("", 57748)));
			Brush = placement;
			return;
		}
		throw new global::System.ArgumentNullException(ResourceStrings.DecodeString("", 58469));
	}

	public ShapeElement(ActionBase action, float x, float y, float width, float height)
		: base(x, y, width, height, null)
	{
		if (action != null)
		{
			Properties.Set(ResourceStrings.DecodeString("", 62657), new PdfName(ResourceStrings.DecodeString("", 62609)));
			Pen = action;
			return;
		}
		throw new global::System.ArgumentNullException(ResourceStrings.DecodeString("", 62971));
	}

	public ShapeElement(LabelPlacement placement, global::System.Drawing.RectangleF bounds)
		: this(placement, bounds.X, bounds.Y, bounds.Width, bounds.Height)
	{
	}

	public ShapeElement(ActionBase action, global::System.Drawing.RectangleF bounds)
		: this(action, bounds.X, bounds.Y, bounds.Width, bounds.Height)
	{
	}

	internal ShapeElement(PdfDictionary2 properties, Context owner)
		: base(properties, owner)
	{
		// The two loaders don't clear each other, so a dictionary holding both entries yields both
		// a brush and a pen, which the setters never produce.
		LoadBrush();
		LoadPen();
	}

	internal override LayoutElement CreateFor(Context context, Annotation annotation)
	{
		Annotation page = Page;
		ShapeElement element;
		// With no Page yet, this element itself is attached to the context and annotation and
		// returned, with no copy made.
		if (page != null)
		{
			PdfDictionary2 copy = PropertyCopier.ExtractProperties(Properties);
			PdfObject value = Properties[ResourceStrings.DecodeString("", 63736)];
			if (value != null)
			{
				copy.Set(ResourceStrings.DecodeString("", 63736), value.Clone());
			}
			PdfArray rectangle = Properties[ResourceStrings.DecodeString("", 57424)] as PdfArray;
			if (rectangle != null)
			{
				// Inside this branch Page is non-null, so the old page bounds are always used and
				// the last argument is always false. The rectangle is recomputed from those bounds
				// and the target annotation's bounds.
				copy.Set(ResourceStrings.DecodeString("", 57424), LayoutHelper.ComputeLayout(rectangle, (Page != null) ? Page.Bounds : default(global::System.Drawing.RectangleF), annotation.Bounds, Page == null));
			}
			value = Properties[ResourceStrings.DecodeString("", 60198)];
			if (value != null)
			{
				copy.Set(ResourceStrings.DecodeString("", 60198), value.Clone());
			}
			// The new element reloads brush and pen from the copied dictionary. The assignments
			// below then reset them through the setters. If both were set, assigning Pen after
			// Brush clears the brush on the copy.
			element = new ShapeElement(copy, context);
			if (brush != null)
			{
				element.Brush = Brush;
			}
			if (pen != null)
			{
				// SetPen binds the pen to the new element's Owner rather than this one's.
				element.Pen = pen;
			}
		}
		else
		{
			Attach(context);
			AttachToPage(annotation, true);
			return this;
		}
		// The copy is attached first to the original page with false, then to the target
		// annotation with true.
		element.AttachToPage(Page, false);
		element.AttachToPage(annotation, true);
		return element;
	}

	internal override void Attach(Context context)
	{
		// Owner is set before propagation. Only the pen is handed the new context.
		Owner = context;
		if (pen != null)
		{
			pen.Propagate(context);
		}
	}

	internal override void Reset()
	{
	}

	private void SetBrush(LabelPlacement value)
	{
		if (value == null)
		{
			brush = null;
			Properties.Remove(ResourceStrings.DecodeString("", 62107));
			return;
		}
		else
		{
			brush = value;
			Properties.Set(ResourceStrings.DecodeString("", 62107), brush.GetCommands());
		}
		// Pen = null runs SetPen's null branch, which returns without touching Brush, so the
		// mutual clearing stops after one step.
		Pen = null;
	}

	private void SetPen(ActionBase value)
	{
		if (value == null)
		{
			pen = null;
			Properties.Remove(ResourceStrings.DecodeString("", 58662));
			return;
		}
		// The field keeps the result of Bind for the current Owner, not value itself, so the Pen
		// getter returns that bound object.
		pen = value.Bind(Owner);
		Properties.Set(ResourceStrings.DecodeString("", 58662), pen.GetConfig());
		Brush = null;
	}

	private void LoadBrush()
	{
		PdfObject value = Properties[ResourceStrings.DecodeString("", 62623)];
		if (value != null)
		{
			brush = new LabelPlacement(value, Owner);
		}
	}

	private void LoadPen()
	{
		// A non-dictionary entry is ignored but kept in Properties.
		if (!(Properties[ResourceStrings.DecodeString("", 58564)] is PdfDictionary2 penProperties))
		{
			return;
		}
		try
		{
			pen = ActionBase.Create(penProperties, Owner);
		}
		catch (LoadException)
		{
			// An entry that fails with LoadException is removed, so pen stays null and the bad
			// entry is not written out again.
			Properties.Remove(ResourceStrings.DecodeString("", 58564));
		}
	}
}
