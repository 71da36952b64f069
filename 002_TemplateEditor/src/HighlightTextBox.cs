using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Rich text box that marks every occurrence of a search text and selects the next one on each search.
/// </summary>
internal class HighlightTextBox : RichTextBox
{
    private string searchText;
    private bool matchCase;
    private bool wholeWords;
    private bool highlighting;

    internal Color HighlightColor { get; set; } = Color.Yellow;

    /// <summary>
    /// Marks all occurrences of <paramref name="text"/> (again, when the text or the options changed) and selects the
    /// next occurrence after the current selection, wrapping to the start.
    /// </summary>
    internal void SetSearchTextAndOptions(string text, bool matchCase, bool wholeWords)
    {
        bool changed = text != searchText || matchCase != this.matchCase || wholeWords != this.wholeWords;
        searchText = text;
        this.matchCase = matchCase;
        this.wholeWords = wholeWords;
        if (string.IsNullOrEmpty(text))
            return;
        if (changed)
            HighlightAll();

        RichTextBoxFinds options = FindOptions;
        int from = SelectionStart + SelectionLength;
        int found = from < TextLength ? Find(text, from, options) : -1;
        if (found == -1 && from > 0)
            found = Find(text, 0, options);
        if (found != -1)
        {
            Select(found, text.Length);
            ScrollToCaret();
        }
    }

    private RichTextBoxFinds FindOptions =>
        (matchCase ? RichTextBoxFinds.MatchCase : RichTextBoxFinds.None) | (wholeWords ? RichTextBoxFinds.WholeWord : RichTextBoxFinds.None);

    private void HighlightAll()
    {
        highlighting = true;
        int selectionStart = SelectionStart;
        int selectionLength = SelectionLength;
        try
        {
            SelectAll();
            SelectionBackColor = BackColor;
            int position = 0;
            while (position < TextLength)
            {
                int found = Find(searchText, position, FindOptions);
                if (found == -1)
                    break;
                Select(found, searchText.Length);
                SelectionBackColor = HighlightColor;
                position = found + searchText.Length;
            }
        }
        finally
        {
            Select(selectionStart, selectionLength);
            highlighting = false;
        }
    }

    protected override void OnTextChanged(EventArgs e)
    {
        if (!highlighting)
            searchText = null;
        base.OnTextChanged(e);
    }
}
