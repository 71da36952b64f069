internal static partial class MimeTypes {
    /// <summary>
    /// Standard MIME type for arbitrary binary data.
    /// </summary>
    private const string DefaultMimeType = "application/octet-stream";
    private static string currentText;
    private static readonly System.Collections.Generic.Dictionary<string, string> mimeTypesByExtension;
    internal static string CurrentText {
        get {
            return currentText;
        }
        set {
            // Assigning null stores the StringLookup.Get result in its place.
            currentText = value ?? StringLookup.Get("", 57592);
        }
    }
}
