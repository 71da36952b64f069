/*
 * Models a freeform drawing element whose geometry is a collection of point paths stored under
 * "Data" in its property dictionary, with stroke settings kept under "Shading". When the element
 * is loaded from a dictionary, Paths and Geometry are built lazily from those entries; the public
 * constructor builds both at once. A change event from either one calls Reset, which drops the
 * "BackgroundColor" entry. CreateFor either clones the element for an annotation, recomputing each
 * stored path through LayoutHelper, or adopts the annotation itself by re-adding every path's
 * points under new clip bounds.
 */
using System;
using System.Drawing;

internal class FreeformShape : DocumentElement {

	private StrokeState geometry;

	private ShapeCollection paths;

	public override ElementKind2 Appearance {
		get {
			return ElementKind2.pdfPath;
		}
	}

	public ShapeCollection Paths {
		get {
			// Built on first access and cached, so later reads share one collection and one event
			// subscription.
			if (paths == null) {
				PdfArray data = (base.Properties["Data"] as PdfArray);

				// A missing Data array is created and stored, so the collection always writes back
				// into this element's dictionary.
				if (data == null) {
					data = new PdfArray();
					base.Properties.Set("Data", data);
				}

				paths = new ShapeCollection(data, base.Page);
				paths.Changed += new ShapeChangedHandler(OnPathsChanged);
			}

			return paths;
		}
	}

	public StrokeState Geometry {
		get {
			if (geometry == null) {
				CreateGeometry();
			}

			return geometry;
		}
	}

	public FreeformShape(ShapeCollection source) : base(null) {
		if (source == null) {
			throw new ArgumentNullException();
		}

		// A transformed source is rebuilt from each path's raw point array instead of being
		// shared.
		if (source.Transform != null) {
			int index;

			paths = new ShapeCollection();
			for (index = 0; index < source.Count; index++) {
				paths.Add(new PointPath(source[index].ToArray()));
			}
		} else {
			paths = source;
		}

		paths.Changed += new ShapeChangedHandler(OnPathsChanged);
		Properties.Set("BackgroundColor", new PdfName("DeviceRGB"));
		Properties.Set("FillColor", paths.Bounds);
		geometry = new StrokeState();
		Properties.Set("Shading", geometry.GetProperties());
		Color = new RgbColor(0, 0, 0);
	}

	internal FreeformShape(PdfDictionary2 dictionary, Context context) : base(dictionary, context) {
	}

	internal override LayoutElement CreateFor(Context context, Annotation annotation) {
		if (Page != null) {
			FreeformShape shape;
			PdfDictionary2 properties;
			PdfDictionary2 shading;
			PdfArray data;
			PdfArray layout;
			int index;

			// With a page present, the result is a new element on copied properties, and the
			// original is left unchanged.
			properties = PropertyCopier.ExtractProperties(Properties);
			PropertyCopier2.CopyProperties(Properties, properties);
			if ((shading = (Properties["Shading"] as PdfDictionary2)) != null) {
				properties.Set("Shading", StrokeState.CloneProperties(shading));
			}
			if ((data = (Properties["Data"] as PdfArray)) != null) {
				layout = new PdfArray();
				for (index = 0; index < data.Count; index++) {
					// Entries that are not arrays are skipped, so the layout array can be shorter
					// than Data.
					if (data[index] as PdfArray != null) {
						layout.Add(LayoutHelper.ComputeLayout(data[index] as PdfArray,
						 Page == null ? default(RectangleF) : Page.Bounds,
						 annotation.Bounds, Page == null));
					}
				}
				properties.Set("Data", layout);
			}
			shape = new FreeformShape(properties, context);
			// The clone is attached to the page first, then to the annotation with the true flag.
			shape.AttachToPage(Page, false);
			shape.AttachToPage(annotation, true);
			return shape;
		} else {
			ShapeCollection collection = Paths;

			Attach(context);
			AttachToPage(annotation, true);

			// Each path's points are taken out and then added again after ClipBounds is set, so
			// every point goes in under the annotation's bounds.
			for (int index = 0; index < collection.Count; index++) {
				PointF[] points = collection[index].ToArray();
				collection[index].Clear();
				collection[index].ClipBounds = annotation;
				collection[index].AddRange(points);
			}

			// Transform is set only after all the paths have been refilled.
			collection.Transform = annotation;

			return this;
		}
	}

	internal override void Attach(Context context) {
		Owner = context;
	}

	internal override void Reset() {
		Properties.Remove("BackgroundColor");
	}

	void CreateGeometry() {
		PdfDictionary2 shading;
		shading = (base.Properties["Shading"] as PdfDictionary2);

		// An existing Shading dictionary is reused; otherwise a default one is created and stored.
		if (shading != null) {
			geometry = new StrokeState(shading);
		} else {
			geometry = new StrokeState();
			Properties.Set("Shading", geometry.GetProperties());
		}

		geometry.Changed += new BorderChangedHandler(OnGeometryChanged);
	}

	void OnGeometryChanged(object sender) {
		Reset();
	}

	void OnPathsChanged(object sender) {
		Reset();
	}
}
