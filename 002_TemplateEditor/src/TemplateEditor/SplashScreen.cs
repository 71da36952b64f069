/*
 * A borderless splash window centered on the screen that only shows a bitmap from the project
 * resources. It has no control box, icon or taskbar entry, and with scaling off its client area is
 * a fixed 500 by 96 pixels.
 */
using System.Windows.Forms;

using TemplateEditor.Properties;

namespace TemplateEditor
{
    public class SplashScreen : Form
    {

        /// <summary>
        /// InitializeComponent never assigns this field, so it stays null and Dispose skips it.
        /// </summary>
        System.ComponentModel.IContainer components = null;
        private PictureBox pictureBox;

        public SplashScreen()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pictureBox = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            SuspendLayout();
            pictureBox.Image = Resources.BitmapResource11;
            pictureBox.Location = new System.Drawing.Point(0, 0);
            pictureBox.Margin = new Padding(0);
            pictureBox.Name = StringDecoder.Decode("", 57825);
            pictureBox.Size = new System.Drawing.Size(500, 96);
            pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox.TabIndex = 0;
            pictureBox.TabStop = false;
            AutoScaleMode = AutoScaleMode.None;
            AutoValidate = AutoValidate.Disable;
            ClientSize = new System.Drawing.Size(500, 96);            
            ControlBox = false;            
            Controls.Add(pictureBox);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringDecoder.Decode("", 63708);
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringDecoder.Decode("", 63708);
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
