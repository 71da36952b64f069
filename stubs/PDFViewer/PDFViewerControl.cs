// Stand-in for the PDF viewer control that the template editor hosts: outside code that no served package provides.
// It draws each page plainly, as a blank sheet of the page's size, with the selection rectangles over it; it renders
// no page content. The page count and the page sizes are read with part 001's PDF text extractor (its PdfDocument reader).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Bytescout.PDFViewer
{
    public class PDFViewerControl : UserControl
    {
        private static readonly SizeF LetterSize = new SizeF(612f, 792f);
        private const int PageMargin = 12;
        private const int HandleSize = 7;
        private const float MinScale = 10f;
        private const float MaxScale = 800f;
        private const float ZoomFactor = 1.25f;

        private enum DragKind { None, Create, Move, Resize }

        private readonly List<SelectionData> selections = new List<SelectionData>();
        private int activeSelectionIndex = -1;
        private int currentPageIndex;
        private int pageCount;
        private SizeF[] pageSizes = new SizeF[0];
        private float scale = 100f;
        private string inputFile;
        private Stream inputStream;
        private string loadError;

        private DragKind dragKind = DragKind.None;
        private int dragHandle = -1;
        private int dragPreviousIndex = -1;
        private PointF dragStart;
        private RectangleF dragOriginal;
        private RectangleF dragRectangle;

        public PDFViewerControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            AutoScroll = true;
            BackColor = SystemColors.AppWorkspace;
            UpdateScrollSize();
        }

        #region Events

        public event PreProcessKeyEventHandler PreProcessKey;

        public event PreProcessMouseDownEventHandler PreProcessMouseDown;

        public event EventHandler CurrentPageIndexChanged;

        /// <summary>Raised when the document is encrypted; the handler sets <see cref="DocumentPassword"/>.</summary>
        public event EventHandler PasswordRequired;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>Raised after the page and the selections are drawn.</summary>
        public event PaintEventHandler CustomPaint;

        public event EventHandler DocumentChanged;

        /// <summary>Raised with the context menu before it is shown, so that the handler may add items.</summary>
        public event ValidateContextMenuEventHandler ValidateContextMenu;

        #endregion

        #region Settings

        public string RegistrationName { get; set; }

        public string RegistrationKey { get; set; }

        public bool AllowResizeSelectionRectangles { get; set; } = true;

        /// <summary>Whether a click beside every selection removes all selections.</summary>
        public bool ClearSelectionOnClick { get; set; } = true;

        public MouseMode MouseMode { get; set; } = MouseMode.Selection;

        /// <summary>Whether a new rectangle is added to the others (true) or replaces them (false).</summary>
        public bool MultiSelectMode { get; set; }

        public bool ShowResizeHandlesForActiveSelectionOnly { get; set; }

        // The stand-in has no toolbar; the two settings are kept for the host.
        public bool ShowToolbarFind { get; set; } = true;

        public bool ShowToolbarRotate { get; set; } = true;

        public string DocumentPassword { get; set; }

        #endregion

        #region Document

        public string InputFile
        {
            get { return inputFile; }
            set
            {
                inputFile = value;
                inputStream = null;
                if (string.IsNullOrEmpty(value))
                    LoadDocument(null);
                else
                    LoadDocument(File.ReadAllBytes(value));
            }
        }

        public Stream InputStream
        {
            get { return inputStream; }
            set
            {
                inputStream = value;
                inputFile = null;
                if (value == null)
                {
                    LoadDocument(null);
                    return;
                }
                using (var buffer = new MemoryStream())
                {
                    value.CopyTo(buffer);
                    LoadDocument(buffer.ToArray());
                }
            }
        }

        public bool IsDocumentLoaded => pageCount > 0;

        public int PageCount => pageCount;

        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            set
            {
                if (pageCount == 0)
                    return;
                int index = Math.Max(0, Math.Min(pageCount - 1, value));
                if (index == currentPageIndex)
                    return;
                currentPageIndex = index;
                CancelDrag();
                UpdateScrollSize();
                AutoScrollPosition = new Point(-AutoScrollPosition.X, 0);
                Invalidate();
                CurrentPageIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Zoom in percent: at 100 a point is drawn as 1/72 inch on a 96 dpi screen.</summary>
        public new float Scale
        {
            get { return scale; }
            set
            {
                scale = Math.Max(MinScale, Math.Min(MaxScale, value));
                UpdateScrollSize();
                Invalidate();
            }
        }

        public void FirstPage()
        {
            CurrentPageIndex = 0;
        }

        public void LastPage()
        {
            CurrentPageIndex = pageCount - 1;
        }

        public void NextPage()
        {
            CurrentPageIndex = currentPageIndex + 1;
        }

        public void PrevPage()
        {
            CurrentPageIndex = currentPageIndex - 1;
        }

        public void ZoomIn()
        {
            Scale = scale * ZoomFactor;
        }

        public void ZoomOut()
        {
            Scale = scale / ZoomFactor;
        }

        /// <summary>Size of the current page in points.</summary>
        public SizeF GetPageRectangle()
        {
            return PageSize;
        }

        private SizeF PageSize => currentPageIndex < pageSizes.Length ? pageSizes[currentPageIndex] : LetterSize;

        private void LoadDocument(byte[] data)
        {
            CancelDrag();
            selections.Clear();
            activeSelectionIndex = -1;
            currentPageIndex = 0;
            pageCount = 0;
            pageSizes = new SizeF[0];
            loadError = null;
            if (data != null)
            {
                try
                {
                    using (var extractor = new PdfTextExtractor())
                    {
                        extractor.Password = DocumentPassword;
                        extractor.Retrying += OnExtractorRetrying;
                        extractor.Load(new MemoryStream(data, false));
                        pageSizes = new SizeF[extractor.Count()];
                        for (int i = 0; i < pageSizes.Length; i++)
                            pageSizes[i] = extractor.GetPageRectangle(i).Size;
                    }
                    pageCount = pageSizes.Length;
                }
                catch (Exception ex)
                {
                    pageCount = 0;
                    loadError = ex.Message;
                }
            }
            AutoScrollPosition = Point.Empty;
            UpdateScrollSize();
            Invalidate();
            DocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnExtractorRetrying(object sender, EventArgs e)
        {
            PasswordRequired?.Invoke(this, EventArgs.Empty);
            ((PdfTextExtractor)sender).Password = DocumentPassword;
        }

        #endregion

        #region Selections

        public int ActiveSelectionIndex
        {
            get { return activeSelectionIndex; }
            set
            {
                activeSelectionIndex = value >= 0 && value < selections.Count ? value : -1;
                if (activeSelectionIndex != -1)
                    ScrollIntoView(selections[activeSelectionIndex].Rectangle);
                Invalidate();
            }
        }

        public RectangleF[] SelectionInPoints
        {
            get
            {
                RectangleF[] rectangles = new RectangleF[selections.Count];
                for (int i = 0; i < selections.Count; i++)
                    rectangles[i] = selections[i].Rectangle;
                return rectangles;
            }
        }

        public SelectionData[] GetSelectionAndUserData()
        {
            return selections.ToArray();
        }

        public void SetSelectionAndUserData(SelectionData[] data)
        {
            CancelDrag();
            selections.Clear();
            selections.AddRange(data);
            activeSelectionIndex = -1;
            Invalidate();
        }

        public void AddSelectionAndUserData(IEnumerable<SelectionData> data)
        {
            selections.AddRange(data);
            Invalidate();
        }

        /// <summary>Adds a rectangle (in points) and returns its index.</summary>
        public int AddSelectionInPoints(RectangleF rectangle, object userData)
        {
            selections.Add(new SelectionData(rectangle, userData));
            Invalidate();
            return selections.Count - 1;
        }

        public void UpdateSelectionUserData(int index, object userData)
        {
            selections[index].UserData = userData;
        }

        public void RemoveSelectionAt(int index)
        {
            CancelDrag();
            selections.RemoveAt(index);
            if (activeSelectionIndex == index)
                activeSelectionIndex = -1;
            else if (activeSelectionIndex > index)
                activeSelectionIndex--;
            Invalidate();
        }

        public void ClearSelection()
        {
            CancelDrag();
            selections.Clear();
            activeSelectionIndex = -1;
            Invalidate();
        }

        #endregion

        #region Geometry

        private float PixelsPerPoint => scale / 100f * 96f / 72f;

        private Size PageSizeInPixels => new Size((int)Math.Ceiling(PageSize.Width * PixelsPerPoint), (int)Math.Ceiling(PageSize.Height * PixelsPerPoint));

        private void UpdateScrollSize()
        {
            if (pageCount == 0)
            {
                AutoScrollMinSize = Size.Empty;
                return;
            }
            Size page = PageSizeInPixels;
            AutoScrollMinSize = new Size(page.Width + 2 * PageMargin, page.Height + 2 * PageMargin + Font.Height);
        }

        /// <summary>Top left corner of the page in client coordinates.</summary>
        private PointF PageOrigin
        {
            get
            {
                Size page = PageSizeInPixels;
                int x = Math.Max(PageMargin, (ClientSize.Width - page.Width) / 2);
                return new PointF(x + AutoScrollPosition.X, PageMargin + AutoScrollPosition.Y);
            }
        }

        private RectangleF ToClient(RectangleF points)
        {
            PointF origin = PageOrigin;
            float k = PixelsPerPoint;
            return new RectangleF(origin.X + points.X * k, origin.Y + points.Y * k, points.Width * k, points.Height * k);
        }

        private PointF ToPoints(Point client)
        {
            PointF origin = PageOrigin;
            float k = PixelsPerPoint;
            return new PointF((client.X - origin.X) / k, (client.Y - origin.Y) / k);
        }

        private static RectangleF FromCorners(PointF a, PointF b)
        {
            return RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        /// <summary>The eight resize handles, clockwise from the top left corner, in client coordinates.</summary>
        private static RectangleF[] GetHandles(RectangleF r)
        {
            float h = HandleSize, cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2;
            PointF[] centers =
            {
                new PointF(r.Left, r.Top), new PointF(cx, r.Top), new PointF(r.Right, r.Top), new PointF(r.Right, cy),
                new PointF(r.Right, r.Bottom), new PointF(cx, r.Bottom), new PointF(r.Left, r.Bottom), new PointF(r.Left, cy)
            };
            RectangleF[] handles = new RectangleF[centers.Length];
            for (int i = 0; i < centers.Length; i++)
                handles[i] = new RectangleF(centers[i].X - h / 2, centers[i].Y - h / 2, h, h);
            return handles;
        }

        private bool ShowsHandles(int index)
        {
            return AllowResizeSelectionRectangles && (!ShowResizeHandlesForActiveSelectionOnly || index == activeSelectionIndex);
        }

        private int HitHandle(int index, Point client)
        {
            if (index < 0 || index >= selections.Count || !ShowsHandles(index))
                return -1;
            RectangleF[] handles = GetHandles(ToClient(selections[index].Rectangle));
            for (int i = 0; i < handles.Length; i++)
            {
                RectangleF grip = handles[i];
                grip.Inflate(2, 2);
                if (grip.Contains(client))
                    return i;
            }
            return -1;
        }

        private int HitSelection(Point client)
        {
            for (int i = selections.Count - 1; i >= 0; i--)
            {
                if (ToClient(selections[i].Rectangle).Contains(client))
                    return i;
            }
            return -1;
        }

        private static RectangleF ResizeByHandle(RectangleF r, int handle, SizeF delta)
        {
            float left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;
            if (handle == 0 || handle == 6 || handle == 7)
                left += delta.Width;
            if (handle == 2 || handle == 3 || handle == 4)
                right += delta.Width;
            if (handle == 0 || handle == 1 || handle == 2)
                top += delta.Height;
            if (handle == 4 || handle == 5 || handle == 6)
                bottom += delta.Height;
            return FromCorners(new PointF(left, top), new PointF(right, bottom));
        }

        private void ScrollIntoView(RectangleF points)
        {
            RectangleF r = ToClient(points);
            if (ClientRectangle.Contains(Rectangle.Round(r)))
                return;
            PointF origin = PageOrigin;
            int x = (int)(r.Left - origin.X) - PageMargin;
            int y = (int)(r.Top - origin.Y);
            AutoScrollPosition = new Point(Math.Max(0, x), Math.Max(0, y));
        }

        #endregion

        #region Mouse and keys

        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool handled = false;
            PreProcessMouseDown?.Invoke(this, e, ref handled);
            if (handled)
                return;
            Focus();
            base.OnMouseDown(e);
            if (!IsDocumentLoaded)
                return;

            if (e.Button == MouseButtons.Right)
            {
                int hit = HitSelection(e.Location);
                if (hit != -1)
                {
                    activeSelectionIndex = hit;
                    Invalidate();
                }
                var menu = new ContextMenuStrip();
                ValidateContextMenu?.Invoke(this, menu);
                if (menu.Items.Count > 0)
                {
                    menu.Closed += (s, a) => BeginInvoke(new MethodInvoker(menu.Dispose));
                    menu.Show(this, e.Location);
                }
                else
                {
                    menu.Dispose();
                }
                return;
            }

            if (e.Button != MouseButtons.Left || MouseMode != MouseMode.Selection)
                return;

            dragStart = ToPoints(e.Location);
            dragPreviousIndex = activeSelectionIndex;
            int handle = HitHandle(activeSelectionIndex, e.Location);
            if (handle != -1)
            {
                dragKind = DragKind.Resize;
                dragHandle = handle;
                dragOriginal = selections[activeSelectionIndex].Rectangle;
                dragRectangle = dragOriginal;
                return;
            }
            int index = HitSelection(e.Location);
            if (index != -1)
            {
                activeSelectionIndex = index;
                dragKind = DragKind.Move;
                dragOriginal = selections[index].Rectangle;
                dragRectangle = dragOriginal;
                Invalidate();
                return;
            }
            dragKind = DragKind.Create;
            dragRectangle = new RectangleF(dragStart, SizeF.Empty);
            activeSelectionIndex = -1;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragKind == DragKind.None)
            {
                Cursor = HitHandle(activeSelectionIndex, e.Location) != -1 ? Cursors.SizeAll
                    : HitSelection(e.Location) != -1 ? Cursors.Hand : Cursors.Cross;
                return;
            }
            PointF at = ToPoints(e.Location);
            SizeF delta = new SizeF(at.X - dragStart.X, at.Y - dragStart.Y);
            switch (dragKind)
            {
                case DragKind.Create:
                    dragRectangle = FromCorners(dragStart, at);
                    break;
                case DragKind.Move:
                    dragRectangle = new RectangleF(dragOriginal.X + delta.Width, dragOriginal.Y + delta.Height, dragOriginal.Width, dragOriginal.Height);
                    selections[activeSelectionIndex].Rectangle = dragRectangle;
                    break;
                case DragKind.Resize:
                    dragRectangle = ResizeByHandle(dragOriginal, dragHandle, delta);
                    selections[activeSelectionIndex].Rectangle = dragRectangle;
                    break;
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            DragKind kind = dragKind;
            dragKind = DragKind.None;
            if (kind == DragKind.None)
                return;

            float minimum = 3f / PixelsPerPoint;
            if (kind == DragKind.Create)
            {
                if (dragRectangle.Width < minimum || dragRectangle.Height < minimum)
                {
                    // A click beside every selection.
                    if (ClearSelectionOnClick)
                        selections.Clear();
                    Invalidate();
                    return;
                }
                if (!MultiSelectMode)
                    selections.Clear();
                selections.Add(new SelectionData(dragRectangle, null));
                activeSelectionIndex = selections.Count - 1;
                Invalidate();
                SelectionChanged?.Invoke(this, SelectionChange.Added, activeSelectionIndex);
                return;
            }

            if (dragRectangle.Width < minimum || dragRectangle.Height < minimum)
                selections[activeSelectionIndex].Rectangle = dragOriginal;
            Invalidate();
            if (selections[activeSelectionIndex].Rectangle != dragOriginal || activeSelectionIndex != dragPreviousIndex)
                SelectionChanged?.Invoke(this, SelectionChange.Changed, activeSelectionIndex);
        }

        private void CancelDrag()
        {
            if (dragKind == DragKind.Move || dragKind == DragKind.Resize)
                selections[activeSelectionIndex].Rectangle = dragOriginal;
            dragKind = DragKind.None;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool handled = false;
            PreProcessKey?.Invoke(this, e.KeyCode, ref handled);
            if (handled)
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Invalidate();
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (!IsDocumentLoaded)
            {
                if (!string.IsNullOrEmpty(loadError))
                    TextRenderer.DrawText(g, loadError, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                CustomPaint?.Invoke(this, e);
                return;
            }

            RectangleF page = ToClient(new RectangleF(PointF.Empty, PageSize));
            g.FillRectangle(Brushes.White, page);
            g.DrawRectangle(Pens.DimGray, page.X, page.Y, page.Width, page.Height);
            string number = (currentPageIndex + 1).ToString(CultureInfo.InvariantCulture) + " / " + pageCount.ToString(CultureInfo.InvariantCulture);
            TextRenderer.DrawText(g, number, Font, new Rectangle((int)page.X, (int)page.Bottom + 2, (int)page.Width, Font.Height), ForeColor, TextFormatFlags.HorizontalCenter);

            using (var fill = new SolidBrush(Color.FromArgb(40, Color.RoyalBlue)))
            using (var border = new Pen(Color.RoyalBlue))
            using (var activeBorder = new Pen(Color.OrangeRed, 2f))
            {
                for (int i = 0; i < selections.Count; i++)
                {
                    RectangleF r = ToClient(selections[i].Rectangle);
                    g.FillRectangle(fill, r);
                    g.DrawRectangle(i == activeSelectionIndex ? activeBorder : border, r.X, r.Y, r.Width, r.Height);
                    if (ShowsHandles(i))
                    {
                        foreach (RectangleF handle in GetHandles(r))
                        {
                            g.FillRectangle(Brushes.White, handle);
                            g.DrawRectangle(border, handle.X, handle.Y, handle.Width, handle.Height);
                        }
                    }
                }
            }

            if (dragKind == DragKind.Create)
            {
                using (var pen = new Pen(Color.Black) { DashStyle = DashStyle.Dash })
                {
                    RectangleF r = ToClient(dragRectangle);
                    g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
            }

            CustomPaint?.Invoke(this, e);
        }

        #endregion
    }
}
