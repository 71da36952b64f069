/// <summary>
/// Turns one PDF page into HTML fragments. Page text is emitted either as one div per merged
/// fragment or as rows of text whose gaps become space padding. Image fragments are rasterized with
/// System.Drawing and returned as data URIs or as files in a folder beside the PDF. Form widgets
/// and annotations become absolutely positioned HTML controls and overlays. Instances come from the
/// factory methods, which find the page index by object number and set the image format in Kind.
/// Several helpers reparse HTML strings by searching for literal tags, "top:"/"left:" values ending
/// in "px" and CRLF line ends, so they only work on markup in exactly that shape.
/// </summary>
internal class PdfHtmlPageWriter:AnnotationRenderer
{public bool UseSpanLayout;
/// <summary>
/// When set, RenderImage returns base64 data URIs built in memory; otherwise it writes image files
/// to disk and returns their paths.
/// </summary>
public bool SaveImagesInMemory;
const double PageZoom=1;
/// <summary>
/// ScaleImages makes RenderImage resample each image to its on-page size and apply flips and masks;
/// without it the decoded, possibly rotated bitmap is saved as is. The protected constructor finds
/// PageIndex by matching the object number against each page, leaving -1 when none matches; unlike
/// the private constructor it also turns DetectParagraphs off and does not assign Kind.
/// </summary>
public bool ScaleImages=true;protected PdfHtmlPageWriter(int objectId, PdfDocument document):base(objectId,document){DetectParagraphs=false;
PageIndex=-1;
int i;
for(i=0;i<document.Pages.Count;i++){if(document.Pages[i].ObjectNumber==objectId){PageIndex=i;break;}
}
Initialize();
}
private void Initialize()
{
}
/// <summary>
/// Decodes an image XObject, rotates it by the segment matrix angle, optionally resamples it to
/// page size, then saves it in the Kind format and returns either a data URI or a file path;
/// returns null when the image cannot be decoded.
/// </summary>
private string RenderImage(TextSegment segment)
{PdfStream imageStream=Document.GetStream(segment.ObjectNumber);
Matrix2 matrix=segment.Matrix;
System.Drawing.Bitmap image=null;
// Any decoder exception is swallowed, so a broken image yields null here and GetSegmentHtml then
// emits an img tag with an empty src.
try{image=ImageDecoder.Decode(imageStream,Document);}
catch{}
if(image==null){return null;}
double width=image.Width;
double height=image.Height;
// Rounds the rotation to whole degrees and maps negatives into 0..359, e.g. -90.2 rounds to -90
// and becomes 270.
int angle=(int)System.Math.Round(matrix.RotationDegrees,0);
if(angle<0){angle+=360;}
double radians=angle*System.Math.PI/180.0;
// Size of the axis-aligned box that holds the rotated image, e.g. 100x50 at 90 degrees needs about
// 50x100, and at 45 degrees about 106x106.
double rotatedWidth=System.Math.Abs(width*System.Math.Cos(radians))+System.Math.Abs(height*System.Math.Sin(radians));
double rotatedHeight=System.Math.Abs(width*System.Math.Sin(radians))+System.Math.Abs(height*System.Math.Cos(radians));
int targetWidth=(int)PdfHelpers.RoundUp(rotatedWidth);
int targetHeight=(int)PdfHelpers.RoundUp(rotatedHeight);
// The bitmap is rotated about its centre: the origin moves to the centre of the new canvas, is
// rotated and moved back, and the original is drawn centred so no corner is cut; uncovered areas
// keep BackgroundColor.
if(angle!=0)
{System.Drawing.Bitmap rotated=new System.Drawing.Bitmap(targetWidth,targetHeight);
System.Drawing.Graphics graphics=System.Drawing.Graphics.FromImage(rotated);
graphics.Clear(BackgroundColor);AnnotationRenderer.ApplyRenderHints(graphics,SmoothingHint,InterpolationHint,PixelOffsetHint);graphics.TranslateTransform((float)targetWidth/2,(float)targetHeight/2);graphics.RotateTransform(angle);graphics.TranslateTransform(-1*(float)targetWidth/2,-1*(float)targetHeight/2);graphics.DrawImage(image,new System.Drawing.Point((targetWidth-image.Width)/2,(targetHeight-image.Height)/2));graphics.Dispose();
image.Dispose();image=rotated;}
if(ScaleImages)
{double scaledWidth=matrix.Width*ScaleX;
height=matrix.Height*ScaleY;
rotatedWidth=System.Math.Abs(scaledWidth*System.Math.Cos(radians))+System.Math.Abs(height*System.Math.Sin(radians));
rotatedHeight=System.Math.Abs(scaledWidth*System.Math.Sin(radians))+System.Math.Abs(height*System.Math.Cos(radians));
// Clamped to at least one pixel because a Bitmap cannot be created with zero width or height,
// which a very thin image could otherwise produce.
targetWidth=System.Math.Max(1,(int)PdfHelpers.RoundUp(rotatedWidth));
targetHeight=System.Math.Max(1,(int)PdfHelpers.RoundUp(rotatedHeight));
System.Drawing.Bitmap scaled=new System.Drawing.Bitmap(targetWidth,targetHeight);
System.Drawing.Graphics scaledGraphics=System.Drawing.Graphics.FromImage(scaled);
AnnotationRenderer.ApplyRenderHints(scaledGraphics,SmoothingHint,InterpolationHint,PixelOffsetHint);scaledGraphics.DrawImage(image,0,0,targetWidth,targetHeight);
scaledGraphics.Dispose();
// A negative x scale with no shear counts as a horizontal mirror; a negative y scale, or the
// listed sign pattern of a rotated matrix, counts as a vertical mirror.
bool flippedX=matrix[0,0]<0&&matrix[0,1]==0&&matrix[1,0]==0&&matrix[1,1]>0;
bool flippedY=matrix[1,1]<0&&matrix[1,0]==0&&matrix[0,1]==0&&matrix[0,0]>0||(matrix[0,0]<0&&matrix[0,1]>0&&matrix[1,0]<0&&matrix[1,1]>0);
// Rotate180FlipX amounts to a vertical mirror and RotateNoneFlipX to a horizontal one; for rotated
// images the two flags swap roles, so at angle 0 flippedY mirrors vertically while with a rotation
// flippedX does.
if(flippedX&&angle!=0||(angle==0&&flippedY)){scaled.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);}
if(flippedY&&angle!=0||(angle==0&&flippedX)){scaled.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);}
// The mask is applied to a copy because ApplyMask takes the bitmap by ref and may replace it.
System.Drawing.Bitmap masked=new System.Drawing.Bitmap(scaled);
ImageDecoder.ApplyMask(imageStream.Dictionary,Document,ref masked,segment);
scaled.Dispose();
// The masked bitmap is drawn at its own pixel size onto a fresh white canvas of the target size,
// so any transparency left by the mask ends up over white in the saved image.
scaled=new System.Drawing.Bitmap(targetWidth,targetHeight);
System.Drawing.Graphics finalGraphics=System.Drawing.Graphics.FromImage(scaled);
AnnotationRenderer.ApplyRenderHints(finalGraphics,SmoothingHint,InterpolationHint,PixelOffsetHint);finalGraphics.Clear(System.Drawing.Color.White);
finalGraphics.DrawImage(masked,new System.Drawing.RectangleF(0f,0f,masked.Width,masked.Height),new System.Drawing.RectangleF(0f,0f,masked.Width,masked.Height),System.Drawing.GraphicsUnit.Pixel);
finalGraphics.Dispose();
image.Dispose();image=scaled;}
System.IO.Stream output=null;
string result=null;
// In memory mode the output is a MemoryStream; otherwise a folder named after the PDF file without
// its extension plus ".images" is created next to the PDF if missing, and the name from
// GetImageFileName for the segment text is appended with a backslash.
try
{if(SaveImagesInMemory){
output=new System.IO.MemoryStream();}
else{string dirName=System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Document.FilePath),PdfHelpers.StripExtension(Document.FileName)+".images");if(!System.IO.Directory.Exists(dirName)){System.IO.Directory.CreateDirectory(dirName);}result=dirName+"\\"+GetImageFileName(segment.Text);output=System.IO.File.OpenWrite(result);}
// Each ImageType maps to the matching System.Drawing encoder; a Kind that matches no case writes
// nothing.
switch(Kind)
{case PdfHelpers.ImageType.jpg:image.Save(output,System.Drawing.Imaging.ImageFormat.Jpeg);
break;case PdfHelpers.ImageType.bmp:image.Save(output,System.Drawing.Imaging.ImageFormat.Bmp);
break;case PdfHelpers.ImageType.emf:image.Save(output,System.Drawing.Imaging.ImageFormat.Emf);
break;case PdfHelpers.ImageType.tif:image.Save(output,System.Drawing.Imaging.ImageFormat.Tiff);
break;case PdfHelpers.ImageType.gif:image.Save(output,System.Drawing.Imaging.ImageFormat.Gif);
break;case PdfHelpers.ImageType.png:image.Save(output,System.Drawing.Imaging.ImageFormat.Png);
// WebP bytes are written only when the platform supports them; otherwise the stream stays empty,
// so the file is empty or the data URI carries no payload.
break;case PdfHelpers.ImageType.webp:if(PlatformInfo.SupportsWebP()){using(JpegEncoder webp=new JpegEncoder()){byte[] webpData=webp.Encode(image,75);output.Write(webpData,0,webpData.Length);}}
break;}output.Flush();
// The MIME subtype is the enum name, e.g. Kind png gives "data:image/png;base64," followed by the
// encoded bytes.
if(SaveImagesInMemory)
{result="data:image/"+Kind.ToString()+";base64,"+System.Convert.ToBase64String(((System.IO.MemoryStream)output).ToArray());}}
finally{if(output!=null){output.Dispose();}
// Disposes the stream and whichever bitmap is current (decoded, rotated or scaled), even if saving
// throws.
image.Dispose();}
return result;}
/// <summary>
/// Converts a segment matrix into CSS top and left pixels. The translation is shifted by
/// OriginX/OriginY, then corrected by an offset that depends on the matrix angle and mirroring, so
/// the CSS box corner lands where the PDF origin of the rotated content sits.
/// </summary>
private string GetPositionStyle(Matrix2 matrix)
{matrix[2,0]=matrix[2,0]+OriginX;
matrix[2,1]=matrix[2,1]+OriginY;
int height=PdfHelpers.ToInt(matrix.Height*ScaleY);
int width=PdfHelpers.ToInt(matrix.Width*ScaleX);
int angle=matrix.Angle;
double radians=(double)angle*System.Math.PI/180;
bool flippedX=(matrix[0,0]<0)&&(matrix[0,1]==0)&&(matrix[1,0]==0)&&(matrix[1,1]>0);
bool flippedY=((matrix[1,1]<0&&matrix[1,0]==0&&matrix[0,1]==0&&matrix[0,0]>0)||(matrix[0,0]<0&&matrix[0,1]>0&&matrix[1,0]<0&&matrix[1,1]>0)||(matrix[0,0]>0&&matrix[0,1]<0&&matrix[1,0]<0&&matrix[1,1]<0));
double offsetLeft=0;
// CSS positions the top edge but the PDF origin is at the bottom, so by default the box is lifted
// by its own height.
double offsetTop=-1*(double)height;
// Unrotated content only needs mirror fixes: a horizontal mirror extends left of the origin and a
// vertical one hangs below it.
if(angle==0)
{if(flippedX){offsetLeft=offsetLeft-width;}
if(flippedY){offsetTop=0;}}
else if(angle>=0&&angle<=90){offsetTop=-1*(double)height*System.Math.Cos(radians);}
else if(angle<0&&angle>=-90)
{offsetLeft=(double)height*System.Math.Sin(radians);offsetTop=-1*(double)height*System.Math.Cos(radians)+(double)width*System.Math.Sin(radians);
if(flippedY){offsetLeft=offsetLeft-(double)width*System.Math.Cos(radians);}}
// The -180..-90 and -270..-180 ranges are tested separately; angles above 90 or below -270 keep
// the default lift by height.
if(angle< -90&&angle>=-180)
{double m=(180+(double)angle)*System.Math.PI/180;
offsetTop=-1*(double)width*System.Math.Sin(m);offsetLeft=-1*(double)width*System.Math.Cos(m)-(double)height*System.Math.Sin(m);
if(flippedY){offsetLeft=offsetLeft+(double)width*System.Math.Cos(m)+(double)height*System.Math.Sin(m);}
if(flippedX){offsetTop=offsetTop+(double)height*System.Math.Cos(m)-(double)width*System.Math.Sin(m);}}
if(angle< -180&&angle>=-270)
{double n=(270+(double)angle)*System.Math.PI/180;
offsetLeft=-1*(double)width*System.Math.Sin(n);offsetTop=0;
}
// The crop origin is rotated with the page: at Rotation 0 the vertical shift is CropBottom and the
// horizontal shift CropLeft, and at 90 or 270 they swap because cos and sin exchange roles.
double verticalCrop=System.Math.Abs(System.Math.Cos(PdfHelpers.ToRadians(Rotation)))*(double)CropBottom+System.Math.Abs(System.Math.Sin(PdfHelpers.ToRadians(Rotation)))*(double)CropLeft;
double horizontalCrop=System.Math.Abs(System.Math.Sin(PdfHelpers.ToRadians(Rotation)))*(double)CropBottom+System.Math.Abs(System.Math.Cos(PdfHelpers.ToRadians(Rotation)))*(double)CropLeft;
// Flips the y axis into CSS space, e.g. PageHeight 792, y 700, no crop, ScaleY 1 and an unrotated
// 12 px box give 792-700-12 = 80, plus TopOffset.
int top=PdfHelpers.ToInt(ScaleY*(PageHeight-(matrix[2,1]-verticalCrop))+offsetTop+TopOffset);
int left=PdfHelpers.ToInt(ScaleX*((double)matrix[2,0]-horizontalCrop)+offsetLeft);
return "top:"+top.ToString()+"px;left:"+left.ToString()+"px;";}
/// <summary>
/// Builds one writer per page in page order, each with IncludeImages on and the given image format.
/// </summary>
public static PdfHtmlPageWriter[] CreateForAllPages(PdfDocument document, PdfHelpers.ImageType imageType)
{System.Collections.Generic.List<PdfHtmlPageWriter> writers=new System.Collections.Generic.List<PdfHtmlPageWriter>();
int index;
for(index=0;index<document.Pages.Count;index++)
{PdfHtmlPageWriter writer=new PdfHtmlPageWriter(document.Pages[index].ObjectNumber,document,imageType);writer.IncludeImages=true;writers.Add(writer);}
return writers.ToArray();}
/// <summary>
/// Builds a writer for the page with the given object number, with IncludeImages on.
/// </summary>
public static PdfHtmlPageWriter CreateSingle(int objectId,PdfDocument document,PdfHelpers.ImageType imageType)
{
return new PdfHtmlPageWriter(objectId,document,imageType){IncludeImages=true};}
/// <summary>
/// Resolves PageIndex like the protected constructor (-1 if no page has that object number) and
/// stores the image format that RenderImage uses.
/// </summary>
private PdfHtmlPageWriter(int objectId,PdfDocument document,PdfHelpers.ImageType imageType):base(objectId,document)
{PageIndex=-1;
int i;
for(i=0;i<document.Pages.Count;i++){if(document.Pages[i].ObjectNumber==objectId){PageIndex=i;break;}}
Kind=imageType;
Initialize();
}
/// <summary>
/// Form controls are emitted before annotation overlays.
/// </summary>
protected override string BuildFormAndAnnotationHtml()
{
return BuildFormFieldHtml()+BuildAnnotationHtml();}
/// <summary>
/// Renders an annotation's normal appearance stream as positioned text DIVs. The stream's BBox
/// origin, shifted by the annotation's lower-left corner, becomes the start translation, and any
/// form /Matrix is concatenated through a cm operator. The content then runs through the same
/// content-stream processing used for pages.
/// </summary>
private string RenderAppearance(PdfDictionary annotation, double bottom, double left)
{string s="";
string s_appearance=annotation["/AP"];
PdfDictionary apAdic=null;
// /AP can be an inline dictionary or an indirect reference; for a reference the first token is the
// object number.
if(PdfHelpers.StartsWith(s_appearance,"<<")){apAdic=new PdfDictionary(s_appearance);}
else{apAdic=Document.GetDictionary(PdfHelpers.ParseInt(s_appearance.Split(new char[]{' ','\n'})[0]));}
s_appearance=apAdic["/N"];
// /N is treated as an indirect reference: only its leading object number is kept, and it is used
// both for the dictionary here and for the content stream later.
s_appearance=s_appearance.Split(new char[]{' ','\n'})[0];
PdfDictionary s_appearanceAdic=Document.GetDictionary(PdfHelpers.ParseInt(s_appearance));
string s_bbox=s_appearanceAdic["/BBox"];
// Drops the surrounding brackets and collapses repeated spaces so Split yields the bare numbers;
// only the first two, the BBox lower-left corner, are used.
s_bbox=s_bbox.Substring(1,s_bbox.Length-2).Trim();
while(s_bbox.IndexOf("  ")>-1){s_bbox=s_bbox.Replace("  "," ");}
string[] bboxValues=s_bbox.Split(new char[]{' '});
double bboxMleft=PdfHelpers.ParseDouble(bboxValues[0])+left;
double bboxMbottom=PdfHelpers.ParseDouble(bboxValues[1])+bottom;
// The processor and interpreter get the page's rotation, media, crop and scale values, so
// appearance text lands in the same coordinate space as page text.
ContentStreamProcessor apRender=new ContentStreamProcessor(DefaultFontName,false,Rotation,MediaLeft,MediaBottom,PageHeight,CropLeft,CropRight,CropBottom,CropTop,ScaleX,ScaleY,TopOffset,false);
System.Collections.Generic.Dictionary<string,PdfFont> apFontDictId=ContentStreamProcessor.LoadFonts(s_appearanceAdic,ref Document,DefaultFontName);
// An appearance with no font resources of its own falls back to FallbackDictionary; colour space
// names below follow the same rule.
if(apFontDictId==null){apFontDictId=ContentStreamProcessor.LoadFonts(FallbackDictionary,ref Document,DefaultFontName);}
ContentInterpreter apEngine=new ContentInterpreter(ref Document,DefaultFontName,apFontDictId,Rotation,MediaLeft,MediaBottom,PageHeight,TopOffset,CropLeft,CropRight,CropBottom,CropTop,ScaleX,ScaleY,true);
// The interpreter starts from a pure translation to the shifted BBox corner, so content-stream
// coordinates are placed relative to the annotation rectangle.
Matrix2 moveLeftBottomTm=new Matrix2();
moveLeftBottomTm[2,0]=bboxMleft;
moveLeftBottomTm[2,1]=bboxMbottom;
apEngine.SetCurrentMatrix(moveLeftBottomTm);
if(s_appearanceAdic["/Matrix"]!=null)
{string matrix=s_appearanceAdic["/Matrix"];
// A value longer than "[]" has its brackets stripped and " cm" appended, e.g. "[1 0 0 1 5 5]"
// becomes "1 0 0 1 5 5 cm", which concatenates the form matrix onto the start translation.
if(matrix.Length>2){matrix=matrix.Substring(1,matrix.Length-2).Trim();
matrix+=" cm";
ContentCommand matrixOp=default(TagToken);matrixOp.Text=matrix;
apEngine.ProcessCommand(matrixOp,false,false);
}
}
System.Collections.Generic.List<PdfStream> cnvsDecoded=new System.Collections.Generic.List<PdfStream>();
System.Collections.Generic.List<PdfStream> xobjDecoded=new System.Collections.Generic.List<PdfStream>();
System.Collections.Generic.List<string> usedProcsets=ContentStreamProcessor.GetColorSpaceNames(s_appearanceAdic,Document);
if(usedProcsets==null){usedProcsets=ContentStreamProcessor.GetColorSpaceNames(FallbackDictionary,Document);}
// Collects the XObjects the appearance refers to into the two lists that ProcessOperators reads.
ContentStreamProcessor.CollectXObjects(ref s_appearanceAdic,ref Document,out xobjDecoded,out cnvsDecoded);
PdfStream content=Document.GetStream(PdfHelpers.ParseInt(s_appearance.Split(new char[]{' ','\n'})[0]));
System.IO.MemoryStream apData=new System.IO.MemoryStream(StreamDecoder.Decode(content,Document));
// Produces the text segments of the decoded appearance stream; the working objects are then
// cleared and dropped, since only these segments are used afterwards.
System.Collections.Generic.List<TextSegment> content_text=apRender.ProcessOperators(ref apData,ref apFontDictId,ref apEngine,ref cnvsDecoded,ref xobjDecoded,ref usedProcsets,ref Document,true,false,RenderGroup,null);
apData.Close();
apData=null;cnvsDecoded.Clear();
xobjDecoded.Clear();
apFontDictId.Clear();
cnvsDecoded=null;xobjDecoded=null;
apFontDictId=null;apEngine=null;apRender=null;
// Each segment becomes its own absolutely positioned DIV at z-index 2. Its id comes from the
// appearance stream object number, and it carries transform, layout, decoration, size and family
// styles; nobr keeps the text on one line.
foreach(TextSegment stextline in content_text)
{s+="<DIV id=\"object"+content.ObjectNumber.ToString()+"\"";
s+="style=\""+GetTransformStyle(stextline.Matrix,stextline,stextline.EndMatrix,false)+
"position:absolute;z-index:2;"+GetLayoutStyle(stextline.EndMatrix,stextline,stextline.Matrix)+TextDecorationStyle(stextline)+FontSizeStyle(stextline)+FontFamilyStyle(stextline.Font)+"\"";
s+=">";
s+="<nobr>";
stextline.Text=PdfHelpers.NormalizeText(stextline.Text);
s+=PdfHelpers.HtmlEncode(stextline.Text);
s+="</nobr></DIV>\r\n";}
return s;}
/// <summary>
/// Walks the page annotations and appends HTML per kind. Stamps become titled boxes plus their
/// rendered appearance. Markup annotations become a link that opens a hidden popup with the title
/// and contents. Link annotations with a URI action become clickable boxes; other subtypes add
/// nothing.
/// </summary>
private string BuildAnnotationHtml()
{string s="";
PdfDictionary[] annots=Annotations;
int i;
for(i=0;i<annots.Length;i++)
{PdfDictionary annot=annots[i];if(annot.IsSubtype("/Stamp"))
{if((ExportComments||ExportAnnotations||ExportNotes))
{string s_rect=annot["/Rect"];
// The raw /Rect text is split only to recover the PDF lower-left corner for RenderAppearance;
// positioning uses ParseBounds.
s_rect=s_rect.Substring(1,s_rect.Length-2).Trim();
while(s_rect.IndexOf("  ")>-1){s_rect=s_rect.Replace("  "," ");}
string[] rectValues=s_rect.Split(new char[]{' '});
// ParseBounds values are used as left, top, width and height in CSS pixels, rounded to whole
// numbers.
double[] pos=ParseBounds(annot["/Rect"]);
int i1=(int)System.Math.Round(pos[0],0);
int j1=(int)System.Math.Round(pos[1],0);
int k1=(int)System.Math.Round(pos[2],0);
int l1=(int)System.Math.Round(pos[3],0);
s+="<DIV style=\"position:absolute;z-index:3;"+GetRotationStyle(this.Rotation,k1,l1)+"left:"+i1.ToString()+"px;top:"+j1.ToString()+"px;width:"+k1.ToString()+"px;height:"+l1.ToString()+"px;\"";
// The tooltip holds the decoded /T and /Contents separated by a carriage return, both HTML-encoded
// for the attribute.
s+=" title=\""+PdfHelpers.HtmlEncode(Document.DecodeText(annot["/T"]))+"\r"+PdfHelpers.HtmlEncode(Document.DecodeText(annot["/Contents"]))+"\"";
s+="></DIV>";
if(annot["/AP"]!=null)
{double bboxMleft=PdfHelpers.ParseDouble(rectValues[0]);
double bboxMbottom=PdfHelpers.ParseDouble(rectValues[1]);
s+=RenderAppearance(annot,bboxMbottom,bboxMleft);}
}
}
else if(annot.IsSubtype("/Text")||annot.IsSubtype("/Line")||annot.IsSubtype("/Square")||annot.IsSubtype("/Circle")||annot.IsSubtype("/Polygon")||annot.IsSubtype("/PolyLine")||annot.IsSubtype("/Highlight")||annot.IsSubtype("/Underline")||annot.IsSubtype("/Squiggly")||annot.IsSubtype("/Strikeout"))
{if((ExportComments||ExportAnnotations||ExportNotes))
{double[] pos=ParseBounds(annot["/Rect"]);
// The popup is moved 200 scaled units left of the annotation, and the opener link sits 130 px
// right of that, e.g. left 400 with ScaleX 1 puts the popup at 200 and the link at 330.
pos[0]=pos[0]-(200d*ScaleX);
int i1=(int)System.Math.Round(pos[0],0);
int j1=(int)System.Math.Round(pos[1],0);
string annotValue=PdfHelpers.HtmlEncode(Document.DecodeText(annot["/Contents"]));
// The popup id ties the opener and close links to the popup DIV; line breaks of any style become
// br tags after HTML encoding, so they are the only markup added to the contents.
string annotTitle=PdfHelpers.HtmlEncode(Document.DecodeText(annot["/T"]));string popupId="annot"+annot["/MyAdictId"];annotValue=annotValue.Replace("\r\n","\n").Replace("\r","\n").Replace("\n","<br />");
// The popup starts hidden: clicking "Annotation" shows it and clicking its title link hides it
// again, and return false stops the "#" navigation.
s+="<DIV style=\"z-index:5;position:absolute;left:"+(i1+130).ToString()+"px;top:"+(j1).ToString()+"px;\">";s+="<a href=\"#\" onclick=\"document.getElementById('"+popupId+"').style.visibility='visible';return false;\">Annotation</a>";s+="</DIV>";s+="<DIV id=\""+popupId+"\"";s+=" style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;z-index:5;position:absolute;left:"+i1.ToString()+"px;top:"+(j1).ToString()+"px;width:197px;height:240;\">";s+="<a href=\"#\" onclick=\"document.getElementById('"+popupId+"').style.visibility='hidden';return false;\">"+annotTitle+"</a><br />";s+="<hr /><br />"+annotValue+"</DIV>";}
}
else if(annot.IsSubtype("/Link")&&annot["/Dest"]==null&&annot["/A"]!=null&&(ExportLinks))
{string action=annot["/A"];PdfDictionary actionAdic=null;if(PdfHelpers.StartsWith(action,"<<")){actionAdic=new PdfDictionary(action);}
else{actionAdic=Document.GetDictionary(PdfHelpers.ParseInt(action.Split(new char[]{' ','\n'})[0]));}
// Only URI actions are output; other action types, and links that have a /Dest, produce nothing.
if((actionAdic["/URI"]!=null))
{double[] pos=ParseBounds(annot["/Rect"]);
int i1=(int)System.Math.Round(pos[0],0);
int j1=(int)System.Math.Round(pos[1],0);
int k1=(int)System.Math.Round(pos[2],0);
int l1=(int)System.Math.Round(pos[3],0);
// The URI is first escaped for the single-quoted JavaScript string and then HTML-encoded for the
// double-quoted onclick attribute; the browser removes the HTML layer before running the script,
// so this order has to stay.
s+="<DIV style=\"position:absolute;z-index:2;"+GetRotationStyle(this.Rotation,k1,l1)+"left:"+i1.ToString()+"px;top:"+j1.ToString()+"px;width:"+k1.ToString()+"px;height:"+l1.ToString()+"px;\"";s+=" title=\""+PdfHelpers.HtmlEncode(Document.DecodeText(actionAdic["/URI"]))+"\" onclick=\"document.location='"+PdfHelpers.HtmlEncode(JavaScriptStringEncode(Document.DecodeText(actionAdic["/URI"])))+"';\"></DIV>";}
}
// After each annotation, CRLF is appended unless the output is empty or already ends with a
// newline.
if(s.Length>0 && !PdfHelpers.EndsWithNewLine(s)){s+=("\r\n");}
}
return s;}
private static string JavaScriptStringEncode(string value)
{if(value==null){return "";}
System.Text.StringBuilder sb=new System.Text.StringBuilder(value.Length);
foreach(char c in value)
{if(c=='\\'||c=='\''||c=='"'){sb.Append('\\').Append(c);}
else if(c<0x20||c=='<'||c=='>'||c=='&'||c=='\u2028'||c=='\u2029'){sb.Append("\\u").Append(((int)c).ToString("x4"));}
else{sb.Append(c);}}
return sb.ToString();}
/// <summary>
/// Emits an HTML control for each Widget annotation. Choice fields become select lists, text fields
/// become textareas, and button fields become push buttons, radio buttons or checkboxes depending
/// on their /Ff bits. A widget without /FT is handled through its /Parent when that parent is a
/// text field or a radio group. Each control is positioned from ParseBounds and rotated with the
/// page.
/// </summary>
private string BuildFormFieldHtml()
{System.Text.StringBuilder s=new System.Text.StringBuilder();
PdfDictionary[] formFields=Annotations;int i;for(i=0;i<formFields.Length;i++)
{PdfDictionary formFieldAdic=formFields[i];bool isWidget=formFieldAdic.IsSubtype("/Widget");if(isWidget)
{if(formFieldAdic["/FT"]!=null)
{if(formFieldAdic["/FT"]=="/Ch")
{System.Collections.Generic.List<string> opts=new System.Collections.Generic.List<string>();
// /Opt may be an inline array or a reference whose object text is fetched; the scan then takes
// each parenthesised literal string, in order, as one entry, so a two-string pair yields two
// entries.
if(formFieldAdic["/Opt"]!=null)
{string s_options=formFieldAdic["/Opt"];if(!PdfHelpers.StartsWithChar(s_options,'['))
{s_options=Document.GetObjectText(PdfHelpers.ParseInt(s_options.Split(new char[]{' ','\n'})[0]));}
bool stringStarted=false;string stringText="";
int charIndex;
for(charIndex=0;charIndex<s_options.Length;charIndex++)
{char chr=s_options[charIndex];if(!stringStarted && chr=='('){stringStarted=true;}
else if(stringStarted)
{if(chr==')'){opts.Add(stringText);
stringText="";
stringStarted=false;}
else if(chr=='\\')
{stringText+=chr.ToString();stringText+=s_options[charIndex+1].ToString();
// A backslash keeps itself and the next character, so an escaped ')' does not end the string.
charIndex++;}
else
{stringText+=chr.ToString();}
}
}
}
string[] options=new string[opts.Count];
// Each option is wrapped back in parentheses so DecodeText sees a PDF literal string, then
// HTML-encoded; the encoded string serves as both value and label.
int j;for(j=0;j<opts.Count;j++)
{options[j]=PdfHelpers.HtmlEncode(Document.DecodeText("("+opts[j]+")"));}
if(ExportComboBoxes||ExportListBoxes||ExportChoiceFields)
{double[] pos=ParseBounds(formFieldAdic["/Rect"]);
int left1=(int)System.Math.Round(pos[0],0);
int bottom1=(int)System.Math.Round(pos[1],0);
int right1=(int)System.Math.Round(pos[2],0);
int top1=(int)System.Math.Round(pos[3],0);
// The font size is the box height minus 5, replaced by 10*FontScale when it exceeds 12*FontScale;
// e.g. with FontScale 1, a 20 px box gives 15, which becomes 10, while a 14 px box keeps 9.
int height1=(int)top1-5;
if(height1>(int)((double)12*FontScale))height1=(int)((double)10*FontScale);
s.Append("<select style=\"position:absolute;z-index:5;font-size:"+height1.ToString()+"px;"+
GetRotationStyle(this.Rotation,right1,top1));
s.Append("left:"+left1.ToString()+"px;top:"+bottom1.ToString()+"px;");
s.Append("font-size:"+height1.ToString()+"px;width:"+right1.ToString()+"px;height:"+top1.ToString()+"px;\" ");
s.Append("name=\""+PdfHelpers.HtmlEncode(Document.DecodeText(formFieldAdic["/T"]))+"\">\r\n");
string value1="";
if(formFieldAdic["/DV"]!=null)value1=PdfHelpers.HtmlEncode(Document.DecodeText(formFieldAdic["/DV"]));
// /V wins over /DV when both are present.
if(formFieldAdic["/V"]!=null)value1=PdfHelpers.HtmlEncode(Document.DecodeText(formFieldAdic["/V"]));
System.Collections.Generic.List<int> indexes=new System.Collections.Generic.List<int>();
// /I lists zero-based selected option indexes, inline or by reference. When present it decides
// selection by position; otherwise an option is selected when its encoded text equals the encoded
// value.
if(formFieldAdic["/I"]!=null)
{string s_indexes;s_indexes=formFieldAdic["/I"];if(!PdfHelpers.StartsWithChar(s_indexes,'['))
{s_indexes=Document.GetObjectText(PdfHelpers.ParseInt(s_indexes.Split(new char[]{' ','\n'})[0]));}
s_indexes=s_indexes.Substring(1,s_indexes.Length-2).Trim();
while(s_indexes.IndexOf("  ")>-1){s_indexes=s_indexes.Replace("  "," ");}
string[] values=s_indexes.Split(new char[]{' '});
foreach(string svalue in values){indexes.Add(PdfHelpers.ParseInt(svalue));}
}
if(indexes.Count>0)
{
int idx=0;
foreach(string opt in options)
{
if(indexes.Contains(idx)){s.Append("  <option style=\"font-size:"+height1.ToString()+"px;\" selected");}
else{s.Append("  <option style=\"font-size:"+height1.ToString()+"px;\"");}
s.Append(" value=\""+opt+"\">"+opt+"</option>\r\n");
idx++;}
}
else
{foreach(string opt in options)
{
if(opt==value1){s.Append("  <option style=\"font-size:"+height1.ToString()+"px;\" selected");}
else{s.Append("  <option style=\"font-size:"+height1.ToString()+"px;\"");}
s.Append(" value=\""+opt+"\">"+opt+"</option>\r\n");}
}
s.Append("</select></DIV>");
s.Append("\r\n");}}
else if(formFieldAdic["/FT"]=="/Tx")
{if(ExportTextFields||ExportTextBoxes||ExportTextAreas)
{double[] pos=ParseBounds(formFieldAdic["/Rect"]);
int left1=(int)System.Math.Round(pos[0],0);
int bottom1=(int)System.Math.Round(pos[1],0);
int right1=(int)System.Math.Round(pos[2],0);
int top1=(int)System.Math.Round(pos[3],0);
int height1=(int)top1-5;
if(height1>(int)((double)12*FontScale))height1=(int)((double)10*FontScale);
s.Append("<textarea style=\"position:absolute;z-index:3;"+
GetRotationStyle(this.Rotation,right1,top1)+"font-size:"+height1.ToString()+"px;");
s.Append("left:"+left1.ToString()+"px;top:"+bottom1.ToString()+"px;width:"+right1.ToString()+"px;height:"+top1.ToString()+"px;");
string value1=Document.DecodeText(formFieldAdic["/DV"]);
// For text fields /DV is preferred, and /V is used only when /DV is missing or blank; a missing
// value gives an empty textarea.
if(value1==null || value1.Trim().Length==0){value1=Document.DecodeText(formFieldAdic["/V"]);}
if(value1==null){value1="";}
s.Append("\" name=\""+PdfHelpers.HtmlEncode(Document.DecodeText(formFieldAdic["/T"]))+"\">"+PdfHelpers.HtmlEncode(value1)+"</textarea>");}
}
else if(formFieldAdic["/FT"]=="/Btn")
{string s_ffiid=formFieldAdic["/Ff"]??"0";System.Collections.BitArray ffValues=new System.Collections.BitArray(new int[]{PdfHelpers.ParseInt(s_ffiid)});
// BitArray numbers the flag bits from the least significant, so bit 16 is 65536 (push button) and
// bit 15 is 32768 (radio); a missing /Ff reads as "0" and lands in the checkbox branch.
bool isPushButton=ffValues[16];
bool isRadioButton=ffValues[15];
if(isPushButton)
{PdfDictionary formFieldMk=formFieldAdic["/MK"]!=null?new PdfDictionary(formFieldAdic["/MK"]):null;
if(ExportPushButtons||ExportButtons||ExportButtonCaptions)
{double[] pos=ParseBounds(formFieldAdic["/Rect"]);
int left1=(int)System.Math.Round(pos[0],0);
int bottom1=(int)System.Math.Round(pos[1],0);
int right1=(int)System.Math.Round(pos[2],0);
int top1=(int)System.Math.Round(pos[3],0);
int height1=(int)top1-6;if(height1>(int)((double)10*FontScale))height1=(int)((double)10*FontScale);
s.Append("<input style=\"position:absolute;z-index:3;"+
GetRotationStyle(this.Rotation,right1,top1)+"font-size:"+height1.ToString()+"px;");
s.Append("left:"+left1.ToString()+"px;top:"+bottom1.ToString()+"px;width:"+right1.ToString()+"px;height:"+top1.ToString()+"px;");
// The caption is the decoded /CA of the /MK dictionary, or empty when /MK is missing.
s.Append("\" name=\""+PdfHelpers.HtmlEncode(Document.DecodeText(formFieldAdic["/T"]))+"\" type=\"button\" value=\""+(formFieldMk!=null?PdfHelpers.HtmlEncode(Document.DecodeText(formFieldMk["/CA"])):"")+"\"/>");
}
}
else if(isRadioButton)
{if(ExportRadioButtons||ExportRadioGroups||ExportOptionButtons){
double[] pos=ParseBounds(formFieldAdic["/Rect"]);
// Name and value come from the resolved parent; without one, the widget's own /T is used for both.
PdfDictionary parentAdic=Document.ResolveDictionary(formFieldAdic["/Parent"]);
string fieldName=Document.DecodeText(parentAdic!=null?parentAdic["/T"]:formFieldAdic["/T"]);
string fieldValue=Document.DecodeText(parentAdic!=null?parentAdic["/V"]:formFieldAdic["/T"]);
fieldValue=fieldValue?.TrimStart(new char[]{'/'});
PdfDictionary appearanceAdic=Document.ResolveDictionary(formFieldAdic["/AP"]);
// The on-state name is the first key of the normal appearance dictionary; the button is checked
// when it equals the field value, with the leading slash removed from both.
string onState=Document.ResolveDictionary(appearanceAdic["/N"]).GetFirstKeyName().TrimStart(new char[]{'/'});
string checkedAttribute=fieldValue==onState?" checked=\"checked\"":"";
// Invariant culture keeps a dot as the decimal separator in the F1 pixel values; the control is
// nudged 4 px left.
s.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,"<input type=\"radio\" style=\"position:absolute;z-index:3;{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />",GetRotationStyle(this.Rotation,pos[2],pos[3]),pos[0]-4d,pos[1],pos[3],PdfHelpers.HtmlEncode(fieldName),PdfHelpers.HtmlEncode(onState),checkedAttribute).AppendLine();
}
}
else
{if(ExportCheckBoxes||ExportCheckFields||ExportToggleFields)
{double[] pos=ParseBounds(formFieldAdic["/Rect"]);
int left1=(int)System.Math.Round(pos[0],0);
int bottom1=(int)System.Math.Round(pos[1],0);
int right1=(int)System.Math.Round(pos[2],0);
int top1=(int)System.Math.Round(pos[3],0);
s.Append("<input style=\"position:absolute;z-index:3;"+
GetRotationStyle(this.Rotation,right1,top1));
s.Append("left:"+(left1-2).ToString()+"px;top:"+bottom1.ToString()+"px;height:"+top1.ToString()+"px;");
// Checked when /AS or /V exists and holds anything other than /Off.
s.Append("\" name=\""+PdfHelpers.HtmlEncode(Document.DecodeText(formFieldAdic["/T"]))+"\" type=\"checkbox\"");if((formFieldAdic["/AS"]!=null && formFieldAdic["/AS"]!="/Off")||(formFieldAdic["/V"]!=null && formFieldAdic["/V"]!="/Off"))
{s.Append(" checked=\"checked\"");}
s.Append(" />");}}}
}
else if(formFieldAdic["/Parent"]!=null)
{string s_parent=formFieldAdic["/Parent"];s_parent=s_parent.Split(new char[]{' ','\n'})[0];PdfDictionary parentAdic=Document.GetDictionary(PdfHelpers.ParseInt(s_parent));
// A kid widget without /FT takes its type, name and value from the parent found by the first token
// of /Parent.
if(parentAdic["/FT"]=="/Tx")
{if(ExportTextFields||ExportTextBoxes||ExportTextAreas)
{double[] pos=ParseBounds(formFieldAdic["/Rect"]);
int left1=(int)System.Math.Round(pos[0],0);
int bottom1=(int)System.Math.Round(pos[1],0);
int right1=(int)System.Math.Round(pos[2],0);
int top1=(int)System.Math.Round(pos[3],0);
int height1=(int)top1-5;
if(height1>(int)((double)12*FontScale))height1=(int)((double)10*FontScale);
s.Append("<textarea style=\"position:absolute;z-index:3;"+
GetRotationStyle(this.Rotation,right1,top1)+"font-size:"+height1.ToString()+"px;");
s.Append("left:"+left1.ToString()+"px;top:"+bottom1.ToString()+"px;width:"+right1.ToString()+"px;height:"+top1.ToString()+"px;");
string value1=Document.DecodeText(parentAdic["/DV"]);
if(value1==null || value1.Trim().Length==0){value1=Document.DecodeText(parentAdic["/V"]);}
if(value1==null){value1="";}
s.Append("\" name=\""+PdfHelpers.HtmlEncode(Document.DecodeText(parentAdic["/T"]))+"\">"+PdfHelpers.HtmlEncode(value1)+"</textarea>");}
}
else if(parentAdic["/Ff"]!=null && (PdfHelpers.ParseInt(parentAdic["/Ff"]) & 32768)!=0)
{PdfDictionary formFieldMk=formFieldAdic["/MK"]!=null?new PdfDictionary(formFieldAdic["/MK"]):null;
// Parent /Ff bit 32768 marks a radio group; the name "parentobject" plus the parent object number
// puts all kids of one parent into the same browser group.
if(ExportRadioButtons||ExportRadioGroups||ExportOptionButtons)
{double[] pos=ParseBounds(formFieldAdic["/Rect"]);
int left1=(int)System.Math.Round(pos[0],0);
int bottom1=(int)System.Math.Round(pos[1],0);
int right1=(int)System.Math.Round(pos[2],0);
int top1=(int)System.Math.Round(pos[3],0);
s.Append("<input style=\"position:absolute;z-index:3;"+
GetRotationStyle(this.Rotation,right1,top1));
s.Append("left:"+(left1-4).ToString()+"px;top:"+bottom1.ToString()+"px;height:"+top1.ToString()+"px;");
s.Append("\" name=\"parentobject"+PdfHelpers.HtmlEncode(s_parent)+"\" type=\"radio\"");if((formFieldAdic["/AS"]!=null && formFieldAdic["/AS"]!="/Off")||(formFieldAdic["/V"]!=null && formFieldAdic["/V"]!="/Off"))
{s.Append(" checked=\"true\"");}
s.Append("/>");}}}
}
// After each widget, CRLF is appended unless the output is empty or already ends with a newline.
if(s.Length>0&&!PdfHelpers.BuilderEndsWithNewLine(s))s.Append("\r\n");
}
return s.ToString();}
/// <summary>
/// Wraps the page body in a div with class "page" between begin and end comments numbered from 1
/// (index 0 gives "page 1"), followed by a br; UseSpanLayout picks the div-per-fragment layout over
/// the row layout.
/// </summary>
public string GetPageHtml(int index)
{int pageHeight=PdfHelpers.ToInt(ScaleY*((double)PageHeight));
System.Text.StringBuilder pageTxt=UseSpanLayout?BuildSpanLayout(0,pageHeight,0):BuildTextLayout(0,pageHeight,0);
System.Text.StringBuilder s=new System.Text.StringBuilder();s.AppendLine(string.Format("<!-- page {0} begin -->",index+1)).AppendLine("<div class=\"page\">").AppendLine(pageTxt.ToString()).AppendLine("</div>").AppendLine(string.Format("<!-- page {0} end -->",index+1)).AppendLine("<br />");
return s.ToString();}
/// <summary>
/// Returns HTML for one fragment: an img tag for an image with a real object number (null when
/// ExportImages is off), otherwise the text with its runs HTML-encoded.
/// </summary>
private string GetSegmentHtml(TextSegment segment)
{if(segment.IsImage && segment.ObjectNumber!=-1)
{if(!ExportImages){return null;}
string source=RenderImage(segment);
return "<img src=\""+source+"\" />";}
string s="";
// A width of double.MinValue marks a character copied verbatim. Runs of other characters are
// gathered, encoded, and reversed when RightToLeft is set; e.g. widths 5,5,MinValue,5 for "ab<c"
// give encoded "ab", raw "<" and encoded "c".
int j;for(j=0;j<segment.Widths.Count;j++)
{if(segment.Widths[j]==double.MinValue){s+=segment.Text[j];continue;}
string text="";
for(;j<segment.Widths.Count && segment.Widths[j]!=double.MinValue;j++){text+=segment.Text[j];}
if(RightToLeft){s+=PdfHelpers.ReverseString(PdfHelpers.HtmlEncode(text));}
else{s+=PdfHelpers.HtmlEncode(text);}
// Steps back one because the inner loop stopped on the first verbatim character or at the end, and
// the outer loop advances again.
j--;}
return s;}
/// <summary>
/// Calls PrepareFragments, MergeFragments and GetFragments in that order, then wraps each
/// fragment's HTML in a div. A br goes in when a fragment does not connect to the previous one.
/// Fragments with null HTML are skipped but still count as the previous fragment; null fragments do
/// not.
/// </summary>
private System.Text.StringBuilder BuildSpanLayout(int startIndex, double pageHeight, int offset)
{bool tableData=false;
DetectParagraphs=false;
FixedColumns=false;
System.Text.StringBuilder sb=new System.Text.StringBuilder("");RenderCellInfo lastLetter=null;
int i;PrepareFragments(IncludeImages,tableData,true);
MergeFragments(IncludeImages,true);
System.Collections.Generic.List<RenderCellInfo> letters=GetFragments(IncludeImages);
for(i=startIndex;i<letters.Count;i++)
{RenderCellInfo letter=letters[i];if(letter==null){continue;}
if(lastLetter!=null && !SegmentsConnect(letter.Source,lastLetter.Source)){sb.Append("<br/>");}
string letter_string=GetSegmentHtml(letter.Source);
if(letter_string!=null)
{sb.Append("<div>");sb.Append(letter_string);sb.Append("</div>");}
lastLetter=letter;}
return sb;}
/// <summary>
/// True only when both an opening "&lt;P" and a closing "&lt;/P&gt;" occur anywhere in the string.
/// </summary>
private bool ContainsParagraph(string html)
{return (html.IndexOf("<P")>-1 && html.IndexOf("</P>")>-1);}
/// <summary>
/// Compares the top pixel value of the first paragraph in the string with the given top; false when
/// there is no paragraph.
/// </summary>
private bool IsSameRow(string html, int top)
{bool isPara=ContainsParagraph(html);
if(!isPara){return false;}
int paragraphTop=0;
int paragraphLeft=0;
string paragraphText="";
ExtractParagraph(html,out paragraphTop,out paragraphLeft,out paragraphText);
return (paragraphTop==top);}
/// <summary>
/// Cuts the first paragraph out of html, which must end with "&lt;/P&gt;" plus CRLF, and returns
/// the rest. For a P styled "top:10px;left:20px;" with text "Hi" followed by "rest", it yields top
/// 10, left 20 and text "Hi", and returns "rest".
/// </summary>
private string ExtractParagraph(string html, out int top, out int left, out string text)
{text=html.Substring(html.IndexOf("<P"));
text=text.Substring(0,text.IndexOf("</P>\r\n")+6);
html=html.Substring(html.IndexOf("</P>\r\n")+6);
string value=text.Substring(text.IndexOf("top:")+4);
value=value.Substring(0,value.IndexOf("px;"));
top=PdfHelpers.ParseInt(value);
value=text.Substring(text.IndexOf("left:")+5);
value=value.Substring(0,value.IndexOf("px;"));
left=PdfHelpers.ParseInt(value);
// The inner text starts after the first '>' of the paragraph, which ends its opening tag, and one
// leading CRLF is dropped.
text=text.Substring(text.IndexOf(">")+1);
if(PdfHelpers.StartsWith(text,"\r\n")){text=text.Substring(2);}
text=text.Substring(0,text.IndexOf("</P>\r\n"));
return html;}
/// <summary>
/// When "&lt;SPAN" is present, cuts at the first '&gt;', keeps what follows the last
/// "&lt;/SPAN&gt;", removes CRLFs and trims; the result says whether anything is left. Without a
/// span, any non-empty string counts as text.
/// </summary>
private bool HasTextAfterSpans(string html)
{int spanIndex=html.IndexOf("<SPAN");
if(spanIndex>-1)
{html=html.Substring(html.IndexOf(">")+1);
html=html.Substring(html.LastIndexOf("</SPAN>")+7);
html=html.Replace("\r\n","");
html=html.Trim();
}
if(html==string.Empty){return false;}
return true;}
/// <summary>
/// Rebuilds paragraph HTML as rows: consecutive paragraphs with equal top go into one borderless
/// table. The table starts with a spacer cell as wide as the first left value, and each text cell
/// is as wide as the gap to the next left. For tops 10,10,30 at lefts 20,80,20 with texts A,B,C,
/// one table holds spacer 20, A in a 60-wide cell and B; a second holds spacer 20 and C.
/// </summary>
private System.Text.StringBuilder BuildTable(System.Text.StringBuilder sb)
{string s=sb.ToString();
string html="<tr><td>\r\n";
string cellText="";
string nextText="";
int left=0;
int nextLeft=0;
int top=0;
int nextTop=0;
bool sameRow=false;
while(s.IndexOf("<P")>-1)
{if(!sameRow)
{s=ExtractParagraph(s,out top,out left,out cellText);
html+="<table border=\"0\"><tr><td width=\""+left+"\"></td>";}
// Decides whether the next paragraph continues this row; if not, the pending cell closes the row's
// table.
sameRow=IsSameRow(s,top);
if(!sameRow)
{html+="<td>\r\n";
html+=cellText;
html+="</td></tr></table></td></tr><tr><td>\r\n";
continue;}
s=ExtractParagraph(s,out nextTop,out nextLeft,out nextText);
// The held cell is written only now because its width needs the next paragraph's left value.
html+="<td width=\""+(nextLeft-left)+"\">"+cellText+"</td>";
left=nextLeft;
cellText=nextText;
top=nextTop;
}
html+="</td></tr>\r\n";
return new System.Text.StringBuilder(html);}
/// <summary>
/// Inserts before the first entry with a strictly larger value, so equal values keep arrival order;
/// e.g. inserting 20 into 10,20,30 places it after the existing 20.
/// </summary>
private void InsertOrdered(System.Collections.Generic.List<System.Collections.DictionaryEntry> entries, System.Collections.DictionaryEntry entry)
{int value=(int)entry.Value;int i;
for(i=0;i<entries.Count;i++){if(value<(int)entries[i].Value){entries.Insert(i,entry);return;}}
entries.Add(entry);
}
/// <summary>
/// Reorders top-level P and DIV elements by their "top:" pixel value, keeping the text before the
/// first element and after the last closing tag. Each element must end with its closing tag and
/// CRLF. The input is returned unchanged when there is no element.
/// </summary>
private System.Text.StringBuilder SortByTop(System.Text.StringBuilder html)
{System.Collections.Generic.List<System.Collections.DictionaryEntry>orderValues=new System.Collections.Generic.List<System.Collections.DictionaryEntry>();
string s=html.ToString();
int start;
int end;
int top=0;
string element=string.Empty;
string topText=string.Empty;
int pIndex=s.IndexOf("<P ");
int divIndex=s.IndexOf("<DIV ");
if(pIndex==-1){pIndex=int.MaxValue;}
if(divIndex==-1){divIndex=int.MaxValue;}
start=System.Math.Min(pIndex,divIndex);
if(start==int.MaxValue){return html;}
int pEnd=s.LastIndexOf("</P>\r\n")+6;
int divEnd=s.LastIndexOf("</DIV>\r\n")+8;
end=System.Math.Max(pEnd,divEnd);
string prefix=s.Substring(0,start);
string suffix=s.Substring(end);
// Each pass takes the earliest opening tag and cuts to the first closing tag of that kind; the
// other kind's end is set to -1 so Max picks the right one, and anything between elements is
// dropped.
while(s.IndexOf("</P>\r\n")>-1 || s.IndexOf("</DIV>\r\n")>-1)
{pIndex=s.IndexOf("<P ");divIndex=s.IndexOf("<DIV ");
if(pIndex==-1){pIndex=int.MaxValue;}
if(divIndex==-1){divIndex=int.MaxValue;}
start=System.Math.Min(pIndex,divIndex);
pEnd=s.IndexOf("</P>\r\n")+6;
divEnd=s.IndexOf("</DIV>\r\n")+8;
if(start==pIndex){divEnd=-1;}
else if(start==divIndex){pEnd=-1;}
end=System.Math.Max(pEnd,divEnd);
element=s.Substring(start,end-start);
// The first "top:" inside the element supplies its sort key.
topText=element.Substring(element.IndexOf("top:")+4);
topText=topText.Substring(0,topText.IndexOf("px"));
top=PdfHelpers.ParseInt(topText);
s=s.Substring(end);
// A "&nbsp;" directly after a line break is removed.
while(element.IndexOf("\r\n&nbsp;")>-1){element=element.Replace("\r\n&nbsp;","\r\n");}
InsertOrdered(orderValues,new System.Collections.DictionaryEntry(element,top));
}
bool once=true;
System.Text.StringBuilder sb=new System.Text.StringBuilder(prefix);
foreach(System.Collections.DictionaryEntry de in orderValues)
{string text=(string)de.Key;if(PdfHelpers.StartsWith(text,"<P") && text.IndexOf("font-size:")>-1)
{string dummy=text.Substring(text.IndexOf("font-size:")+10);
dummy=dummy.Substring(0,dummy.IndexOf("px"));
double sizeValue=PdfHelpers.ParseDouble(dummy);string leftText=text.Substring(text.IndexOf("left:")+5);
leftText=leftText.Substring(0,leftText.IndexOf("px"));
double leftValue=PdfHelpers.ParseDouble(leftText);
while(leftValue>sizeValue){leftValue=leftValue-(sizeValue*0.3F);}
}
// Only the first P with a font size, in sorted order, gets br lines after its opening tag: one per
// 2*font-size step while top exceeds the size. E.g. top 100 and size 12 step to 76, 52, 28 and 4,
// adding four.
if(once && PdfHelpers.StartsWith(text,"<P") && text.IndexOf("font-size:")>-1)
{
int topValue=(int)de.Value;string sizeText=text.Substring(text.IndexOf("font-size:")+10);
sizeText=sizeText.Substring(0,sizeText.IndexOf("px"));
int sizeValue=PdfHelpers.ParseInt(sizeText);
while(topValue>sizeValue)
{topValue=topValue-(sizeValue*2);
text=text.Insert(text.IndexOf(">\r\n")+3,"<BR />\r\n");}
once=false;
}
sb.Append(text);}
sb.Append(suffix);
return sb;}
/// <summary>
/// Row layout: asks for table data, then walks its rows and cells. Each fragment's characters are
/// appended with space padding that approximates horizontal gaps, and each non-empty row ends with
/// a br. A row whose first fragment does not connect to the last fragment seen before gets an extra
/// br in front.
/// </summary>
private System.Text.StringBuilder BuildTextLayout(int startIndex, double pageHeight, int offset)
{System.Text.StringBuilder sb=new System.Text.StringBuilder();
// In raw mode clipping is ignored and every fragment is kept whole.
bool ignoreClipping=IsRawMode();
// Has to run before TableCount, GetRowCount and GetItem are read.
ExtractTableData(false);
// One space of padding per 4 units of gap between fragments.
double charWidth=4;
int rowCount=TableCount;
TextSegment prevParaEnd=null;
int row;
for(row=0;row<rowCount;row++){
System.Text.StringBuilder rowText=new System.Text.StringBuilder();
bool paragraphBreak=false;
RenderCellInfo lastLetter=null;
int cellCount=GetRowCount(row);
TextSegment prevPointer=null;
int t;
for(t=0;t< cellCount;t++)
{System.Text.StringBuilder cellText=new System.Text.StringBuilder();
RenderCellInfo letter=GetItem(row,t);
if(prevPointer==null && letter!=null){
prevPointer=letter.Source;
if(prevParaEnd!=null && !SegmentsConnect(prevPointer,prevParaEnd)){paragraphBreak=true;}}
if(letter!=null){prevParaEnd=letter.Source;}
// A fragment is processed when it is null, clipping is ignored, ClipEnabled is set, or its origin
// lies inside the clip bounds; otherwise it is skipped and lastLetter is not updated.
if(letter==null || ignoreClipping || ClipEnabled || !(letter.Source.Matrix[2,0]<ClipLeft) && !(letter.Source.Matrix[2,0]>ClipRight) && !(letter.Source.Matrix[2,1]<ClipTop) && !(letter.Source.Matrix[2,1]>ClipBottom))
{if(letter!=null && !ignoreClipping && ClipEnabled)
{Matrix2 corners=letter.Source.Matrix.Clone();
double left=letter.Source.Matrix[2,0];
double top=letter.Source.Matrix[2,1];
AnnotationRenderer.AdjustForRotation(Rotation,letter.Source,ref left,ref top);
int o;
for(o=0;o<letter.Source.Widths.Count;o++)
{
bool pip=false;
if(corners[2,0]>=ClipLeft && corners[2,0]<=ClipRight && top>=ClipTop && corners[2,1]<=ClipBottom){pip=true;}
corners=corners.Advance(letter.Source.Widths[o]);
if(pip && corners[2,0]>=ClipLeft && corners[2,0]<=ClipRight && top>=ClipTop && corners[2,1]<=ClipBottom)
{if(letter.Source.Widths[o]!=double.MinValue){cellText.Append(PdfHelpers.HtmlEncode(letter.Source.Text[o].ToString()));}
else{cellText.Append(letter.Source.Text[o]);}}
}
}
else if(letter!=null)
{for(int count=letter.Source.Widths.Count,j=0;j< count;j++)
{if(letter.Source.Widths[j]>double.MinValue)
{char c=letter.Source.Text[j];if(c==' '){cellText.Append(c);}
else{cellText.Append(PdfHelpers.HtmlEncode(c.ToString()));}
}
else{cellText.Append(letter.Source.Text[j]);}
}
}
// The padding is the gap between this fragment's left and the previous one's right, divided by
// charWidth and rounded half to even; e.g. a 10-unit gap gives 2 spaces and a 14-unit gap gives 4.
// CompactText or the first fragment gives none.
int leftValue=0;if(letter!=null)
{if(CompactText||lastLetter==null){leftValue=0;}
else{leftValue=(int)System.Math.Round(System.Math.Abs(letter.LayoutCell.Left-lastLetter.LayoutCell.Right)/charWidth);}
}
// If no padding was computed but both the row so far and this cell end in non-space characters,
// one space keeps the words apart.
if(leftValue==0 && !CompactText && rowText.Length>0 && cellText.Length>0 && rowText[rowText.Length-1]!=' ' && cellText[cellText.Length-1]!=' ')
{leftValue=1;}
if(leftValue>0){
cellText.Insert(0,"".PadLeft(leftValue));}
string letter_string=cellText.ToString();
if(CompactText){letter_string=letter_string.Trim();}
// Reversal also covers the padding, so in right-to-left mode the spaces end up after the text.
if(RightToLeft){letter_string=PdfHelpers.ReverseString(letter_string);}
if(letter_string.Length>0){rowText.Append(letter_string);}
lastLetter=letter;
}}
// The paragraph break goes before the row's text.
if(paragraphBreak)
{sb.AppendLine("<br/>");}
if(rowText.Length>0)
{sb.Append(rowText);
sb.AppendLine("<br/>");}
}
return sb;}
/// <summary>
/// Builds CSS that rotates a box about its top-left corner by angle degrees, with a translate that
/// shifts it back into place, repeated with vendor prefixes and as a legacy DXImageTransform matrix
/// filter. Angles above 90 are mapped to their negative equivalent to pick the offset formula, e.g.
/// 270 becomes -90; an angle of 0 returns "".
/// </summary>
private string GetRotationStyle(int angle, double width, double height)
{string s="";
int normalized=angle;
if(normalized>90){normalized-=360;}
if(normalized==0){return "";}
double offsetTop=0;
double offsetLeft=0;
double radians=normalized*System.Math.PI/180;
double angleRadians=angle*System.Math.PI/180;
// For 1 to 90 degrees, normalized equals angle and the shift depends on the height only.
if(normalized>0&&angle<=normalized)
{double t=height*System.Math.Sin(radians);
offsetTop=-1*t*System.Math.Sin(radians);
offsetLeft=t*System.Math.Cos(radians);
}
// Covers -90..-1 and 270..359; e.g. 270 with width 100 gives normalized -90 and t = 100, so the
// output is translate(-100px, 0px).
if(normalized<0&&normalized>=-90)
{double t=-1*width*System.Math.Sin(radians);
offsetLeft=t*System.Math.Sin(radians);
offsetTop=t*System.Math.Cos(radians);
}
// Covers -180..-91 and 180..269.
if(normalized< -90&&normalized>=-180)
{double u=(180+normalized)*System.Math.PI/180;
double v=width*System.Math.Cos(u);
double w=width*System.Math.Sin(u)+height*System.Math.Cos(u);
offsetTop=-1*v*System.Math.Sin(radians);
offsetLeft=v*System.Math.Cos(radians);
offsetTop+=w*System.Math.Cos(radians);
offsetLeft+=w*System.Math.Sin(radians);
}
// Covers angles strictly between 90 and 180.
if(normalized< -180&&normalized>=-270)
{double x=-1*(width*System.Math.Cos(radians))+height*System.Math.Sin(radians);
double y=-1*height*System.Math.Cos(radians);
offsetTop=-1*x*System.Math.Sin(radians);
offsetLeft=x*System.Math.Cos(radians);
offsetTop+=y*System.Math.Cos(radians);
offsetLeft+=y*System.Math.Sin(radians);
}
string translate=((int)System.Math.Round(offsetLeft,0)).ToString()+"px, "+((int)System.Math.Round(offsetTop,0)).ToString()+"px";
s="transform-origin:0px 0px;transform:rotate("+angle.ToString()+"deg) translate("+translate+");";
s+="-webkit-transform-origin:0px 0px;-webkit-transform:rotate("+angle.ToString()+"deg) translate("+translate+");";
s+="-moz-transform-origin:0px 0px;-moz-transform:rotate("+angle.ToString()+"deg) translate("+translate+");";
s+="-o-transform-origin:0px 0px;-o-transform:rotate("+angle.ToString()+"deg) translate("+translate+");";
// The filter matrix uses the raw angle. Sin and cos are rounded to 12 places so values such as cos
// 90 print as 0 rather than a tiny exponent, and invariant culture forces a dot as the decimal
// separator.
double m11=System.Math.Round(System.Math.Cos(angleRadians),12);
double m12=-1*System.Math.Round(System.Math.Sin(angleRadians),12);
double m21=System.Math.Round(System.Math.Sin(angleRadians),12);
double m22=System.Math.Round(System.Math.Cos(angleRadians),12);
System.Globalization.CultureInfo ci=System.Globalization.CultureInfo.InvariantCulture;s+="filter:progid:DXImageTransform.Microsoft.Matrix(M11="+
m11.ToString(ci)+", M12="+m12.ToString(ci)+", M21="+m21.ToString(ci)+", M22="+m22.ToString(ci)+", sizingMethod='auto expand');";
return s;}
/// <summary>
/// Same as the four-argument overload, with z-index:1 added.
/// </summary>
private string GetTransformStyle(Matrix2 start, TextSegment segment, Matrix2 end)
{return GetTransformStyle(start,segment,end,true);
}
/// <summary>
/// Builds the CSS for a text segment. The font matrix is scaled by font size and horizontal scaling
/// and combined with the start matrix to find the text angle. The run length from start to end is
/// measured in scaled units, and both are passed to GetRotationStyle.
/// </summary>
private string GetTransformStyle(Matrix2 start, TextSegment segment, Matrix2 end, bool setZIndex)
{string s="";Matrix2 tm=segment.Font.FontMatrix.Clone();
// Type3 fonts with MatrixScale strictly between 1 and 160 get their diagonal multiplied by 100,
// and any font above 160 gets it multiplied by 1000; at exactly 160 neither applies.
if(segment.Font.MatrixScale>1&&segment.Font.MatrixScale<160&&segment.Font.Type==PDFCore.Font.FontType.Type3){tm[0,0]=tm[0,0]*100;tm[1,1]=tm[1,1]*100;}
if(segment.Font.MatrixScale>160){tm[0,0]=tm[0,0]*1000;tm[1,1]=tm[1,1]*1000;}
// Horizontal scale is a percentage, e.g. size 12 at 50 percent multiplies the x entry by 6 and the
// y entry by 12.
tm[0,0]=tm[0,0]*(segment.State.FontSize*(segment.State.HorizontalScale/100d));
tm[1,1]=tm[1,1]*segment.State.FontSize;
tm=tm*start.Clone();
double height=GetSegmentHeight(segment);
double dx=(end[2,0]-start[2,0])*ScaleX;
double dy=(end[2,1]-start[2,1])*ScaleY;
// The width is the scaled distance between the start and end origins, e.g. dx 30 and dy 40 give
// 50.
double width=System.Math.Sqrt(System.Math.Pow(dx,2)+System.Math.Pow(dy,2));
int angle=tm.Angle;
s="";
// Render mode 3 is invisible text in PDF, so the segment is emitted fully transparent, with both
// opacity and the legacy alpha filter.
if(segment.State.RenderMode==3)
{s+="opacity:0;filter:alpha(opacity=0);";}
s+=GetRotationStyle(angle,width,height);
if(setZIndex)
{s+="z-index:1;";}
return s;}
}
