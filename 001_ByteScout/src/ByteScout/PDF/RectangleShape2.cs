/*
 * A rectangle shape whose size, position and transform live in a MatrixCurveKind, with stroke
 * settings kept in fields. WriteFill and WriteStroke delegate to the curve. WriteChanges writes
 * only the settings in which prev differs, then the geometry: a diff from prev's curve when prev
 * is also a rectangle, or prev's full fill otherwise.
 */
using System;
using System.IO;

namespace Bytescout.PDF
{
	internal class RectangleShape2
		: ShapeBase2
	{
		private MatrixCurveKind curve;
		private float appliedLineWidth;
		private float lineWidth;
		private float miterLimit;
		private LineCapStyle lineCap;
		private LineJoinStyle lineJoin;
		private DashPattern dashPattern;
		private float opacity;

		public PdfCanvas Position
		{
			get
			{
				return this.curve.PathData2;
			}
		}

		public AffineTransform Transform
		{
			get
			{
				return curve.Kind2;
			}
			set
			{
				curve.Kind2 = value;
			}
		}

		public float Left
		{
			get
			{
				return curve.ScaleX;
			}
		}

		public float Top
		{
			get
			{
				return curve.ScaleY;
			}
		}

		public float Width
		{
			get
			{
				return curve.OffsetX;
			}
			set
			{
				// Zero is allowed; a negative width throws ArgumentException.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				curve.OffsetX = value;
			}
		}

		public float Height
		{
			get
			{
				return curve.OffsetY;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				curve.OffsetY = value;
			}
		}

		public override float LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				// A line width of zero is accepted; a negative one throws.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				lineWidth = value;
			}
		}

		public override float MiterLimit
		{
			get
			{
				return miterLimit;
			}
			set
			{
				// An equal value returns before the check that limits the value to 0 through 11.5.
				if (miterLimit == value)
				{
					return;
				}
				if (value < 0 || value > 11.5f)
				{
					throw new MiterLimitException();
				}
				miterLimit = value;
			}
		}

		public override float Opacity
		{
			get
			{
				// Stored as a fraction and exposed in percent: setting 20 stores 0.2.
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
				return this.curve.Matrix;
			}
			set
			{
				// Only a six-element array is accepted; other lengths throw LoadException.
				if (value.Length != 6)
				{
					throw new LoadException();
				}
				this.curve.Matrix = value;
			}
		}

		/// <summary>
		/// Constructs new object
		/// </summary>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		public RectangleShape2(float width, float height)
		{
			// Negative sizes throw and zero is accepted; the defaults are butt caps, miter joins,
			// full opacity and a miter limit of 10.
			if (width < 0)
			{
				throw new System.ArgumentOutOfRangeException("wwidth < 0");
			}
			if (height < 0)
			{
				throw new System.ArgumentOutOfRangeException("height < 0");
			}
			this.curve = new MatrixCurveKind(width, height);
			this.appliedLineWidth = 1.0f;
			this.lineCap = LineCapStyle.Butt;
			this.lineJoin = LineJoinStyle.Miter;
			this.dashPattern = new DashPattern();
			this.opacity = 1.0f;
			this.miterLimit = 10;
		}

		public override object Duplicate()
		{
			// The curve is cloned so copies do not share geometry or transform; the dash pattern
			// stays shared.
			RectangleShape2 g = this.MemberwiseClone() as RectangleShape2;
			g.curve = curve.Clone() as MatrixCurveKind;
			return g;
		}

		internal override void WriteFill(MemoryStream stream, FileOptions options)
		{
			this.curve.WriteNormal(stream, options);
		}

		internal override void WriteStroke(MemoryStream stream, FileOptions options)
		{
			this.curve.WriteAlternate(stream, options);
		}

		internal override void WriteChanges(ShapeBase2 prev, MemoryStream stream, FileOptions options)
		{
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
			// Dividing prev.Opacity by 100 turns prev's percentage back into a fraction before
			// comparing. Prev at 60 gives 0.6, and if this shape holds 1.0, an ExtGState
			// dictionary with 0.6 is resolved into a resource name and written.
			if (!this.opacity.Equals(prev.Opacity / 100))
			{
				PdfDictionary2 dictionary = new PdfDictionary2();
				dictionary.Set(ResourceStrings.DecodeString("", 61405), new PdfNumber(prev.Opacity / 100));
				new GraphicsStateName(options.Resolve(ResourceKind.ExtGState, dictionary)).DecodeFromStream(stream);
			}
			if (!this.lineWidth.Equals(prev.LineWidth))
			{
				new LineWidth(prev.LineWidth).DecodeFromStream(stream);
			}
			// The curve diff is used only when prev is a rectangle; otherwise prev's whole fill is
			// written.
			if (prev is RectangleShape2)
			{
				this.curve.WriteNormalDiff((prev as RectangleShape2).curve, stream, options);
			}
			else
				prev.WriteFill(stream, options);
		}
	}
}
