using System.Drawing;
using System.Windows.Forms;

namespace TemplateEditor
{
    /// <summary>
    /// Asks the user for one line of text.
    /// </summary>
    internal static class InputBox
    {
        /// <summary>Returns the text entered, or null when the user cancels.</summary>
        internal static string Show(string prompt, string title)
        {
            using (var form = new Form())
            using (var promptLabel = new Label())
            using (var textBox = new TextBox())
            using (var okButton = new Button())
            using (var cancelButton = new Button())
            {
                promptLabel.AutoSize = false;
                promptLabel.Location = new Point(12, 12);
                promptLabel.Size = new Size(336, 34);
                promptLabel.Text = prompt;
                textBox.Location = new Point(12, 50);
                textBox.Size = new Size(336, 20);
                textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                okButton.Text = "OK";
                okButton.DialogResult = DialogResult.OK;
                okButton.Location = new Point(192, 82);
                okButton.Size = new Size(75, 24);
                cancelButton.Text = "Cancel";
                cancelButton.DialogResult = DialogResult.Cancel;
                cancelButton.Location = new Point(273, 82);
                cancelButton.Size = new Size(75, 24);

                form.Text = title;
                form.ClientSize = new Size(360, 118);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.Controls.AddRange(new Control[] { promptLabel, textBox, okButton, cancelButton });
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                return form.ShowDialog() == DialogResult.OK ? textBox.Text : null;
            }
        }
    }
}
