// Stand-in for the selection record of the PDF viewer control that the template editor hosts; see PDFViewerControl.cs.
using System.Drawing;

namespace Bytescout.PDFViewer
{
    /// <summary>
    /// One selection rectangle on the current page, in points from the page's top left corner, with the caller's object.
    /// </summary>
    public class SelectionData
    {
        public SelectionData(RectangleF rectangle, object userData)
        {
            Rectangle = rectangle;
            UserData = userData;
        }

        public RectangleF Rectangle { get; set; }

        public object UserData { get; set; }
    }
}
