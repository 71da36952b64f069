/*
 * An ellipse shape whose geometry, transform and color live in a Pen2 instance, while stroke
 * settings (line width, cap, join, miter limit, dash pattern, opacity) are kept in fields.
 * WriteFill and WriteStroke delegate to the pen. WriteChanges compares this shape's settings with
 * a previous shape and writes an operator only for each setting that differs. It then writes the
 * geometry as a diff when the previous shape is also an ellipse.
 */
using System;
using System.IO;

namespace Bytescout.PDF
{
	internal class EllipseShape
		: ShapeBase2
	{
		private Pen2 pen;
		private float appliedLineWidth;
		private float miterLimit;
		private float lineWidth;
		private LineCapStyle lineCap;
		private LineJoinStyle lineJoin;
		private DashPattern dashPattern;
		private float opacity;

		public ColorModel StrokeColor
		{
			get
			{
				return this.pen.Color;
			}
			set
			{
				// A null color throws NullReferenceException before it reaches the pen.
				if (value == null)
				{
					throw new System.NullReferenceException();
				}
				this.pen.Color = value;
			}
		}

		public PdfCanvas Center
		{
			get
			{
				return this.pen.Stroke;
			}
		}

		public AffineTransform Transform
		{
			get
			{
				return pen.Kind2;
			}
			set
			{
				pen.Kind2 = value;
			}
		}

		public float Left
		{
			get
			{
				return pen.ScaleX;
			}
		}

		public float Top
		{
			get
			{
				return pen.ScaleY;
			}
		}

		public float Width
		{
			get
			{
				return pen.OffsetX;
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				pen.OffsetX = value;
			}
		}

		public float Height
		{
			get
			{
				return pen.OffsetY;
			}
			set
			{
				if (value <= 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				pen.OffsetY = value;
			}
		}

		public override float LineWidth
		{
			get
			{
				return this.lineWidth;
			}
			set
			{
				// Zero is accepted; only negative widths throw.
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				this.lineWidth = value;
			}
		}

		public override float MiterLimit
		{
			get
			{
				return this.miterLimit;
			}
			set
			{
				// Setting the current value returns before the range check, which allows 0 to 11.5
				// inclusive.
				if (this.miterLimit == value)
				{
					return;
				}
				if (value < 0 || value > 11.5f)
				{
					throw new MiterLimitException();
				}
				this.miterLimit = value;
			}
		}

		public override float Opacity
		{
			get
			{
				// Opacity is stored as a fraction and exposed as a percentage: setting 50 stores
				// 0.5, and the getter returns 0.5 * 100 = 50.
				return this.opacity * 100;
			}
			set
			{
				if (value < 0 || value > 100)
				{
					throw new OpacityRangeException();
				}
				this.opacity = value / 100;
			}
		}

		public override DashPattern Fill
		{
			get
			{
				return this.dashPattern;
			}
			set
			{
				if (value == null)
				{
					throw new System.NullReferenceException();
				}
				this.dashPattern = value;
			}
		}

		public override LineCapStyle LineCap
		{
			get
			{
				return this.lineCap;
			}
			set
			{
				this.lineCap = value;
			}
		}

		public override LineJoinStyle LineJoin
		{
			get
			{
				return this.lineJoin;
			}
			set
			{
				this.lineJoin = value;
			}
		}

		internal float[] AffineMatrix
		{
			get
			{
				return this.pen.Matrix;
			}
			set
			{
				// The matrix must have exactly six entries, the size of a PDF affine matrix; any
				// other length throws LoadException.
				if (value.Length != 6)
				{
					throw new LoadException();
				}
				this.pen.Matrix = value;
			}
		}

		/// <summary>
		/// Constructs new object
		/// </summary>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		public EllipseShape(float width, float height)
		{
			// Zero width or height is allowed here, although the Width and Height setters reject
			// zero.
			if (width < 0)
			{
				throw new System.ArgumentOutOfRangeException("width < 0");
			}
			if (height < 0)
			{
				throw new System.ArgumentOutOfRangeException("height < 0");
			}
			this.pen = new Pen2(width, height);
			this.appliedLineWidth = 1.0f;
			this.lineCap = LineCapStyle.Butt;
			this.lineJoin = LineJoinStyle.Miter;
			this.dashPattern = new DashPattern();
			this.opacity = 1.0f;
			this.miterLimit = 10;
		}

		public override object Duplicate()
		{
			// MemberwiseClone copies the fields, and the pen is then cloned so the copy's geometry
			// and transform can change on their own; the dash pattern reference is still shared
			// with the original.
			EllipseShape g = this.MemberwiseClone() as EllipseShape;
			g.pen = pen.Clone() as Pen2;
			return g;
		}

		internal override void WriteFill(MemoryStream stream, FileOptions options)
		{
			this.pen.WriteNormal(stream, options);
		}

		internal override void WriteStroke(MemoryStream stream, FileOptions options)
		{
			this.pen.WriteAlternate(stream, options);
		}

		internal override void WriteChanges(ShapeBase2 prev, MemoryStream stream, FileOptions options)
		{
			// Each setting of this shape is compared with prev, and where the two differ, the
			// operator carrying prev's value is written to the stream.
			if (!this.dashPattern.Equals(prev.Fill))
				new DashPattern2(prev.Fill).DecodeFromStream(stream);
			if (!this.lineCap.Equals(prev.LineCap))
			{
				new LineCap2(prev.LineCap).DecodeFromStream(stream);
			}
			if (!this.lineJoin.Equals(prev.LineJoin))
			{
				new LineJoin2(prev.LineJoin).DecodeFromStream(stream);
			}
			if (!this.miterLimit.Equals(prev.MiterLimit))
			{
				new MiterLimit(prev.MiterLimit).DecodeFromStream(stream);
			}
			// prev.Opacity is a percentage, so it is divided by 100 before comparing with the
			// stored fraction. For example, prev at 40 gives 0.4, which differs from this shape's
			// 1.0. An ExtGState dictionary holding 0.4 is then resolved through options into a
			// resource name, and that name is written.
			if (!this.opacity.Equals(prev.Opacity / 100))
			{
				PdfDictionary2 dictionary = new PdfDictionary2();
				dictionary.Set(ResourceStrings.DecodeString("", 61031), new PdfNumber(prev.Opacity / 100));
				new GraphicsStateName(options.Resolve(ResourceKind.ExtGState, dictionary)).DecodeFromStream(stream);
			}
			if (!this.lineWidth.Equals(prev.LineWidth))
			{
				new LineWidth(prev.LineWidth).DecodeFromStream(stream);
			}
			// Two ellipses write only the pen difference; any other shape type writes prev's full
			// fill.
			if (prev is EllipseShape)
			{
				this.pen.WriteNormalDiff((prev as EllipseShape).pen, stream, options);
			}
			else
				prev.WriteFill(stream, options);
		}
	}
}
