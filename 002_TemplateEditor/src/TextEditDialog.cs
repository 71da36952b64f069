using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows a text (the template's source) for editing; <see cref="EditedText"/> holds the result after OK.
/// </summary>
internal class TextEditDialog : Form
{
    private readonly RichTextBox textBox;
    private readonly Button okButton;
    private readonly Button cancelButton;
    private readonly Panel buttonPanel;

    internal TextEditDialog(MainForm mainForm, string title, string text, bool readOnly)
    {
        textBox = new RichTextBox
        {
            Dock = DockStyle.Fill,
            Font = mainForm.AppFont ?? new Font(FontFamily.GenericMonospace, 9f),
            WordWrap = false,
            AcceptsTab = true,
            DetectUrls = false,
            ReadOnly = readOnly,
            Text = text
        };
        okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(90, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
        cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(90, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
        buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 44 };
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        okButton.Enabled = !readOnly;

        Text = title;
        ClientSize = new Size(800, 600);
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        Controls.Add(textBox);
        Controls.Add(buttonPanel);
        CancelButton = cancelButton;
        LayoutButtons();
        buttonPanel.Resize += (s, e) => LayoutButtons();
    }

    internal string EditedText => textBox.Text;

    private void LayoutButtons()
    {
        cancelButton.Location = new Point(buttonPanel.ClientSize.Width - cancelButton.Width - 10, 8);
        okButton.Location = new Point(cancelButton.Left - okButton.Width - 8, 8);
    }
}
