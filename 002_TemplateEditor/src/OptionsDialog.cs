using System.Drawing;
using System.Windows.Forms;
using TemplateEditor;

/// <summary>
/// Edits the editor's settings (<see cref="Program.DefaultConfig"/>) in a property grid; OK keeps the changes.
/// </summary>
internal class OptionsDialog : Form
{
    /// <summary>
    /// Changes go to a clone taken when the dialog is created, so Cancel leaves
    /// Program.DefaultConfig untouched.
    /// </summary>
    private readonly Config editedConfig = Program.DefaultConfig.Clone();
    private readonly PropertyGrid propertyGrid;
    private readonly Button okButton;
    private readonly Button cancelButton;
    private readonly Panel buttonPanel;

    internal OptionsDialog()
    {
        propertyGrid = new PropertyGrid
        {
            Dock = DockStyle.Fill,
            ToolbarVisible = false,
            PropertySort = PropertySort.Alphabetical,
            SelectedObject = editedConfig
        };
        okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(90, 28) };
        cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(90, 28) };
        buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 44 };
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Resize += (s, e) => LayoutButtons();
        // OK swaps in the edited object. Code still holding the previous Config instance keeps the
        // old values.
        okButton.Click += (s, e) => Program.DefaultConfig = editedConfig;

        Text = "Options";
        ClientSize = new Size(520, 460);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        Controls.Add(propertyGrid);
        Controls.Add(buttonPanel);
        AcceptButton = okButton;
        CancelButton = cancelButton;
        LayoutButtons();
    }

    /// <summary>
    /// Cancel is placed 10 px from the right and OK 8 px to its left, updated on each panel resize.
    /// </summary>
    private void LayoutButtons()
    {
        cancelButton.Location = new Point(buttonPanel.ClientSize.Width - cancelButton.Width - 10, 8);
        okButton.Location = new Point(cancelButton.Left - okButton.Width - 8, 8);
    }
}
