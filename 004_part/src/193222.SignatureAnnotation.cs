/*
 * Builds the drawn look of a signature annotation and moves it between pages. The public
 * constructors set a subtype name and flags, store any signature details and drawing defaults,
 * call BuildAppearance, and then store the caller's dictionary. BuildAppearance draws into a
 * ContentStream sized to the annotation through DrawFieldBorder, DrawFieldBackground and
 * DrawSignatureText. DrawSignatureText passes a multi-line footer to DrawString. CreateCopy and
 * ApplyPageContext bind the annotation, its actions, its appearances and its popup to a page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

/// <summary>
/// Signature annotation object.
/// </summary>
///
internal class SignatureAnnotation : PdfAnnotation
{
   #region Private Fields

   private bool _drawBorder = false;
   /// <summary>
   /// Font for the footer text. It is assigned only by the sized constructors and by CreateCopy, so
   /// it stays null after the name-only and dictionary constructors.
   /// </summary>
   private FontMetrics _fontOptions;
   /// <summary>
   /// Colour of the footer text, set to black by the sized constructors.
   /// </summary>
   ColorValue _foreColor;
   private string _signatureReason = null;
   private string _signatureLocation = null;
   private string _signatureText = null;
   private string _signatureCredentials = null;
   /// <summary>
   /// Signing time shown in the footer. When it is null, DrawSignatureText prints the clock time at
   /// the moment it draws.
   /// </summary>
   private DateTime? _signatureTime = null;

   #endregion


   /// <summary>
   /// Annotation subtype.
   /// </summary>
   override public Bytescout.PDF.AnnotationType Type
   {
      get
      {
         return Bytescout.PDF.AnnotationType.Signature;
      }
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="SignatureAnnotation"/> class.
   /// </summary>
   public SignatureAnnotation(
      string name,
      PdfDictionary apDict) :
      base(
      0f, // left,
      0f, // top,
      0f, // width,
      0f, // height,
      name,
      null)
   {
      // In this zero-size form _drawBorder stays false, so BuildAppearance writes an appearance
      // whose drawing layer has no border, background or text.
      Dictionary.SetItem(StringLookup.Get("", 61771), new PdfName(StringLookup.Get("", 63177)));
      Flags = 132u;

      // BuildAppearance runs before apDict is stored, so the caller's dictionary is written last.
      BuildAppearance();
      Dictionary.SetItem(StringLookup.Get("", 59020), apDict);
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="SignatureAnnotation"/> class.
   /// </summary>
   public SignatureAnnotation(
      float left,
      float top,
      float width,
      float height,
      string name,
      PdfDictionary apDict):
      base(
      left,
      top,
      width,
      height,
      name,
      null)
   {
      Dictionary.SetItem(StringLookup.Get("", 62047), new PdfName(StringLookup.Get("", 57893)));
      Flags = 132u;
      // these are valid defaults for signature annotations
      _drawBorder = true;
      _fontOptions = new FontMetrics(Bytescout.PDF.StandardFonts.Helvetica, 12f);
      _foreColor = new RgbColor(0, 0, 0);
      BorderColor = new RgbColor(0, 0, 0);

      // BuildAppearance reads _drawBorder, the font, the colours and the border set just above, so
      // it must run after them.
      BuildAppearance();
      Dictionary.SetItem(StringLookup.Get("", 62818), apDict);
   }

   /// <summary>
   /// Create new signature annotation.
   /// </summary>
   /// <param name="left">The left.</param>
   /// <param name="top">The top.</param>
   /// <param name="width">The width.</param>
   /// <param name="height">The height.</param>
   /// <param name="name">The name.</param>
   /// <param name="apDict">The dictionary stored with the annotation.</param>
   /// <param name="signatureLocation">The signature location.</param>
   /// <param name="signatureCredentials">The signature credentials.</param>
   /// <param name="signatureReason">The signature reason.</param>
   public SignatureAnnotation(
      float left,
      float top,
      float width,
      float height,
      string name,
      PdfDictionary apDict,
      string signatureLocation,
      string signatureCredentials,
      string signatureReason):
      this(left,
          top,
          width,
          height,
          name,
          apDict,
          signatureLocation,
          signatureCredentials,
          signatureReason,
          DateTime.Now)
   { 
   }

   /// <summary>
   /// Create new signature annotation.
   /// </summary>
   /// <param name="left">The left.</param>
   /// <param name="top">The top.</param>
   /// <param name="width">The width.</param>
   /// <param name="height">The height.</param>
   /// <param name="name">The name.</param>
   /// <param name="apDict">The dictionary stored with the annotation.</param>
   /// <param name="signatureLocation">The signature location.</param>
   /// <param name="signatureCredentials">The signature credentials.</param>
   /// <param name="signatureReason">The signature reason.</param>
   /// <param name="signatureTime">The signature time.</param>
   public SignatureAnnotation(
      float left,
      float top,
      float width,
      float height,
      string name,
      PdfDictionary apDict,
      string signatureLocation,
      string signatureCredentials,
      string signatureReason,
      DateTime? signatureTime):
      base(left,
          top,
          width,
          height,
          name,
          null)
   {
      Dictionary.SetItem(StringLookup.Get("", 61580), new PdfName(StringLookup.Get("", 62850)));
      Flags = 132u;
      // Reads the signer text from apDict before apDict is stored. The direct cast throws
      // InvalidCastException for an entry of another object type. A null result leaves
      // _signatureText null, and the footer then has no signer line.
      PdfString str = (PdfString)apDict[StringLookup.Get("", 57393)];
      if (str != null)
      {
         _signatureText = str.ToString();
      }
      
      _signatureLocation = signatureLocation;
      _signatureCredentials = signatureCredentials;
      _signatureReason = signatureReason;
      // A null time stays null, so the footer date follows the drawing time. The shorter
      // constructor passes DateTime.Now, which fixes the time at construction.
      if(signatureTime != null)
      {
         _signatureTime = signatureTime.Value;
      }

      // these are valid defaults for signature annotations
      _drawBorder = true;
      _fontOptions = new FontMetrics(Bytescout.PDF.StandardFonts.Helvetica, 12f);
      _foreColor = new RgbColor(0, 0, 0);
      BorderColor = new RgbColor(0, 0, 0);
      BuildAppearance();
      Dictionary.SetItem(StringLookup.Get("", 63305), apDict);
   }

   /// <summary>
   /// Instantiates from a part of the specified document.
   /// </summary>
   internal SignatureAnnotation(PdfDictionary data, Page page): base(data, page)
   {
   }

   #region Private Functions

   /// <summary>
   /// An annotation with no PageInfo yet is adopted in place: it takes the given page info and page
   /// and returns itself. Otherwise a copy is made from a cloned dictionary plus
   /// CopyDictionaryEntries and given the old page info, then the new one. It then receives the
   /// font, and the actions, appearances and popup through CopyStateTo. The other private fields of
   /// this class keep the dictionary constructor's defaults.
   /// </summary>
   override internal Annotation CreateCopy(Page page, PageInfo pageInfo)
   {
      if (PageInfo == null)
      {
         SetPageInfo(pageInfo, false);
         ApplyPageContext(page);
         return this;
      }

      PdfDictionary dataCopy = AppearanceBuilder.CloneDictionary(Dictionary);
      CopyDictionaryEntries(Dictionary, dataCopy);

      SignatureAnnotation copy = new SignatureAnnotation(dataCopy, page);
      copy.SetPageInfo(PageInfo, false);
      copy.SetPageInfo(pageInfo, true);
      copy._fontOptions = _fontOptions;
      CopyStateTo(this, copy);

      return copy;
   }

   /// <summary>
   /// Points each attached action, appearance state and popup that is not null at the page. Reading
   /// the appearance properties here can load them from the dictionary the first time.
   /// </summary>
   override internal void ApplyPageContext(Page page)
   {
      Page = page;
      if (EnterAction != null)
      {
         EnterAction.SetPage(page);
      }
      if (ExitAction != null)
      {
         ExitAction.SetPage(page);
      }
      if (MouseDownAction != null)
      {
         MouseDownAction.SetPage(page);
      }
      if (MouseUpAction != null)
      {
         MouseUpAction.SetPage(page);
      }
      if (FocusAction != null)
      {
         FocusAction.SetPage(page);
      }
      if (BlurAction != null)
      {
         BlurAction.SetPage(page);
      }
      if (PageOpenAction != null)
      {
         PageOpenAction.SetPage(page);
      }
      if (PageCloseAction != null)
      {
         PageCloseAction.SetPage(page);
      }
      if (PageVisibleAction != null)
      {
         PageVisibleAction.SetPage(page);
      }
      if (NormalAppearance != null)
      {
         NormalAppearance.SetPage(page);
      }
      if (DownAppearance != null)
      {
         DownAppearance.SetPage(page);
      }
      if (RolloverAppearance != null)
      {
         RolloverAppearance.SetPage(page);
      }
      if (AlternateAppearance != null)
      {
         AlternateAppearance.SetPage(page);
      }
      if (Popup != null)
      {
         Popup.SetPage(page);
      }
   }

   /// <summary>
   /// Creates the annotation appearance.
   /// </summary>
   override internal void BuildAppearance()
   {
      // The form matrix is identity. When _drawBorder is false, all three drawing steps are
      // skipped and an empty form is stored. The text is drawn last, so it lies above the border
      // and the background.
      PdfDictionary dic = new PdfDictionary();

      ContentStream drawingLayer = new ContentStream(Width, Height, new float[] { 1f, 0f, 0f, 1f, 0f, 0f });

      if (_drawBorder)
      {
         DrawFieldBorder(drawingLayer);
         DrawFieldBackground(drawingLayer);
         DrawSignatureText(drawingLayer);
      }

      // The new XObject is wrapped in a new dictionary, which is written to the annotation on each
      // rebuild.
      dic.SetItem(StringLookup.Get("", 57559), drawingLayer.GetXObject());
      Dictionary.SetItem(StringLookup.Get("", 63670), dic);
   }

   /// <summary>
   /// Fill the field with the background color
   /// </summary>
   /// <param name="drawingLayer"></param>
   private void DrawFieldBackground(ContentStream drawingLayer)
   {
      // Fills the whole Width by Height box. A null BackgroundColor leaves it unfilled.
      if (BackgroundColor != null)
      {
         BrushBase brush = new ColorBrush(BackgroundColor);
         drawingLayer.FillRectangle(brush, new RectangleF(0f, 0f, Width, Height));
      }
   }

   /// <summary>
   /// Draw the border of the field
   /// </summary>
   /// <param name="drawingLayer"></param>
   private void DrawFieldBorder(ContentStream drawingLayer)
   {
      // Strokes are inset by half the pen width so that a line of width w stays inside the box.
      // With w 2, Width 200 and Height 50, the frame is (1, 1, 198, 48) and an underline sits at y
      // 49. Underline returns after its single line, and Dashed only adds the dash pattern.
      if (BorderColor == null)
      {
         return;
      }
      DrawingPen pn = new SolidPen(BorderColor);
      pn.Width = Border.Width;

      if (Border.Style == BorderKind.Underline)
      {
         drawingLayer.DrawLine(pn, 0f, Height - pn.Width / 2f, Width, Height - pn.Width / 2f);
         return;
      }

      RectangleF frame = new RectangleF(pn.Width / 2f, pn.Width / 2f, Width - pn.Width, Height - pn.Width);
      if (Border.Style == BorderKind.Dashed)
      {
         pn.DashPattern = Border.DashPattern;
      }
      drawingLayer.DrawRectangle(pn, frame);

      if (Border.Style == BorderKind.Beveled)
      {
         DrawingPen grayPen = new SolidPen(new RgbColor(128, 128, 128));
         grayPen.Width = Border.Width;
         drawingLayer.DrawLine(grayPen,
            grayPen.Width,
            1.5f * grayPen.Width,
            Width - grayPen.Width,
            1.5f * grayPen.Width);

         drawingLayer.DrawLine(grayPen,
            1.5f * grayPen.Width,
            1.5f * grayPen.Width,
            1.5f * grayPen.Width,
            Height - grayPen.Width);
      }
      if (Border.Style == BorderKind.Beveled ||
          Border.Style == BorderKind.Inset)
      {
         // This holds the full border width. The six points trace a band along the edges near
         // Height and near Width. With width 1 on a 200 by 50 box they are (1,49), (2,48),
         // (198,48), (198,2), (199,1) and (199,49), and the band is filled light gray.
         float halfBorderWidth = Border.Width;

         DrawingPath signaturePath = new DrawingPath();
         signaturePath.StartFigure(halfBorderWidth, Height - halfBorderWidth);
         signaturePath.AddLineToPolygon(2 * halfBorderWidth, Height - 2 * halfBorderWidth);
         signaturePath.AddLineToPolygon(Width - 2 * halfBorderWidth, Height - 2 * halfBorderWidth);
         signaturePath.AddLineToPolygon(Width - 2 * halfBorderWidth, 2 * halfBorderWidth);
         signaturePath.AddLineToPolygon(Width - halfBorderWidth, halfBorderWidth);
         signaturePath.AddLineToPolygon(Width - halfBorderWidth, Height - halfBorderWidth);
         signaturePath.CloseFigure();

         BrushBase brush = new ColorBrush(new RgbColor(192, 192, 192));

         drawingLayer.FillPath(brush, signaturePath);
      }
   }

   /// <summary>
   /// Draw the signature text
   /// </summary>
   /// <param name="drawingLayer"></param>
   private void DrawSignatureText(ContentStream drawingLayer)
   {
      // Builds the footer line by line: the signer, a date line that is always added, then
      // location and reason when they are non-empty. The reason comes last and has no trailing
      // newline. For signer "A", no location and reason "R", the text is "Digitally signed by
      // A\nDate: <time>\nReason: R", with the time in the current culture's default format.
      StringBuilder footer = new StringBuilder();
      if (_signatureText != null)
      {
         if (_signatureText != "")
         {
            footer.Append("Digitally signed by " + _signatureText + "\n");
         }
      }
      if (_signatureTime == null)
      {
         footer.Append("Date: " + DateTime.Now.ToString() + "\n");
      }
      else
      {
         footer.Append("Date: " + _signatureTime.ToString() + "\n");
      }
      if ((_signatureLocation != null) && (_signatureLocation != ""))
      {
         footer.Append("Location: " + _signatureLocation + "\n");
      }
      if ((_signatureReason != null) && (_signatureReason != ""))
      {
         footer.Append("Reason: " + _signatureReason);
      }

      string s = footer.ToString();

      if (!string.IsNullOrEmpty(s))
      {
         // SaveState and RestoreState confine the upward shift by Height to this text, so later
         // drawing uses the unshifted origin.
         drawingLayer.SaveState();

         drawingLayer.ConcatTransformMatrix(1f, 0f, 0f, 1f, 0f, Height);

         DrawString(s, drawingLayer);

         drawingLayer.RestoreState();
      }
   }

   /// <summary>
   /// Draw multiline string
   /// </summary>
   /// <param name="s"></param>
   /// <param name="drawingLayer"></param>
   private void DrawString(string s, ContentStream drawingLayer)
   {
      // fd is the text inset: twice the border width, doubled again for Inset and Beveled to clear
      // the extra band. With width 1 and a 200 by 50 box, Beveled gives fd 4 and a text box of (4,
      // 6.5, 192, 42). The extra 2.5 moves only the offset, not the size.
      float fd = Border.Width * 2f;
      switch (Border.Style)
      {
      case BorderKind.Inset:
      case BorderKind.Beveled:
         fd *= 2f;
         break;
      }
      PdfResources stringFormat = new PdfResources();
      stringFormat.LineJoin = LineJoin.Miter;
      stringFormat.LineCap = LineCap.Butt;
      drawingLayer.DrawString(s, _fontOptions, new ColorBrush(_foreColor), new RectangleF(fd, fd + 2.5f, Width - 2f * fd, Height - 2f * fd), stringFormat);
         
   }
   #endregion
}
