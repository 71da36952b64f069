/// <summary>
/// Raised by a PdfCanvas when content that needs a page setting is added.
/// </summary>
internal delegate void ChangeHandler(object sender, ChangeArgs e);
