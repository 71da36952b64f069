/*
 * Implements a list-box form field whose selection lives in Properties as an index array plus a
 * matching array of option strings. The SelectedIndices and SelectedItems setters write both
 * arrays, then call Reset. Reset redraws the background, border and all options into a new normal
 * appearance, with highlight bands behind the selected rows. On its first call CreateFor attaches
 * this instance, and on later calls it clones the properties into a new field for the given page.
 */
using System.Linq;
using System.Text;
using System.Drawing;
using System.ComponentModel;

internal class ListBoxField : FormFieldBase
{
public override ElementKind2 Appearance
{
get {
return ElementKind2.ListBox;
}
}
/// <summary>
/// Maps onto the inherited IsCombField flag.
/// </summary>
public bool UseRawText
{
get { return IsCombField; }
set { IsCombField = value; }
}
public ListBoxField(float x, float y, float w, float h, string text):base(x, y, w, h, text, null)
{
}
public ListBoxField(RectangleF rect, string text):this(rect.Left, rect.Top, rect.Width, rect.Height, text)
{
}
internal ListBoxField(PdfDictionary2 dict, Context page):base(dict, page)
{
}
public int[] SelectedIndices
{
// Returns null when no index array is stored; non-numeric entries stay 0 in the result.
get {
PdfObject stored = Properties[ResourceStrings.DecodeString("", 57478)];
if (stored is PdfArray)
{
PdfArray indices = (PdfArray)stored;
int[] ret = new int[indices.Count];
for (int i = 0; i < indices.Count; i++)
{
if (indices[i] is PdfNumber)
ret[i] = (int)(indices[i] as PdfNumber).GetValue();
}
return ret;
}
return null;
}
// Each value must be a valid index into Options, because its option string is stored beside it;
// the appearance is then rebuilt.
set {
PdfArray indices = new PdfArray();
PdfArray values = new PdfArray();
for (int i = 0; i < value.Length; i++)
{
indices.Add(new PdfNumber(value[i]));
values.Add(new PdfString(Options[value[i]]));
}
Properties.Set(ResourceStrings.DecodeString("", 58670), indices);
Properties.Set(ResourceStrings.DecodeString("", 57523), values);
Reset();
}
}
public string[] SelectedItems
{
get {
PdfObject stored = Properties[ResourceStrings.DecodeString("", 62253)];
if (stored is PdfArray)
{
PdfArray indices = (PdfArray)stored;
string[] ret = new string[indices.Count];
for (int i = 0; i < indices.Count; i++)
{
if (indices[i] is PdfNumber)
{
int idx = (int)(indices[i] as PdfNumber).GetValue();
ret[i] = Options[idx];
}
}
return ret;
}
return null;
}
// Names with no equal option are dropped, so the stored arrays can be shorter than value; a
// repeated name is stored twice.
set {
int[] found = new int[value.Length];
for (int i = 0; i < value.Length; i++)
{
found[i] = -1;
for (int j = 0; j < Options.Count; j++)
{
if (Options[j] == value[i])
{
found[i] = j;
break;
}
}
}
PdfArray indices = new PdfArray();
PdfArray values = new PdfArray();
for (int i = 0; i < found.Length; i++)
{
if (found[i] > -1)
{
indices.Add(new PdfNumber(found[i]));
values.Add(new PdfString(Options[found[i]]));
}
}
Properties.Set(ResourceStrings.DecodeString("", 59614), indices);
Properties.Set(ResourceStrings.DecodeString("", 59109), values);
Reset();
}
}
internal override void Reset()
{
// Redraws the appearance from scratch in layer order: background, border, then items, so the text
// is painted over the fill.
PdfDictionary2 appearance = new PdfDictionary2();
PageTemplate template = new PageTemplate(Width11, Height10, new float[] { 1,0,0,1,0,0 });
PaintBackground(template);
PaintBorder(template);
DrawItems(template);
appearance.Set(ResourceStrings.DecodeString("", 59542), template.GetDocument());
Properties.Set(ResourceStrings.DecodeString("", 57966), appearance);
}
internal override LayoutElement CreateFor(Context page, Annotation instructions)
{
// The first call attaches this field to the annotation before setting its owner; later calls clone
// it for the given page.
if (Page == null)
{
AttachToPage(instructions, true);
this.Attach(page);
return this;
}
PdfDictionary2 fd = PropertyCopier.ExtractProperties(Properties);
FormField.CopyDictionaryEntries(Properties, fd);
FormFieldBase.CopyEntries(Properties, fd);
ListBoxField field = new ListBoxField(fd, page);
field.AttachToPage(Page, false);
field.AttachToPage(instructions, true);
field.SetAppearance(Font, Border);
FormField.CopyAppearanceState(this, field);
return field;
}
internal override void Attach(Context page)
{
this.Owner = page;
PdfFont2 fl = Font;
ColorModel fc = Border;
this.SetAppearance(fl, fc);
if (FillBrush != null)
FillBrush.Propagate(page);
if (LineBrush != null) LineBrush.Propagate(page);
if (TextBrush != null) TextBrush.Propagate(page);
if (ShadowBrush != null) ShadowBrush.Propagate(page);
if (HighlightBrush != null) HighlightBrush.Propagate(page);
if (HoverBrush != null) HoverBrush.Propagate(page);
if (PressedBrush != null) PressedBrush.Propagate(page);
if (DisabledBrush != null) DisabledBrush.Propagate(page);
if (FocusBrush != null) FocusBrush.Propagate(page);
if (SelectedBrush != null) SelectedBrush.Propagate(page);
if (NormalAppearance != null) NormalAppearance.Propagate(page);
if (RollOverAppearance != null) RollOverAppearance.Propagate(page);
if (DownAppearance != null) DownAppearance.Propagate(page);
if (AlternateAppearance != null) AlternateAppearance.Propagate(page);
if (BackgroundBrush != null) BackgroundBrush.Propagate(page);
}
private void DrawItems(PageTemplate d)
{
// All options are joined with newlines and drawn as one block; if DefaultValue matches none of the
// three alignments, style.Mode keeps its default.
float margin = Outline.Thickness * 2;
System.Text.StringBuilder sb = new System.Text.StringBuilder();
for (int i = 0; i < Options.Count; i++)
{
sb.Append(Options[i]);
if (i != Options.Count - 1)
{
sb.Append('\n');
}
}
StyleSettings style = new StyleSettings();
style.Border = VerticalAlignment2.Top;
if (DefaultValue == Alignment3.Center)
{
style.Mode = TextAlignment2.Center;
}
else if (DefaultValue == Alignment3.Left)
{
style.Mode = TextAlignment2.Left;
}
else if (DefaultValue == Alignment3.Right)
{
style.Mode = TextAlignment2.Right;
}
d.SaveState();
d.ConcatMatrix(1, 0, 0, 1, 0, Height10);
PdfObject stored = Properties[ResourceStrings.DecodeString("", 63238)];
if (stored != null)
{
if (stored is PdfArray)
{
PdfArray indices = (PdfArray)stored;
// Each selected row gets a band of height lineHeight + 1.2, with rows spaced by a further 1.2.
// With line height 10 and margin 2, bands are 11.2 high from 4.5, so index 2 starts at 4.5 +
// 12.4*2 = 29.3.
float is_ = Font.GetLineHeight() + 1.2f;
float band_start = margin + 2.5f;
ShapeBase highlight = new SolidFillShape(new RgbColor(153, 193, 218));
for (int i = 0; i < indices.Count; i++)
{
if (indices[i] is PdfNumber)
{
int idx = (int)(indices[i] as PdfNumber).GetValue();
// Bands are filled before the text is drawn, so the option text stays on top.
d.FillRect(highlight, Outline.Thickness, band_start + (is_ + 1.2f) * idx, Width11 - margin, is_);
}
}
}
}
// The text rectangle starts at margin + 2.5, the same offset as the first band, which keeps rows
// and bands aligned.
d.ShowFormattedTextInRect(sb.ToString(), Font, new SolidFillShape(Border), new RectangleF(margin, margin + 2.5f, Width11 - 2 * margin, Height10 - 2 * margin), style);
d.RestoreState();
}
}
