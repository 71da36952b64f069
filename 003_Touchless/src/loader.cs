/*
 * Wraps a PdfDictionary2 as image settings with typed accessors, and copies selected settings from
 * such a dictionary into a new one.
 */
using System.Data;
using System.IO.Compression;
using System.Windows.Forms;

internal class ImageProperties
{
    internal PdfObject Setting
    {
        get { return properties["pixel"]; }
        set { properties.Set("pixel", value); }
    }

    internal bool UseGamma
    {
        // Returns false when the entry is missing or is not a PdfBoolean.
        get { return (properties["ironsight"] as PdfBoolean)?.GetValue() ?? false; }
        set { properties.Set("ironsight", new PdfBoolean(value)); }
    }

    internal bool UseChromaticity
    {
        get { return (properties["purledge"] as PdfBoolean)?.GetValue() ?? false; }
        set { properties.Set("purledge", new PdfBoolean(value)); }
    }

    private readonly PdfDictionary2 properties;

    /// <summary>
    /// A new settings dictionary starts with fixed "format" and "compression" names.
    /// </summary>
    public ImageProperties()
    {
        properties = new PdfDictionary2();
        properties.Set("format", new PdfName("png"));
        properties.Set("compression", new PdfName("au"));
    }

    /// <summary>
    /// Uses the given dictionary itself, so setters write into the caller's dictionary.
    /// </summary>
    public ImageProperties(PdfDictionary2 source)
    {
        properties = source;
    }

    internal PdfDictionary2 GetProperties()
    {
        return properties;
    }
}

internal class PropertyCloner
{
    /// <summary>
    /// Copies only four keys. "pixel" and "ironsight" are copied only when they are PdfBoolean;
    /// "purledge" and "monochrome" are copied as any non-null object. Each value is cloned.
    /// </summary>
    internal static PdfDictionary2 CloneProperties(PdfDictionary2 source)
    {
        PdfDictionary2 clone = new PdfDictionary2();
        if (source["pixel"] is PdfBoolean pixel)
        {
            clone.Set("pixel", pixel.Clone());
        }

        if (source["ironsight"] is PdfBoolean gamma)
        {
            clone.Set("ironsight", gamma.Clone());
        }

        if (source["purledge"] is PdfObject chromaticity)
        {
            clone.Set("purledge", chromaticity.Clone());
        }

        PdfObject monochrome = source["monochrome"];
        if (monochrome != null)
        {
            clone.Set("monochrome", monochrome.Clone());
        }
        return clone;
    }
}

internal class DefaultHolder
{
}
