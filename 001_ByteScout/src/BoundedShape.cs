/*
 * Base class for shapes whose position and size are the element's own X, Y, Width and Height, and
 * whose other settings are entries in the Properties dictionary. Setters that change size, color
 * or padding call Reset, which each subclass here implements by removing one dictionary entry. The
 * border and fill state objects are created only on first read. Each one either wraps an existing
 * dictionary or creates and stores a new one, then subscribes to its Changed event so that later
 * edits also trigger Reset. Subclasses call the static CopyProperties from CreateFor to carry
 * these entries over to a copy.
 */
using System.Drawing;
using System.Runtime.InteropServices;

internal abstract class BoundedShape : DocumentElement
{
	/// <summary>
	/// Cached border state, built by CreateBorderStyle the first time Label is read; null until
	/// then.
	/// </summary>
	private StrokeState borderStyle;
	/// <summary>
	/// Cached fill state, built by CreateAppearance the first time Marker is read.
	/// </summary>
	private ScaleState appearance;

	#region Public Properties
	public float Left
	{
		get { return this.X; }
		set { this.X = value; }
	}

	public float Top
	{
		get { return this.Y; }
		set { this.Y = value; }
	}

	/// <summary>
	/// Unlike Left and Top, a size change calls Reset, because the stored appearance depends on the
	/// dimensions.
	/// </summary>
	public float Width9
	{
		get { return this.Width; }
		set
		{
			this.Width = value;
			this.Reset();
		}
	}

	public float Height8
	{
		get { return this.Height; }
		set
		{
			this.Height = value;
			this.Reset();
		}
	}

	/// <summary>
	/// Returns null when the color entry is absent. Assigning null removes the entry instead of
	/// storing an empty array, and both branches of the setter end with Reset.
	/// </summary>
	public ColorModel Outline
	{
		get
		{
			if (Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 57925)] == null)
				return null;
			return AnnotationConverters.ColorComponentsToColor(Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 57925)] as PdfArray);
		}
		set
		{
			if (value != null)
			{
				Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 61025), AnnotationConverters.ColorToComponents(value));
			}
			else
			{
				Properties.Remove(ResourceStrings.DecodeString(@"ZXing.QrCode", 61025));
			}

			Reset();
		}
	}
	#endregion

	#region Public Properties (Appearance)
	/// <summary>
	/// Lazily created, so reading it on a shape loaded without this entry adds a default dictionary
	/// to Properties as a side effect.
	/// </summary>
	public StrokeState Label
	{
		get
		{
			if (borderStyle == null)
				CreateBorderStyle();
			return borderStyle;
		}
	}

	public ScaleState Marker
	{
		get
		{
			if (appearance == null)
				CreateAppearance();
			return appearance;
		}
	}
	#endregion

	#region Public Properties (Parameters)
	/// <summary>
	/// Stored as four numbers [left, bottom, right, top], each measured inward from the shape's
	/// edges. For a 100x50 shape, the value (10, 5, 80, 30) is stored as [10, 45, 10, 35]. The
	/// getter turns this back into y = 50 - 45 = 5, width = 100 - 10 - 10 = 80 and height = 35 - 5
	/// = 30.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public System.Drawing.RectangleF Padding
	{
		get
		{
			var array = Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 63457)] as PdfArray;
			if (array != null)
			{
				// A short array or a non-number element throws, and the empty catch sends it to
				// the full-area default below.
				try
				{
					var left = (float)((PdfNumber)array[0]).GetValue();
					var bottom = (float)((PdfNumber)array[1]).GetValue();
					var right = (float)((PdfNumber)array[2]).GetValue();
					var top = (float)((PdfNumber)array[3]).GetValue();

					var rect = new System.Drawing.RectangleF(left, this.Height8 - bottom, this.Width9 - right - left, top - (this.Height8 - bottom));
					return rect;
				}
				catch
				{
				}
			}

			// With no usable entry, the whole shape area at the origin is returned.
			return new RectangleF(0, 0, this.Width9, this.Height8);
		}
		set
		{
			var array = new PdfArray();
			array.Add(new PdfNumber(value.Left));
			array.Add(new PdfNumber(this.Height8 - value.Top));
			array.Add(new PdfNumber(this.Width9 - (value.Left + value.Width)));
			array.Add(new PdfNumber(value.Bottom));

			Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 59002), array);

			Reset();
		}
	}
	#endregion

	#region Constructor
	/// <summary>
	/// Shapes created in code default to a blue color. Shapes loaded from a dictionary keep
	/// whatever color it already holds.
	/// </summary>
	internal BoundedShape(float left, float top, float width, float height, Context document) : base(left, top, width, height, document)
	{
		Color = new RgbColor(0, 0, 255);
	}

	internal BoundedShape(PdfDictionary2 objDict, Context document)
	: base(objDict, document)
	{
	}
	#endregion

	/// <summary>
	/// Clones three fixed entries, each only when present; missing ones are left out of the copy.
	/// The nested dictionary is copied through StrokeState.CloneProperties instead of a plain
	/// Clone.
	/// </summary>
	internal static void CopyProperties(PdfDictionary2 objDict, PdfDictionary2 copyObjDict)
	{
		var objKeys = new string[] { ResourceStrings.DecodeString(@"ZXing.QrCode", 57610), ResourceStrings.DecodeString(@"ZXing.QrCode", 62846), ResourceStrings.DecodeString(@"ZXing.QrCode", 61753) };
		for (int i = 0; i < objKeys.Length; i++)
		{
			PdfObject item = objDict[objKeys[i]];
			if (item != null)
			{
				copyObjDict.Set(objKeys[i], item.Clone());
			}
		}

		var copyAP = objDict[ResourceStrings.DecodeString(@"ZXing.QrCode", 62399)] as PdfDictionary2;
		if (copyAP != null)
		{
			copyObjDict.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 62399), StrokeState.CloneProperties(copyAP));
		}
	}

	/// <summary>
	/// If no dictionary is stored yet, a default StrokeState is created and its dictionary is
	/// written back so later reads find it. This runs only while borderStyle is null, so the
	/// handler is attached once per cached instance.
	/// </summary>
	private void CreateBorderStyle()
	{
		var borderStyleObj = Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 63339)] as PdfDictionary2;
		if (borderStyleObj == null)
		{
			borderStyle = new StrokeState();
			Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 63339), borderStyle.GetProperties());
		}
		else
		{
			borderStyle = new StrokeState(borderStyleObj);
		}

		borderStyle.Changed += new BorderChangedHandler(borderStyle_Property_Change);
	}

	/// <summary>
	/// Follows the same create-or-wrap pattern as CreateBorderStyle, but for the fill state under
	/// its own key.
	/// </summary>
	private void CreateAppearance()
	{
		var appearanceObj = Properties[ResourceStrings.DecodeString(@"ZXing.QrCode", 60583)] as PdfDictionary2;
		if (appearanceObj == null)
		{
			appearance = new ScaleState();
			Properties.Set(ResourceStrings.DecodeString(@"ZXing.QrCode", 60583), appearance.GetProperties());
		}
		else
		{
			appearance = new ScaleState(appearanceObj);
		}

		appearance.Changed += new FillChangedHandler(appearance_Property_Change);
	}

	/// <summary>
	/// Any edit to the fill or border state invalidates the stored appearance, just as a direct
	/// property set does.
	/// </summary>
	private void appearance_Property_Change(object sender)
	{
		Reset();
	}

	private void borderStyle_Property_Change(object sender)
	{
		Reset();
	}
}
