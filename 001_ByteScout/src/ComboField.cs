/*
 * Implements a combo-box form field that keeps its state in the Properties dictionary and paints
 * its own normal appearance. Text, SelectedIndex and SelectedItem write their values into
 * Properties. The SelectedItem setter either rewrites the text inside an existing appearance
 * stream or falls back to Reset, which redraws the appearance through DrawContent and DrawText.
 * CreateFor attaches this instance on its first call and clones it for any later page, and Attach
 * binds the font, border color and every set brush or appearance to the owning page.
 */
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

internal class ComboField : FormFieldBase
{
public override ElementKind2 Appearance
{
get {
return ElementKind2.ComboBox;
}
}
/// <summary>
/// Maps onto the inherited IsFileSelect flag; when true, DrawContent paints Text instead of the
/// selected option.
/// </summary>
public bool UseRawText
{
get { return IsFileSelect; }
set { IsFileSelect = value; }
}
public string Text
{
get {
PdfString stored = Properties[ResourceStrings.DecodeString("", 62219)] as PdfString;
if (stored != null) return stored.GetText();
return "";
}
// Turns null into an empty string, stores the same string under two keys and registers its
// characters with the font backend.
set {
if (value == null)
{
value = "";
}
Properties.Set(ResourceStrings.DecodeString("", 63409), new PdfString(value));
Properties.Set(ResourceStrings.DecodeString("", 58775), new PdfString(value));
Font.Backend.RegisterText(value);
}
}
public ComboField(float x, float y, float w, float h, string text):base(x, y, w, h, text, null)
{
// Set for fields built through the public constructors; the dictionary constructor keeps the
// loaded flags.
IsMultiSelect = true;
}
public ComboField(RectangleF rect, string text):this(rect.Left, rect.Top, rect.Width, rect.Height, text)
{
}
internal ComboField(PdfDictionary2 dict, Context page):base(dict, page)
{
}
public int SelectedIndex
{
// Only the first stored index is read; 0 is returned both when nothing is stored and when option 0
// is selected.
get {
PdfObject stored = Properties[ResourceStrings.DecodeString("", 60026)];
if (stored is PdfArray)
{
PdfArray indices = (PdfArray)stored;
if (indices.Count > 0)
{
return (int)(indices[0] as PdfNumber).GetValue();
}
}
return 0;
}
// Writes a one-element array without checking Options or redrawing the appearance.
set {
PdfArray indices = new PdfArray();
indices.Add(new PdfNumber(value));
Properties.Set(ResourceStrings.DecodeString("", 62546), indices);
}
}
public string SelectedItem
{
get {
PdfObject stored = Properties[ResourceStrings.DecodeString("", 63440)];
if (stored is PdfArray)
{
PdfArray indices = (PdfArray)stored;
if (indices.Count > 0)
{
int index = (int)(indices[0] as PdfNumber).GetValue();
return Options[index];
}
}
return "";
}
set {
// Finds the first equal option. On a match it stores the index and string, then rewrites the text
// in an existing normal appearance stream and returns. With no match, no appearance dictionary or
// no stream, Reset redraws the appearance instead.
int found = -1;
for (int i = 0; i < Options.Count; i++)
{
if (Options[i] == value)
{
found = i;
break;
}
}
if (found > -1)
{
PdfArray indices = new PdfArray();
indices.Add(new PdfNumber(found));
Properties.Set(ResourceStrings.DecodeString("", 60427), indices);
Properties.Set(ResourceStrings.DecodeString("", 57894), new PdfString(value));
PdfDictionary2 appearance = (PdfDictionary2)Properties[ResourceStrings.DecodeString("", 60407)];
if (appearance != null)
{
PdfObject normal = appearance[ResourceStrings.DecodeString("", 61509)];
if (normal is PdfStream)
{
DataFormatting.RewriteDocumentText(normal as PdfStream, value, 0, -1);
return;
}
}
}
Reset();
}
}
internal override LayoutElement CreateFor(Context page, Annotation instructions)
{
// The first call attaches and returns this field. Later calls copy its properties into a new field
// on the given page, linked to the first page, with the same font, border color and appearance
// state.
if (Page == null)
{
this.Attach(page);
AttachToPage(instructions, true);
return this;
}
PdfDictionary2 copy = PropertyCopier.ExtractProperties(Properties);
FormField.CopyDictionaryEntries(Properties, copy);
FormFieldBase.CopyEntries(Properties, copy);
ComboField field = new ComboField(copy, page);
field.AttachToPage(Page, false);
field.AttachToPage(instructions, true);
field.SetAppearance(Font, Border);
FormField.CopyAppearanceState(this, field);
return field;
}
internal override void Attach(Context page)
{
// Owner is set first because SetAppearance and Propagate bind resources to it.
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
internal override void Reset()
{
PdfDictionary2 appearance = new PdfDictionary2();
PageTemplate template = new PageTemplate(Width11, Height10);
DrawContent(template);
appearance.Set(ResourceStrings.DecodeString("", 59135), template.GetDocument());
Properties.Set(ResourceStrings.DecodeString("", 58760), appearance);
}
private void DrawContent(PageTemplate d)
{
// An empty Text leaves the template blank, even when an option is selected.
if (string.IsNullOrEmpty(Text))
{
return;
}
d.SaveState();
// Moves the origin up by Height10 so text is placed from the top edge.
d.ConcatMatrix(1, 0, 0, 1, 0, Height10);
string text;
if (UseRawText)
{
text = Text;
}
else
{
text = SelectedItem;
}
DrawText(text, d);
d.RestoreState();
}
private void DrawText(string text, PageTemplate d)
{
// The margin is twice the outline thickness, doubled again for beveled or inset outlines:
// thickness 1 gives 2, or 4.
float margin = Outline.Thickness * 2;
if (Outline.Units == Placement.Beveled || Outline.Units == Placement.Inset)
{
margin *= 2;
}
StyleSettings style;
float valign = 0;
// Size 0 means auto size. Starting at 12, the size drops by 0.5 while the text is wider than the
// truncated Width11 and the size is above 4.5. The result becomes the font size, and a stored
// entry is removed.
if (0 == this.Font.Size)
{
int mw = (int)this.Width11;
PdfFont2 fl = new PdfFont2(Font.Name, 12, Font.IsEmbeddable, Font.IsSubsettable, Font.Bold, Font.Italic);
float fl_dec = 0.5f;
while (fl.MeasureWidth(text) > mw && fl.Size > (4 + fl_dec))
fl.Size -= fl_dec;
this.Font.Size = fl.Size;
if (this.Properties[ResourceStrings.DecodeString("", 58825)] != null)
{
this.Properties.Remove(ResourceStrings.DecodeString("", 58825));
}
}
style = new StyleSettings();
style.Border = VerticalAlignment2.Center;
// Centers one line vertically: with Height10 at 20 and a line height of 12, the text starts at 4.
valign = this.Height10 / 2 - this.Font.GetLineHeight() / 2;
if (this.DefaultValue == Alignment3.Left)
{
style.Mode = TextAlignment2.Left;
d.ShowFormattedText(text, this.Font, new SolidFillShape(Border), margin, valign, style);
}
else if (this.DefaultValue == Alignment3.Center)
{
// The text is centered only if it fits within Width11 - 4*margin + 1, which is 93 for width 100
// and margin 2; otherwise it is drawn left at the margin.
if (this.Font.MeasureWidth(text) <= this.Width11 - 4 * margin + 1)
{
style.Mode = TextAlignment2.Center;
d.ShowFormattedTextInRect(text, this.Font, new SolidFillShape(Border), new RectangleF(0, 0, Width11, Height10), style);
}
else
{
style.Mode = TextAlignment2.Left;
d.ShowFormattedText(text, this.Font, new SolidFillShape(Border), margin, valign, style);
}
}
else if (this.DefaultValue == Alignment3.Right)
{
// Uses the same fit test; text that is too wide is left-aligned inside the same inset rectangle.
if (this.Font.MeasureWidth(text) <= this.Width11 - 4 * margin + 1)
{
style.Mode = TextAlignment2.Right;
}
else
{
style.Mode = TextAlignment2.Left;
}
d.ShowFormattedTextInRect(text, this.Font, new SolidFillShape(Border), new RectangleF(margin, 0, Width11 - 2 * margin, Height10), style);
}
}
}
