using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Professional tool strip look, with the strip's background filled in its own back color instead of the gradient.
/// </summary>
internal class FilledToolStripRenderer : ToolStripProfessionalRenderer
{
    protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
    {
        using (var brush = new SolidBrush(e.BackColor))
            e.Graphics.FillRectangle(brush, e.AffectedBounds);
    }
}
