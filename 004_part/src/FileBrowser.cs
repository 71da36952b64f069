using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;


/// <summary>
/// Display component showing the computer's folders in a tree, starting
/// from the root folder, whose subfolders are loaded when a node is expanded.
/// </summary>
internal class FileBrowser : UserControl
{
    private TreeNode m_tnSource;
    private System.ComponentModel.IContainer components;
    private LazyTreeView m_xpTreeView;

	/// <summary>
	/// Event, fired when the node selection has changed in the tree
	/// </summary>
	
	public event TreeViewEventHandler NodeSelected
	{
		add {m_xpTreeView.AfterSelect += value;}
		remove {m_xpTreeView.AfterSelect -= value;}
	}

	/// <summary>
	/// Get / Set the selected node of the tree
	/// </summary>
	
	public TreeNode SelectedNode
	{
		get {return m_xpTreeView.SelectedNode;}
		set {m_xpTreeView.SelectedNode = value;}
	}
	
	/// <summary>
	/// Gets the node of the computer's drives folder
	/// </summary>

	public TreeNode CurrentNode
	{
		get {return m_tnSource;}
	}

	public FileBrowser()
	{
        //
        // Required for component and control initialisation
        //

		InitializeComponent();

		// Apply the theme to the newly created tree view

		ThemeHelper.ApplyTheme(m_xpTreeView.Handle);

		InitializeRoot();
	}

	/// <summary>
	/// Initializes the contents of the TreeView
	/// </summary>
	 
	private void InitializeRoot()
	{	
		FileEntry sie = new FileEntry();
		TreeNode NewNode = new TreeNode();

		NewNode.Text = sie.DisplayName;

		NewNode.ImageIndex = sie.ImageIndex;
		NewNode.SelectedImageIndex = sie.ImageIndex;

		NewNode.Tag = sie;
		IntPtr hists = System.IntPtr.Zero;
		NativeMethods.SHGetSpecialFolderLocation(System.IntPtr.Zero, NativeMethods.IconFlags.Drives, ref hists);

		foreach(FileEntry sieX in sie.GetFolders())
		{
			TreeNode tn = new TreeNode();

			tn.Text = sieX.DisplayName;
			tn.ImageIndex = sieX.ImageIndex;
			tn.SelectedImageIndex = sieX.ImageIndex;
			tn.Tag = sieX;

			// Remember the node of the computer's drives folder

			if(NativeMethods.ILIsEqual(hists, sieX.AbsolutePIDL) > 0)
			{
				m_tnSource = tn;
			}

			if(sieX.HasSubFolders == true)
				tn.Nodes.Add("*");

			NewNode.Nodes.Add(tn);
		}

		m_xpTreeView.Nodes.Clear();

        m_xpTreeView.Nodes.Add(NewNode);

		NewNode.Expand();
	}

	/// <summary>
	/// Locates and selects the first tree node whose path is equal to the path supplied,
	/// descending from the drives folder through the folders that contain the path
	/// </summary>
	/* <param name="lpszPath">
	 * The String containing the path to search in the tree
	 * </param>
	 */
	
	public TreeNode FindNode(string lpszPath)
	{
		TreeNode FindSource;

		if (string.IsNullOrEmpty(lpszPath))
			return null;

        lpszPath = System.IO.Path.GetFullPath(lpszPath);

		if (string.IsNullOrEmpty(lpszPath))
			return null;

        lpszPath = lpszPath.ToLower();

        FileEntry path = new FileEntry(lpszPath);

        // Make sure that we start from the drives folder

        if (this.CurrentNode == null)
            return null;

        this.CurrentNode.Expand();

        FindSource = this.CurrentNode.FirstNode;

        while (FindSource != null)
        {
            if (((FileEntry)FindSource.Tag).CurrentPath.ToLower() == lpszPath)
            {
                m_xpTreeView.SelectedNode = FindSource;
                return FindSource;
            }

            // Descend into the folder containing the path, otherwise try the next folder

            if (NativeMethods.ILIsParent(((FileEntry)FindSource.Tag).AbsolutePIDL, path.AbsolutePIDL, 0) == 1)
            {
                FindSource.Expand();
                FindSource = FindSource.FirstNode;
            }
            else
            {
                FindSource = FindSource.NextNode;
            }
        }
        return null;
	}

