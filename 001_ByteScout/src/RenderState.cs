/*
 * Takes a snapshot of a GraphicsStyle, a GradientOptions and a transform matrix as one flat set of
 * public fields, all assigned in the constructor. The values are read once, so later edits to the
 * source style do not appear here, except through the shared GraphicsPath objects and dash array.
 * Nothing in the class changes these fields after construction.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

internal class RenderState
{
	public RenderState(Matrix2 matrix, GradientOptions gps, GraphicsStyle gss, PdfFont clipping)
	{
		this.IsActive = gps.Reversed;
		this.GraphicsPaths = new List<GraphicsPath>();
		// A new list, but it holds the same path objects as the style.
		this.GraphicsPaths.AddRange(gss.Paths.ToArray());
		this.Cap = gss.Cap;
		this.Join = gss.Join;
		// The array is shared, not copied as GraphicsStyle.Clone does, so changing an element
		// shows up in both.
		this.DashPattern = gss.DashPattern;
		this.Tolerance = gss.Tolerance * 1.0;
		// A null Label stays null; the other strings are assigned by reference.
		if (gss.Label != null)
		{
			this.Label = new string(gss.Label.ToCharArray());
		}
		else
		{
			this.Label = null;
		}
		this.Weight = gss.Weight;
		this.Description = gss.Description;
		this.RenderMode = gss.RenderMode;
		this.IsFilled = gss.IsFilled;
		this.IsVisible = gss.IsVisible;
		this.FillAlpha = gss.FillAlpha * 1.0;
		this.StrokeAlpha = gss.StrokeAlpha * 1.0;
		this.IsStroked = gss.IsStroked;
		this.Offset = gss.Offset * 1.0;
		this.Scale = gss.Scale * 1.0;
		this.ColorSpace = gss.ColorSpace;
		this.ColorSpaceName = gss.ColorSpaceName;
		// The colors keep the alpha the style's setters stamped in, while FillAlpha and
		// StrokeAlpha are also kept as separate doubles.
		this.StrokeColor = Color.FromArgb(gss.StrokeColor.A, gss.StrokeColor);
		this.FillColor = Color.FromArgb(gss.FillColor.A, gss.FillColor);
		// Stores the result of matrix.Clone() rather than the caller's instance.
		this.Context = matrix.Clone();
		this.OffsetX = gps.ZoomX * 1.0;
		this.OffsetY = gps.ScaleY * 1.0;
		this.ScaleX = gps.Offset * 1.0;
		this.Shear = gps.Quality * 1.0;
		this.Rotation = gps.Rotation * 1.0;
		this.GradientTolerance = gps.Tolerance * 1.0;
		this.IsEnabled = gps.Smooth;
		this.Clipping = clipping;
		this.GradientScale = gps.ScaleX * 1.0;
	}

	public List<GraphicsPath> GraphicsPaths;

	public Matrix2 Context;

	public PdfFont Clipping;

	public double OffsetX;

	public double OffsetY;

	public double ScaleX;

	public double Shear;

	public double Rotation;

	public double GradientTolerance;

	public double GradientScale;

	public bool IsEnabled;

	public double Scale;

	public double FillAlpha;

	public double StrokeAlpha;

	public Color FillColor;

	public Color StrokeColor;

	public string ColorSpace;

	public string ColorSpaceName;

	public int RenderMode;

	public bool IsVisible;

	public bool IsFilled;

	public double Weight;

	public int Cap;

	public int Join;

	public float[] DashPattern;

	public double Tolerance;

	public bool IsStroked;

	public double Offset;

	public string Description;

	public string Label;

	public bool IsActive;
}
