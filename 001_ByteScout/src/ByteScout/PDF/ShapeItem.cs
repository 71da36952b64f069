/*
 * Pairs a stroke-style shape with a placement, a color style, a glyph kind and an alignment. A new
 * item starts with a default PathShape2, a SolidFillShape placement, ColorValue2.Default and
 * Glyph3.None.
 */
using System;

namespace Bytescout.PDF
{
	internal class ShapeItem
	:System.ICloneable
	{
		private ShapeBase2 shape;
		private ShapeBase placement;
		private ColorValue2 style;
		private Glyph3 kind;
		private StyleSettings alignment;

		public ShapeBase Placement
		{
			get
			{
				return this.placement;
			}
			set
			{
				this.placement = value;
			}
		}

		public ShapeBase2 Shape
		{
			get
			{
				return this.shape;
			}
			set
			{
				this.shape = value;
			}
		}

		public StyleSettings Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				this.alignment = value;
			}
		}
		
		public ColorValue2 Style
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
			}
		}

		public Glyph3 Kind
		{
			get
			{
				return this.kind;
			}
			set
			{
				this.kind = value;
			}
		}

		public ShapeItem()
		{
			this.shape = new PathShape2();
			this.placement = new SolidFillShape();
			this.style = ColorValue2.Default;
			this.kind = Glyph3.None;
			this.alignment = new StyleSettings();
		}

		public object Clone()
		{
			// Shape, placement and alignment are copied through Duplicate and Clone so the copy
			// can be edited on its own; style and kind are carried over as MemberwiseClone copies
			// them.
			ShapeItem s = this.MemberwiseClone() as ShapeItem;
			s.shape = shape.Duplicate() as ShapeBase2;
			s.placement = placement.Duplicate() as ShapeBase;
			s.alignment = alignment.Clone() as StyleSettings;
			return s;
		}
	}
}
