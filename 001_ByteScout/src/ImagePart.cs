/// <summary>
/// Holds a System.Drawing.Image and writes an element that refers to an image by an id the caller
/// passes in. Loading needs an attribute that names a relationship of the package's current
/// drawing. Its target is resolved relative to the drawing's part name, that part's stream is
/// opened, and the stream is decoded as a Bitmap. Without the attribute, Image stays null.
/// </summary>
class ImagePart
{
    private System.Drawing.Image image;
    public ImagePart()
    {
        image = null;
    }

    public ImagePart(System.Xml.XmlReader a, OpenXmlPackage b)
    {
        System.String path = a.GetAttribute(ResourceStrings.DecodeString("", 62185));
        if (path != null)
        {
            Relationship c = b.CurrentDrawing.Relationships[path];
            System.String d = ColorUtility.ResolveRelativePath(b.CurrentDrawing.PartName, c.Target);
            // The stream is handed to Bitmap and left open here, since a GDI+ Bitmap built from a
            // stream needs that stream for its whole lifetime.
            System.IO.Stream e = b.GetPartStream(d);
            Image = new System.Drawing.Bitmap(e);
        }
    }

    public System.Drawing.Image Image
    {
        get
        {
            return image;
        }
        set
        {
            image = value;
        }
    }

    public void WriteImage(System.String a, System.Xml.XmlWriter b)
    {
        b.WriteStartElement(ResourceStrings.DecodeString("", 62887));
        // This call declares the prefix that the next call uses: the string passed here as the
        // local name is passed there as the prefix. The order of the two calls therefore matters.
        b.WriteAttributeString(ResourceStrings.DecodeString("", 57454), ResourceStrings.DecodeString("", 60220), null, ResourceStrings.DecodeString("", 59047));
        b.WriteAttributeString(ResourceStrings.DecodeString("", 60220), ResourceStrings.DecodeString("", 58637), null, a);
        b.WriteAttributeString(ResourceStrings.DecodeString("", 62676), ResourceStrings.DecodeString("", 59370));
        b.WriteEndElement();
    }
}
