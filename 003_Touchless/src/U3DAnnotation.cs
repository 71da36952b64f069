/*
 * Annotation that embeds a U3D stream taken from a U3DData object and exposes its placement
 * through the base class bounds. Further settings, such as visibility and a display rectangle, are
 * read from and written to the Properties dictionary, with defaults when an entry is absent.
 * CreateCopy either adopts an unattached annotation into the target document or builds a new
 * annotation from exported properties with cloned content.
 */
using System;
using Bytescout.PDF;
using System.Drawing;

/// <summary>
/// Represents U3D annotation.
/// </summary>
internal class U3DAnnotation : AnnotationBase
{
	/// <summary>
	/// The same U3DData whose stream the public constructor places into Properties; the
	/// dictionary-based constructor leaves it null.
	/// </summary>
	readonly U3DData data;

	#region Type : AnnotationType
	/// <summary>
	/// Gets the annotation type.
	/// </summary>
	/// <value>The U3D annotation type.</value>
	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.U3D;
		}
	}
	#endregion

	#region BoundsX : single
	/// <summary>
	/// BoundsX and BoundsY map onto the base Left and Bottom, and the width and height properties
	/// below map straight through.
	/// </summary>
	public float BoundsX { get { return Left; } set { Left = value; } }
	#endregion

	#region BoundsY : single
	public float BoundsY { get { return Bottom; } set { Bottom = value; } }
	#endregion

	#region BoundsWidth : single
	public float BoundsWidth { get { return Width; } set { Width = value; } }
	#endregion

	#region BoundsHeight : single
	public float BoundsHeight { get { return Height; } set { Height = value; } }
	#endregion

	#region Data : U3DData
	/// <summary>
	/// Gets the U3D data within this annotation.
	/// </summary>
	public U3DData Data { get { return data; } }
	#endregion

	#region IsVisible : bool
	internal bool IsVisible
	{
		get
		{
			// A missing or non-boolean entry counts as visible.
			PdfBoolean flag = Properties[StringTable.Get(278999)] as PdfBoolean;
			if (null == flag)
				return true;
			return flag.GetValue();
		}
		set
		{
			Properties.Set(StringTable.Get(278995), new PdfBoolean(value));
		}
	}
	#endregion

	#region DisplayRect : RectangleF
	internal RectangleF DisplayRect
	{
		get
		{
			// Without the array, a rectangle is derived from the bounds: width 100 and height 60
			// give (-50, -30, 50, 30).
			var arr = Properties[StringTable.Get(278831)] as PdfArray;
			if (null == arr)
				return new RectangleF(-BoundsWidth / 2f, -BoundsHeight / 2f, BoundsWidth / 2f, BoundsHeight / 2f);

			var vars = new float[4];
			for (int index = 0; index < 4; ++index)
			{
				// Elements that are not numbers leave their slot at 0.
				var num = arr[index] as PdfNumber;
				if (null == num)
					continue;
				vars[index] = (float)num.GetValue();
			}
			return new RectangleF(vars[0], vars[1], vars[2], vars[3]);
		}
		set
		{
			// Stored in the order left, top, right, bottom.
			var bbox = new PdfArray();
			bbox.Add(new PdfNumber(value.Left));
			bbox.Add(new PdfNumber(value.Top));
			bbox.Add(new PdfNumber(value.Right));
			bbox.Add(new PdfNumber(value.Bottom));
			Properties.Set(StringTable.Get(278827), bbox);
		}
	}
	#endregion

	/// <summary>
	/// Creates a new instance of U3D annotation.
	/// </summary>
	public U3DAnnotation(U3DData data, float x, float y, float width, float height)
		: base(x, y, width, height, (PdfDocument3)null)
	{
		// Checked before any property is set here, so null data leaves Properties as the base
		// constructor left it.
		if (null == data)
			throw new ArgumentNullException(StringTable.Get(278823));
		Properties.Set(StringTable.Get(278844), new PdfName(StringTable.Get(278836)));
		this.data = data;
		// Properties references the stream object returned by GetStream, which is shared with
		// data.
		Properties.Set(StringTable.Get(278839), this.data.GetStream());
	}

	/// <summary>
	/// Creates a new instance of U3D annotation.
	/// </summary>
	/// <param name="data">The u3D object.</param>
	/// <param name="bounds">The bounds of u3D annotation.</param>
	public U3DAnnotation(U3DData data, RectangleF bounds)
		: this(data, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	/// <summary>
	/// Wraps an existing dictionary; Data stays null for annotations built this way.
	/// </summary>
	internal U3DAnnotation(PdfDictionary2 dict, PdfDocument3 document)
		: base(dict, document)
	{
	}

	internal override AnnotationBase CreateCopy(PdfDocument3 document, Page page)
	{
		// An annotation not yet on a page is moved into the target document and page instead of
		// being copied, and this same object is returned.
		if (null == Page)
		{
			SetDocument(document);
			AttachPage(page, true);
			return this;
		}

		// For an annotation already on a page, the exported properties form the new dictionary,
		// the content is cloned through U3DData.CloneValue, and four more entries are cloned when
		// present.
		PdfDictionary2 dict = AnnotationSerializer.ExportProperties(Properties);
		PdfObject content = Properties[StringTable.Get(278835)];
		if (null != content)
			dict.Set(StringTable.Get(278835), U3DData.CloneValue(content));

		string[] keys = new string[] { StringTable.Get(278799), StringTable.Get(278795), StringTable.Get(278791), StringTable.Get(278787) };
		for (int i = 0; i < keys.Length; i++)
		{
			PdfObject value = Properties[keys[i]];
			if (null != value)
				dict.Set(keys[i], value.Clone());
		}

		var a = new U3DAnnotation(dict, document);
		a.AttachPage(Page, false);
		a.AttachPage(page, true);
		return a;
	}

	internal override void SetDocument(PdfDocument3 document)
	{
		// Only the Document reference changes; nothing in Properties is rewritten.
		Document = document;
	}

	internal override void UpdateAppearance()
	{
	}
}
