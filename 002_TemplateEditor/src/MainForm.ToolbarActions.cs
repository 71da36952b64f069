using System;
using System.Windows.Forms;
using ByteScout.DocumentParser;

internal partial class MainForm : Form
{
    private void HideSplitPanelOnFormClosed(object sender, FormClosedEventArgs e)
    {
        splitContainer.Panel2Collapsed = true;
    }

    private void CopyOutputToClipboard(object sender, EventArgs e)
    {
        Clipboard.SetText(SerializeTemplate());
    }

    private void CopyEscapedOutputToClipboard(object sender, EventArgs e)
    {
        Clipboard.SetText(Helpers.EscapeString(SerializeTemplate()));
    }

    // The logo and the two remaining toolbar link buttons: their addresses are not in the first commit, so they open
    // the same site as OpenWebsite.
    private void OpenDocumentPrimary(object sender, EventArgs e)
    {
        OpenWebsite(sender, e);
    }

    private void OpenDocumentSecondary(object sender, EventArgs e)
    {
        OpenWebsite(sender, e);
    }

    private void OpenDocumentTertiary(object sender, EventArgs e)
    {
        OpenWebsite(sender, e);
    }
}
