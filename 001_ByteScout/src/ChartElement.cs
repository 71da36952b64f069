/*
 * Abstract base for chart text parts such as axis titles. It fixes the fill, outline, font,
 * position, visibility and text members, plus an internal sheet name, auto flag and width.
 */
using System.Drawing;

internal abstract class ChartElement
{
	public abstract BorderFormat Fill
	{
		get;
	}

	public abstract ColorScheme Outline
	{
		get;
	}

	public abstract Font2 Font
	{
		get;
	}

	public abstract double Left
	{
		get;
		set;
	}

	public abstract double Top
	{
		get;
		set;
	}

	public abstract bool Visible
	{
		get;
		set;
	}

	public abstract string Text
	{
		get;
		set;
	}

	internal abstract string SheetName
	{
		get;
	}

	internal abstract bool IsAuto
	{
		get;
	}

	internal abstract double Width
	{
		get;
	}

	protected ChartElement()
	{
	}
}
