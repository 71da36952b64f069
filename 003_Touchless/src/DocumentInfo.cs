/*
 * Wraps a metadata dictionary and exposes its entries as typed properties. Text getters return ""
 * when the entry is missing or is not a PdfString, and setters store null as "". The date
 * properties parse and format through TextHelpers, while the ...Text variants return the stored
 * string after NormalizeTimeSpan. The dictionary is held by reference, not copied, so
 * GetDictionary returns the same instance and edits made through the properties are visible to
 * whoever else holds it.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class DocumentInfo
{
    /// <summary>
    /// The only state. Every property reads and writes this dictionary directly. A null passed to
    /// the second constructor makes every member throw NullReferenceException.
    /// </summary>
    private readonly PdfDictionary2 info;

    public string Title
    {
        get
        {
            // The `as` cast makes an entry of another type read as "" instead of throwing.
            var entry = info["/Title"] as PdfString;
            if (entry != null)
            {
                return entry.GetText();
            }
            return "";
        }
        set
        {
            string text = "";
            if (value != null)
            {
                text = value;
            }
            info.Set("/Title", new PdfString(text, false));
        }
    }
    public string Author
    {
        get
        {
            var entry = info["/Author"] as PdfString;
            if (entry != null)
            {
                return entry.GetText();
            }
            return "";
        }
        set
        {
            string text = "";
            if (value != null)
            {
                text = value;
            }
            info.Set("/Author", new PdfString(text, false));
        }
    }
    public string Subject
    {
        get
        {
            var entry = info["/Subject"] as PdfString;
            if (entry != null)
            {
                return entry.GetText();
            }
            return "";
        }
        set
        {
            string text = "";
            if (value != null)
            {
                text = value;
            }
            info.Set("/Subject", new PdfString(text, false));
        }
    }
    public string Keywords
    {
        get
        {
            var entry = info["/Keywords"] as PdfString;
            if (entry != null)
            {
                return entry.GetText();
            }
            return "";
        }
        set
        {
            string text = "";
            if (value != null)
            {
                text = value;
            }
            info.Set("/Keywords", new PdfString(text, false));
        }
    }
    public string Creator
    {
        get
        {
            var entry = info["/Creator"] as PdfString;
            if (entry != null)
            {
                return entry.GetText();
            }
            return "";
        }
        set
        {
            string text = "";
            if (value != null)
            {
                text = value;
            }
            info.Set("/Creator", new PdfString(text, false));
        }
    }
    public string Producer
    {
        get
        {
            var entry = info["/Producer"] as PdfString;
            if (entry != null)
            {
                return entry.GetText();
            }
            return "";
        }
        set
        {
            string text = "";
            if (value != null)
            {
                text = value;
            }
            info.Set("/Producer", new PdfString(text, false));
        }
    }
    public DateTime CreationDate
    {
        get
        {
            var entry = info["/CreationDate"] as PdfString;
            if (entry != null)
            {
                // Only reached when the entry exists. A missing entry gives DateTime.MinValue,
                // which callers can use as the "not set" marker.
                return TextHelpers.TryParseDate(entry.GetText());
            }
            return DateTime.MinValue;
        }
        set
        {
            string s = TextHelpers.FormatTimestamp(value);
            // Dates are built from the ASCII bytes of the formatted timestamp, unlike the text
            // properties, which pass the string itself.
            info.Set("/CreationDate", new PdfString(Encoding.ASCII.GetBytes(s), false));
        }
    }
    /// <summary>
    /// Read-only view of the raw stored date. It returns string.Empty rather than MinValue when the
    /// entry is absent.
    /// </summary>
    public string CreationDateText
    {
        get
        {
            var entry = info["/CreationDate"] as PdfString;
            if (entry != null)
            {
                return TextHelpers.NormalizeTimeSpan(entry.GetText());
            }
            return string.Empty;
        }
    }
    public DateTime ModificationDate
    {
        get
        {
            var entry = info["/ModDate"] as PdfString;
            if (entry != null)
            {
                return TextHelpers.TryParseDate(entry.GetText());
            }
            return DateTime.MinValue;
        }
        set
        {
            string s = TextHelpers.FormatTimestamp(value);
            info.Set("/ModDate", new PdfString(Encoding.ASCII.GetBytes(s), false));
        }
    }
    public string ModificationDateText
    {
        get
        {
            var entry = info["/ModDate"] as PdfString;
            if (entry != null)
            {
                return TextHelpers.NormalizeTimeSpan(entry.GetText());
            }
            return string.Empty;
        }
    }
    public Dictionary<string, string> CustomProperties
    {
        get
        {
            var dictionary = new Dictionary<string, string>();
            string[] array = info.GetKeys();
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                string text = array2[i];
                // Skips /CreationDate, /ModDate and the keys ending in C or Q, including the two
                // written by SetIdentifier. /Title, /Author and the other standard text keys are
                // still listed.
                if (text != "/CreationDate" && text != "/CreatorC" && text != "/CreatorQ" && text != "/ProducerC" && text != "/ProducerQ" && text != "/ModDate" && text != "/ModDateC" && text != "/ModDateQ")
                {
                    var entry = info[text] as PdfString;
                    // Entries that are not strings are still listed, but with the value "".
                    dictionary.Add(text, entry?.GetText() ?? "");
                }
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Starts from an empty dictionary, so every getter returns its default until set.
    /// </summary>
    internal DocumentInfo() => info = new PdfDictionary2();

    internal DocumentInfo(PdfDictionary2 aMetadataDict) => info = aMetadataDict;

    internal PdfDictionary2 GetDictionary() => info;
    /// <summary>
    /// Writes the same text under /CreatorQ and /ProducerQ. CustomProperties excludes both keys, so
    /// they never show up there.
    /// </summary>
    internal void SetIdentifier(string aCreator)
    {
        info.Set("/CreatorQ", new PdfString(aCreator, false));
        info.Set("/ProducerQ", new PdfString(aCreator, false));
    }
}
