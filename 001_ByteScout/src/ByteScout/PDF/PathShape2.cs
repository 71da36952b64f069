/*
 * A path shape that carries a color and stroke settings but no geometry of its own. WriteFill and
 * WriteStroke write the color, first writing its color space when the color is a ColorWithProfile.
 * WriteChanges writes an operator for each setting in which prev differs from this shape, then
 * prev's color when it differs or when prev is another shape type. The three constructors differ
 * only in the color and line width they accept; each starts with butt caps, miter joins, a new
 * dash pattern, full opacity and a miter limit of 10.
 */
using System;
using System.IO;

namespace Bytescout.PDF
{
	internal class PathShape2
		: ShapeBase2
	{
        private float miterLimit;
        private float lineWidth;
        private ColorModel color;
        private LineCapStyle lineCap;
        private LineJoinStyle lineJoin;   
        private DashPattern dashPattern;
        private float opacity;

        public override float MiterLimit
        {
            get
            {
                return this.miterLimit;
            }
            set 
            {
                // An unchanged value returns early; otherwise the value must lie between 0 and
                // 11.5 inclusive.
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
                // The stored opacity is a fraction, but the property works in percent, so 75 is
                // stored as 0.75 and read back as 75.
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

        public override float LineWidth
        {
            get
            {
                return this.lineWidth;
            }
            set 
            {
                // This setter rejects zero, while the thickness constructor accepts 0.
                if (value <= 0) 
                {
                    throw new ArgumentOutOfRangeException();
                }
                this.lineWidth = value; 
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

        /// <summary>
        /// Geometry holds the shape's color, the value that WriteFill and WriteStroke write; null
        /// throws NullReferenceException.
        /// </summary>
        public ColorModel Geometry
        {
            get
            {
                return this.color;
            }
            set 
            {
                if (value == null) 
                {
                    throw new System.NullReferenceException();
                }
                this.color = value; 
            }
        }

        public PathShape2()
        {
            this.lineWidth = 1.0f;
            // The default color is RGB (0, 0, 0) and the default line width is 1.
            this.color = new RgbColor(0, 0, 0);

            this.lineCap = LineCapStyle.Butt;
            this.lineJoin = LineJoinStyle.Miter;
            this.dashPattern = new DashPattern();
            this.opacity = 1.0f;
            this.miterLimit = 10;
        }

        public PathShape2(ColorModel color)
        {
            if (color == null) 
            {
                throw new System.ArgumentNullException();
            }

            this.lineWidth = 1.0f;
            this.color = color;

            this.lineCap = LineCapStyle.Butt;
            this.lineJoin = LineJoinStyle.Miter;
            this.dashPattern = new DashPattern();
            this.opacity = 1.0f;
            this.miterLimit = 10;
        }

        public PathShape2(ColorModel color, float thickness)
        {
            if (color == null)
            {
                // A null color throws; a thickness of 0 is allowed, while a negative one throws.
                throw new System.ArgumentNullException("color cannot be null");
            }

            if (thickness < 0)
            {
                throw new System.ArgumentOutOfRangeException("thickness cannot be less than 0");
            }

            this.lineWidth = thickness;
            this.color = color;
        
            this.lineCap = LineCapStyle.Butt;
            this.lineJoin = LineJoinStyle.Miter;    
            this.dashPattern = new DashPattern();
            this.opacity = 1.0f;
            this.miterLimit = 10;
        }

        /// <summary>
        /// Constructs new object
        /// </summary>
        /// <returns>new object</returns>
        public override object Duplicate()
        {
            // The color is cloned so the copy can be recolored on its own; the dash pattern is
            // still shared through MemberwiseClone.
            PathShape2 g = this.MemberwiseClone() as PathShape2;
            g.color = color.Clone() as ColorModel;
            return g;

        }

        internal override void WriteFill(MemoryStream stream, FileOptions options)
        {
            // For a ColorWithProfile, the color space is written in its normal form before the
            // color operator.
            if (this.color is ColorWithProfile)
                this.color.Space.WriteNormal(stream, options);
            new ResourceReferenceOperator(color).DecodeFromStream(stream);
        }

        internal override void WriteStroke(MemoryStream stream, FileOptions options)
        {
            // Stroke writes the color space in its alternate form and uses a different operator
            // from WriteFill.
            if (this.color is ColorWithProfile)
                this.color.Space.WriteAlternate(stream, options);
            new NamedResourceOperator(color).DecodeFromStream(stream);
        }

		internal override void WriteChanges(ShapeBase2 prev, MemoryStream stream, FileOptions options)
		{
			// Each differing setting writes an operator with prev's value, in the order dash, cap,
			// join, miter limit, opacity, line width.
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
			// Opacity is compared as a fraction. Prev at 100 percent gives 1.0, equal to the
			// default, so no ExtGState is written. Prev at 30 gives 0.3, and a graphics-state
			// dictionary holding 0.3 is resolved and its name written.
			if (!this.opacity.Equals(prev.Opacity / 100))
			{
				PdfDictionary2 dictionary = new PdfDictionary2();
				dictionary.Set(ResourceStrings.DecodeString("", 61647), new PdfNumber(prev.Opacity / 100));
				new GraphicsStateName(options.Resolve(ResourceKind.ExtGState, dictionary)).DecodeFromStream(stream);
			}
			if (!this.lineWidth.Equals(prev.LineWidth))
			{
				new LineWidth(prev.LineWidth).DecodeFromStream(stream);
			}
			// Between two path shapes, the color is written only if Equals reports a difference;
			// for any other shape type, prev's fill is always written.
			if (prev is PathShape2)
			{
				if (!color.Equals((prev as PathShape2).Geometry))
				{
					if ((prev as PathShape2).color is ColorWithProfile)
					{
						((prev as PathShape2).color).Space.WriteNormal(stream, options);
					}
					prev.WriteFill(stream, options);
				}
			}
			else
				prev.WriteFill(stream, options);
		}
	}
}
