/*
 * Main window that shows documents in a PDF viewer control next to controls for editing a
 * template. The constructor decides which template and document to open, falling back to the
 * recent ones in Program.DefaultConfig. It then loads an embedded font, builds the controls and
 * restores the saved window placement. OnLoad shows an embedded sample PDF and defers the real
 * opening to OpenStartupDocument. The new, open and close paths share one pattern: when IsDirty is
 * set, ConfirmDiscardChanges decides whether to cancel, save first or discard. Recent document and
 * template paths are read from pipe-separated config strings at start and written back, with
 * splitter and window state, when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ByteScout.DocumentParser;
using Bytescout.PDFViewer;
using TemplateEditor.Properties;

internal partial class MainForm : Form
{
    #region Constants

    /// <summary>
    /// Assigned to pdfViewer.RegistrationName right after InitializeComponent creates the viewer.
    /// </summary>
    internal const string InternalUseMarker = "For_internal_use_in_Template_Editor";
    /// <summary>
    /// Assigned to pdfViewer.RegistrationKey together with InternalUseMarker.
    /// </summary>
    internal const string ProductSerial = "XXXX-XXXX-XXXX-XXXX-XXX";

    #endregion

    internal string DocumentPath;
    internal string TemplatePath;

    // fields
    private Template template;
    /// <summary>
    /// Separate from dirtyFlag; IsDirty reads and writes only dirtyFlag, and the prompts on close,
    /// new and open depend on it.
    /// </summary>
    private bool HasChanges;
    /// <summary>
    /// Holds the recent-document paths. It is filled from RecentDocumentList in the constructor,
    /// listed by PopulateRecentDocuments and joined back into the config in OnClosed.
    /// </summary>
    private readonly List<string> PendingFilePaths = new List<string>();
    /// <summary>
    /// Holds the recent-template paths. It is filled from RecentTemplateList, listed by
    /// PopulateRecentTemplates and saved in OnClosed.
    /// </summary>
    private readonly List<string> ExcludedFilePaths = new List<string>();
    private Dictionary<int, string[][]> PageData = new Dictionary<int, string[][]>();
    /// <summary>
    /// Each entry is a {key, display text} pair. The combo box keeps the whole array as its item,
    /// and its Format handler shows only element [1].
    /// </summary>
    private List<string[]> FirstComboItems = new List<string[]>
    {
        new[] {"NoBox", Resources.Form1_NewForm_No_box},
        new[] {"SquareBox", Resources.Form1_NewForm_Square_box},
        new[] {"Check", Resources.Form1_We},
        new[] {"Cross", Resources.Form1__1}
    };
    private List<string[]> SecondComboItems = new List<string[]>
    {
        new[] {"Left", Resources.Form1__2},
        new[] {"Center", Resources.Form1__3},
        new[] {"Right", Resources.Form1__4}
    };
    private List<string[]> ThirdComboItems = new List<string[]>
    {
        new[] {"Top", Resources.Form1__5},
        new[] {"Middle", Resources.Form1__6},
        new[] {"Bottom", Resources.Form1__7}
    };
    private bool dirtyFlag;
    private string statusMessage;
    private const int EditMarginsMessage = 211;
    private const int SecondaryMessageCode = 194;
    internal PrivateFontCollection PrivateFonts = new PrivateFontCollection();
    internal Font AppFont;
    private PointF InitialOffset = new PointF(20, 20);
    private string[][] CellValues;
    /// <summary>
    /// Starts at -1 before any row is made active.
    /// </summary>
    private int ActiveRowIndex = -1;

    private IContainer Components;
    private Button ActionButtonOne;
    private Button ActionButtonTwo;
    private Button ActionButtonThree;
    private Button ActionButtonFour;
    private Button ActionButtonFive;
    private CheckBox regexCheckBox;
    private ComboBox PrimaryComboBox;
    private ComboBox dateFormatComboBox;
    private ComboBox TertiaryComboBox;
    private Label FieldLabelOne;
    private Label FieldLabelTwo;
    private Label FieldLabelThree;
    private Label FieldLabelFour;
    private Label FieldLabelFive;
    private Label dateFormatLabel;
    private Label expressionLabel;
    private Label FieldLabelEight;
    private Label FieldLabelNine;
    private Label FieldLabelTen;
    private Label FieldLabelEleven;
    private Label FieldLabelTwelve;
    private ListBox objectListBox;
    private Panel DocumentPanel;
    private Panel ThumbnailHostPanel;
    private Panel NavigationPanel;
    private PDFViewerControl pdfViewer;
    private Panel PreviewPanel;
    private Panel ThumbnailPanel;
    private TableLayoutPanel MainLayout;
    private Panel EditorPanel;
    private Panel OutlinePanel;
    private RichTextBox TextEditor;
    private RichTextBox tableJsonBox;
    private SplitContainer MainSplitter;
    private SplitContainer splitContainer;
    private TableLayoutPanel FormLayout;
    private TextBox TitleBox;
    private TextBox InputBox;
    private TextBox PathBox;
    private TextBox FilterBox;
    private TextBox ValueBox;
    private TextBox DescriptionBox;
    private ToolStrip MainToolStrip;
    private ToolStrip SecondaryToolStrip;
    private ToolStripButton AdvertisingButtonOne;
    private ToolStripSeparator ToolbarSeparatorOne;
    private ToolStripSeparator ToolbarSeparatorTwo;
    private ToolStripSeparator ToolbarSeparatorThree;
    private ToolStripSeparator ToolbarSeparatorFour;
    private ToolStripSeparator ToolbarSeparatorFive;
    private ToolStripSeparator ToolbarSeparatorSix;
    private ToolTip ToolTipHelper;
    private ToolStripButton ToolbarButtonOne;
    private ToolStripButton ToolbarButtonTwo;
    private ToolStripButton ToolbarButtonThree;
    private ToolStripButton ToolbarButtonFour;
    private ToolStripSplitButton RecentDocumentsButton;
    private ToolStripSplitButton RecentTemplatesButton;
    private ToolStripButton ToolbarButtonFive;
    private ToolStripButton AdvertisingButtonTwo;
    private ToolStripButton ToolbarButtonSix;
    private ToolStripSplitButton ToolbarSplitButton;
    private ToolStripButton ToolbarButtonSeven;
    private ToolStripButton ToolbarButtonEight;
    private ToolStripButton AdvertisingButtonThree;
    private ToolStripButton AdvertisingButtonFour;
    private ToolStripDropDownButton MenuButton;
    private ToolStripMenuItem MenuItemOne;
    private ToolStripMenuItem MenuItemTwo;
    private ToolStripMenuItem MenuItemThree;
    private ToolStripMenuItem MenuItemFour;
    private ToolStripMenuItem MenuItemFive;
    private ToolStripMenuItem MenuItemSix;
    private ToolStripMenuItem MenuItemSeven;
    private ToolStripSeparator MenuSeparator;
    private ToolStripSplitButton SplitMenuButton;
    private ToolStripMenuItem MenuItemEight;
    private ToolStripLabel LogoLabel;

    /// <summary>
    /// Overload for messages whose lParam is a number. The constructor uses it to send
    /// EditMarginsMessage.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    /// <summary>
    /// Overload whose lParam is marshalled as a string; CharSet.Auto makes that a Unicode string on
    /// Windows NT systems.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam);

    /// <summary>
    /// Registers font data held in memory with GDI for this process; pcFonts receives the number of
    /// fonts added.
    /// </summary>
    [DllImport("gdi32.dll")]
    private static extern IntPtr AddFontMemResourceEx(IntPtr pbFont, uint cbFont, IntPtr pdv, [In] ref uint pcFonts);

    /// <summary>
    /// Backs the unsaved-changes checks in OnClosing, OnNewTemplateClicked and
    /// OnOpenTemplateClicked.
    /// </summary>
    internal bool IsDirty
    {
        get { return dirtyFlag; }
        set { dirtyFlag = value; }
    }

    internal string StatusMessage
    {
        get { return statusMessage; }
        set { statusMessage = value; }
    }

    internal MainForm(string templateToOpen, string documentToOpen)
    {
        // Sets the process-wide default timeout for Regex instances created without their own
        // timeout. A match that runs longer than 10 seconds then throws RegexMatchTimeoutException
        // instead of hanging the UI.
        AppDomain.CurrentDomain.SetData("REGEX_DEFAULT_MATCH_TIMEOUT", TimeSpan.FromSeconds(10));

        TemplatePath = templateToOpen;
        DocumentPath = documentToOpen;

        // A path passed in always wins; the recent template is used only when none was given and
        // the config asks for recent files at startup.
        if (string.IsNullOrEmpty(TemplatePath) && Program.DefaultConfig.LoadRecentDocumentsAtStartup)
        {
            TemplatePath = Program.DefaultConfig.RecentTemplate;
        }
        if (string.IsNullOrEmpty(DocumentPath) && Program.DefaultConfig.LoadRecentDocumentsAtStartup)
        {
            DocumentPath = Program.DefaultConfig.RecentDocument;
        }

        #region Work with fonts (from resources)
        try
        {
            // If the resource is missing, the stream is null and the next line throws; the empty
            // catch below swallows that and any other failure, leaving AppFont null.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TemplateEditor.TemplateEditorFont.TTF"))
            {

                // The font bytes are copied into unmanaged memory because both
                // AddFontMemResourceEx and PrivateFontCollection.AddMemoryFont take a pointer, not
                // a managed array.
                IntPtr fdata = Marshal.AllocCoTaskMem((int)stream.Length);
                byte[] rbytes = new byte[stream.Length];
                stream.Read(rbytes, 0, (int)stream.Length);
                Marshal.Copy(rbytes, 0, fdata, (int)stream.Length);

                uint cFonts = 0;
                AddFontMemResourceEx(fdata, (uint)rbytes.Length, IntPtr.Zero, ref cFonts);

                PrivateFonts.AddMemoryFont(fdata, (int)stream.Length);

                Marshal.FreeCoTaskMem(fdata);

                // Uses the first family in the collection at 8.25 points. This throws, and is
                // swallowed, if no family was loaded.
                AppFont = new Font(PrivateFonts.Families[0], 8.25f);
            }
        }
        catch
        {
        }
        #endregion

        InitializeComponent();

        // Must follow InitializeComponent, which is what creates pdfViewer.
        pdfViewer.RegistrationName = InternalUseMarker;
        pdfViewer.RegistrationKey = ProductSerial;

        // Guards against the font load having failed; tableJsonBox then keeps its designer font.
        if (AppFont != null)
        {
            tableJsonBox.Font = AppFont;
        }

        // With no labeling settings, the logo and the four advertising buttons keep their designer
        // visibility; otherwise all four buttons follow the single HideToolbarAdvertisingButtons
        // flag.
        if (Program.LabelingSettings != null)
        {
            LogoLabel.Visible = !Program.LabelingSettings.HideToolbarLogo;

            AdvertisingButtonFour.Visible = !Program.LabelingSettings.HideToolbarAdvertisingButtons;
            AdvertisingButtonOne.Visible = !Program.LabelingSettings.HideToolbarAdvertisingButtons;
            AdvertisingButtonThree.Visible = !Program.LabelingSettings.HideToolbarAdvertisingButtons;
            AdvertisingButtonTwo.Visible = !Program.LabelingSettings.HideToolbarAdvertisingButtons;
        }

        var windowPlacement = Program.DefaultConfig.WindowPlacement;
        // The saved bounds are reused only when they lie fully inside the primary screen's working
        // area. For example, a saved Right of 2000 on a 1920-pixel-wide working area falls back to
        // centering.
        if(windowPlacement == Rectangle.Empty 
           || windowPlacement.Left < 0 
           || windowPlacement.Top < 0 
           || windowPlacement.Right > SystemInformation.WorkingArea.Right 
           || windowPlacement.Bottom > SystemInformation.WorkingArea.Bottom)
        {
            StartPosition = FormStartPosition.CenterScreen;
        }
        else
        {
            Bounds = windowPlacement;
        }

        if (Program.DefaultConfig.IsMaximized)
            WindowState = FormWindowState.Maximized;

        // Pads each list row three pixels beyond the font height.
        objectListBox.ItemHeight = objectListBox.Font.Height + 3;

        // A 20-pixel button is embedded inside PathBox at its right edge. The right, top and
        // bottom anchors keep it pinned there as the text box resizes.
        var settingsButton = new Button
        {
            Size = new Size(20, PathBox.ClientSize.Height),
            Location = new Point(PathBox.ClientSize.Width - 20, 0),
            Cursor = Cursors.Default,
            UseVisualStyleBackColor = true,
            Image = Resources.BitmapResource4,
            ImageAlign = ContentAlignment.MiddleCenter,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right,
        };

        settingsButton.Click += SelectPageStructure;
        ToolTipHelper.SetToolTip(settingsButton, Resources.Form1_Open1);
        PathBox.Controls.Add(settingsButton);
        // Sends EditMarginsMessage to InputBox's window handle, with wParam 2 and the value 21
        // carried in the upper 16 bits of lParam.
        SendMessage(InputBox.Handle, EditMarginsMessage, new IntPtr(2), new IntPtr(21 << 16));

        {
            PrimaryComboBox.DataSource = FirstComboItems;
            // Format runs only for display, so the list shows the localized text while
            // SelectedItem stays the full {key, text} array. For example, the first item shows
            // Resources.Form1_NewForm_No_box and its key stays "NoBox".
            PrimaryComboBox.Format += (s, ev) => ev.Value = ((string[])ev.Value)[1];

            dateFormatComboBox.DataSource = SecondComboItems;
            dateFormatComboBox.Format += (s, ev) => ev.Value = ((string[])ev.Value)[1];

            TertiaryComboBox.DataSource = ThirdComboItems;
            TertiaryComboBox.Format += (s, ev) => ev.Value = ((string[])ev.Value)[1];
        }
        // RemoveEmptyEntries drops blanks from an empty or doubled separator. For example,
        // "a.pdf||b.pdf" yields two paths, and "" yields none.
        PendingFilePaths.AddRange(Program.DefaultConfig.RecentDocumentList.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        ExcludedFilePaths.AddRange(Program.DefaultConfig.RecentTemplateList.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
    }

    protected override void OnLoad(EventArgs e)
    {
        // The viewer shows an embedded sample PDF first; OpenStartupDocument replaces it later if
        // a document is opened.
        pdfViewer.InputStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TemplateEditor.TemplateEditorSample.pdf");

        UpdateTitle();

        // A stored value of -1 means no distance was saved, so the designer distance is kept.
        if (Program.DefaultConfig.SplitterDistance1 != -1)
            MainSplitter.SplitterDistance = Program.DefaultConfig.SplitterDistance1;
        if (Program.DefaultConfig.SplitterDistance2 != -1)
            splitContainer.SplitterDistance = Program.DefaultConfig.SplitterDistance2;


        // BeginInvoke queues OpenStartupDocument on the message loop, so it runs only after OnLoad
        // and the current message have finished, when the form is up.
        BeginInvoke(new MethodInvoker(OpenStartupDocument));

        base.OnLoad(e);
    }

    private void OpenStartupDocument()
    {
        // A template path that no longer exists falls back to a new template instead of an open
        // error. The document is opened whenever a path is set, without a File.Exists check;
        // startup passes true as the second argument, while the dialog handlers pass false.
        if (!string.IsNullOrEmpty(TemplatePath) && File.Exists(TemplatePath))
            OpenTemplate(TemplatePath,true);
        else
            NewTemplate();
        if(!string.IsNullOrEmpty(DocumentPath))
        {
            OpenDocument(DocumentPath,true);
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Cancel sets e.Cancel and keeps the window open. Yes saves to the current TemplatePath
        // before closing, and No closes without saving.
        if (IsDirty)
        {
            var dialogResult = ConfirmDiscardChanges();
            if (dialogResult == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            if (dialogResult == DialogResult.Yes)
            {
                SaveTemplate(TemplatePath, false);
            }
        }
        // These values go into the config object only; Program.DefaultConfig.Save in OnClosed is
        // what writes them out.
        Program.DefaultConfig.SplitterDistance1 = MainSplitter.SplitterDistance;
        Program.DefaultConfig.SplitterDistance2 = splitContainer.SplitterDistance;
        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        // Joined with "|" to mirror the Split in the constructor, so the lists round-trip between
        // sessions.
        Program.DefaultConfig.RecentDocument = DocumentPath;
        Program.DefaultConfig.RecentDocumentList = string.Join("|", PendingFilePaths.ToArray());
        Program.DefaultConfig.RecentTemplate = TemplatePath;
        Program.DefaultConfig.RecentTemplateList = string.Join("|", ExcludedFilePaths.ToArray());
        Program.DefaultConfig.IsMaximized = (WindowState == FormWindowState.Maximized);
        // Bounds are stored only in the normal state, so the bounds of a maximized or minimized
        // window never replace the last normal placement.
        if (WindowState == FormWindowState.Normal)
            Program.DefaultConfig.WindowPlacement = Bounds;
        Program.DefaultConfig.Save();

        base.OnClosed(e);
    }

    private void UpdateTitle()
    {
        // "Untitled" appears only when TemplatePath is null; an empty path gives an empty name
        // from Path.GetFileName.
        var cFile = TemplatePath != null ? Path.GetFileName(TemplatePath) : Resources.Form1_NewForm_Untitled;
        var dFile = string.IsNullOrEmpty(DocumentPath) ? "" : Path.GetFileName(DocumentPath);
        string customTitle = Resources.Form1_Options_License_Pds_Form_Data_Extractor;
        string versionNotes = "";

        if (Program.LabelingSettings != null && !string.IsNullOrEmpty(Program.LabelingSettings.CustomAppTitle))
        {
            customTitle = Program.LabelingSettings.CustomAppTitle;
        }

        // The format takes five arguments: template name, document name, app title (custom if
        // labeling supplies one), assembly version and versionNotes, which is always empty here.
        Text = string.Format(Resources.Form1_SetTitle____0___1___2_____Version___3____4_, cFile, dFile, customTitle, Assembly.GetExecutingAssembly().GetName().Version, versionNotes);
    }

    private void OnOpenDocumentClicked(object sender, EventArgs e)
    {
        var dialog = new OpenFileDialog
        {
            Title = Resources.Form1_Options_License_Pds_Form_Data_Extractor,
            Filter = Resources.Form1_OnOpenFileClick_Text_files____txt__csv____dat__PDF_files____pdf_all_files________,
            InitialDirectory = Program.DefaultConfig.RecentDocumentOpenFolder
        };

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            OpenDocument(dialog.FileName, false);
        }
    }

    /// <summary>
    /// Rebuilds the drop-down from PendingFilePaths on every call, so items never pile up. Each
    /// item carries its path in Tag for HandleRemoveFileClick. An empty list shows one disabled
    /// placeholder item instead.
    /// </summary>
    private void PopulateRecentDocuments(object sender, EventArgs e)
    {
        var items = RecentDocumentsButton.DropDownItems;
        items.Clear();
        for (int i = 0; i < PendingFilePaths.Count; i++)
        {
            var item = RecentDocumentsButton.DropDownItems.Add(PendingFilePaths[i]);
            item.Tag = PendingFilePaths[i];
            item.Click += HandleRemoveFileClick;
        }
        if (RecentDocumentsButton.DropDownItems.Count == 0)
            RecentDocumentsButton.DropDownItems.Add(Resources.Form1_NewFile_EmptyList).Enabled = false;
    }

    /// <summary>
    /// The user can cancel the new-template action from the unsaved-changes prompt, or choose to
    /// save before it runs.
    /// </summary>
    private void OnNewTemplateClicked(object sender, EventArgs e)
    {
        DialogResult dialogResult;
        if (IsDirty)
        {
            dialogResult = ConfirmDiscardChanges();
            if (dialogResult == DialogResult.Cancel)
                return;
            if (dialogResult == DialogResult.Yes)
                SaveTemplate(TemplatePath, false);
        }
        NewTemplate();
    }

    private void OnOpenTemplateClicked(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(TemplatePath))
        {
            // With Ctrl held and a template already set, the current template is reopened from
            // disk at once, skipping the unsaved-changes prompt and the file dialog.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                OpenTemplate(TemplatePath, false);
                return;
            }
        }

        if (IsDirty)
        {
            var dialogResult = ConfirmDiscardChanges();
            if (dialogResult == DialogResult.Cancel)
                return;
            if (dialogResult == DialogResult.Yes)
                SaveTemplate(TemplatePath, false);
        }
        var dialog = new OpenFileDialog
        {
            Title = Resources.Form1_SetTitle____0___1___2_____Version___3____4_,
            Filter = Resources.Form1_OnOpenTemplateClick_XML_files____xml____extemplate___extemplate_all_fiels________,
            InitialDirectory = Program.DefaultConfig.RecentTemplateOpenFolder
        };

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            OpenTemplate(dialog.FileName,false);
        }
    }

    /// <summary>
    /// Same rebuild pattern as PopulateRecentDocuments, but over ExcludedFilePaths, with
    /// HandleRemoveReferenceClick on each item.
    /// </summary>
    private void PopulateRecentTemplates(object sender, EventArgs e)
    {
        var items = RecentTemplatesButton.DropDownItems;
        items.Clear();
        for (int i = 0; i < ExcludedFilePaths.Count; i++)
        {
            var item = RecentTemplatesButton.DropDownItems.Add(ExcludedFilePaths[i]);
            item.Tag = ExcludedFilePaths[i];
            item.Click += HandleRemoveReferenceClick;
        }
        if (RecentTemplatesButton.DropDownItems.Count == 0)
            RecentTemplatesButton.DropDownItems.Add(Resources.Form1_RegisterUsageReward_EmptyList).Enabled = false;
    }

    private void OnSaveTemplateClicked(object sender, EventArgs e)
    {
        SaveTemplate(TemplatePath, false);
    }

    private void OnSaveTemplateAsClicked(object sender, EventArgs e)
    {
        // Differs from OnSaveTemplateClicked only by passing true as the second argument to
        // SaveTemplate.
        SaveTemplate(TemplatePath, true);
    }
}
