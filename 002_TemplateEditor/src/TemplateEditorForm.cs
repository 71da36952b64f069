/*
 * Implements a modal dialog that edits a Template's version, priority, culture, up to three
 * detection keyphrases and OCR options. The constructor copies the template's current values into
 * the controls, and OkButton_Click writes the controls back into that same Template, which the
 * caller reads through EditedTemplate. Only the OK handler assigns to the template, so closing
 * through Cancel leaves it as it was. Both methods depend on the combo boxes holding items in the
 * same order as the cultures list, the fixed OCR mode list and ocrLanguages, because selected
 * indices are mapped straight back into those lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ByteScout.DocumentParser;

internal class TemplateEditorForm : Form
{
    /// <summary>
    /// Returns the template passed to the constructor; OkButton_Click writes its edits into this
    /// object.
    /// </summary>
    public Template EditedTemplate => template;

    /// <summary>
    /// Each entry is a code and a display name. The list is the culture combo's DataSource, so a
    /// list index equals a combo index.
    /// </summary>
    private List<string[]> cultures;
    /// <summary>
    /// The order must match ocrLanguageComboBox's items, because OkButton_Click looks up the chosen
    /// language by SelectedIndex.
    /// </summary>
    private readonly List<string> ocrLanguages;
    private readonly Template template;

    public TemplateEditorForm(Template e)
    {
        {
            cultures = new List<string[]> { new[] { "af", "Afrikaans" }, new[] { "ar", "Arabic" }, new[] { "az", "Azeri Latin" }, new[] { "be", "Belorussian" }, new[] { "bg", "Bulgarian" }, new[] { "bn", "Bengali" }, new[] { "bn-BD", "Bengali (Bangladesh)" }, new[] { "bn-IN", "Bengali (India)" }, new[] { "bs", "Bosnian" }, new[] { "ca", "Catalan" }, new[] { "ceb", "Cebuano" }, new[] { "cs", "Czech" }, new[] { "cy", "Welsh" }, new[] { "da", "Danish" }, new[] { "de", "German" }, new[] { "dv", "Maldivian" }, new[] { "el", "Greek" }, new[] { "en-US", "English" }, new[] { "es", "Spanish" }, new[] { "et", "Estonian" }, new[] { "fa", "Farsi" }, new[] { "fi", "Finnish" }, new[] { "fil", "Filipino" }, new[] { "fo", "Faroese" }, new[] { "fr", "French" }, new[] { "fr-BE", "French (Belgium)" }, new[] { "fr-CA", "French (Canada)" }, new[] { "fr-CH", "French (Switzerland)" }, new[] { "ga", "Irish" }, new[] { "gd", "Gallickian" }, new[] { "gu", "Gujurati" }, new[] { "he", "Hebrew" }, new[] { "hi", "Hindi" } };
            ocrLanguages = StringInterner.GetAvailableLanguages();
            this.template = e;
            // Creates the controls, so it must run before any control is read or set below.
            this.InitializeComponent();
            this.versionTextBox.Text = this.EditedTemplate.TemplateVersion;
            this.rankTextBox.Text = this.EditedTemplate.TemplatePriority.ToString();
            this.cultureComboBox.DataSource = this.cultures;
            // Shows each pair as "code - name", for example "de - German", while SelectedItem
            // stays the string array.
            this.cultureComboBox.Format += delegate(object sender, ListControlConvertEventArgs args) { args.Value = ((string[])args.ListItem)[0] + @" - " + ((string[])args.ListItem)[1]; };
            var culture = this.EditedTemplate.Culture ?? "en-US";
            // A null culture becomes "en-US". A culture not in the list, such as "ja", gives -1
            // and leaves nothing selected; OkButton_Click then stores the combo's text instead.
            this.cultureComboBox.SelectedIndex = this.cultures.FindIndex(item => item[0] == culture);
            // Only the first three keywords are shown. Any further keywords are lost on OK,
            // because the list is cleared and rebuilt from these three boxes.
            this.keyphrase1TextBox.Text = this.EditedTemplate.DetectionRules.Keywords.Count > 0 ? this.EditedTemplate.DetectionRules.Keywords[0] : string.Empty;
            this.keyphrase2TextBox.Text = this.EditedTemplate.DetectionRules.Keywords.Count > 1 ? this.EditedTemplate.DetectionRules.Keywords[1] : string.Empty;
            this.keyphrase3TextBox.Text = this.EditedTemplate.DetectionRules.Keywords.Count > 2 ? this.EditedTemplate.DetectionRules.Keywords[2] : string.Empty;
            // A null Options, a null mode or an unknown mode all fall to index 0, Legacy, matching
            // the item order set in InitializeComponent.
            switch ((this.EditedTemplate.Options?.OcrMode ?? "").ToLower())
            {
                case "legacy":
                    {
                        this.ocrModeComboBox.SelectedIndex = 0;
                        break;
                    }
                case "standard":
                    {
                        this.ocrModeComboBox.SelectedIndex = 1;
                        break;
                    }
                case "advanced":
                    {
                        this.ocrModeComboBox.SelectedIndex = 2;
                        break;
                    }
                default:
                    {
                        this.ocrModeComboBox.SelectedIndex = 0;
                        break;
                    }
            }
            foreach (var language in this.ocrLanguages) this.ocrLanguageComboBox.Items.Add(StringInterner.Intern(language));
            // Defaults to "eng". A language not in the list gives -1, and OkButton_Click then
            // leaves OcrLanguage unchanged.
            this.ocrLanguageComboBox.SelectedIndex = this.ocrLanguages.IndexOf(this.EditedTemplate.Options?.OcrLanguage ?? "eng");
        }
    }

    private void EditForm_FormClosing(object e, FormClosingEventArgs m)
    {
    }

    /// <summary>
    /// okButton has DialogResult OK, so this handler runs and then the dialog closes with OK.
    /// </summary>
    private void OkButton_Click(object e, EventArgs m)
    {
        this.EditedTemplate.TemplateVersion = this.versionTextBox.Text;
        // Text that is not a whole number keeps the old priority.
        if (int.TryParse(this.rankTextBox.Text, out var priority))
        {
            this.EditedTemplate.TemplatePriority = priority;
        }

        if (this.cultureComboBox.SelectedIndex != -1)
        {
            this.EditedTemplate.Culture = ((string[])this.cultureComboBox.SelectedItem)[0];
        }
        else
        {
            // The culture combo is not a drop-down list, so typed text is stored as it is.
            this.EditedTemplate.Culture = this.cultureComboBox.Text;
        }

        // Empty boxes are skipped. If box 1 is empty and box 2 holds "Invoice", the result is
        // ["Invoice"], which shows in box 1 the next time the dialog opens.
        var keywords = new List<string>();
        if (!string.IsNullOrEmpty(this.keyphrase1TextBox.Text)) keywords.Add(this.keyphrase1TextBox.Text);
        if (!string.IsNullOrEmpty(this.keyphrase2TextBox.Text)) keywords.Add(this.keyphrase2TextBox.Text);
        if (!string.IsNullOrEmpty(this.keyphrase3TextBox.Text)) keywords.Add(this.keyphrase3TextBox.Text);
        this.EditedTemplate.DetectionRules.Keywords.Clear();
        this.EditedTemplate.DetectionRules.Keywords.AddRange(keywords);
        // Created when missing, because the mode and language below are written into Options.
        if (this.EditedTemplate.Options == null)
        {
            EditedTemplate.Options = new TemplateOptions();
        }

        switch (this.ocrModeComboBox.SelectedIndex)
        {
            case 0:
                this.EditedTemplate.Options.OcrMode = "legacy";
                break;
            case 1:
                this.EditedTemplate.Options.OcrMode = "standard";
                break;
            case 2:
                this.EditedTemplate.Options.OcrMode = "advanced";
                break;
            // With no selection the existing mode is kept.
            default:
                break;
        }

        if (this.ocrLanguageComboBox.SelectedIndex >= 0)
        {
            this.EditedTemplate.Options.OcrLanguage = this.ocrLanguages[this.ocrLanguageComboBox.SelectedIndex];
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    private IContainer components;
    private ComboBox ocrLanguageComboBox;
    private Label ocrLanguageLabel;
    private Button cancelButton;
    private Button okButton;
    private ToolTip toolTip;
    private TextBox versionTextBox;
    private Label versionLabel;
    private Label rankLabel;
    private TextBox rankTextBox;
    private ComboBox ocrModeComboBox;
    private Label ocrModeLabel;
    private GroupBox detectionRulesGroupBox;
    private TextBox keyphrase1TextBox;
    private TextBox keyphrase2TextBox;
    private TextBox keyphrase3TextBox;
    private Label keyphrase1Label;
    private Label keyphrase2Label;
    private Label keyphrase3Label;
    private ComboBox cultureComboBox;
    private Label cultureLabel;

    /// <summary>
    /// The detection rules group is hidden, so keyphrases cannot be edited here; they are only
    /// loaded by the constructor and written back on OK.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this.ocrLanguageComboBox = new ComboBox();
        this.ocrLanguageLabel = new Label();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.toolTip = new ToolTip(this.components);
        this.detectionRulesGroupBox = new GroupBox();
        this.keyphrase3Label = new Label();
        this.keyphrase2Label = new Label();
        this.keyphrase1Label = new Label();
        this.keyphrase3TextBox = new TextBox();
        this.keyphrase2TextBox = new TextBox();
        this.keyphrase1TextBox = new TextBox();
        this.cultureComboBox = new ComboBox();
        this.versionTextBox = new TextBox();
        this.versionLabel = new Label();
        this.rankLabel = new Label();
        this.rankTextBox = new TextBox();
        this.ocrModeComboBox = new ComboBox();
        this.ocrModeLabel = new Label();
        this.cultureLabel = new Label();
        this.detectionRulesGroupBox.SuspendLayout();
        this.SuspendLayout();

        this.ocrLanguageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.ocrLanguageComboBox.FormattingEnabled = true;
        this.ocrLanguageComboBox.Location = new System.Drawing.Point(159, 183);
        this.ocrLanguageComboBox.Margin = new Padding(4, 5, 4, 5);
        this.ocrLanguageComboBox.Name = "comboBox1";
        this.ocrLanguageComboBox.Size = new System.Drawing.Size(331, 28);
        this.ocrLanguageComboBox.TabIndex = 2;

        this.ocrLanguageLabel.AutoSize = true;
        this.ocrLanguageLabel.Location = new System.Drawing.Point(18, 188);
        this.ocrLanguageLabel.Margin = new Padding(4, 0, 4, 0);
        this.ocrLanguageLabel.Name = "label1";
        this.ocrLanguageLabel.Size = new System.Drawing.Size(114, 20);
        this.ocrLanguageLabel.TabIndex = 3;
        this.ocrLanguageLabel.Text = "OCR Language:";

        this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(388, 383);
        this.cancelButton.Margin = new Padding(4, 5, 4, 5);
        this.cancelButton.Name = "button1";
        this.cancelButton.Size = new System.Drawing.Size(112, 35);
        this.cancelButton.TabIndex = 4;
        this.cancelButton.Text = "Cancel";
        this.cancelButton.UseVisualStyleBackColor = true;

        this.okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(266, 383);
        this.okButton.Margin = new Padding(4, 5, 4, 5);
        this.okButton.Name = "button2";
        this.okButton.Size = new System.Drawing.Size(112, 35);
        this.okButton.TabIndex = 3;
        this.okButton.Text = "Ok";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += this.OkButton_Click;

        this.detectionRulesGroupBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
 | AnchorStyles.Right);
        this.detectionRulesGroupBox.Controls.Add(this.keyphrase3Label);
        this.detectionRulesGroupBox.Controls.Add(this.keyphrase2Label);
        this.detectionRulesGroupBox.Controls.Add(this.keyphrase1Label);
        this.detectionRulesGroupBox.Controls.Add(this.keyphrase3TextBox);
        this.detectionRulesGroupBox.Controls.Add(this.keyphrase2TextBox);
        this.detectionRulesGroupBox.Controls.Add(this.keyphrase1TextBox);
        this.detectionRulesGroupBox.Location = new System.Drawing.Point(18, 231);
        this.detectionRulesGroupBox.Margin = new Padding(4, 5, 4, 5);
        this.detectionRulesGroupBox.Name = "groupBox1";
        this.detectionRulesGroupBox.Padding = new Padding(4, 5, 4, 5);
        this.detectionRulesGroupBox.Size = new System.Drawing.Size(482, 149);
        this.detectionRulesGroupBox.TabIndex = 14;
        this.detectionRulesGroupBox.TabStop = false;
        this.detectionRulesGroupBox.Text = "Detection Rules";
        this.toolTip.SetToolTip(this.detectionRulesGroupBox, "Keyphrases to identify this document type when templates for multiple document types are uploaded.");

        this.detectionRulesGroupBox.Visible = false;

        this.keyphrase3Label.AutoSize = true;
        this.keyphrase3Label.Location = new System.Drawing.Point(8, 114);
        this.keyphrase3Label.Margin = new Padding(4, 0, 4, 0);
        this.keyphrase3Label.Name = "label5";
        this.keyphrase3Label.Size = new System.Drawing.Size(82, 20);
        this.keyphrase3Label.TabIndex = 17;
        this.keyphrase3Label.Text = "Keyphrase 3";

        this.keyphrase2Label.AutoSize = true;
        this.keyphrase2Label.Location = new System.Drawing.Point(8, 74);
        this.keyphrase2Label.Margin = new Padding(4, 0, 4, 0);
        this.keyphrase2Label.Name = "label6";
        this.keyphrase2Label.Size = new System.Drawing.Size(82, 20);
        this.keyphrase2Label.TabIndex = 16;
        this.keyphrase2Label.Text = "Keyphrase 2";

        this.keyphrase1Label.AutoSize = true;
        this.keyphrase1Label.Location = new System.Drawing.Point(8, 34);
        this.keyphrase1Label.Margin = new Padding(4, 0, 4, 0);
        this.keyphrase1Label.Name = "label4";
        this.keyphrase1Label.Size = new System.Drawing.Size(82, 20);
        this.keyphrase1Label.TabIndex = 15;
        this.keyphrase1Label.Text = "Keyphrase 1";

        this.keyphrase3TextBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
 | AnchorStyles.Right);
        this.keyphrase3TextBox.Location = new System.Drawing.Point(144, 109);
        this.keyphrase3TextBox.Margin = new Padding(4, 5, 4, 5);
        this.keyphrase3TextBox.Name = "textBox4";
        this.keyphrase3TextBox.Size = new System.Drawing.Size(328, 26);
        this.keyphrase3TextBox.TabIndex = 8;
        this.toolTip.SetToolTip(this.keyphrase3TextBox, "Keyphrases to identify this document type when templates for multiple document types are uploaded.");

        this.keyphrase2TextBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
 | AnchorStyles.Right);
        this.keyphrase2TextBox.Location = new System.Drawing.Point(144, 69);
        this.keyphrase2TextBox.Margin = new Padding(4, 5, 4, 5);
        this.keyphrase2TextBox.Name = "textBox5";
        this.keyphrase2TextBox.Size = new System.Drawing.Size(328, 26);
        this.keyphrase2TextBox.TabIndex = 7;
        this.toolTip.SetToolTip(this.keyphrase2TextBox, "Keyphrases to identify this document type when templates for multiple document types are uploaded.");

        this.keyphrase1TextBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
 | AnchorStyles.Right);
        this.keyphrase1TextBox.Location = new System.Drawing.Point(144, 29);
        this.keyphrase1TextBox.Margin = new Padding(4, 5, 4, 5);
        this.keyphrase1TextBox.Name = "textBox6";
        this.keyphrase1TextBox.Size = new System.Drawing.Size(328, 26);
        this.keyphrase1TextBox.TabIndex = 6;
        this.toolTip.SetToolTip(this.keyphrase1TextBox, "Keyphrases to identify this document type when templates for multiple document types are uploaded.");

        this.cultureComboBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
 | AnchorStyles.Right);
        this.cultureComboBox.FormattingEnabled = true;
        this.cultureComboBox.Location = new System.Drawing.Point(159, 100);
        this.cultureComboBox.Margin = new Padding(4, 5, 4, 5);
        this.cultureComboBox.Name = "comboBox2";
        this.cultureComboBox.Size = new System.Drawing.Size(331, 28);
        this.cultureComboBox.TabIndex = 15;
        this.toolTip.SetToolTip(this.cultureComboBox, "The culture of the document. This is the culture that will be used to parse dates, addresses, and other fields in addition to the culture of the current Windows user. Can be left blank and it will default to English-US unless specified otherwise by the field regex.");

        this.versionTextBox.Location = new System.Drawing.Point(159, 20);
        this.versionTextBox.Margin = new Padding(4, 5, 4, 5);
        this.versionTextBox.Name = "textBox1";
        this.versionTextBox.ReadOnly = true;
        this.versionTextBox.Size = new System.Drawing.Size(73, 26);
        this.versionTextBox.TabIndex = 0;

        this.versionLabel.AutoSize = true;
        this.versionLabel.ForeColor = System.Drawing.SystemColors.ControlDark;
        this.versionLabel.Location = new System.Drawing.Point(18, 25);
        this.versionLabel.Margin = new Padding(4, 0, 4, 0);
        this.versionLabel.Name = "label2";
        this.versionLabel.Size = new System.Drawing.Size(129, 20);
        this.versionLabel.TabIndex = 9;
        this.versionLabel.Text = "Template Version:";

        this.rankLabel.AutoSize = true;
        this.rankLabel.ForeColor = System.Drawing.SystemColors.ControlDark;
        this.rankLabel.Location = new System.Drawing.Point(18, 65);
        this.rankLabel.Margin = new Padding(4, 0, 4, 0);
        this.rankLabel.Name = "label3";
        this.rankLabel.Size = new System.Drawing.Size(125, 20);
        this.rankLabel.TabIndex = 11;
        this.rankLabel.Text = "Template Rank:";

        this.rankTextBox.Location = new System.Drawing.Point(159, 60);
        this.rankTextBox.Margin = new Padding(4, 5, 4, 5);
        this.rankTextBox.Name = "textBox2";
        this.rankTextBox.Size = new System.Drawing.Size(73, 26);
        this.rankTextBox.TabIndex = 0;

        this.ocrModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.ocrModeComboBox.FormattingEnabled = true;
        this.ocrModeComboBox.Items.AddRange(new object[] { "Legacy", "Standard", "Advanced" });
        this.ocrModeComboBox.Location = new System.Drawing.Point(159, 142);
        this.ocrModeComboBox.Margin = new Padding(4, 5, 4, 5);
        this.ocrModeComboBox.Name = "comboBox3";
        this.ocrModeComboBox.Size = new System.Drawing.Size(331, 28);
        this.ocrModeComboBox.TabIndex = 1;

        this.ocrModeLabel.AutoSize = true;
        this.ocrModeLabel.Location = new System.Drawing.Point(18, 146);
        this.ocrModeLabel.Margin = new Padding(4, 0, 4, 0);
        this.ocrModeLabel.Name = "label7";
        this.ocrModeLabel.Size = new System.Drawing.Size(88, 20);
        this.ocrModeLabel.TabIndex = 13;
        this.ocrModeLabel.Text = "OCR Method:";

        this.cultureLabel.AutoSize = true;
        this.cultureLabel.Location = new System.Drawing.Point(18, 105);
        this.cultureLabel.Margin = new Padding(4, 0, 4, 0);
        this.cultureLabel.Name = "label8";
        this.cultureLabel.Size = new System.Drawing.Size(60, 20);
        this.cultureLabel.TabIndex = 16;
        this.cultureLabel.Text = "Culture:";

        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF((float)(144F), (float)(144F));
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(518, 437);
        this.Controls.Add(this.cultureLabel);
        this.Controls.Add(this.cultureComboBox);
        this.Controls.Add(this.detectionRulesGroupBox);
        this.Controls.Add(this.ocrModeLabel);
        this.Controls.Add(this.ocrModeComboBox);
        this.Controls.Add(this.rankLabel);
        this.Controls.Add(this.rankTextBox);
        this.Controls.Add(this.versionLabel);
        this.Controls.Add(this.versionTextBox);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.ocrLanguageLabel);
        this.Controls.Add(this.ocrLanguageComboBox);
        this.Margin = new Padding(4, 5, 4, 5);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "Edit";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Edit";
        this.FormClosing += this.EditForm_FormClosing;

        this.detectionRulesGroupBox.ResumeLayout(false);
        this.detectionRulesGroupBox.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
