/*
 * Keeps the Orientation bit mask of a shared ScanOptions object in step with sixteen direction
 * check boxes, and previews each direction as an arrow picture. The constructor first loads the
 * boxes from the mask and only then wires the handlers, so loading does not write back. After
 * that, every CheckedChanged rebuilds the whole mask from all the boxes and stores it on the
 * options object. Hovering a box shows that direction's resource image; leaving clears it, and a
 * timer restores a placeholder bitmap. Reset clears every box except left-to-right and then stores
 * OrientationType.Default, while OK hands control to the parent MainForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BarCodeReader.Properties;

/// <summary>
/// Writes straight to options.Orientation on each toggle, so the new mask is already in place
/// before OK is pressed.
/// </summary>
internal sealed class OrientationSelector : UserControl
{
    /// <summary>
    /// The source of the initial check states and the target of every change; TypeSelector is also
    /// read once to colour the warning.
    /// </summary>
    private readonly ScanOptions options;
    /// <summary>
    /// A bitmap the size of arrowBox, shown whenever no direction is hovered.
    /// </summary>
    private Bitmap placeholderImage;

    /// <summary>
    /// Delays putting the placeholder back after the pointer leaves a box, so that entering another
    /// box in time cancels the restore.
    /// </summary>
    private Timer arrowImageTimer;

    private IContainer components;
    private Label labelDot45Down;
    private CheckBox checkBoxBottomRightToTopLeft45;
    private Label labelDot22Down;
    private CheckBox checkBoxBottomRightToTopLeft22;
    private Label labelDot11Down;
    private CheckBox checkBoxBottomRightToTopLeft11;
    private Label labelDot45Up;
    private CheckBox checkBoxTopRightToBottomLeft45;
    private Label labelDot22Up;
    private CheckBox checkBoxTopRightToBottomLeft22;
    private Label labelDot11Up;
    private CheckBox checkBoxTopRightToBottomLeft11;
    private Label labelDotHorizontal;
    /// <summary>
    /// The preview area; its size at construction fixes the size of the placeholder bitmap.
    /// </summary>
    private PictureBox arrowBox;
    private CheckBox checkBoxRightToLeft;
    private CheckBox checkBoxVerticalBottomToTop;
    private CheckBox checkBoxBottomLeftToTopRight45;
    private CheckBox checkBoxBottomLeftToTopRight22;
    private CheckBox checkBoxBottomLeftToTopRight11;
    private CheckBox checkBoxTopLeftToBottomRight45;
    private CheckBox checkBoxTopLeftToBottomRight22;
    private CheckBox checkBoxTopLeftToBottomRight11;
    private CheckBox checkBoxLeftToRight;
    private CheckBox checkBoxVerticalTopToBottom;
    private Panel headerPanel;
    private Label headerCaption;
    private Label labelDescription;
    private Button okButton;
    private Button resetButton;
    private Label labelWarning;

    public OrientationSelector(ScanOptions settings)
    {
        options = settings;
        InitializeComponent();
        // arrowBox exists only after InitializeComponent, so the bitmap can only be sized here and
        // not in a field initializer.
        placeholderImage = new Bitmap(arrowBox.Width, arrowBox.Height);
        arrowImageTimer = new Timer();
        // Gives a 600 ms window after MouseLeave in which a MouseEnter on any box stops the timer
        // before the placeholder appears.
        arrowImageTimer.Interval = 600;
        arrowImageTimer.Tick += ArrowImageTimer_Tick;
        // The using block disposes the Graphics before the bitmap is handed to arrowBox.
        using (var formGraphics = Graphics.FromImage(placeholderImage))
        {
            TextRenderer.DrawText(formGraphics, "", arrowBox.Font, arrowBox.ClientRectangle, SystemColors.GrayText, arrowBox.BackColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
        arrowBox.Image = placeholderImage;
        // The warning turns red when the type selector reports no 1D type selected, and uses the
        // normal control colour otherwise.
        labelWarning.ForeColor = (!options.TypeSelector.IsAny1DSelected()) ? Color.Red : SystemColors.ControlText;
        // A box is checked only if every bit of its flag is present in the mask; a mask holding
        // HorizontalFromLeftToRight and VerticalFromTopToBottom checks those two boxes and clears
        // the rest.
        checkBoxVerticalBottomToTop.Checked = (options.Orientation & OrientationType.VerticalFromBottomToTop) == OrientationType.VerticalFromBottomToTop;
        checkBoxBottomLeftToTopRight45.Checked = (options.Orientation & OrientationType.DiagonalFromBottomLeftToTopRight45) == OrientationType.DiagonalFromBottomLeftToTopRight45;
        checkBoxTopRightToBottomLeft45.Checked = (options.Orientation & OrientationType.DiagonalFromTopRightToBottomLeft45) == OrientationType.DiagonalFromTopRightToBottomLeft45;
        checkBoxBottomLeftToTopRight22.Checked = (options.Orientation & OrientationType.DiagonalFromBottomLeftToTopRight22) == OrientationType.DiagonalFromBottomLeftToTopRight22;
        checkBoxTopRightToBottomLeft22.Checked = (options.Orientation & OrientationType.DiagonalFromTopRightToBottomLeft22) == OrientationType.DiagonalFromTopRightToBottomLeft22;
        checkBoxBottomLeftToTopRight11.Checked = (options.Orientation & OrientationType.DiagonalFromBottomLeftToTopRight11) == OrientationType.DiagonalFromBottomLeftToTopRight11;
        checkBoxTopRightToBottomLeft11.Checked = (options.Orientation & OrientationType.DiagonalFromTopRightToBottomLeft11) == OrientationType.DiagonalFromTopRightToBottomLeft11;
        checkBoxLeftToRight.Checked = (options.Orientation & OrientationType.HorizontalFromLeftToRight) == OrientationType.HorizontalFromLeftToRight;
        checkBoxRightToLeft.Checked = (options.Orientation & OrientationType.HorizontalFromRightToLeft) == OrientationType.HorizontalFromRightToLeft;
        checkBoxTopLeftToBottomRight11.Checked = (options.Orientation & OrientationType.DiagonalFromTopLeftToBottomRight11) == OrientationType.DiagonalFromTopLeftToBottomRight11;
        checkBoxBottomRightToTopLeft11.Checked = (options.Orientation & OrientationType.DiagonalFromBottomRightToTopLeft11) == OrientationType.DiagonalFromBottomRightToTopLeft11;
        checkBoxTopLeftToBottomRight22.Checked = (options.Orientation & OrientationType.DiagonalFromTopLeftToBottomRight22) == OrientationType.DiagonalFromTopLeftToBottomRight22;
        checkBoxBottomRightToTopLeft22.Checked = (options.Orientation & OrientationType.DiagonalFromBottomRightToTopLeft22) == OrientationType.DiagonalFromBottomRightToTopLeft22;
        checkBoxTopLeftToBottomRight45.Checked = (options.Orientation & OrientationType.DiagonalFromTopLeftToBottomRight45) == OrientationType.DiagonalFromTopLeftToBottomRight45;
        checkBoxBottomRightToTopLeft45.Checked = (options.Orientation & OrientationType.DiagonalFromBottomRightToTopLeft45) == OrientationType.DiagonalFromBottomRightToTopLeft45;
        checkBoxVerticalTopToBottom.Checked = (options.Orientation & OrientationType.VerticalFromTopToBottom) == OrientationType.VerticalFromTopToBottom;
        // Handlers are attached only after all Checked values are loaded. Attached earlier, each
        // load step would fire Direction_CheckedChanged and rewrite options.Orientation from
        // partly loaded boxes.
        checkBoxVerticalBottomToTop.CheckedChanged += Direction_CheckedChanged;
        checkBoxVerticalBottomToTop.MouseEnter += Arrow_MouseEnter;
        checkBoxVerticalBottomToTop.MouseLeave += Arrow_MouseLeave;
        checkBoxBottomLeftToTopRight45.CheckedChanged += Direction_CheckedChanged;
        checkBoxBottomLeftToTopRight45.MouseEnter += Arrow_MouseEnter;
        checkBoxBottomLeftToTopRight45.MouseLeave += Arrow_MouseLeave;
        checkBoxTopRightToBottomLeft45.CheckedChanged += Direction_CheckedChanged;
        checkBoxTopRightToBottomLeft45.MouseEnter += Arrow_MouseEnter;
        checkBoxTopRightToBottomLeft45.MouseLeave += Arrow_MouseLeave;
        checkBoxBottomLeftToTopRight22.CheckedChanged += Direction_CheckedChanged;
        checkBoxBottomLeftToTopRight22.MouseEnter += Arrow_MouseEnter;
        checkBoxBottomLeftToTopRight22.MouseLeave += Arrow_MouseLeave;
        checkBoxTopRightToBottomLeft22.CheckedChanged += Direction_CheckedChanged;
        checkBoxTopRightToBottomLeft22.MouseEnter += Arrow_MouseEnter;
        checkBoxTopRightToBottomLeft22.MouseLeave += Arrow_MouseLeave;
        checkBoxBottomLeftToTopRight11.CheckedChanged += Direction_CheckedChanged;
        checkBoxBottomLeftToTopRight11.MouseEnter += Arrow_MouseEnter;
        checkBoxBottomLeftToTopRight11.MouseLeave += Arrow_MouseLeave;
        checkBoxTopRightToBottomLeft11.CheckedChanged += Direction_CheckedChanged;
        checkBoxTopRightToBottomLeft11.MouseEnter += Arrow_MouseEnter;
        checkBoxTopRightToBottomLeft11.MouseLeave += Arrow_MouseLeave;
        checkBoxLeftToRight.CheckedChanged += Direction_CheckedChanged;
        checkBoxLeftToRight.MouseEnter += Arrow_MouseEnter;
        checkBoxLeftToRight.MouseLeave += Arrow_MouseLeave;
        checkBoxRightToLeft.CheckedChanged += Direction_CheckedChanged;
        checkBoxRightToLeft.MouseEnter += Arrow_MouseEnter;
        checkBoxRightToLeft.MouseLeave += Arrow_MouseLeave;
        checkBoxTopLeftToBottomRight11.CheckedChanged += Direction_CheckedChanged;
        checkBoxTopLeftToBottomRight11.MouseEnter += Arrow_MouseEnter;
        checkBoxTopLeftToBottomRight11.MouseLeave += Arrow_MouseLeave;
        checkBoxBottomRightToTopLeft11.CheckedChanged += Direction_CheckedChanged;
        checkBoxBottomRightToTopLeft11.MouseEnter += Arrow_MouseEnter;
        checkBoxBottomRightToTopLeft11.MouseLeave += Arrow_MouseLeave;
        checkBoxTopLeftToBottomRight22.CheckedChanged += Direction_CheckedChanged;
        checkBoxTopLeftToBottomRight22.MouseEnter += Arrow_MouseEnter;
        checkBoxTopLeftToBottomRight22.MouseLeave += Arrow_MouseLeave;
        checkBoxBottomRightToTopLeft22.CheckedChanged += Direction_CheckedChanged;
        checkBoxBottomRightToTopLeft22.MouseEnter += Arrow_MouseEnter;
        checkBoxBottomRightToTopLeft22.MouseLeave += Arrow_MouseLeave;
        checkBoxTopLeftToBottomRight45.CheckedChanged += Direction_CheckedChanged;
        checkBoxTopLeftToBottomRight45.MouseEnter += Arrow_MouseEnter;
        checkBoxTopLeftToBottomRight45.MouseLeave += Arrow_MouseLeave;
        checkBoxBottomRightToTopLeft45.CheckedChanged += Direction_CheckedChanged;
        checkBoxBottomRightToTopLeft45.MouseEnter += Arrow_MouseEnter;
        checkBoxBottomRightToTopLeft45.MouseLeave += Arrow_MouseLeave;
        checkBoxVerticalTopToBottom.CheckedChanged += Direction_CheckedChanged;
        checkBoxVerticalTopToBottom.MouseEnter += Arrow_MouseEnter;
        checkBoxVerticalTopToBottom.MouseLeave += Arrow_MouseLeave;
    }

    /// <summary>
    /// Rebuilds the mask from scratch instead of flipping one bit, so the result depends only on
    /// the current check states and not on which box sent the event. Any bits of
    /// options.Orientation not covered by one of the boxes are dropped on the first toggle. With no
    /// box checked the mask is 0.
    /// </summary>
    private void Direction_CheckedChanged(object sender, EventArgs e)
    {
        // Starts from no bits set; each checked box ORs in its flag, so the order of the tests
        // does not affect the result.
        OrientationType flag = 0;
        if (checkBoxVerticalBottomToTop.Checked)
        {
            flag |= OrientationType.VerticalFromBottomToTop;
        }
        if (checkBoxBottomLeftToTopRight45.Checked)
        {
            flag |= OrientationType.DiagonalFromBottomLeftToTopRight45;
        }
        if (checkBoxTopRightToBottomLeft45.Checked)
        {
            flag |= OrientationType.DiagonalFromTopRightToBottomLeft45;
        }
        if (checkBoxBottomLeftToTopRight22.Checked)
        {
            flag |= OrientationType.DiagonalFromBottomLeftToTopRight22;
        }
        if (checkBoxTopRightToBottomLeft22.Checked)
        {
            flag |= OrientationType.DiagonalFromTopRightToBottomLeft22;
        }
        if (checkBoxBottomLeftToTopRight11.Checked)
        {
            flag |= OrientationType.DiagonalFromBottomLeftToTopRight11;
        }
        if (checkBoxTopRightToBottomLeft11.Checked)
        {
            flag |= OrientationType.DiagonalFromTopRightToBottomLeft11;
        }
        if (checkBoxLeftToRight.Checked)
        {
            flag |= OrientationType.HorizontalFromLeftToRight;
        }
        if (checkBoxRightToLeft.Checked)
        {
            flag |= OrientationType.HorizontalFromRightToLeft;
        }
        if (checkBoxTopLeftToBottomRight11.Checked)
        {
            flag |= OrientationType.DiagonalFromTopLeftToBottomRight11;
        }
        if (checkBoxBottomRightToTopLeft11.Checked)
        {
            flag |= OrientationType.DiagonalFromBottomRightToTopLeft11;
        }
        if (checkBoxTopLeftToBottomRight22.Checked)
        {
            flag |= OrientationType.DiagonalFromTopLeftToBottomRight22;
        }
        if (checkBoxBottomRightToTopLeft22.Checked)
        {
            flag |= OrientationType.DiagonalFromBottomRightToTopLeft22;
        }
        if (checkBoxTopLeftToBottomRight45.Checked)
        {
            flag |= OrientationType.DiagonalFromTopLeftToBottomRight45;
        }
        if (checkBoxBottomRightToTopLeft45.Checked)
        {
            flag |= OrientationType.DiagonalFromBottomRightToTopLeft45;
        }
        if (checkBoxVerticalTopToBottom.Checked)
        {
            flag |= OrientationType.VerticalFromTopToBottom;
        }
        // Stored on every toggle, including each change made inside ResetOrientation.
        options.Orientation = flag;
    }

    /// <summary>
    /// Picks the preview by comparing the sender's reference against each box in turn; a sender
    /// matching no box keeps whatever image is shown.
    /// </summary>
    private void Arrow_MouseEnter(object sender, EventArgs e)
    {
        if (sender == checkBoxVerticalBottomToTop)
        {
            arrowBox.Image = Resources.Vertical_From_Bottom_To_Top;
        }
        else if (sender == checkBoxBottomLeftToTopRight45)
        {
            arrowBox.Image = Resources.Diagonal_Bold_45_From_Bottom_Left_To_Top_Right;
        }
        else if (sender == checkBoxTopRightToBottomLeft45)
        {
            arrowBox.Image = Resources.Diagonal_Bold_45_From_Top_Right_To_Bottom_Left;
        }
        else if (sender == checkBoxBottomLeftToTopRight22)
        {
            arrowBox.Image = Resources.Diagonal_Bold_22_From_Bottom_Left_To_Top_Right;
        }
        else if (sender == checkBoxTopRightToBottomLeft22)
        {
            arrowBox.Image = Resources.Diagonal_Bold_22_From_Top_Right_To_Bottom_Left;
        }
        else if (sender == checkBoxBottomLeftToTopRight11)
        {
            arrowBox.Image = Resources.Diagonal_Bold_11_From_Bottom_Left_To_Top_Right;
        }
        else if (sender == checkBoxTopRightToBottomLeft11)
        {
            arrowBox.Image = Resources.Diagonal_Bold_11_From_Top_Right_To_Bottom_Left;
        }
        else if (sender == checkBoxLeftToRight)
        {
            arrowBox.Image = Resources.Horizontal_From_Left_To_Right;
        }
        else if (sender == checkBoxRightToLeft)
        {
            arrowBox.Image = Resources.Horizontal_From_Right_To_Left;
        }
        else if (sender == checkBoxTopLeftToBottomRight11)
        {
            arrowBox.Image = Resources.Diagonal_Bold_11_From_Top_Left_To_Bottom_Right;
        }
        else if (sender == checkBoxBottomRightToTopLeft11)
        {
            arrowBox.Image = Resources.Diagonal_Bold_11_From_Bottom_Right_To_Top_Left;
        }
        else if (sender == checkBoxTopLeftToBottomRight22)
        {
            arrowBox.Image = Resources.Diagonal_Bold_22_From_Top_Left_To_Bottom_Right;
        }
        else if (sender == checkBoxBottomRightToTopLeft22)
        {
            arrowBox.Image = Resources.Diagonal_Bold_22_From_Bottom_Right_To_Top_Left;
        }
        else if (sender == checkBoxTopLeftToBottomRight45)
        {
            arrowBox.Image = Resources.Diagonal_Bold_45_From_Top_Left_To_Bottom_Right;
        }
        else if (sender == checkBoxBottomRightToTopLeft45)
        {
            arrowBox.Image = Resources.Diagonal_Bold_45_From_Bottom_Right_To_Top_Left;
        }
        else if (sender == checkBoxVerticalTopToBottom)
        {
            arrowBox.Image = Resources.Vertical_From_Top_To_Bottom;
        }
        // Cancels any placeholder restore still pending from the previous MouseLeave, so the
        // hovered arrow stays visible.
        arrowImageTimer.Stop();
    }

    /// <summary>
    /// Clears the preview at once and starts the delay; if no MouseEnter stops the timer first, the
    /// tick shows the placeholder.
    /// </summary>
    private void Arrow_MouseLeave(object sender, EventArgs e)
    {
        arrowBox.Image = null;
        arrowImageTimer.Start();
    }

    /// <summary>
    /// The timer is not stopped here, so it keeps firing every 600 ms and reassigns the same
    /// placeholder until the next MouseEnter stops it.
    /// </summary>
    private void ArrowImageTimer_Tick(object sender, EventArgs e)
    {
        arrowBox.Image = placeholderImage;
    }

    /// <summary>
    /// Requires this control to sit directly inside a MainForm; a parent of another type makes the
    /// cast throw, and with no parent the Accept call throws.
    /// </summary>
    private void OKButton_Click(object sender, EventArgs e)
    {
        ((MainForm)Parent).Accept();
    }

    /// <summary>
    /// Each assignment that actually changes a box fires Direction_CheckedChanged, so
    /// options.Orientation is rewritten several times along the way. The final line then replaces
    /// that computed mask with OrientationType.Default. The event-handler signature lets it serve
    /// as resetButton's Click handler and still be called directly.
    /// </summary>
    public void ResetOrientation(object sender, EventArgs e)
    {
        checkBoxVerticalBottomToTop.Checked = false;
        checkBoxBottomLeftToTopRight45.Checked = false;
        checkBoxTopRightToBottomLeft45.Checked = false;
        checkBoxBottomLeftToTopRight22.Checked = false;
        checkBoxTopRightToBottomLeft22.Checked = false;
        checkBoxBottomLeftToTopRight11.Checked = false;
        checkBoxTopRightToBottomLeft11.Checked = false;
        // The only box left checked after a reset; unchanged boxes raise no CheckedChanged.
        checkBoxLeftToRight.Checked = true;
        checkBoxRightToLeft.Checked = false;
        checkBoxTopLeftToBottomRight11.Checked = false;
        checkBoxBottomRightToTopLeft11.Checked = false;
        checkBoxTopLeftToBottomRight22.Checked = false;
        checkBoxBottomRightToTopLeft22.Checked = false;
        checkBoxTopLeftToBottomRight45.Checked = false;
        checkBoxBottomRightToTopLeft45.Checked = false;
        checkBoxVerticalTopToBottom.Checked = false;
        // Overrides whatever the handler last computed from the boxes, so the stored value is
        // Default even if it differs from the checked state.
        options.Orientation = OrientationType.Default;
    }

    /// <summary>
    /// Disposes the component container when disposing is true; the base call runs in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out all controls. BeginInit and SuspendLayout at the start pair with
    /// EndInit and ResumeLayout at the end, so layout is deferred until every property is set.
    /// AutoScaleMode.Dpi with 144 by 144 dimensions means the positions and sizes are authored at
    /// 144 DPI and scaled to the running display. The OK and reset Click handlers are wired here,
    /// while the check box handlers are wired in the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        labelDot45Down = new Label();
        checkBoxBottomRightToTopLeft45 = new CheckBox();
        labelDot22Down = new Label();
        checkBoxBottomRightToTopLeft22 = new CheckBox();
        labelDot11Down = new Label();
        checkBoxBottomRightToTopLeft11 = new CheckBox();
        labelDot45Up = new Label();
        checkBoxTopRightToBottomLeft45 = new CheckBox();
        labelDot22Up = new Label();
        checkBoxTopRightToBottomLeft22 = new CheckBox();
        labelDot11Up = new Label();
        checkBoxTopRightToBottomLeft11 = new CheckBox();
        labelDotHorizontal = new Label();
        arrowBox = new PictureBox();
        checkBoxRightToLeft = new CheckBox();
        checkBoxVerticalBottomToTop = new CheckBox();
        checkBoxBottomLeftToTopRight45 = new CheckBox();
        checkBoxBottomLeftToTopRight22 = new CheckBox();
        checkBoxBottomLeftToTopRight11 = new CheckBox();
        checkBoxTopLeftToBottomRight45 = new CheckBox();
        checkBoxTopLeftToBottomRight22 = new CheckBox();
        checkBoxTopLeftToBottomRight11 = new CheckBox();
        checkBoxLeftToRight = new CheckBox();
        checkBoxVerticalTopToBottom = new CheckBox();
        headerPanel = new Panel();
        headerCaption = new Label();
        labelDescription = new Label();
        okButton = new Button();
        resetButton = new Button();
        labelWarning = new Label();
        ((ISupportInitialize)arrowBox).BeginInit();
        headerPanel.SuspendLayout();
        SuspendLayout();
        labelDot45Down.AutoSize = true;
        labelDot45Down.Location = new Point(242, 400);
        labelDot45Down.Margin = new Padding(4, 0, 4, 0);
        labelDot45Down.Name = "labelDiagonalFromBottomRightToTopLeft45";
        labelDot45Down.Size = new Size(18, 20);
        labelDot45Down.TabIndex = 35;
        labelDot45Down.Text = "●";
        checkBoxBottomRightToTopLeft45.AutoSize = true;
        checkBoxBottomRightToTopLeft45.Location = new Point(266, 398);
        checkBoxBottomRightToTopLeft45.Margin = new Padding(0, 5, 4, 5);
        checkBoxBottomRightToTopLeft45.Name = "checkBoxDiagonalFromBottomRightToTopLeft45";
        checkBoxBottomRightToTopLeft45.Size = new Size(82, 24);
        checkBoxBottomRightToTopLeft45.TabIndex = 14;
        checkBoxBottomRightToTopLeft45.Text = "45°";
        checkBoxBottomRightToTopLeft45.UseVisualStyleBackColor = true;
        labelDot22Down.AutoSize = true;
        labelDot22Down.Location = new Point(242, 365);
        labelDot22Down.Margin = new Padding(4, 0, 4, 0);
        labelDot22Down.Name = "labelDiagonalFromBottomRightToTopLeft22";
        labelDot22Down.Size = new Size(18, 20);
        labelDot22Down.TabIndex = 33;
        labelDot22Down.Text = "●";
        checkBoxBottomRightToTopLeft22.AutoSize = true;
        checkBoxBottomRightToTopLeft22.Location = new Point(266, 363);
        checkBoxBottomRightToTopLeft22.Margin = new Padding(0, 5, 4, 5);
        checkBoxBottomRightToTopLeft22.Name = "checkBoxDiagonalFromBottomRightToTopLeft22";
        checkBoxBottomRightToTopLeft22.Size = new Size(82, 24);
        checkBoxBottomRightToTopLeft22.TabIndex = 12;
        checkBoxBottomRightToTopLeft22.Text = "22°";
        checkBoxBottomRightToTopLeft22.UseVisualStyleBackColor = true;
        labelDot11Down.AutoSize = true;
        labelDot11Down.Location = new Point(242, 329);
        labelDot11Down.Margin = new Padding(4, 0, 4, 0);
        labelDot11Down.Name = "labelDiagonalFromBottomRightToTopLeft11";
        labelDot11Down.Size = new Size(18, 20);
        labelDot11Down.TabIndex = 31;
        labelDot11Down.Text = "●";
        checkBoxBottomRightToTopLeft11.AutoSize = true;
        checkBoxBottomRightToTopLeft11.Location = new Point(266, 328);
        checkBoxBottomRightToTopLeft11.Margin = new Padding(0, 5, 4, 5);
        checkBoxBottomRightToTopLeft11.Name = "checkBoxDiagonalFromBottomRightToTopLeft11";
        checkBoxBottomRightToTopLeft11.Size = new Size(82, 24);
        checkBoxBottomRightToTopLeft11.TabIndex = 10;
        checkBoxBottomRightToTopLeft11.Text = "11°";
        checkBoxBottomRightToTopLeft11.UseVisualStyleBackColor = true;
        labelDot45Up.AutoSize = true;
        labelDot45Up.Location = new Point(242, 188);
        labelDot45Up.Margin = new Padding(4, 0, 4, 0);
        labelDot45Up.Name = "labelDiagonalFromBottomLeftToTopRight45";
        labelDot45Up.Size = new Size(18, 20);
        labelDot45Up.TabIndex = 29;
        labelDot45Up.Text = "●";
        checkBoxTopRightToBottomLeft45.AutoSize = true;
        checkBoxTopRightToBottomLeft45.Location = new Point(266, 186);
        checkBoxTopRightToBottomLeft45.Margin = new Padding(0, 5, 4, 5);
        checkBoxTopRightToBottomLeft45.Name = "checkBoxDiagonalFromBottomLeftToTopRight45";
        checkBoxTopRightToBottomLeft45.Size = new Size(82, 24);
        checkBoxTopRightToBottomLeft45.TabIndex = 2;
        checkBoxTopRightToBottomLeft45.Text = "45°";
        checkBoxTopRightToBottomLeft45.UseVisualStyleBackColor = true;
        labelDot22Up.AutoSize = true;
        labelDot22Up.Location = new Point(242, 223);
        labelDot22Up.Margin = new Padding(4, 0, 4, 0);
        labelDot22Up.Name = "labelDiagonalFromBottomLeftToTopRight22";
        labelDot22Up.Size = new Size(18, 20);
        labelDot22Up.TabIndex = 27;
        labelDot22Up.Text = "●";
        checkBoxTopRightToBottomLeft22.AutoSize = true;
        checkBoxTopRightToBottomLeft22.Location = new Point(266, 222);
        checkBoxTopRightToBottomLeft22.Margin = new Padding(0, 5, 4, 5);
        checkBoxTopRightToBottomLeft22.Name = "checkBoxDiagonalFromBottomLeftToTopRight22";
        checkBoxTopRightToBottomLeft22.Size = new Size(82, 24);
        checkBoxTopRightToBottomLeft22.TabIndex = 4;
        checkBoxTopRightToBottomLeft22.Text = "22°";
        checkBoxTopRightToBottomLeft22.UseVisualStyleBackColor = true;
        labelDot11Up.AutoSize = true;
        labelDot11Up.Location = new Point(242, 258);
        labelDot11Up.Margin = new Padding(4, 0, 4, 0);
        labelDot11Up.Name = "labelDiagonalFromBottomLeftToTopRight11";
        labelDot11Up.Size = new Size(18, 20);
        labelDot11Up.TabIndex = 25;
        labelDot11Up.Text = "●";
        checkBoxTopRightToBottomLeft11.AutoSize = true;
        checkBoxTopRightToBottomLeft11.Location = new Point(266, 257);
        checkBoxTopRightToBottomLeft11.Margin = new Padding(0, 5, 4, 5);
        checkBoxTopRightToBottomLeft11.Name = "checkBoxDiagonalFromBottomLeftToTopRight11";
        checkBoxTopRightToBottomLeft11.Size = new Size(82, 24);
        checkBoxTopRightToBottomLeft11.TabIndex = 6;
        checkBoxTopRightToBottomLeft11.Text = "11°";
        checkBoxTopRightToBottomLeft11.UseVisualStyleBackColor = true;
        labelDotHorizontal.AutoSize = true;
        labelDotHorizontal.Location = new Point(242, 294);
        labelDotHorizontal.Margin = new Padding(4, 0, 4, 0);
        labelDotHorizontal.Name = "labelHorizontalFromLeftToRight";
        labelDotHorizontal.Size = new Size(18, 20);
        labelDotHorizontal.TabIndex = 23;
        labelDotHorizontal.Text = "●";
        arrowBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        arrowBox.BackColor = Color.White;
        arrowBox.BorderStyle = BorderStyle.FixedSingle;
        arrowBox.Location = new Point(582, 151);
        arrowBox.Margin = new Padding(4, 5, 4, 5);
        arrowBox.Name = "arrowBox";
        arrowBox.Size = new Size(344, 308);
        arrowBox.SizeMode = PictureBoxSizeMode.CenterImage;
        arrowBox.TabIndex = 22;
        arrowBox.TabStop = false;
        checkBoxRightToLeft.AutoSize = true;
        checkBoxRightToLeft.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 204);
        checkBoxRightToLeft.Location = new Point(266, 292);
        checkBoxRightToLeft.Margin = new Padding(0, 5, 4, 5);
        checkBoxRightToLeft.Name = "checkBoxHorizontalFromRightToLeft";
        checkBoxRightToLeft.Size = new Size(89, 24);
        checkBoxRightToLeft.TabIndex = 8;
        checkBoxRightToLeft.Text = "RLR";
        checkBoxRightToLeft.UseVisualStyleBackColor = true;
        checkBoxVerticalBottomToTop.AutoSize = true;
        checkBoxVerticalBottomToTop.Location = new Point(21, 151);
        checkBoxVerticalBottomToTop.Margin = new Padding(4, 5, 4, 5);
        checkBoxVerticalBottomToTop.Name = "checkBoxVerticalFromBottomToTop";
        checkBoxVerticalBottomToTop.Size = new Size(120, 24);
        checkBoxVerticalBottomToTop.TabIndex = 0;
        checkBoxVerticalBottomToTop.Text = "Bottom-Up";
        checkBoxVerticalBottomToTop.UseVisualStyleBackColor = true;
        checkBoxBottomLeftToTopRight45.AutoSize = true;
        checkBoxBottomLeftToTopRight45.Location = new Point(51, 186);
        checkBoxBottomLeftToTopRight45.Margin = new Padding(4, 5, 4, 0);
        checkBoxBottomLeftToTopRight45.Name = "checkBoxDiagonalFromBottomLeftToTopRight45";
        checkBoxBottomLeftToTopRight45.Size = new Size(125, 24);
        checkBoxBottomLeftToTopRight45.TabIndex = 1;
        checkBoxBottomLeftToTopRight45.Text = "↗ 45° ↗";
        checkBoxBottomLeftToTopRight45.UseVisualStyleBackColor = true;
        checkBoxBottomLeftToTopRight22.AutoSize = true;
        checkBoxBottomLeftToTopRight22.Location = new Point(78, 222);
        checkBoxBottomLeftToTopRight22.Margin = new Padding(4, 5, 4, 0);
        checkBoxBottomLeftToTopRight22.Name = "checkBoxDiagonalFromBottomLeftToTopRight22";
        checkBoxBottomLeftToTopRight22.Size = new Size(125, 24);
        checkBoxBottomLeftToTopRight22.TabIndex = 3;
        checkBoxBottomLeftToTopRight22.Text = "↗ 22° ↗";
        checkBoxBottomLeftToTopRight22.UseVisualStyleBackColor = true;
        checkBoxBottomLeftToTopRight11.AutoSize = true;
        checkBoxBottomLeftToTopRight11.Location = new Point(96, 257);
        checkBoxBottomLeftToTopRight11.Margin = new Padding(4, 5, 4, 0);
        checkBoxBottomLeftToTopRight11.Name = "checkBoxDiagonalFromBottomLeftToTopRight11";
        checkBoxBottomLeftToTopRight11.Size = new Size(125, 24);
        checkBoxBottomLeftToTopRight11.TabIndex = 5;
        checkBoxBottomLeftToTopRight11.Text = "↗ 11° ↗";
        checkBoxBottomLeftToTopRight11.UseVisualStyleBackColor = true;
        checkBoxTopLeftToBottomRight45.AutoSize = true;
        checkBoxTopLeftToBottomRight45.Location = new Point(51, 398);
        checkBoxTopLeftToBottomRight45.Margin = new Padding(4, 5, 4, 0);
        checkBoxTopLeftToBottomRight45.Name = "checkBoxDiagonalFromBottomRightToTopLeft45";
        checkBoxTopLeftToBottomRight45.Size = new Size(120, 24);
        checkBoxTopLeftToBottomRight45.TabIndex = 13;
        checkBoxTopLeftToBottomRight45.Text = "↘ 45° ↘";
        checkBoxTopLeftToBottomRight45.UseVisualStyleBackColor = true;
        checkBoxTopLeftToBottomRight22.AutoSize = true;
        checkBoxTopLeftToBottomRight22.Location = new Point(78, 363);
        checkBoxTopLeftToBottomRight22.Margin = new Padding(4, 5, 4, 0);
        checkBoxTopLeftToBottomRight22.Name = "checkBoxDiagonalFromBottomRightToTopLeft22";
        checkBoxTopLeftToBottomRight22.Size = new Size(120, 24);
        checkBoxTopLeftToBottomRight22.TabIndex = 11;
        checkBoxTopLeftToBottomRight22.Text = "↘ 22° ↘";
        checkBoxTopLeftToBottomRight22.UseVisualStyleBackColor = true;
        checkBoxTopLeftToBottomRight11.AutoSize = true;
        checkBoxTopLeftToBottomRight11.Location = new Point(96, 328);
        checkBoxTopLeftToBottomRight11.Margin = new Padding(4, 5, 4, 0);
        checkBoxTopLeftToBottomRight11.Name = "checkBoxDiagonalFromBottomRightToTopLeft11";
        checkBoxTopLeftToBottomRight11.Size = new Size(120, 24);
        checkBoxTopLeftToBottomRight11.TabIndex = 9;
        checkBoxTopLeftToBottomRight11.Text = "↘ 11° ↘";
        checkBoxTopLeftToBottomRight11.UseVisualStyleBackColor = true;
        checkBoxLeftToRight.AutoSize = true;
        checkBoxLeftToRight.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 204);
        checkBoxLeftToRight.Location = new Point(110, 292);
        checkBoxLeftToRight.Margin = new Padding(4, 5, 4, 0);
        checkBoxLeftToRight.Name = "checkBoxHorizontalFromLeftToRight";
        checkBoxLeftToRight.Size = new Size(117, 24);
        checkBoxLeftToRight.TabIndex = 7;
        checkBoxLeftToRight.Text = "LRL";
        checkBoxLeftToRight.UseVisualStyleBackColor = true;
        checkBoxVerticalTopToBottom.AutoSize = true;
        checkBoxVerticalTopToBottom.Location = new Point(21, 434);
        checkBoxVerticalTopToBottom.Margin = new Padding(4, 5, 4, 5);
        checkBoxVerticalTopToBottom.Name = "checkBoxVerticalFromTopToBottom";
        checkBoxVerticalTopToBottom.Size = new Size(115, 24);
        checkBoxVerticalTopToBottom.TabIndex = 15;
        checkBoxVerticalTopToBottom.Text = "Top-Down";
        checkBoxVerticalTopToBottom.UseVisualStyleBackColor = true;
        headerPanel.BackColor = Color.White;
        headerPanel.Controls.Add(headerCaption);
        headerPanel.Dock = DockStyle.Top;
        headerPanel.Location = new Point(0, 0);
        headerPanel.Margin = new Padding(4, 5, 4, 5);
        headerPanel.Name = "blackPanel";
        headerPanel.Size = new Size(945, 45);
        headerPanel.TabIndex = 2;
        headerCaption.Dock = DockStyle.Fill;
        headerCaption.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 204);
        headerCaption.Location = new Point(0, 0);
        headerCaption.Margin = new Padding(4, 0, 4, 0);
        headerCaption.Name = "headerCaption";
        headerCaption.Padding = new Padding(15, 0, 0, 0);
        headerCaption.Size = new Size(945, 45);
        headerCaption.TabIndex = 1;
        headerCaption.Text = "Recognition direction";
        headerCaption.TextAlign = ContentAlignment.MiddleLeft;
        labelDescription.AutoSize = true;
        labelDescription.Location = new Point(16, 63);
        labelDescription.Margin = new Padding(4, 0, 4, 0);
        labelDescription.Name = "labelDescription";
        labelDescription.Size = new Size(496, 20);
        labelDescription.TabIndex = 36;
        labelDescription.Text = "Please select desired directions of barcode recognition:";
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Image = Resources.OkIcon;
        okButton.Location = new Point(722, 480);
        okButton.Margin = new Padding(4, 5, 4, 5);
        okButton.Name = "OKButton";
        okButton.Size = new Size(206, 46);
        okButton.TabIndex = 37;
        okButton.Text = "OK";
        okButton.TextAlign = ContentAlignment.MiddleRight;
        okButton.TextImageRelation = TextImageRelation.ImageBeforeText;
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OKButton_Click;
        resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        resetButton.Location = new Point(21, 491);
        resetButton.Margin = new Padding(4, 5, 4, 5);
        resetButton.Name = "resetToDefaults";
        resetButton.Size = new Size(112, 35);
        resetButton.TabIndex = 38;
        resetButton.Text = "Reset to defaults";
        resetButton.UseVisualStyleBackColor = true;
        resetButton.Click += ResetOrientation;
        labelWarning.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelWarning.Location = new Point(16, 91);
        labelWarning.Margin = new Padding(4, 0, 4, 0);
        labelWarning.Name = "labelWarning";
        labelWarning.Size = new Size(910, 49);
        labelWarning.TabIndex = 39;
        labelWarning.Text = "Recognition in the selected direction(s) will be performed regardless of the Recognize ... settings in Barcode specific settings. For example, if Recognize UPC-A/GTIN-12 is disabled, UPCA barcodes will still be recognized if the UPCA ↗ 45° ↗ checkbox is checked in this form.";
        AutoScaleDimensions = new SizeF(144F, 144F);
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(labelWarning);
        Controls.Add(resetButton);
        Controls.Add(okButton);
        Controls.Add(labelDescription);
        Controls.Add(labelDot45Down);
        Controls.Add(headerPanel);
        Controls.Add(checkBoxBottomRightToTopLeft45);
        Controls.Add(labelDot22Down);
        Controls.Add(arrowBox);
        Controls.Add(checkBoxBottomRightToTopLeft22);
        Controls.Add(checkBoxVerticalTopToBottom);
        Controls.Add(labelDot11Down);
        Controls.Add(checkBoxLeftToRight);
        Controls.Add(checkBoxBottomRightToTopLeft11);
        Controls.Add(checkBoxTopLeftToBottomRight11);
        Controls.Add(labelDot45Up);
        Controls.Add(checkBoxTopLeftToBottomRight22);
        Controls.Add(checkBoxTopRightToBottomLeft45);
        Controls.Add(checkBoxTopLeftToBottomRight45);
        Controls.Add(labelDot22Up);
        Controls.Add(checkBoxBottomLeftToTopRight11);
        Controls.Add(checkBoxTopRightToBottomLeft22);
        Controls.Add(checkBoxBottomLeftToTopRight22);
        Controls.Add(labelDot11Up);
        Controls.Add(checkBoxBottomLeftToTopRight45);
        Controls.Add(checkBoxTopRightToBottomLeft11);
        Controls.Add(checkBoxVerticalBottomToTop);
        Controls.Add(labelDotHorizontal);
        Controls.Add(checkBoxRightToLeft);
        Margin = new Padding(4, 5, 4, 5);
        Name = "DirectionForm";
        Size = new Size(945, 545);
        ((ISupportInitialize)arrowBox).EndInit();
        headerPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
