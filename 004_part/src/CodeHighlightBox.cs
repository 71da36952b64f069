/*
 * Syntax-colors the whole text of a rich text box on every text change. One pass resets all text
 * to black, paints keyword matches blue, then string runs dark red, then comment matches green,
 * and last gives matches of an optional user pattern a gold background. Each later step overwrites
 * the earlier ones where ranges overlap. Every step works by moving the selection, so the pass
 * saves the user's selection first and restores it afterwards. It also suspends redraw and saves
 * the control's event mask, putting both back in a finally block. The Language property picks
 * which keyword table and comment regex the pass uses, and clicked links are passed to
 * Process.Start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

/// <summary>
/// All coloring state is the current Language, the optional HighlightPattern and a cached bold
/// font; the regexes and keyword tables never change after construction.
/// </summary>
internal class CodeHighlightBox : RichTextBox
{
 /// <summary>
 /// Comment matcher used for every language except VB. Multiline lets ^ and $ match at each line
 /// break rather than only at the ends of the text. Compiled is chosen because this instance is
 /// reused on every coloring pass.
 /// </summary>
 readonly Regex commentRegex = new Regex(StringLookup.bhtt("\u3588\uefec\u78b0\uc0f5\u7e88\uc522\u694a\ud7a5\u704e\u4334\ue332\u3a57\u5266\u33ad\uecf6\u2c00\uf53a\u162b\u91df\u6838\u5df0\u9fced\ub6c1\ue3a2\u834d\u2120\u0192\u7c83\uabcf\u0efb\ue9ff\u2e26\u9f33\u3060\u999c\u7c24\u24b8\uaab7\u617a\ub52d\u9738\ua470\u8b82\u3e0d\u5d93\uf6f4\ub83d\u4cbc\ue067\uf4b8\u0ef0\ud0f7\u478d\ud0b0\ub18e\u5472\uaa12\u4f40\u3e56\ua4ff\u2f30\u1b8d\ua19a\u9ba7\u8dc6\u4bfa\u088a\u0153\u8f9b\ue508\u3c59\ub2e6\ua7a1\u4a4c\u2c21\u6b77\uce0e\uf8b8\u5929\ua6e9\ud0a4\u31f1\u829f\u3147\u53ec\u80ed\u9c04\u4a5b\u91f7\u4298\ue8d4\u17fe\u7e46\uf91a\u70cc\u2e64\u45f8\uf1c6\uc8b2\uf087\ubbda\u47e5\u3658\u89e2\u8c93\u8dce\u5db9\ub991\u2e57\ud9f3\u48ef\uc4d6\u237e\u0160\u2e53\u725b\uf6cc\u6e26\u1891\uc74f\u3710\u3dc1\u8095\u7081\u5d25\u2467\ub2ba\u2872\u047c\uccab\udac1\u470b\u4412\u5440\u7932\u8f20\uc851\u6cb3\u37ef\u77e7\u2b66\ua38e\ubf25\u75a1\ueef8", 63217), RegexOptions.IgnoreCase |
   RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

 /// <summary>
 /// VB-only comment matcher, chosen in ColorizeText when Language is WrapMode.VB; it has the same
 /// options as the shared comment regex.
 /// </summary>
 readonly Regex vbCommentRegex = new Regex(StringLookup.bhtt("\ueb7e\u7f6a\u5763\u42c3\u88c6\u3135\u8ef9\ud9e5\u6312\u98a6\uac02\uccd2\ub537\u4ba6\u9c89\uacea\u8d0d\ue06b\u2ccb\uf513\u1bfb\u81e3\u73a7\u4d63\ue294\ub197\u4580\u75d2\u2d38\u6adc\u27b3\u5db0\u02d4\u243d\ud3e0\u27a5\ub891\u81bc\u8259\ub6a7\u0365\u7213\u4177\uacd3\u7868\uc390\ue425\ud19f\u5bb6\uae9d\ubcaa\u1809\u4f29\u1172\ue8ed\ud85f\u1f3a\u6025\u9def\u4621\u075c\u39fb\u8d3c\u041b\u25a5\ua62c\u2f62\uf05b\udc80\ubbbd\u2bec\u0b1c\u29bf\u5274\udeef\u71d2\u6243\u6e92\udef8\ubad5\ud169\u6df9\u8ab7\ua76a\ufc0c\u03db\uf40f\u2e56\u2561\u3e66\ua853\u7ff0\ubea0\u3388\u0f69\ubcf3\u9e3f\u03b9\uf4cf\u0152\u78d6\uae88\u172f\u829b\u311d\ubde1\u035b\uf6b2\u5c57\u6718\u101a\u768f\uac99\u586b\uf4b7\ua9e7\ubc58\u7116\ud979\ucb8d\ud5e4\ud78c\uc66a\u9937\u7c16\u94c6\u9f84\uc9df\ub93a\u179d\u67b2\uf7ed\uc11e\ubc68\ucdf7\ubded\u0284\u29d9\ucd84\ub51f\u6204\u4a6d\u1870\ufa76\ua724\u859b\ubcd9\ud391\ued27\u73a7\u3b9b\udb83\ubdfb\u40bf\uf396\u506f\ubae2\ue1b9\ue785\u0c9c", 63225), RegexOptions.IgnoreCase |
   RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.CultureInvariant);
 /// <summary>
 /// Only the Index of each match is used, to find where a string run starts; ColorizeText finds the
 /// end of the run itself with IndexOfAny, so the match's own length does not matter. Multiline is
 /// absent because the pattern only needs to locate a starting point.
 /// </summary>
 readonly Regex stringRegex = new Regex(StringLookup.bhtt("\u4319\u960b\u1805\uad40\u2c16\u17a8\u9057\ubfc9\uae9e\u5f2e\ud7d0\ub141\u41f1\uca0d\u3cb7\udc84\ua7b1\u7ce2\u5817\u02ff\u2f00\u3c51\u87bd\ucead\u3657\u7e82\u3d76\uae4c\udda9\ubd32\u0e95\u127e\ud648\u707d\uda9a\ub1e7\ua56c\u8a98\u9a94\u3e17\ube80\ua66e\u8c5f\u8756\uce22\u887b\u873c\u70bb\ud802\u374c\u2140\u985c\u0390\u6b52\u93c7\u9d47\ub976\u9f62\u3e5f\ua7ea\u5c33\u01e2\u49bd\u0a0a\ua958\u7464\u92a5\u7f2d\u8cf4\u9e40\u2620\ud39b\u959a\udfa4\u7a99\u09c3\u72e2\u1203\uba6a\u28ec\u2b25\u2e5c\u9baa\ube93\u2b91\u9722\u4d44\u7de2\u74a2\u8b34\u8907\u1cc2\u94e7", 62088), RegexOptions.IgnoreCase |
   RegexOptions.CultureInvariant);

 public CodeHighlightBox()
 {
  // Double buffering reduces the flicker caused by the many selection and color changes of each
  // pass.
  SetStyle(ControlStyles.DoubleBuffer, true);
  // The clicked link text is handed straight to Process.Start; any exception it throws is
  // discarded, so a link that cannot be opened does nothing instead of escaping into the UI
  // thread.
  LinkClicked += delegate(object sender, LinkClickedEventArgs e)
{
 try
 {
  Process.Start(e.LinkText);
 }
 catch { }
}; //link click event
 }
 /// <summary>
 /// Recoloring runs on every change, over the entire text. Its cost grows with the text length
 /// times the number of keywords.
 /// </summary>
 protected override void OnTextChanged(EventArgs e)
 {
  // ColorizeText runs before base.OnTextChanged, so TextChanged subscribers see the text already
  // colored.
  ColorizeText(); base.OnTextChanged(e);
 }
 /// <summary>
 /// Bold copy of the current Font, used by ApplyColor only when setBold is true. It is only
 /// assigned in OnFontChanged and stays null until the font changes.
 /// </summary>
 Font boldFont;
 protected override void OnFontChanged(EventArgs e)
 {
  // Rebuilt from the new Font so bold runs keep the same family and size as the rest of the text.
  boldFont = new Font(Font, FontStyle.Bold);
  base.OnFontChanged(e);
 }
 /// <summary>
 /// WM_SETREDRAW: wParam 0 stops the window from repainting, and 1 lets it repaint again.
 /// </summary>
 const int WmSetRedraw = 11;
 const int WmUser = 1024; // WM_USER
 /// <summary>
 /// EM_GETEVENTMASK (WM_USER + 59) returns the rich edit control's current notification mask.
 /// </summary>
 const int EmGetEventMask = 1024 + 59;
 /// <summary>
 /// EM_SETEVENTMASK (WM_USER + 69) installs the mask passed in lParam; ColorizeText uses it to put
 /// back the mask it read at the start.
 /// </summary>
 const int EmSetEventMask = 1024 + 69;
 /// <summary>
 /// Raw Win32 SendMessage, needed because these redraw and event-mask messages have no managed
 /// wrapper on RichTextBox.
 /// </summary>
 [DllImport("User32.dll", EntryPoint = "SendMessage")]
 static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

 /// <summary>
 /// Starts as SQL, so a box whose Language is never set is colored with the SQL keyword table.
 /// </summary>
 WrapMode language = WrapMode.SQL;
 public WrapMode Language { get { return language; } set { language = value; } }

 /// <summary>
 /// Read as a case-insensitive regular expression, not literal text; null or empty turns the gold
 /// highlighting off.
 /// </summary>
 private string highlightPattern;
 public string HighlightPattern { get { return highlightPattern; } set { highlightPattern = value; } }

 /// <summary>
 /// Repaints all coloring from scratch on the snapshot taken below. Steps run in a fixed order
 /// (black reset, keywords, strings, comments, highlight) because each step overwrites the colors
 /// of the ones before it. The whole pass is inside a try whose bare catch discards any exception,
 /// and the finally always restores the event mask and redraw.
 /// </summary>
 void ColorizeText()
 {
  // Text is read once; every match index below refers to this snapshot.
  string allText = Text;
  IntPtr ptrSaveSel = IntPtr.Zero;
  try
  {
   // Turns repainting off so the many selection moves below do not each redraw the control.
   int wParam = (int)SendMessage(Handle, WmSetRedraw, 0, IntPtr.Zero);
   // The returned mask is kept in ptrSaveSel, and the finally block sends it back with
   // EM_SETEVENTMASK.
   ptrSaveSel = SendMessage(Handle, EmGetEventMask, 0, IntPtr.Zero);
   // Saved so the caret and selection end up where the user left them, since every coloring step
   // moves the selection.
   int savedStart = SelectionStart;
   int savedLength = SelectionLength;
   // Selecting everything and setting black clears colors from the previous pass, such as a
   // keyword color left on text that no longer matches.
   SelectionStart = 0;
   SelectionLength = allText.Length;
   SelectionColor = Color.Black;
   string[] kywrds;
   Regex commentTest;
   // Picks the keyword table and comment regex; only VB uses a different comment regex.
   switch (Language)
   {
    case WrapMode.Cs: kywrds = csKeywords; commentTest = commentRegex; break;
    case WrapMode.VB: kywrds = visualBasicKeywords; commentTest = vbCommentRegex; break;
    case WrapMode.LUA: kywrds = luaKeywords; commentTest = commentRegex; break;
    case WrapMode.Html: kywrds = htmlKeywords; commentTest = commentRegex; break;
    case WrapMode.SQL: kywrds = sqlKeywords; commentTest = commentRegex; break;
    // Any Language value not listed falls back to the same table and regex as WrapMode.Cs.
    default: kywrds = csKeywords; commentTest = commentRegex; break;
   }
   // A new case-insensitive Regex is built for every keyword on every pass, because each pattern
   // wraps one keyword.
   foreach (string kw in kywrds)
   {
    // The pattern is the keyword placed between two pieces returned by StringLookup.bhtt, using
    // the same numeric argument for both.
    Regex keyw = new Regex(StringLookup.bhtt("\uc6c3\uaac0\uc273", 62551) + kw + StringLookup.bhtt("\uc6c3\ucef3", 62551), RegexOptions.IgnoreCase);
    for (Match m = keyw.Match(allText); m.Success; m = m.NextMatch())
     ApplyColor(Color.Blue, m.Index, kw.Length);
   }
   // Walks string runs left to right. startindex always moves past the end of the previous run, so
   // a closing quote is never taken as the start of a new string.
   for (int startindex = 0; ; )
   {
    Match m = stringRegex.Match(allText, startindex);
    if (!m.Success) break;
    // Searching from m.Index + 1 skips the opening character itself. The run ends at the first
    // double quote, carriage return, line feed or NUL after it, so an unclosed string stops at the
    // end of its line.
    startindex = allText.IndexOfAny(new char[] { '"', '\r', '\n', '\0' }, m.Index + 1);
    // With no terminator left, the run extends to the last character of the text.
    if (startindex < 0)
     startindex = allText.Length - 1;
    // The length includes the terminator itself. For example, a match at 4 with the closing quote
    // at 9 gives 9 + 1 - 4 = 6 characters, indices 4 through 9.
    ApplyColor(Color.DarkRed, m.Index, (startindex + 1 - m.Index));
    // The next search begins just after the terminator; after a run that reached the end of the
    // text, it begins at the text's length.
    startindex = startindex + 1;
   }
   // Comments are painted after keywords and strings, so keywords and quotes inside a comment end
   // up green.
   foreach (Match m in commentTest.Matches(allText))
    ApplyColor(Color.Green, m.Index, m.Length);
   // The user pattern goes last, so its gold background sits on top of all syntax colors.
   if (!string.IsNullOrEmpty(HighlightPattern))
   {
    // Recompiled on every pass from the current HighlightPattern. An invalid pattern throws here,
    // and the bare catch discards the exception.
    Regex f2 = new Regex(HighlightPattern, RegexOptions.IgnoreCase);
    foreach (Match m in f2.Matches(allText))
    {
     // Sets the text black on a gold background, replacing any syntax color on the matched
     // characters.
     HighlightRange(Color.Black, Color.Gold, m.Index, m.Length);
    }
   }
   // Puts back the selection saved before the pass, undoing the selection moves made by the
   // coloring steps.
   SelectionStart = savedStart;
   SelectionLength = savedLength;
  }
  catch { }
  finally
  {
   // Restores the event mask read at the start; this runs even when the try block threw.
   SendMessage(Handle, EmSetEventMask, 0, ptrSaveSel); // BACK
   SendMessage(Handle, WmSetRedraw, 1, IntPtr.Zero); // resume redraw
   // Invalidate forces one full repaint, because changes made while redraw was off were never
   // painted.
   Invalidate();
  }
 }

 /// <summary>
 /// Colors a range by selecting it first. It leaves the selection on that range, so callers must
 /// restore the selection themselves; ColorizeText does this at the end of its pass.
 /// </summary>
 public void ApplyColor(Color c,int start,int len, bool setBold = false)
 {
  this.SelectionStart = start;
  (this).SelectionLength = (len);
  (SelectionColor) = (c);
  // Bold is applied only on request, using the cached boldFont from OnFontChanged.
  if (setBold)
   (SelectionFont) = boldFont;
 }

 /// <summary>
 /// Like ApplyColor but also sets the background color. It likewise leaves the range selected.
 /// </summary>
 public void HighlightRange(Color fore,Color back, int start, int len)
 {
  this.SelectionStart = start;
  this.SelectionLength = len;
  this.SelectionColor = fore;
  this.SelectionBackColor = back;
 }

 /// <summary>
 /// VB keyword table, built once as static readonly data. Each entry is whatever StringLookup.bhtt
 /// returns for its numeric argument.
 /// </summary>
 static readonly string[] visualBasicKeywords = { StringLookup.bhtt("", 62027), StringLookup.bhtt("", 61002), StringLookup.bhtt("", 59463), StringLookup.bhtt("", 58811), StringLookup.bhtt("", 58834), StringLookup.bhtt("", 60242), StringLookup.bhtt("", 62360), StringLookup.bhtt("", 61812), StringLookup.bhtt("", 58344), StringLookup.bhtt("", 61916), StringLookup.bhtt("", 60558), StringLookup.bhtt("", 62085), StringLookup.bhtt("", 58379), StringLookup.bhtt("", 62244), StringLookup.bhtt("", 59194), StringLookup.bhtt("", 61664), StringLookup.bhtt("", 63647), StringLookup.bhtt("", 58422), StringLookup.bhtt("", 59522), StringLookup.bhtt("", 59431), StringLookup.bhtt("", 60920), StringLookup.bhtt("", 62721), StringLookup.bhtt("", 59541), StringLookup.bhtt("", 59935), StringLookup.bhtt("", 62111), StringLookup.bhtt("", 62731), StringLookup.bhtt("", 57794), StringLookup.bhtt("", 62726), StringLookup.bhtt("", 57748), StringLookup.bhtt("", 58767), StringLookup.bhtt("", 60768), StringLookup.bhtt("", 59588), StringLookup.bhtt("", 59566), StringLookup.bhtt("", 59924), StringLookup.bhtt("", 57863), StringLookup.bhtt("", 61939), StringLookup.bhtt("", 58201), StringLookup.bhtt("", 58821), StringLookup.bhtt("", 57450), StringLookup.bhtt("", 61689), StringLookup.bhtt("", 62019), StringLookup.bhtt("", 58742), StringLookup.bhtt("", 59155), StringLookup.bhtt("", 58688), StringLookup.bhtt("", 62545), StringLookup.bhtt("", 59969), StringLookup.bhtt("", 57682), StringLookup.bhtt("", 60941), StringLookup.bhtt("", 61718), StringLookup.bhtt("", 60597), StringLookup.bhtt("", 59672), StringLookup.bhtt("", 63679), StringLookup.bhtt("", 59273), StringLookup.bhtt("", 59433), StringLookup.bhtt("", 60103), StringLookup.bhtt("", 61319), StringLookup.bhtt("", 63062), StringLookup.bhtt("", 61417), StringLookup.bhtt("", 57912), StringLookup.bhtt("", 58916), StringLookup.bhtt("", 59331), StringLookup.bhtt("", 59304), StringLookup.bhtt("", 60674), StringLookup.bhtt("", 57783), StringLookup.bhtt("", 60516), StringLookup.bhtt("", 61030), StringLookup.bhtt("", 62052), StringLookup.bhtt("", 62431), StringLookup.bhtt("", 59212), StringLookup.bhtt("", 61013), StringLookup.bhtt("", 60774), StringLookup.bhtt("", 63079), StringLookup.bhtt("", 58846), StringLookup.bhtt("", 62071), StringLookup.bhtt("", 58389), StringLookup.bhtt("", 57661), StringLookup.bhtt("", 57420), StringLookup.bhtt("", 61722), StringLookup.bhtt("", 57589), StringLookup.bhtt("", 60787), StringLookup.bhtt("", 60424), StringLookup.bhtt("", 61134), StringLookup.bhtt("", 61241), StringLookup.bhtt("", 58516), StringLookup.bhtt("", 58704), StringLookup.bhtt("", 62797), StringLookup.bhtt("", 61696), StringLookup.bhtt("", 58428), StringLookup.bhtt("", 59289), StringLookup.bhtt("", 62612), StringLookup.bhtt("", 61851), StringLookup.bhtt("", 61684), StringLookup.bhtt("", 57736), StringLookup.bhtt("", 60469), StringLookup.bhtt("", 58781), StringLookup.bhtt("", 59273), StringLookup.bhtt("", 61648), StringLookup.bhtt("", 58549), StringLookup.bhtt("", 57964), StringLookup.bhtt("", 61930), StringLookup.bhtt("", 59120), StringLookup.bhtt("", 60530), StringLookup.bhtt("", 63167), StringLookup.bhtt("", 57843), StringLookup.bhtt("", 63075), StringLookup.bhtt("", 62050), StringLookup.bhtt("", 62609), StringLookup.bhtt("", 61705), StringLookup.bhtt("", 62878), StringLookup.bhtt("", 57576), StringLookup.bhtt("", 57430), StringLookup.bhtt("", 60246), StringLookup.bhtt("", 57651), StringLookup.bhtt("", 60762), StringLookup.bhtt("", 62722), StringLookup.bhtt("", 59563), StringLookup.bhtt("", 62289), StringLookup.bhtt("", 61903), StringLookup.bhtt("", 60583), StringLookup.bhtt("", 58964), StringLookup.bhtt("", 59143), StringLookup.bhtt("", 59274), StringLookup.bhtt("", 60297), StringLookup.bhtt("", 63005), StringLookup.bhtt("", 58524), StringLookup.bhtt("", 57889), StringLookup.bhtt("", 57381), StringLookup.bhtt("", 58736), StringLookup.bhtt("", 63597), StringLookup.bhtt("", 61306), StringLookup.bhtt("", 61483), StringLookup.bhtt("", 59244), StringLookup.bhtt("", 61077), StringLookup.bhtt("", 60770), StringLookup.bhtt("", 58241), StringLookup.bhtt("", 60890), StringLookup.bhtt("", 62468), StringLookup.bhtt("", 58176), StringLookup.bhtt("", 57814), StringLookup.bhtt("", 63694), StringLookup.bhtt("", 62166), StringLookup.bhtt("", 60883), StringLookup.bhtt("", 58843) };
 /// <summary>
 /// Lua keyword table, selected when Language is WrapMode.LUA.
 /// </summary>
 static readonly string[] luaKeywords = { StringLookup.bhtt("", 61076), StringLookup.bhtt("", 61099), StringLookup.bhtt("", 60212), StringLookup.bhtt("", 58654), StringLookup.bhtt("", 62298), StringLookup.bhtt("", 60047), StringLookup.bhtt("", 59846), StringLookup.bhtt("", 59352), StringLookup.bhtt("", 60144), StringLookup.bhtt("", 60038), StringLookup.bhtt("", 58801), StringLookup.bhtt("", 63361), StringLookup.bhtt("", 63722), StringLookup.bhtt("", 58340), StringLookup.bhtt("", 61358), StringLookup.bhtt("", 63559), StringLookup.bhtt("", 60279), StringLookup.bhtt("", 60881), StringLookup.bhtt("", 59774), StringLookup.bhtt("", 62657), StringLookup.bhtt("", 61900), StringLookup.bhtt("", 61616), StringLookup.bhtt("", 58288), StringLookup.bhtt("", 59416), StringLookup.bhtt("", 63274), StringLookup.bhtt("", 61541), StringLookup.bhtt("", 57346), StringLookup.bhtt("", 58665), StringLookup.bhtt("", 61527), StringLookup.bhtt("", 63568), StringLookup.bhtt("", 58618), StringLookup.bhtt("", 60322), StringLookup.bhtt("", 61099), StringLookup.bhtt("", 58667), StringLookup.bhtt("", 62037), StringLookup.bhtt("", 60308), StringLookup.bhtt("", 61137), StringLookup.bhtt("", 61392), StringLookup.bhtt("", 60124), StringLookup.bhtt("", 63356), StringLookup.bhtt("", 59077), StringLookup.bhtt("", 62079), StringLookup.bhtt("", 58053), StringLookup.bhtt("", 62491), StringLookup.bhtt("", 59122), StringLookup.bhtt("", 59847), StringLookup.bhtt("", 61335), StringLookup.bhtt("", 58242), StringLookup.bhtt("", 63724), StringLookup.bhtt("", 63354), StringLookup.bhtt("", 59082), StringLookup.bhtt("", 57590), StringLookup.bhtt("", 61273), StringLookup.bhtt("", 60910), StringLookup.bhtt("", 57396), StringLookup.bhtt("", 63327), StringLookup.bhtt("", 60788), StringLookup.bhtt("", 59648), StringLookup.bhtt("", 60279), StringLookup.bhtt("", 59333), StringLookup.bhtt("", 62058), StringLookup.bhtt("", 60519), StringLookup.bhtt("", 62114), StringLookup.bhtt("", 61423), StringLookup.bhtt("", 58760), StringLookup.bhtt("", 58771), StringLookup.bhtt("", 60073), StringLookup.bhtt("", 57396) };
 /// <summary>
 /// Keyword table for WrapMode.Cs, also used by the default branch for any unlisted Language value.
 /// </summary>
 static readonly string[] csKeywords = { StringLookup.bhtt("", 61076), StringLookup.bhtt("", 62421), StringLookup.bhtt("", 58671), StringLookup.bhtt("", 62719), StringLookup.bhtt("", 60212), StringLookup.bhtt("", 58654), StringLookup.bhtt("", 62298), StringLookup.bhtt("", 60047), StringLookup.bhtt("", 59846), StringLookup.bhtt("", 57775), StringLookup.bhtt("", 59352), StringLookup.bhtt("", 60144), StringLookup.bhtt("", 60038), StringLookup.bhtt("", 63245), StringLookup.bhtt("", 63361), StringLookup.bhtt("", 59601), StringLookup.bhtt("", 58340), StringLookup.bhtt("", 61358), StringLookup.bhtt("", 63559), StringLookup.bhtt("", 60279), StringLookup.bhtt("", 59440), StringLookup.bhtt("", 58091), StringLookup.bhtt("", 59887), StringLookup.bhtt("", 62657), StringLookup.bhtt("", 61616), StringLookup.bhtt("", 57464), StringLookup.bhtt("", 58288), StringLookup.bhtt("", 59416), StringLookup.bhtt("", 61585), StringLookup.bhtt("", 61541), StringLookup.bhtt("", 57346), StringLookup.bhtt("", 57967), StringLookup.bhtt("", 63568), StringLookup.bhtt("", 60322), StringLookup.bhtt("", 61099), StringLookup.bhtt("", 63045), StringLookup.bhtt("", 61644), StringLookup.bhtt("", 61351), StringLookup.bhtt("", 58667), StringLookup.bhtt("", 61113), StringLookup.bhtt("", 60308), StringLookup.bhtt("", 61137), StringLookup.bhtt("", 63291), StringLookup.bhtt("", 58760), StringLookup.bhtt("", 57653), StringLookup.bhtt("", 59722), StringLookup.bhtt("", 62156), StringLookup.bhtt("", 60124), StringLookup.bhtt("", 63356), StringLookup.bhtt("", 59077), StringLookup.bhtt("", 61388), StringLookup.bhtt("", 59128), StringLookup.bhtt("", 62079), StringLookup.bhtt("", 63166), StringLookup.bhtt("", 61416), StringLookup.bhtt("", 58053), StringLookup.bhtt("", 61281), StringLookup.bhtt("", 58370), StringLookup.bhtt("", 62491), StringLookup.bhtt("", 59235), StringLookup.bhtt("", 63445), StringLookup.bhtt("", 59847), StringLookup.bhtt("", 58242), StringLookup.bhtt("", 63724), StringLookup.bhtt("", 57590), StringLookup.bhtt("", 61273), StringLookup.bhtt("", 60910), StringLookup.bhtt("", 59158), StringLookup.bhtt("", 62965), StringLookup.bhtt("", 63615), StringLookup.bhtt("", 63381), StringLookup.bhtt("", 61792), StringLookup.bhtt("", 58275), StringLookup.bhtt("", 59741), StringLookup.bhtt("", 63327), StringLookup.bhtt("", 60788), StringLookup.bhtt("", 57590), StringLookup.bhtt("", 62657), StringLookup.bhtt("", 59344) };
 /// <summary>
 /// Keyword table selected when Language is WrapMode.Html.
 /// </summary>
 static readonly string[] htmlKeywords = { StringLookup.bhtt("", 59627), StringLookup.bhtt("", 57569), StringLookup.bhtt("", 58273), StringLookup.bhtt("", 60907), StringLookup.bhtt("", 63388), StringLookup.bhtt("", 57466), StringLookup.bhtt("", 61261), StringLookup.bhtt("", 63672), StringLookup.bhtt("", 58550), StringLookup.bhtt("", 59588), StringLookup.bhtt("", 61554), StringLookup.bhtt("", 63497), StringLookup.bhtt("", 57786), StringLookup.bhtt("", 60765), StringLookup.bhtt("", 62989), StringLookup.bhtt("", 60693), StringLookup.bhtt("", 60702), StringLookup.bhtt("", 58307), StringLookup.bhtt("", 58354), StringLookup.bhtt("", 60894), StringLookup.bhtt("", 58030), StringLookup.bhtt("", 59541), StringLookup.bhtt("", 62116), StringLookup.bhtt("", 61680), StringLookup.bhtt("", 57684), StringLookup.bhtt("", 63564), StringLookup.bhtt("", 59344), StringLookup.bhtt("", 61344), StringLookup.bhtt("", 58311), StringLookup.bhtt("", 63582), StringLookup.bhtt("", 63286), StringLookup.bhtt("", 58139), StringLookup.bhtt("", 59255), StringLookup.bhtt("", 60088), StringLookup.bhtt("", 59533), StringLookup.bhtt("", 62888), StringLookup.bhtt("", 60779), StringLookup.bhtt("", 61076), StringLookup.bhtt("", 58619), StringLookup.bhtt("", 58119), StringLookup.bhtt("", 57651), StringLookup.bhtt("", 57938), StringLookup.bhtt("", 61267), StringLookup.bhtt("", 62719), StringLookup.bhtt("", 60212), StringLookup.bhtt("", 62298), StringLookup.bhtt("", 60047), StringLookup.bhtt("", 59846), StringLookup.bhtt("", 59352), StringLookup.bhtt("", 60144), StringLookup.bhtt("", 63688), StringLookup.bhtt("", 60038), StringLookup.bhtt("", 63361), StringLookup.bhtt("", 59601), StringLookup.bhtt("", 63722), StringLookup.bhtt("", 58340), StringLookup.bhtt("", 61358), StringLookup.bhtt("", 63602), StringLookup.bhtt("", 60326), StringLookup.bhtt("", 63559), StringLookup.bhtt("", 60279), StringLookup.bhtt("", 59440), StringLookup.bhtt("", 63675), StringLookup.bhtt("", 58091), StringLookup.bhtt("", 59887), StringLookup.bhtt("", 62657), StringLookup.bhtt("", 61616), StringLookup.bhtt("", 58288), StringLookup.bhtt("", 59416), StringLookup.bhtt("", 63324), StringLookup.bhtt("", 61255), StringLookup.bhtt("", 62114), StringLookup.bhtt("", 61541), StringLookup.bhtt("", 57346), StringLookup.bhtt("", 63568), StringLookup.bhtt("", 59789), StringLookup.bhtt("", 61532), StringLookup.bhtt("", 60322), StringLookup.bhtt("", 61099), StringLookup.bhtt("", 59616), StringLookup.bhtt("", 61024), StringLookup.bhtt("", 58667), StringLookup.bhtt("", 62889), StringLookup.bhtt("", 61113), StringLookup.bhtt("", 60308), StringLookup.bhtt("", 63612), StringLookup.bhtt("", 58760), StringLookup.bhtt("", 60124), StringLookup.bhtt("", 62269), StringLookup.bhtt("", 63356), StringLookup.bhtt("", 59077), StringLookup.bhtt("", 59128), StringLookup.bhtt("", 58015), StringLookup.bhtt("", 59927), StringLookup.bhtt("", 62079), StringLookup.bhtt("", 62361), StringLookup.bhtt("", 61416), StringLookup.bhtt("", 58053), StringLookup.bhtt("", 60667), StringLookup.bhtt("", 61281), StringLookup.bhtt("", 62491), StringLookup.bhtt("", 62228), StringLookup.bhtt("", 63445), StringLookup.bhtt("", 59847), StringLookup.bhtt("", 57394), StringLookup.bhtt("", 58242), StringLookup.bhtt("", 63724), StringLookup.bhtt("", 57590), StringLookup.bhtt("", 61273), StringLookup.bhtt("", 59046), StringLookup.bhtt("", 59352), StringLookup.bhtt("", 59652), StringLookup.bhtt("", 58707), StringLookup.bhtt("", 58533), StringLookup.bhtt("", 60710), StringLookup.bhtt("", 58275), StringLookup.bhtt("", 60222), StringLookup.bhtt("", 59741), StringLookup.bhtt("", 63327), StringLookup.bhtt("", 57572), StringLookup.bhtt("", 60679), StringLookup.bhtt("", 60788), StringLookup.bhtt("", 61675) };

 /// <summary>
 /// SQL keyword table, the default because language starts as WrapMode.SQL; it has two entries.
 /// </summary>
 static readonly string[] sqlKeywords = { StringLookup.bhtt("\ueec8\u87fc", 57590), StringLookup.bhtt("\ueec1\u87f2", 62657) };
}
