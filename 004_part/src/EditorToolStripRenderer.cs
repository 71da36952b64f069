using System.Windows.Forms;

/// <summary>
/// Renders a tool strip that sits inside an editor panel: the professional look, without the
/// border line around the strip.
/// </summary>
internal class EditorToolStripRenderer : ToolStripProfessionalRenderer
{
	protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
	{
	}
}