	/// <summary>
	/// Override of the Dispose method for the control, used to 
	/// ensure that the components are freed when
    /// the control is destroyed
	/// </summary>
	 
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	/// <summary>
	/// Sets up the visual appearance of the control on the window
	/// </summary>
	 
	private void InitializeComponent()
	{
		m_xpTreeView = new LazyTreeView();

		SuspendLayout();

        m_xpTreeView.Dock = DockStyle.Fill;
        m_xpTreeView.HideSelection = false;
        m_xpTreeView.HotTracking = true;
        m_xpTreeView.Location = new Point(0, 0);
        m_xpTreeView.Margin = new Padding(4, 5, 4, 5);
        m_xpTreeView.Name = StringLookup.Get("", 62662);
        m_xpTreeView.Size = new Size(434, 698);
        m_xpTreeView.TabIndex = 0;

        AutoScaleDimensions = new SizeF(144f, 144f);
        AutoScaleMode = AutoScaleMode.Dpi;

		Controls.Add(m_xpTreeView);

        Margin = new Padding(4, 5, 4, 5);
		Name = "PreviewTreeView";
        Size = new Size(434, 698);

        ResumeLayout(false);
    }
}

#region Support classes

/// <summary>
/// Implements overriden methods to permit changes on node expansion to
/// be acknowledged and acted upon
/// </summary>
 
class LazyTreeView: TreeView
{
	public LazyTreeView()
	{
		this.HideSelection = false;
		this.HotTracking = true;
	}

    /// <summary>
    /// Handler for TreeView node expansion
    /// </summary>
    /// <remarks>
    /// 
    /// This method fills the expanding node with its subfolders, or removes
    /// the entries without subfolders when the node is already filled, and
    /// then adds the listed special folders
    /// 
    /// </remarks>
    protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
    {
        switch (e.Action)
        {
            case (TreeViewAction.Expand ):
                {
                    FileEntry sie = (FileEntry)e.Node.Tag;

                    if (ReferenceEquals(sie.ItemHandle, sie.LoadedItemHandle))
                    {
                        // Ensure that folders which are empty are removed before we expand them

                        int i = e.Node.Nodes.Count - 1;

                        while (i >= 0)
                        {
                            TreeNode ChildNode = e.Node.Nodes[i];
                            if (ChildNode.Nodes.Count == 0)
                                ChildNode.Remove();
                            i--;
                        }
                    }
                    else
                    {
                        // Replace the dummy node with the real folders

                        e.Node.Nodes.Clear();

                        TreeNode NewNode;

                        foreach (FileEntry sieX in sie.GetFolders())
                        {
                            NewNode = new TreeNode();

                            NewNode.Text = sieX.DisplayName;

                            NewNode.ImageIndex = sieX.ImageIndex;
                            NewNode.SelectedImageIndex = sieX.ImageIndex;

                            NewNode.Tag = sieX;

                            // Add a dummy node so that the folder can be expanded

                            if (sieX.HasSubFolders == true)
                            {
                                NewNode.Nodes.Add("*");
                            }

                            e.Node.Nodes.Add(NewNode);

                        } // for
                    }

                    // Add the listed special folders

                    foreach (FileEntry sieD in sie.GetFolders(m_dirCollection))
                    {
                        TreeNode NewNode = new TreeNode();

                        NewNode.Text = sieD.DisplayName;

                        NewNode.ImageIndex = sieD.ImageIndex;
                        NewNode.SelectedImageIndex = sieD.ImageIndex;

                        NewNode.Tag = sieD;

                        e.Node.Nodes.Add(NewNode);

                    }
                    break;
                }
        }

        base.OnBeforeExpand(e);
	}

	private static System.Collections.ArrayList m_dirCollection = new System.Collections.ArrayList(new string[8] {"Internet Pictures", 
                                                "Links", 
                                                "My Documents", 
                                                "My Recent Documents", 
                                                "Templates", 
                                                "Mapped Network", 
                                                "Windows 2000 (C:)", 
                                                "2000"});
}

#endregion
