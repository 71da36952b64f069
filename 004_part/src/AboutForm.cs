using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Shows the product name, version and copyright of the program.
/// </summary>
internal sealed class AboutForm : Form
{
	private Label productLabel;
	private Label versionLabel;
	private Label copyrightLabel;
	private Button okButton;

	public AboutForm()
	{
		InitializeComponent();

		Assembly assembly = Assembly.GetExecutingAssembly();
		object[] products = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
		object[] copyrights = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

		// Falls back to Application.ProductName when the assembly carries no product attribute, so
		// the label always gets text.
		productLabel.Text = products.Length > 0 ? ((AssemblyProductAttribute)products[0]).Product : Application.ProductName;
		versionLabel.Text = "Version " + assembly.GetName().Version;
		copyrightLabel.Text = copyrights.Length > 0 ? ((AssemblyCopyrightAttribute)copyrights[0]).Copyright : string.Empty;
		// The title reuses the label text, so this must run after the label is filled.
		Text = "About " + productLabel.Text;
	}

	private void InitializeComponent()
	{
		productLabel = new Label();
		versionLabel = new Label();
		copyrightLabel = new Label();
		okButton = new Button();
		SuspendLayout();

		productLabel.AutoSize = true;
		productLabel.Font = new Font(Font, FontStyle.Bold);
		productLabel.Location = new Point(16, 16);
		productLabel.Name = "productLabel";

		versionLabel.AutoSize = true;
		versionLabel.Location = new Point(16, 44);
		versionLabel.Name = "versionLabel";

		copyrightLabel.AutoSize = true;
		copyrightLabel.Location = new Point(16, 72);
		copyrightLabel.Name = "copyrightLabel";

		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(262, 108);
		okButton.Name = "okButton";
		okButton.Size = new Size(90, 28);
		okButton.Text = "OK";
		okButton.UseVisualStyleBackColor = true;

		AcceptButton = okButton;
		CancelButton = okButton;
		ClientSize = new Size(368, 150);
		Controls.Add(productLabel);
		Controls.Add(versionLabel);
		Controls.Add(copyrightLabel);
		Controls.Add(okButton);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "AboutForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		ResumeLayout(false);
		PerformLayout();
	}
}
