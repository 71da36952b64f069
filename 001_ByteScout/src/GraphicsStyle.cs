/*
 * Holds the drawing style for paths: stroke and fill colors with separate alpha values, line
 * weight, cap, join, dash pattern, color space names, blend mode and a list of GraphicsPath
 * objects. Setting StrokeAlpha or FillAlpha also rewrites the alpha channel of StrokeColor or
 * FillColor, so the order of assignments matters. Clone builds a new instance field by field, and
 * RenderState copies from one to take a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFCore.Rendering;
using System.Linq;

internal class GraphicsStyle
{
	public string ColorSpace
	{
		get
		{
			return this.colorSpace;
		}
		set
		{
			this.colorSpace = value;
		}
	}

	public double StrokeAlpha
	{
		get
		{
			return this.strokeAlpha;
		}
		set
		{
			this.strokeAlpha = value;
			// Maps the 0..1 fraction to a byte with halves rounded away from zero, e.g. 0.5 gives
			// 127.5, which becomes 128; Color.FromArgb then keeps the current RGB and replaces
			// only the alpha, and it throws for a negative result.
			int alpha = (int)Math.Round(this.strokeAlpha * 255.0, MidpointRounding.AwayFromZero);
			if (alpha > 255)
			{
				alpha /= 255;
			}
			this.StrokeColor = Color.FromArgb(alpha, this.StrokeColor);
		}
	}

	public double FillAlpha
	{
		get
		{
			return this.fillAlpha;
		}
		set
		{
			this.fillAlpha = value;
			// Same conversion as StrokeAlpha, applied to FillColor; the alpha is stamped only at
			// this assignment, so a FillColor assigned afterwards replaces it.
			int alpha = (int)Math.Round(this.fillAlpha * 255.0, MidpointRounding.AwayFromZero);
			if (alpha > 255)
			{
				alpha /= 255;
			}
			this.FillColor = Color.FromArgb(alpha, this.FillColor);
		}
	}

	/// <summary>
	/// The alpha setters run first, but the colors copied near the end overwrite the alpha they
	/// stamped, so the copy ends with the source's exact colors.
	/// </summary>
	public GraphicsStyle Clone()
	{
		GraphicsStyle result = new GraphicsStyle();
		result.FillAlpha = this.FillAlpha * 1.0;
		result.StrokeAlpha = this.StrokeAlpha * 1.0;
		result.IsStroked = this.IsStroked;
		result.Paths = new List<GraphicsPath>();
		// The list is new but holds the same GraphicsPath objects, so editing a path affects both
		// styles.
		result.Paths.AddRange(this.Paths.ToArray());
		result.ColorSpaceName = new string(this.ColorSpaceName.ToCharArray());
		if (this.Label != null)
		{
			result.Label = new string(this.Label.ToCharArray());
		}
		else
		{
			result.Label = null;
		}
		result.Weight = this.Weight * 1.0;
		result.Cap = this.Cap;
		// A null pattern is left null on the copy; otherwise the elements are copied into a new
		// array.
		if (this.DashPattern != null)
		{
			result.DashPattern = new float[this.DashPattern.Length];
			for (int i = 0; i < this.DashPattern.Length; i++)
			{
				result.DashPattern[i] = this.DashPattern[i];
			}
		}
		result.Join = this.Join;
		result.Scale = this.Scale * 1f;
		result.Tolerance = this.Tolerance * 1.0;
		// Unlike Label, Note, ColorSpace and ColorSpaceName are copied without a null check, so a
		// null in any of them makes ToCharArray throw.
		result.Note = new string(this.Note.ToCharArray());
		result.ColorSpace = new string(this.ColorSpace.ToCharArray());
		result.IsVisible = this.IsVisible;
		result.IsFilled = this.IsFilled;
		result.RenderMode = this.RenderMode;
		result.FillColor = Color.FromArgb(FillColor.A, this.FillColor);
		result.StrokeColor = Color.FromArgb(StrokeColor.A, this.StrokeColor);
		result.blendMode = this.blendMode;
		return result;
	}

	public PDFBlendModes BlendMode
	{
		get
		{
			return this.blendMode;
		}
		set
		{
			this.blendMode = value;
		}
	}

	public string Label;

	public double Weight;

	public int RenderMode;

	public bool IsVisible;

	public bool IsFilled;

	public float[] DashPattern;

	public int Cap;

	public int Join;

	public bool IsStroked;

	public double Offset;

	public List<GraphicsPath> Paths = new List<GraphicsPath>();

	public string ColorSpaceName = "/DeviceRGB";

	private string colorSpace = "/DeviceRGB";

	/// <summary>
	/// Both colors start as opaque black, matching the initial alpha values of 1.0.
	/// </summary>
	public Color FillColor = Color.Black;

	public Color StrokeColor = Color.Black;

	public double Tolerance = -1.0;

	public float Scale = 1f;

	public string Description = string.Empty;

	private double strokeAlpha = 1.0;

	private double fillAlpha = 1.0;

	public string Note = string.Empty;

	private PDFBlendModes blendMode;
}
