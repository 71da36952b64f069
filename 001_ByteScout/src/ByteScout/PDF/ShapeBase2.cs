/*
 * Defines the stroke settings and writers that EllipseShape, PathShape2 and RectangleShape2
 * implement. Their WriteChanges reads these properties from the previous shape so that only
 * differing settings are written, and Duplicate returns a copy.
 */
using System.IO;

namespace Bytescout.PDF
{
	internal abstract class ShapeBase2
	{
		public abstract float MiterLimit
		{
			get;
			set;
		}
		public abstract DashPattern Fill
		{
			get;
			set;
		}
		public abstract float LineWidth
		{
			get;
			set;
		}
		public abstract LineCapStyle LineCap
		{
			get;
			set;
		}
		public abstract LineJoinStyle LineJoin
		{
			get;
			set;
		}
		public abstract float Opacity
		{
			get;
			set;
		}

		public abstract object Duplicate();
		internal abstract void WriteFill(MemoryStream stream, FileOptions options);
		internal abstract void WriteChanges(ShapeBase2 prev, MemoryStream stream, FileOptions options);
		internal abstract void WriteStroke(MemoryStream stream, FileOptions options);

	}
}
