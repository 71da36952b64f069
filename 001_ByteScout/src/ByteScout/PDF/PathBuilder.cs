using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;


namespace Bytescout.PDF
{
	internal class PathBuilder

	{

		private FillMode3 fillMode;
		private readonly List<IContentOperator> segments;

		public FillMode3 FillMode
		{
			get
			{
				return this.fillMode;
			}
			set
			{
				fillMode = value;
			}
		}

		internal IContentOperator[] Segments
		{
			get
			{
				return this.segments.ToArray();
			}
		}

		/// <summary>
		/// Constructs new empty figure
		/// </summary>
		public PathBuilder()
		{
			this.fillMode = FillMode3.NonZero;
			this.segments = new List<IContentOperator>();
		}

		/// <summary>
		/// Constructs new empty figure with specific fill mode
		/// </summary>
		public PathBuilder(FillMode3 fillMode)
		{
			this.fillMode = fillMode;
			this.segments = new List<IContentOperator>();
		}

		public void AddEllipseArc(float cx, float cy, float rx, float ry, float startAngle, float endAngle)
		{
			this.segments.Add(new EllipticalArc(cx, -cy, rx, ry, -startAngle, -endAngle));
		}

		/// <summary>
		/// Adds new arc to the figure
		/// </summary>
		[ComVisible(false)]
		public void AddEllipseArc(RectangleF r, float startAngle, float endAngle)
		{
			AddEllipseArc(r.Left + (r.Width / 2), r.Top + (r.Height / 2), r.Width / 2, r.Height / 2, startAngle, endAngle);
		}

		public void MoveTo(float x, float y)
		{
			this.segments.Add(new global::MoveTo(x, -y));
		}

		[ComVisible(false)]
		public void MoveTo(PointF p)
		{
			this.segments.Add(new global::MoveTo(p.X, -p.Y));
		}

		public void AddRoundedRectangle(float x, float y, float width, float height, float radius)
		{
			this.segments.Add(new RoundedRectangle(x, -(y + height), width, height, radius));
		}

		/// <summary>
		/// Adds new round rectangle to the figure
		/// </summary>
		[ComVisible(false)]
		public void AddRoundedRectangle(RectangleF r, float radius)
		{
			this.AddRoundedRectangle(r.Left, r.Top, r.Width, r.Height, radius);
		}

		public void AddClosedArc(float cx, float cy, float rx, float ry, float startAngle, float endAngle)
		{
			this.segments.Add(new PieSlice(cx, -cy, rx, ry, -startAngle, -endAngle));
		}

		/// <summary>
		/// Adds new segment of ellipse to the figure
		/// </summary>
		[ComVisible(false)]
		public void AddClosedArc(RectangleF r, float startAngle, float endAngle)
		{
			AddClosedArc(r.Left + (r.Width / 2), r.Top + (r.Height / 2), r.Width / 2, r.Height / 2, startAngle, endAngle);
		}

		public void AddCircle(float x, float y, float r)
		{
			this.segments.Add(new EllipticalArc(x, -y, r, r, 0, -360));
		}

		/// <summary>
		/// Adds new circle to the figure
		/// </summary>
		[ComVisible(false)]
		public void AddCircle(PointF p, float r)
		{
			this.segments.Add(new EllipticalArc(p.X, -p.Y, r, r, 0, -360));
		}

		public void AddEllipse(float x, float y, float width, float height)
		{
			this.AddEllipseArc(x + width / 2, y + height / 2, width / 2, height / 2, 0, 360);
		}

		/// <summary>
		/// Adds new ellipse to the figure
		/// </summary>
		[ComVisible(false)]
		public void AddEllipse(RectangleF r)
		{
			this.AddEllipse(r.Left, r.Top, r.Width, r.Height);
		}

		public void AddBezier(float x0, float y0, float x1, float y1, float x2, float y2)
		{
			this.segments.Add(new CurveTo(x0, -y0, x1, -y1, x2, -y2));
		}

		[ComVisible(false)]
		public void AddBezier(PointF p0, PointF p1, PointF p2)
		{
			this.AddBezier(p0.X, p0.Y, p1.X, p1.Y, p2.X, p2.Y);
		}

		public void AddRectangle(float x, float y, float width, float height)
		{
			this.segments.Add(new Rectangle2(x, -(y + height), width, height));
		}

		/// <summary>
		/// Adds new rectangle to the figure
		/// </summary>
		[ComVisible(false)]
		public void AddRectangle(RectangleF r)
		{
			this.AddRectangle(r.Left, r.Top, r.Width, r.Height);
		}

		public void LineTo(float x, float y)
		{
			this.segments.Add(new global::LineTo(x, -y));
		}

		[ComVisible(false)]
		public void LineTo(PointF p)
		{
			this.LineTo(p.X, p.Y);
		}

		/// <summary>
		/// Closes the current figure
		/// </summary>
		public void ClosePath()
		{
			this.segments.Add(new global::ClosePath());
		}

		/// <summary>
		/// Clears all segments of the figure
		/// </summary>
		public void ClearSegments()
		{
			this.segments.Clear();
		}

		/// <summary>
		/// Adds closed polygon to the figure
		/// </summary>
		public void AddPolygon(PointF[] points)
		{
			this.segments.Add(new global::MoveTo(points[0].X, -points[0].Y));
			for (int i = 1; i < points.Length; i++)
			{
				this.segments.Add(new global::LineTo(points[i].X, -points[i].Y));
			}
			this.ClosePath();
		}
	}
}
