/*
 * Builds PDF content-stream text: each operator writes its operands and an ASCII operator into a
 * MemoryStream, and the composite shapes (arc, rounded rectangle, pie slice) are lists of simpler
 * path operators written one per line. WriteTo on any operator goes through
 * GraphicsWriter.WriteSegment, which keeps the whole stream inside a single q … Q pair by
 * overwriting the trailing carriage return and Q on each append. Arcs become cubic Bézier curves
 * of at most a quarter turn each. Numbers are written through TextHelpers.WriteNumber and names
 * through PdfName.Write, with single spaces between tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static class GraphicsWriter
{
	/// <summary>
	/// Appends one operator so the stream stays one save/restore block: the first call writes q and
	/// CR, and every call ends with CR and Q. A non-empty stream is assumed to end with the two
	/// bytes from the previous call, because the next call rewinds over them; a stream shorter than
	/// two bytes would give a negative position. After two calls the bytes read q, CR, first
	/// content, CR, second content, CR, Q.
	/// </summary>
	public static void WriteSegment(MemoryStream ms, IContentOperator frag)
	{
		if (ms.Length == 0)
		{
			// With an empty stream this is position 0, whatever position the caller left behind.
			ms.Position = ms.Length;
			ms.WriteByte(113);
			ms.WriteByte(13);
		}
		else
		{
			// Steps back onto the CR before the closing Q. Rewriting it leaves the position on the
			// Q, which the new content then overwrites, so the old closing pair turns into a
			// separator.
			ms.Position = ms.Length - 2;
			ms.WriteByte(13);
		}
		frag.WriteContent(ms);
		ms.WriteByte(13);
		ms.WriteByte(81);
	}
}
/// <summary>
/// Path piece for an elliptical arc whose angles are given in degrees: a move to the start point,
/// then one cubic curve per quarter turn or less. Negative radii throw ArgumentOutOfRangeException.
/// </summary>
internal class ArcSegment : IContentOperator
{
	/// <summary>
	/// Child operators in output order, filled once by the constructor.
	/// </summary>
	private List<IContentOperator> segments;

	public OperatorType Type => OperatorType.Composite;

	public ArcSegment(float x, float y, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		segments = new List<IContentOperator>();
		if (radiusX < 0f)
		{
			throw new ArgumentOutOfRangeException("a");
		}
		if (radiusY < 0f)
		{
			throw new ArgumentOutOfRangeException("b");
		}
		// Both angles become radians and the start is folded into 0..2π. The sweep keeps its sign
		// and size, so a sweep past 360° still yields extra curves.
		ConvertAngles(ref startAngle, ref sweepAngle);
		float angle = startAngle;
		segments.Add(new MoveToOperator((float)((double)x + (double)radiusX * Math.Cos(startAngle)), (float)((double)y + (double)radiusY * Math.Sin(startAngle))));
		// Cuts the sweep into quarter turns so each Bézier stays close to the arc. Example: 200°
		// is about 3.491 rad; two passes leave about 0.349 rad (20°), so the arc becomes three
		// curves. A negative sweep walks backwards in steps of −π/2.
		while (Math.Abs(sweepAngle) > (float)Math.PI / 2f)
		{
			if (sweepAngle < 0f)
			{
				AddArcCurve(x, y, radiusX, radiusY, angle, -(float)Math.PI / 2f);
				sweepAngle += (float)Math.PI / 2f;
				angle -= (float)Math.PI / 2f;
			}
			else
			{
				AddArcCurve(x, y, radiusX, radiusY, angle, (float)Math.PI / 2f);
				sweepAngle -= (float)Math.PI / 2f;
				angle += (float)Math.PI / 2f;
			}
		}
		// The remainder, at most a quarter turn in size, always adds one more curve. With a zero
		// sweep that curve collapses onto the start point.
		AddArcCurve(x, y, radiusX, radiusY, angle, sweepAngle);
	}

	/// <summary>
	/// Children are separated by CR, with none before the first or after the last, because
	/// WriteSegment adds the outer separators.
	/// </summary>
	public void WriteContent(MemoryStream ms)
	{
		for (int i = 0; i < segments.Count; i++)
		{
			if (i != 0)
			{
				ms.WriteByte(13);
			}
			segments[i].WriteContent(ms);
		}
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}

	/// <summary>
	/// Appends one cubic curve for the arc from startAngle to startAngle + sweepAngle, relying on
	/// the current point already being at the arc start. It builds control points for a unit arc
	/// symmetric about its bisector, rotates them by the bisector angle (midCos, midSin), then
	/// scales by the radii and shifts to the centre. For a quarter turn from 0: halfCos = halfSin ≈
	/// 0.7071, tangent ≈ 0.3905, normal ≈ 0.3166, giving controls near (1, 0.5523) and (0.5523, 1)
	/// and an end at (0, 1).
	/// </summary>
	private void AddArcCurve(float x, float y, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		float halfCos = (float)Math.Cos(sweepAngle / 2f);
		float halfSin = (float)Math.Sin(sweepAngle / 2f);
		// Added to halfCos, this gives the control points' distance along the bisector, (4 −
		// cos(θ/2)) / 3.
		float tangent = (1f - halfCos) * 4f / 3f;
		// Offset of the control points across the bisector, equal to (1 − c)(3 − c) / (3s) with c
		// = halfCos and s = halfSin. A zero sweep would divide by zero here, so it is taken as 0.
		float normal = halfSin == 0f ? 0f : halfSin - tangent * halfCos / halfSin;
		float midCos = (float)Math.Cos(startAngle + sweepAngle / 2f);
		float midSin = (float)Math.Sin(startAngle + sweepAngle / 2f);
		float control1X = x + radiusX * ((halfCos + tangent) * midCos + normal * midSin);
		float control1Y = y + radiusY * ((halfCos + tangent) * midSin - normal * midCos);
		float control2X = x + radiusX * ((halfCos + tangent) * midCos - normal * midSin);
		float control2Y = y + radiusY * ((halfCos + tangent) * midSin + normal * midCos);
		// The bisector point rotated by half the sweep, which is the unit point at startAngle +
		// sweepAngle.
		float endX = x + radiusX * (halfCos * midCos - halfSin * midSin);
		float endY = y + radiusY * (halfCos * midSin + halfSin * midCos);
		segments.Add(new CurveToOperator(control1X, control1Y, control2X, control2Y, endX, endY));
	}

	/// <summary>
	/// Converts both values from degrees to radians but folds only the start into range, keeping 2π
	/// itself. Example: −90° becomes −π/2 and then 3π/2; 450° becomes about 7.854 and then π/2.
	/// </summary>
	private void ConvertAngles(ref float startAngle, ref float sweepAngle)
	{
		float radians = startAngle * ((float)Math.PI / 180f);
		sweepAngle = sweepAngle * ((float)Math.PI / 180f);
		while (radians > (float)Math.PI * 2f)
		{
			radians -= (float)Math.PI * 2f;
		}
		while (radians < 0f)
		{
			radians += (float)Math.PI * 2f;
		}
		startAngle = radians;
	}
}
/// <summary>
/// Outline of a rectangle with four quarter-circle corners of one radius, built from straight lines
/// and one Bézier per corner. A zero radius is allowed and gives corners of zero size.
/// </summary>
internal class RoundedRectangle : IContentOperator
{
	private List<IContentOperator> segments;

	public OperatorType Type => OperatorType.Composite;

	public RoundedRectangle(float x, float y, float width, float height, float radius)
	{
		segments = new List<IContentOperator>();
		if (radius < 0f)
		{
			throw new ArgumentOutOfRangeException("radius");
		}
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException("width");
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException("height");
		}
		// A larger radius would make the corner arcs overlap and the straight edges run backwards.
		if (radius > height / 2f || radius > width / 2f)
		{
			throw new ArgumentOutOfRangeException("radius");
		}
		// Trace with x = 0, y = 0, width = 10, height = 6, radius = 2: move to (2, 0), line to (8,
		// 0), a corner centred at (8, 2) from (8, 0) to (10, 2), line to (10, 4), and so on until
		// the fourth corner ends back at (2, 0).
		segments.Add(new MoveToOperator(x + radius, y));
		segments.Add(new LineToOperator(x + width - radius, y));
		AddArcCurve(x + width - radius, y + radius, radius, radius, 4.712389f, (float)Math.PI / 2f);
		segments.Add(new LineToOperator(x + width, y + height - radius));
		AddArcCurve(x + width - radius, y + height - radius, radius, radius, 0f, (float)Math.PI / 2f);
		segments.Add(new LineToOperator(x + radius, y + height));
		AddArcCurve(x + radius, y + height - radius, radius, radius, (float)Math.PI / 2f, (float)Math.PI / 2f);
		segments.Add(new LineToOperator(x, y + radius));
		AddArcCurve(x + radius, y + radius, radius, radius, (float)Math.PI, (float)Math.PI / 2f);
	}

	public void WriteContent(MemoryStream ms)
	{
		for (int i = 0; i < segments.Count; i++)
		{
			if (i != 0)
			{
				ms.WriteByte(13);
			}
			segments[i].WriteContent(ms);
		}
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}

	/// <summary>
	/// The same Bézier construction as ArcSegment.AddArcCurve, without the guard on halfSin. Every
	/// call here passes a quarter-turn sweep, so halfSin is about 0.7071.
	/// </summary>
	private void AddArcCurve(float x, float y, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		float halfCos = (float)Math.Cos(sweepAngle / 2f);
		float halfSin = (float)Math.Sin(sweepAngle / 2f);
		float tangent = (1f - halfCos) * 4f / 3f;
		float normal = halfSin - tangent * halfCos / halfSin;
		float midCos = (float)Math.Cos(startAngle + sweepAngle / 2f);
		float midSin = (float)Math.Sin(startAngle + sweepAngle / 2f);
		float control1X = x + radiusX * ((halfCos + tangent) * midCos + normal * midSin);
		float control1Y = y + radiusY * ((halfCos + tangent) * midSin - normal * midCos);
		float control2X = x + radiusX * ((halfCos + tangent) * midCos - normal * midSin);
		float control2Y = y + radiusY * ((halfCos + tangent) * midSin + normal * midCos);
		float endX = x + radiusX * (halfCos * midCos - halfSin * midSin);
		float endY = y + radiusY * (halfCos * midSin + halfSin * midCos);
		segments.Add(new CurveToOperator(control1X, control1Y, control2X, control2Y, endX, endY));
	}
}
/// <summary>
/// Wedge of an ellipse: the arc, a line in to the centre, a line back out to the arc's start, then
/// a close-path. Angles are in degrees and negative radii throw.
/// </summary>
internal class PieSlice : IContentOperator
{
	private List<IContentOperator> segments;

	public OperatorType Type => OperatorType.Composite;

	public PieSlice(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle)
	{
		segments = new List<IContentOperator>();
		if (radiusX < 0f)
		{
			throw new ArgumentOutOfRangeException("radiusX");
		}
		if (radiusY < 0f)
		{
			throw new ArgumentOutOfRangeException("radiusY");
		}
		// The arc takes the angles in degrees and converts them itself, so it must be built before
		// ConvertAngles changes the local copies.
		segments.Add(new ArcSegment(centerX, centerY, radiusX, radiusY, startAngle, sweepAngle));
		ConvertAngles(ref startAngle, ref sweepAngle);
		segments.Add(new LineToOperator(centerX, centerY));
		// The point where the arc starts, computed from the same normalized start angle as the
		// arc's opening move.
		segments.Add(new LineToOperator(centerX + radiusX * (float)Math.Cos(startAngle), centerY + radiusY * (float)Math.Sin(startAngle)));
		segments.Add(new ClosePathOperator());
	}

	/// <summary>
	/// Nested composites also join with CR, so the arc's own operators come out as separate lines
	/// ahead of the two lines and h.
	/// </summary>
	public void WriteContent(MemoryStream ms)
	{
		for (int i = 0; i < segments.Count; i++)
		{
			if (i != 0)
			{
				ms.WriteByte(13);
			}
			segments[i].WriteContent(ms);
		}
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}

	private void ConvertAngles(ref float startAngle, ref float sweepAngle)
	{
		float radians = startAngle * ((float)Math.PI / 180f);
		sweepAngle = sweepAngle * ((float)Math.PI / 180f);
		while (radians > (float)Math.PI * 2f)
		{
			radians -= (float)Math.PI * 2f;
		}
		while (radians < 0f)
		{
			radians += (float)Math.PI * 2f;
		}
		startAngle = radians;
	}
}
/// <summary>
/// Sets the line width: writes the number, a space and w.
/// </summary>
internal struct LineWidthOperator : IContentOperator
{
	private float lineWidth;

	public OperatorType Type => OperatorType.LineWidth;

	public float LineWidth => lineWidth;

	public LineWidthOperator(float w)
	{
		lineWidth = w;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(lineWidth, ms);
		ms.WriteByte(32);
		ms.WriteByte(119);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Keeps the cap style as its byte value and writes it as a number followed by a space and J.
/// </summary>
internal struct LineCapOperator : IContentOperator
{
	private byte lineCap;

	public OperatorType Type => OperatorType.LineCap;

	public byte LineCap => lineCap;

	public LineCapOperator(LineCapStyle cap)
	{
		lineCap = (byte)cap;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(lineCap, ms);
		ms.WriteByte(32);
		ms.WriteByte(74);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Keeps the join style as its byte value and writes it as a number followed by a space and j.
/// </summary>
internal struct LineJoinOperator : IContentOperator
{
	private byte lineJoin;

	public OperatorType Type => OperatorType.LineJoin;

	public byte LineJoin => lineJoin;

	public LineJoinOperator(LineJoinStyle join)
	{
		lineJoin = (byte)join;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(lineJoin, ms);
		ms.WriteByte(32);
		ms.WriteByte(106);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Writes the miter limit followed by a space and M.
/// </summary>
internal struct MiterLimitOperator : IContentOperator
{
	private float miterLimit;

	public OperatorType Type => OperatorType.MiterLimit;

	public float MiterLimit => miterLimit;

	public MiterLimitOperator(float ml)
	{
		miterLimit = ml;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(miterLimit, ms);
		ms.WriteByte(32);
		ms.WriteByte(77);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Dash pattern: writes the values in brackets separated by single spaces, then the offset and d.
/// An empty value array gives [] followed by the offset.
/// </summary>
internal class DashOperator : IContentOperator
{
	private OffsetValues pattern;

	public OperatorType Type => OperatorType.Dash;

	public OffsetValues Pattern => pattern;

	public DashOperator(OffsetValues pattern)
	{
		this.pattern = pattern;
	}

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(91);
		float[] values = pattern.GetValues();
		for (int i = 0; i < values.Length; i++)
		{
			TextHelpers.WriteNumber(values[i], ms);
			if (i != values.Length - 1)
			{
				ms.WriteByte(32);
			}
		}
		ms.WriteByte(93);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(pattern.Offset, ms);
		ms.WriteByte(32);
		ms.WriteByte(100);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Writes the intent as a name through PdfName.Write, then a space and ri.
/// </summary>
internal struct RenderingIntentOperator : IContentOperator
{
	private string name;

	public OperatorType Type => OperatorType.RenderingIntent;

	public string Name => name;

	public RenderingIntentOperator(string name)
	{
		this.name = name;
	}

	public void WriteContent(MemoryStream ms)
	{
		PdfName.Write(ms, name);
		ms.WriteByte(32);
		ms.WriteByte(114);
		ms.WriteByte(105);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Writes the flatness tolerance followed by a space and i.
/// </summary>
internal struct FlatnessOperator : IContentOperator
{
	private float flatness;

	public OperatorType Type => OperatorType.Flatness;

	public float Flatness => flatness;

	public FlatnessOperator(float f)
	{
		flatness = f;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(flatness, ms);
		ms.WriteByte(32);
		ms.WriteByte(105);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Selects a named graphics-state resource: the name through PdfName.Write, then a space and gs.
/// </summary>
internal struct GraphicsStateOperator : IContentOperator
{
	private string stateName;

	public OperatorType Type => OperatorType.GraphicsState;

	public string StateName => stateName;

	public GraphicsStateOperator(string name)
	{
		stateName = name;
	}

	public void WriteContent(MemoryStream ms)
	{
		PdfName.Write(ms, stateName);
		ms.WriteByte(32);
		ms.WriteByte(103);
		ms.WriteByte(115);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// A lone q. Through WriteTo it lands inside the outer q … Q block that WriteSegment keeps, so it
/// nests within it.
/// </summary>
internal struct SaveStateOperator : IContentOperator
{
	public OperatorType Type => OperatorType.SaveState;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(113);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// A lone Q. Through WriteTo it is still followed by the closing Q that WriteSegment adds.
/// </summary>
internal struct RestoreStateOperator : IContentOperator
{
	public OperatorType Type => OperatorType.RestoreState;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(81);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Concatenates a matrix: the six constructor arguments are written back in the order they were
/// passed, then cm.
/// </summary>
internal struct TransformOperator : IContentOperator
{
	private float scaleX;

	private float shearY;

	private float shearX;

	private float scaleY;

	private float translateX;

	private float translateY;

	public OperatorType Type => OperatorType.Transform;

	public float ScaleX => scaleX;

	public float ShearY => shearY;

	public float ShearX => shearX;

	public float ScaleY => scaleY;

	public float TranslateX => translateX;

	public float TranslateY => translateY;

	public TransformOperator(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		scaleX = x1;
		shearY = y1;
		shearX = x2;
		scaleY = y2;
		translateX = x3;
		translateY = y3;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(scaleX, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(shearY, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(shearX, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(scaleY, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(translateX, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(translateY, ms);
		ms.WriteByte(32);
		ms.WriteByte(99);
		ms.WriteByte(109);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Starts a new subpath at (x, y), written as x y m.
/// </summary>
internal struct MoveToOperator : IContentOperator
{
	private float x;

	private float y;

	public OperatorType Type => OperatorType.MoveTo;

	public float X => x;

	public float Y => y;

	public MoveToOperator(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(x, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y, ms);
		ms.WriteByte(32);
		ms.WriteByte(109);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Adds a straight segment to (x, y), written as x y l.
/// </summary>
internal struct LineToOperator : IContentOperator
{
	private float x;

	private float y;

	public LineToOperator(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public OperatorType Type => OperatorType.LineTo;

	public float X => x;

	public float Y => y;

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(x, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y, ms);
		ms.WriteByte(32);
		ms.WriteByte(108);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Full cubic curve: two control points and the end point, then c.
/// </summary>
internal struct CurveToOperator : IContentOperator
{
	private float x1;

	private float y1;

	private float x2;

	private float y2;

	private float x3;

	private float y3;

	public CurveToOperator(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		this.x1 = x1;
		this.y1 = y1;
		this.x2 = x2;
		this.y2 = y2;
		this.x3 = x3;
		this.y3 = y3;
	}

	public OperatorType Type => OperatorType.CurveTo;

	public float X1 => x1;

	public float Y1 => y1;

	public float X2 => x2;

	public float Y2 => y2;

	public float X3 => x3;

	public float Y3 => y3;

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(x1, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y1, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(x2, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y2, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(x3, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y3, ms);
		ms.WriteByte(32);
		ms.WriteByte(99);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// The v form: the current point serves as the first control point, so only the second control
/// point and the end point are written.
/// </summary>
internal struct CurveToVOperator : IContentOperator
{
	private float x2;

	private float y2;

	private float x3;

	private float y3;

	public CurveToVOperator(float x2, float y2, float x3, float y3)
	{
		this.x2 = x2;
		this.y2 = y2;
		this.x3 = x3;
		this.y3 = y3;
	}

	public OperatorType Type => OperatorType.CurveToV;

	public float X2 => x2;

	public float Y2 => y2;

	public float X3 => x3;

	public float Y3 => y3;

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(x2, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y2, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(x3, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y3, ms);
		ms.WriteByte(32);
		ms.WriteByte(118);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// The y form: the end point also serves as the second control point, so only the first control
/// point and the end point are written.
/// </summary>
internal struct CurveToYOperator : IContentOperator
{
	private float x1;

	private float y1;

	private float x3;

	private float y3;

	public CurveToYOperator(float x1, float y1, float x3, float y3)
	{
		this.x1 = x1;
		this.y1 = y1;
		this.x3 = x3;
		this.y3 = y3;
	}

	public OperatorType Type => OperatorType.CurveToY;

	public float X1 => x1;

	public float Y1 => y1;

	public float X3 => x3;

	public float Y3 => y3;

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(x1, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y1, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(x3, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y3, ms);
		ms.WriteByte(32);
		ms.WriteByte(121);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Closes the current subpath with a straight line back to its start, written as h.
/// </summary>
internal struct ClosePathOperator : IContentOperator
{
	public OperatorType Type => OperatorType.ClosePath;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(104);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Appends a rectangle subpath from corner, width and height, written as x y width height re.
/// </summary>
internal struct RectangleOperator : IContentOperator
{
	private float x;

	private float y;

	private float width;

	private float height;

	public RectangleOperator(float x, float y, float width, float height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public OperatorType Type => OperatorType.Rectangle;

	public float X => x;

	public float Y => y;

	public float Width => width;

	public float Height => height;

	public void WriteContent(MemoryStream ms)
	{
		TextHelpers.WriteNumber(x, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(y, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(width, ms);
		ms.WriteByte(32);
		TextHelpers.WriteNumber(height, ms);
		ms.WriteByte(32);
		ms.WriteByte(114);
		ms.WriteByte(101);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Strokes the current path, written as S.
/// </summary>
internal struct StrokeOperator : IContentOperator
{
	public OperatorType Type => OperatorType.Stroke;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(83);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Closes and then strokes the current path, written as s.
/// </summary>
internal struct CloseStrokeOperator : IContentOperator
{
	public OperatorType Type => OperatorType.CloseStroke;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(115);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Fills the current path with the nonzero winding rule, written as f.
/// </summary>
internal struct FillOperator : IContentOperator
{
	public OperatorType Type => OperatorType.Fill;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(102);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Fills the current path with the even-odd rule, written as f*.
/// </summary>
internal struct FillEvenOddOperator : IContentOperator
{
	public OperatorType Type => OperatorType.FillEvenOdd;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(102);
		ms.WriteByte(42);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
/// <summary>
/// Fills with the nonzero rule and then strokes the same path, written as B.
/// </summary>
internal struct FillStrokeOperator : IContentOperator
{
	public OperatorType Type => OperatorType.FillStroke;

	public void WriteContent(MemoryStream ms)
	{
		ms.WriteByte(66);
	}

	public void WriteTo(MemoryStream ms)
	{
		GraphicsWriter.WriteSegment(ms, this);
	}
}
