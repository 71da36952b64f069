// Stand-in for the types of the PDF viewer control that the template editor hosts; see PDFViewerControl.cs.
using System.Windows.Forms;

namespace Bytescout.PDFViewer
{
    /// <summary>What the left mouse button does over the page.</summary>
    public enum MouseMode
    {
        /// <summary>Drawing, moving and resizing selection rectangles.</summary>
        Selection = 0
    }

    /// <summary>How a selection rectangle changed under the user's hand.</summary>
    public enum SelectionChange
    {
        /// <summary>An existing rectangle was moved or resized, or a click made it the active one.</summary>
        Changed = 0,
        /// <summary>A new rectangle was drawn; it is the last one in the list.</summary>
        Added = 1
    }

    public delegate void PreProcessKeyEventHandler(object sender, Keys key, ref bool handled);

    public delegate void PreProcessMouseDownEventHandler(object sender, MouseEventArgs e, ref bool handled);

    public delegate void SelectionChangedEventHandler(object sender, SelectionChange change, int listIndex);

    public delegate void ValidateContextMenuEventHandler(object sender, ContextMenuStrip contextMenu);
}
