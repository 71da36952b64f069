/*
 * A Windows Forms panel that draws a border along the edge of its client area, either as a dashed
 * or dotted line or in one of the 3D styles, on all sides or on just one. Setting Kind or Side
 * invalidates the panel so that the border repaints, and OnPaint picks the drawing path from Kind.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

[ToolboxItem(true)]
internal sealed class BorderPanel : Panel
{
	private BorderPanel.BorderKind kind;

	private BorderPanel.BorderSide side;

	[DefaultValue(BorderPanel.BorderKind.None)]
	public BorderPanel.BorderKind Kind
	{
		get
		{
			return this.kind;
		}
		set
		{
			this.kind = value;
			// Invalidate makes the new kind show at once, rather than waiting for some other
			// repaint.
			this.Invalidate();
		}
	}

	[DefaultValue(BorderPanel.BorderSide.All)]
	public BorderPanel.BorderSide Side
	{
		get
		{
			return this.side;
		}
		set
		{
			this.side = value;
			this.Invalidate();
		}
	}

	public BorderPanel()
	{
		// ResizeRedraw repaints the whole panel on resize, so border edges drawn at the old size
		// do not stay behind inside the control.
		base.SetStyle(ControlStyles.ResizeRedraw, true);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		// The base panel paints first, so the border is drawn on top of the background.
		base.OnPaint(e);
		if (this.Kind == BorderPanel.BorderKind.Dotted || this.Kind == BorderPanel.BorderKind.Dashed)
		{
			ButtonBorderStyle lineStyle = this.Kind == BorderPanel.BorderKind.Dashed ? ButtonBorderStyle.Dashed : ButtonBorderStyle.Dotted;
			ButtonBorderStyle leftStyle = ButtonBorderStyle.None;
			ButtonBorderStyle topStyle = ButtonBorderStyle.None;
			ButtonBorderStyle rightStyle = ButtonBorderStyle.None;
			ButtonBorderStyle bottomStyle = ButtonBorderStyle.None;
			// Sides that are not selected stay None, so Side = Top draws only the top line.
			switch (this.Side)
			{
				case BorderPanel.BorderSide.All:
				{
					leftStyle = lineStyle;
					topStyle = lineStyle;
					rightStyle = lineStyle;
					bottomStyle = lineStyle;
					break;
				}
				case BorderPanel.BorderSide.Left:
				{
					leftStyle = lineStyle;
					break;
				}
				case BorderPanel.BorderSide.Top:
				{
					topStyle = lineStyle;
					break;
				}
				case BorderPanel.BorderSide.Right:
				{
					rightStyle = lineStyle;
					break;
				}
				case BorderPanel.BorderSide.Bottom:
				{
					bottomStyle = lineStyle;
					break;
				}
			}
			// Each side uses the same one-pixel ControlDarkDark line, and only its style differs.
			ControlPaint.DrawBorder(e.Graphics, base.ClientRectangle, SystemColors.ControlDarkDark, 1, leftStyle, SystemColors.ControlDarkDark, 1, topStyle, SystemColors.ControlDarkDark, 1, rightStyle, SystemColors.ControlDarkDark, 1, bottomStyle);
			return;
		}
		// None draws nothing beyond the base painting.
		if (this.Kind == BorderPanel.BorderKind.None)
		{
			return;
		}
		Border3DSide border3DSide;
		switch (this.Side)
		{
			case BorderPanel.BorderSide.Left:
			{
				border3DSide = Border3DSide.Left;
				break;
			}
			case BorderPanel.BorderSide.Top:
			{
				border3DSide = Border3DSide.Top;
				break;
			}
			case BorderPanel.BorderSide.Right:
			{
				border3DSide = Border3DSide.Right;
				break;
			}
			case BorderPanel.BorderSide.Bottom:
			{
				border3DSide = Border3DSide.Bottom;
				break;
			}
			// Side All reaches here and maps to Border3DSide.All.
			default:
			{
				border3DSide = Border3DSide.All;
				break;
			}
		}
		Border3DStyle border3DStyle;
		switch (this.Kind)
		{
			case BorderPanel.BorderKind.Bump:
			{
				border3DStyle = Border3DStyle.Bump;
				break;
			}
			case BorderPanel.BorderKind.Etched:
			{
				border3DStyle = Border3DStyle.Etched;
				break;
			}
			case BorderPanel.BorderKind.Raised:
			{
				border3DStyle = Border3DStyle.Raised;
				break;
			}
			case BorderPanel.BorderKind.Sunken:
			{
				border3DStyle = Border3DStyle.Sunken;
				break;
			}
			// Only Flat, or a value outside the enum, gets here, because None, Dashed and Dotted
			// have already returned.
			default:
			{
				border3DStyle = Border3DStyle.Flat;
				break;
			}
		}
		ControlPaint.DrawBorder3D(e.Graphics, base.ClientRectangle, border3DStyle, border3DSide);
	}

	public enum BorderKind
	{
		None,
		Dashed,
		Dotted,
		Bump,
		Etched,
		Flat,
		Raised,
		Sunken
	}

	public enum BorderSide
	{
		All,
		Left,
		Top,
		Right,
		Bottom
	}
}
