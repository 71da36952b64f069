/*
 * Handlers for menu items whose Tag holds a path: an existing file is opened, while a missing one
 * prompts the user and, on Yes, is dropped from a path list. Before a reference opens, unsaved
 * changes are confirmed. Two helpers compare a value with the current document or template path,
 * and one removes the viewer's active selection.
 */
using System;
using System.IO;
using System.Windows.Forms;

internal partial class MainForm : Form
{
    private void HandleRemoveFileClick(object sender, EventArgs e)
    {
        // The sender must be a ToolStripItem whose Tag is a string, or the casts throw.
        string filePath = (string)((ToolStripItem)sender).Tag;

        if (File.Exists(filePath))
        {
            OpenDocument(filePath, false);
        }
        else if (MessageBox.Show(string.Format(StringDecoder.Decode("", 58537), filePath), Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
            // RemoveAll drops every matching entry, so duplicates go too.
            PendingFilePaths.RemoveAll(path => path == filePath);
        }
    }

    private void HandleRemoveReferenceClick(object sender, EventArgs e)
    {
        string referencePath = (string)((ToolStripItem)sender).Tag;

        if (File.Exists(referencePath))
        {
            if (IsDirty)
            {
                DialogResult dialogResult = ConfirmDiscardChanges();
                // Cancel keeps the current template; Yes saves it first; No discards changes.
                if (dialogResult == DialogResult.Cancel)
                    return;
                else if (dialogResult == DialogResult.Yes)
                {
                    SaveTemplate(TemplatePath, false);
                }
            }

            OpenTemplate(referencePath, false);
        }
        else if (MessageBox.Show(StringDecoder.Decode("", 59657) + referencePath + StringDecoder.Decode("", 62857), Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
            ExcludedFilePaths.RemoveAll(path => path == referencePath);
        }
    }

    private bool IsSavedTemplateName(string name)
    {
        return name == DocumentPath;
    }

    private bool IsSavedFilePath(string path)
    {
        return path == TemplatePath;
    }

    private void RemoveActiveSelection(object sender, EventArgs e)
    {
        int selectionIndex = pdfViewer.ActiveSelectionIndex;

        // An index of -1 means no selection, so nothing is removed.
        if (selectionIndex != -1)
        {
            pdfViewer.RemoveSelectionAt(selectionIndex);
        }
    }
}
