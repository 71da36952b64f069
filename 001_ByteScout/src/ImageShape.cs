/*
 * Represents an element that refers to an embedded file source, kept as a DocumentStore whose PDF
 * object sits under "Parent". The path and stream constructors wrap an ImageSource through
 * SetSource, while the dictionary constructor leaves Image to be rebuilt lazily from Parent.
 * Setting the size or the "F" sizing name calls Reset, which removes "TextMatrix". The save
 * methods write the decoded content of one entry of the store's Files. CreateFor follows the same
 * clone-or-adopt pattern as the other elements and also copies Position and Shift.
 */
using System.Drawing;
using System.IO;

internal class ImageShape : DocumentElement {

	private DocumentStore store;

	public override ElementKind2 Appearance {
		get {
			return ElementKind2.text;
		}
	}

	/// <summary>
	/// The X and Y wrappers do not call Reset, unlike the width and height setters.
	/// </summary>
	public float X5 {
		get {
			return base.X;
		}
		set {
			base.X = value;
		}
	}

	public float Y5 {
		get {
			return base.Y;
		}
		set {
			base.Y = value;
		}
	}

	public float Width7 {
		get {
			return base.Width;
		}
		set {
			base.Width = value;
			Reset();
		}
	}

	public float Height6 {
		get {
			return base.Height;
		}
		set {
			base.Height = value;
			Reset();
		}
	}

	public Sizing Brush {
		get {
			return AnnotationConverters.NameToSizing(base.Properties["F"] as PdfName);
		}
		set {
			base.Properties.Set("F", AnnotationConverters.SizingToName(value));
			Reset();
		}
	}

	public string Description {
		get {
			DocumentStore image;

			// When no Parent entry exists, the description is an empty string.
			if ((image = Image) != null) {
				return image.Name;
			}

			return "";
		}
	}

	internal DocumentStore Image {
		get {
			if (store == null) {
				PdfDictionary2 parent;

				// Returns null without caching, so a Parent added later is still found.
				if ((parent = (base.Properties["Parent"] as PdfDictionary2)) != null) {
					store = new DocumentStore(parent);
				} else {
					return null;
				}
			}

			return store;
		}
	}

	public ImageShape(string path, float x, float y, float width, float height)
		: base(x, y, width, height, null) {

		SetSource(new ImageSource(path));
		Color = new RgbColor(0, 0, 255);
	}

	public ImageShape(string path, RectangleF bounds) :
		this(path, bounds.Left, bounds.Top, bounds.Width, bounds.Height) {
	}

	public ImageShape(Stream stream, string name, float x, float y, float width, float height) :
		base(x, y, width, height, null) {

		SetSource(new ImageSource(stream, name));
		Color = new RgbColor(0, 0, 255);
	}

	public ImageShape(Stream stream, string name, RectangleF bounds) :
		this(stream, name, bounds.Left, bounds.Top, bounds.Width, bounds.Height) {
	}

	internal ImageShape(PdfDictionary2 dictionary, Context context) : base(dictionary, context) {
	}

	public void SaveToFile(string path) {
		// FileMode.Create replaces any existing file, and the file is created even when nothing
		// gets written to it.
		using (FileStream stream = new FileStream(path, FileMode.Create)) {
			WriteContent(stream);
		}
	}

	public void SaveTo(Stream output) {
		WriteContent(output);
	}

	internal override LayoutElement CreateFor(Context context, Annotation annotation) {
		if (Page != null) {
			ImageShape shape;
			PdfDictionary2 properties;
			PdfObject position;
			PdfObject shift;

			properties = PropertyCopier.ExtractProperties(Properties);
			PropertyCopier2.CopyProperties(Properties, properties);
			if ((position = Properties["Position"]) != null) {
				properties.Set("Position", position.Clone());
			}
			if ((shift = Properties["Shift"]) != null) {
				properties.Set("Shift", shift.Clone());
			}
			shape = new ImageShape(properties, context);
			shape.AttachToPage(Page, false);
			shape.AttachToPage(annotation, true);
			return shape;
		} else {
			Attach(context);
			AttachToPage(annotation, true);
		}

		return this;
	}

	internal override void Attach(Context context) {
		Owner = context;
	}

	internal override void Reset() {
		Properties.Remove("TextMatrix");
	}

	void WriteContent(Stream output) {
		PdfStream content;
		MemoryStream data;

		// Any exception, including a missing Image or Files entry, is caught, and output keeps
		// only what had been written so far.
		try {
			content = (PdfStream) Image.Files[ResourceStrings.DecodeString("FFFD/XXXX/YXXXX/YXXXX/YXXXXF/YXXXXX/YXXXX", 62692)];

			// The stream's filters are applied before its content is read.
			content.ApplyFilters();

			data = content.GetContentStream();

			data.Position = 0;

			data.WriteTo(output);
		} catch {
		}
	}

	void SetSource(DocumentStore source) {
		Properties.Set("Font", new PdfName(""));
		store = source;
		// The store's PDF object is what Image rebuilds from when the element is loaded again from
		// its dictionary.
		Properties.Set("Parent", store.ToPdfObject());
	}
}
