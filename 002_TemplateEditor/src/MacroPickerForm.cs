using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ByteScout.DocumentParser;

/// <summary>
/// Lists the parser's global macros with their descriptions; <see cref="SelectedMacro"/> is the one the user picked.
/// </summary>
internal class MacroPickerForm : Form
{
    private readonly ListView macroList;
    private readonly Button okButton;
    private readonly Button cancelButton;
    private readonly Panel buttonPanel;

    internal MacroPickerForm()
    {
        macroList = new ListView
        {
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            MultiSelect = false,
            HideSelection = false,
            HeaderStyle = ColumnHeaderStyle.None
        };
        // Two unnamed columns hold the macro name and then its description; the headers are
        // hidden.
        macroList.Columns.Add("", 200);
        macroList.Columns.Add("", 400);
        foreach (KeyValuePair<string, string> macro in Helpers.GetGlobalMacros())
            macroList.Items.Add(new ListViewItem(new[] { macro.Key, macro.Value }));
        // The handler runs only after construction, when okButton is already assigned. OK stays
        // disabled until a row is selected.
        macroList.SelectedIndexChanged += (s, e) => okButton.Enabled = macroList.SelectedItems.Count > 0;
        // A double-click or Enter on a row confirms the dialog, just as OK does.
        macroList.ItemActivate += (s, e) => { DialogResult = DialogResult.OK; Close(); };

        okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(90, 28), Enabled = false };
        cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(90, 28) };
        buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 44 };
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Resize += (s, e) => LayoutButtons();

        Text = "Macros";
        ClientSize = new Size(640, 400);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        Controls.Add(macroList);
        Controls.Add(buttonPanel);
        AcceptButton = okButton;
        CancelButton = cancelButton;
        // Places the buttons for the initial size; later sizes are handled by the Resize handler.
        LayoutButtons();
    }

    /// <summary>The picked macro as it is written in an expression (without the brackets), or null.</summary>
    internal string SelectedMacro => macroList.SelectedItems.Count > 0 ? macroList.SelectedItems[0].Text : null;

    /// <summary>
    /// Cancel sits 10 px from the right edge and OK 8 px to its left. For a width of 640, Cancel is
    /// at x 540 and OK at x 442.
    /// </summary>
    private void LayoutButtons()
    {
        cancelButton.Location = new Point(buttonPanel.ClientSize.Width - cancelButton.Width - 10, 8);
        okButton.Location = new Point(cancelButton.Left - okButton.Width - 8, 8);
    }
}
