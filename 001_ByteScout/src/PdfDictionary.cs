/*
 * Parses the text of a PDF dictionary into a hashtable of string keys and raw string values, then
 * reads common entries through lazily cached typed properties. The constructor runs a
 * character-level state machine, Parse, that splits the text into key/value pairs while tracking
 * nesting of dictionaries, arrays, literal strings and hex strings, and stores each pair through
 * AddEntry. Most properties check a full key first and then a short key such as /DP, /BPC or /CS,
 * and remember their result in a private field. Add clears every cached field, so properties stay
 * consistent with entries added later. DecodeParms uses ReadDictionaryToken to split an array
 * value into separate dictionaries.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

internal class PdfDictionary : Hashtable
{
    /// <summary>
    /// Integer caches use -1 to mean not yet computed; the boolean properties keep 0 or 1 in an int
    /// so that -1 can still mean unknown.
    /// </summary>
    int firstOffset = -1;
    int predictor = -1;
    int bitsPerComponent = -1;
    int colors = -1;
    int previous = -1;
    int transparencyGroup = -1;
    int form = -1;
    int image = -1;
    int embeddedFile = -1;
    int catalog = -1;
    int filespec = -1;
    /// <summary>
    /// These string caches use null to mean not computed, so a key that is absent is looked up
    /// again on every read.
    /// </summary>
    string name, alternate, colorSpace;
    PdfDictionary[] decodeParms = null;
    int earlyChange = -1;

    /// <summary>
    /// The setter writes to the base hashtable directly and does not go through Add, so cached
    /// property values are not cleared when an entry is replaced this way.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    new public string this[string s]
    {
        get
        {
            return (string)base[s];
        }
        set
        {
            base[s] = value;
        }
    }

    public bool IsEncrypted
    {
        get 
        {
            // An /Encrypt value equal to the literal text "null" counts as not encrypted.
            if (this["/Encrypt"] != null && this["/Encrypt"] != "null")
                return true;
            return false;
        }
    }

    public int FirstOffset
    {
        get
        {
            if (firstOffset != -1)
                return firstOffset;
            // /First is preferred over /F; when neither is present, -1 is returned and nothing is
            // cached.
            string s = (this["/First"] != null) ? this["/First"] : ((this["/F"] != null) ? this["/F"] : null);
            if (s == null)
                return -1;
            PdfUtil.TryParseInt(s, ref firstOffset);
            return firstOffset;
        }
    }

    public string Name
    {
        get
        {
            if (name != null)
                return name;
            return name = this["/Name"];
        }
    }

    public string Alternate
    {
        get
        {
            if (alternate != null)
                return alternate;

            // Falls back to /A when /Alternate is missing; if both are absent the cache stays
            // null.
            alternate =((this["/Alternate"] != null)?this["/Alternate"]:this["/A"]);
            return alternate;
        }
    }

    public PdfDictionary[] DecodeParms
    {
        get
        {
            if (decodeParms != null)
                return decodeParms;

            List<PdfDictionary> list = new List<PdfDictionary>();
            // An absent entry returns null and is not cached, so each later read repeats the
            // lookup.
            string s = (this["/DecodeParms"] != null) ? this["/DecodeParms"] : this["/DP"];
            if (s == null)
                return null;
            // For an array value, the brackets are stripped and ReadDictionaryToken is called in a
            // loop, each time taking one dictionary or null off the front. A null becomes an empty
            // dictionary, so each position in the array keeps its index. For example "[null
            // <</Predictor 12>>]" becomes an empty dictionary followed by one with /Predictor 12.
            if (PdfUtil.StartsWithChar(s, '['))
            {
                s = s.Substring(1, s.Length - 2).Trim();
                while (s.Length > 0)
                {
                    int n = 0;
                    string item = PdfDictionary.ReadDictionaryToken(s, out n);
                    list.Add(new PdfDictionary(item));
                    // n is the index of the last character consumed; once it reaches the end of
                    // the remaining text the loop stops instead of taking an out-of-range
                    // substring.
                    if (n > s.Length - 1) break;
                    s = s.Substring(n + 1);
                }
            }
            else
                list.Add(new PdfDictionary(s));

            return (decodeParms = list.ToArray());
        }
    }

    public int Predictor
    {
        get
        {
            if (predictor != -1)
                return predictor;
            string s = (this["/Predictor"] != null) ? this["/Predictor"] : this["/P"];
            if (s == null)
                return -1;
            PdfUtil.TryParseInt(s, ref predictor);
            return predictor;
        }
    }

    public int BitsPerComponent
    {
        get
        {
            if (bitsPerComponent != -1)
                return bitsPerComponent;
            // When neither /BitsPerComponent nor /BPC is present, 8 is returned and cached.
            string s = (this["/BitsPerComponent"] != null) ? this["/BitsPerComponent"] :  this["/BPC"];
            if (s == null)
                return (bitsPerComponent = 8);
            PdfUtil.TryParseInt(s, ref bitsPerComponent);
            return bitsPerComponent;
        }
    }

    public int Colors
    {
        get
        {
            if (colors != -1)
                return colors;
            string s = (this["/Colors"] != null) ? this["/Colors"]: this["/C"];
            if (s == null)
                return -1;
            PdfUtil.TryParseInt(s, ref colors);
            return colors;
        }
    }

    public string ColorSpace
    {
        get
        {
            if (colorSpace != null)
                return colorSpace;
            // The internal /MyAltColorSpace key takes priority over /ColorSpace and /CS; ToString
            // and DumpEntries leave that key out.
            string s = (this["/MyAltColorSpace"] != null) ? this["/MyAltColorSpace"] : ((this["/ColorSpace"] != null) ? this["/ColorSpace"] : this["/CS"]);
            return(colorSpace = s);
        }
    }

    public int Previous
    {
        get
        {
            if (previous != -1)
                return previous;
            string s = (this["/Prev"] != null) ? this["/Prev"] : this["/Previous"];
            if (s == null)
                return -1;
            PdfUtil.TryParseInt(s, ref previous);
            return previous;
        }
    }

    public bool IsTransparencyGroup
    {
        get
        {
            if (transparencyGroup != -1)
                return transparencyGroup == 1;
            // Both conditions must hold: /Type (or /T) equal to /Group and /Subtype (or /S) equal
            // to /Transparency.
            transparencyGroup = (HasType("/Group") && HasSubtype("/Transparency")) ? 1 : 0;
            return transparencyGroup == 1;
        }
    }

    public bool IsForm
    {
        get
        {
            if (form != -1)
                return form == 1;
            form = (HasSubtype("/Form")) ? 1 : 0;
            return form == 1;
        }
    }

    public bool IsImage
    {
        get
        {
            if (image != -1)
                return image == 1;
            image = (HasSubtype("/Image")) ? 1 : 0;
            return image == 1;
        }
    }

    public bool IsEmbeddedFile
    {
        get
        {
            if (embeddedFile != -1)
                return embeddedFile == 1;
            embeddedFile = (HasType("/EmbeddedFile")) ? 1 : 0;
            return embeddedFile == 1;
        }
    }

    public bool IsCatalog
    {
        get
        {
            if (catalog != -1)
                return catalog == 1;
            catalog = (HasType("/Catalog")) ? 1 : 0;
            return catalog == 1;
        }
    }

    public bool IsFilespec
    {
        get
        {
            if (filespec != -1)
                return filespec == 1;
            filespec = (HasType("/Filespec")) ? 1 : 0;
            return filespec == 1;
        }
    }

    public bool HasType(string type)
    {
        // This is an exact, case-sensitive comparison with the /Type value, falling back to /T.
        string s = (this["/Type"] != null) ? this["/Type"] : this["/T"];
        if (s == null)
            return false;
        if (s == type)
            return true;
        return false;
    }

    public bool HasSubtype(string subtype)
    {
        // Same exact comparison against /Subtype, falling back to /S.
        string s = (this["/Subtype"] != null) ? this["/Subtype"] : this["/S"];
        if (s == null)
            return false;
        if (s == subtype)
            return true;
        return false;
    }
    public bool EarlyChange
    {
        get
        {
            if (earlyChange != -1)
                return earlyChange == 1;
            // An absent /EarlyChange counts as true; a present value is true only if it parses to
            // exactly 1.
            string s = this["/EarlyChange"];
            if (s == null)
            {
                earlyChange = 1;
                return earlyChange == 1;
            }

            PdfUtil.TryParseInt(s, ref earlyChange);
            return earlyChange == 1;
        }
    }

	/// <summary>
	/// Parsing happens in the constructor, so every entry exists before any property is read.
	/// </summary>
	public PdfDictionary(string str)
    {
        Parse(str);
	}
    public void Touch() { }

    /// <summary>
    /// Idle means Parse is between entries or collecting a key; Reading means it is collecting that
    /// key's value.
    /// </summary>
    enum ParseState
    {
        Idle,
        Reading
    }
    public override string ToString()
    {
        // Rebuilds dictionary text; name values follow their key with no space, other values with
        // one space, so {"/Type":"/Page","/Count":"3"} gives "<</Type/Page/Count 3>>" in hashtable
        // enumeration order.
        StringBuilder str = new StringBuilder();
        str.Append("<<");
        foreach (DictionaryEntry item in this)
        {
            if ((string)item.Key == "/MyAltColorSpace")
                continue;
            if (PdfUtil.StartsWithChar((string)item.Value, '/'))
                str.Append((string)item.Key + (string)item.Value);
            else
                str.Append((string)item.Key + " " + (string)item.Value);
        }
        str.Append(">>");
        return str.ToString();
    }
    public string DumpEntries()
    {
        StringBuilder str = new StringBuilder();
        foreach (DictionaryEntry item in this)
        {
            if ((string)item.Key == "/MyAltColorSpace")
                continue;
            str.Append(item.Key + " : " + item.Value + "\r\n");
        }
        return str.ToString();
    }
    /// <summary>
    /// Every cached property is reset before the base add, so a value computed before this entry
    /// existed is not returned stale. The base Hashtable.Add throws on a duplicate key.
    /// </summary>
    public override void Add(object key, object value)
    {
        firstOffset = -1;
        name = null;
        alternate = null;
        decodeParms = null;
        predictor = -1;
        bitsPerComponent = -1;
        colors = -1;
        colorSpace = null;
        previous = -1;
        transparencyGroup = -1;
        form = -1;
        image = -1; 
        embeddedFile = -1;
        catalog = -1;
        filespec = -1;
        earlyChange = -1;
        base.Add(key, value);
    }
    void AddEntry(string key, string value)
    {
        // The first occurrence of a key wins and later duplicates are dropped; carriage returns
        // are removed, line feeds become spaces and the value is trimmed.
        if (!ContainsKey(key))
            Add(key, value.Replace("\r", "").Replace("\n", " ").ToString().Trim());
    }


    /// <summary>
    /// Reads one dictionary (or the word null) from the start of str and returns its text, setting
    /// z to the index of the last character consumed. depth stays -1 until the first '&lt;' is
    /// seen; the characters before it build up head so that a leading null can be detected. y
    /// counts open literal strings, and inside them escaped characters are rewritten as octal
    /// escapes.
    /// </summary>
    private static string ReadDictionaryToken(string str, out int z)
    {
        StringBuilder obj = new StringBuilder();
        int depth = -1;
        int x = -1, y = 0;
        bool open = false, close = false;
        char ch = ' ';
        string head = "";
        for (x = 0; x <= str.Length - 1; x++)
        {
            char prev = ch;
            ch = str[x];
            if (depth == -1)
            {
                if (ch != '<')
                {
                    head += ch;
                    if (PdfUtil.EndsWithText(head, "null"))
                    {
                        // When a space follows null, z moves past it so the caller's next
                        // substring starts at the following item.
                        if (x < str.Length - 1 && str[x + 1] == ' ')
                            z = x + 1;
                        else
                            z = x;
                        return "<<>>";
                    }
                    continue;
                }
                depth = 0;
            }

            // A '<' only raises depth when it is the second in a row; open records that the
            // previous character was a '<'. The first "<<" takes depth from 0 to 1.
            if (ch == '<' && y == 0)
            {
                obj.Append(ch);
                close = false;
                if (open)
                {
                    depth++;
                    open = false;
                    continue;
                }
                else
                {
                    open = true;
                    continue;
                }
            }
            // Matching logic for '>': the second '>' of a pair lowers depth, and reaching 0 ends
            // the token with x on the final '>'.
            if (ch == '>' && y == 0)
            {
                obj.Append(ch);
                open = false;
                if (close)
                {
                    depth--;
                    close = false;
                    if (depth != 0)
                        continue;
                    break;
                }
                else
                {
                    close = true;
                    continue;
                }
            }
            open = close = false;
            if (y > 0)
            {
                if (ch == ')' && prev != '\\') // end of a literal string
                {
                    y--;
                    obj.Append(ch);
                    continue;
                }
                // The backslash has already been appended as an ordinary character, so adding
                // "051" turns \) into the octal escape \051; the same applies to \( with 050 and a
                // double backslash with 134.
                if (ch == ')' && prev == '\\') // the string contains )
                {
                    obj.Append("051");
                    continue;
                }
                if (ch == '(' && prev == '\\') // the string contains (
                {
                    obj.Append("050");
                    continue;
                }
                if (ch == '\\' && prev == '\\') // escape characters
                {
                    obj.Append("134");
                    // Resetting ch stops a third backslash from being treated as escaped by the
                    // pair before it.
                    ch = ' ';
                    continue;
                }
                // Characters outside printable ASCII are written as three-digit octal escapes: a
                // line feed (10) is octal 12 and is written as \012.
                if (!(ch >= ' ' && ch <= '~')) // can't understand it so replace it with an octal number
                {
                    int num = ch;
                    obj.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString(num, 8))));
                    continue;
                }
                obj.Append(ch);
                continue;
            }
            if (ch == '(') // literal string
                y++;
            // Outside literal strings, line breaks and tabs are turned into spaces.
            if (ch == '\r' || ch == '\n' || ch == '\t')
            {
                obj.Append(' ');
                continue;
            }
            obj.Append(ch);
        }
        // If the text ended before the dictionary closed, x is moved back to the last index so
        // that the caller sees the end of its input and stops looping.
        if (x > str.Length - 1)
        {
            x--;
            obj.Append(str);
        }
        z = x;
        return obj.ToString();
    }

    /// <summary>
    /// Hashtable enumeration order is not insertion order, so the first value or key is only well
    /// defined when the dictionary holds a single entry.
    /// </summary>
    internal string GetFirstValue()
    {
        System.Collections.IEnumerator en = this.Values.GetEnumerator();
        if (!en.MoveNext())
            return null;
        return en.Current as string;
    }

    internal string GetFirstKey()
    {
        System.Collections.IEnumerator en = this.Keys.GetEnumerator();
        if (!en.MoveNext())
            return null;
        return en.Current as string;
    }

    /// <summary>
    /// Walks str one character at a time. In Idle it skips whitespace and the outer "&lt;&lt;",
    /// builds the key, and decides from the first value character what kind of value follows. In
    /// Reading, the four depth counters track nesting, and an entry is stored once a closing
    /// character brings them all back to zero. For "&lt;&lt;/Type/Page/Count 3&gt;&gt;" the entries
    /// are /Type = /Page and /Count = 3.
    /// </summary>
    void Parse(string str)
    {
        int dictDepth = 0, literalDepth = 0, arrayDepth = 0, hexDepth = 0;
        ParseState stage = ParseState.Idle;
        StringBuilder sbKey = new StringBuilder(), sbVal = new StringBuilder();
        for (int i = 0; i < str.Length; i++)
        {
            if (stage == ParseState.Idle)
            {
                // Whitespace and NUL are skipped only while no key has started; once sbKey has
                // text, the same characters reach the branches below.
                if (((((str[i] != ' ') && (str[i] != '\r')) && (str[i] != '\n')) && (str[i] != '\t') && (str[i] != '\0')) || (sbKey.Length != 0))
                {
                    if (((str[i] == '<') && (str[i + 1] == '<')) && (sbKey.Length == 0))
                    {
                        i++;
                    }
                    else
                    {
                        // With no key pending, a ">>" or a final '>' is the end of the outer
                        // dictionary and is skipped.
                        if (((str[i] == '>') && ((i == (str.Length - 1)) || ((i < str.Length) && (str[i + 1] == '>')))) && (sbKey.Length == 0))
                        {
                            i++;
                            continue;
                        }
                        if ((str[i] == '<') && (str[i + 1] == '<'))
                        {
                            stage = ParseState.Reading;
                            sbVal.Length = 0;
                            sbVal.Append("<<");
                            i++;
                            dictDepth++;
                        }
                        else
                        {
                            // Whitespace after a key means a bare value such as a number or
                            // reference follows; it is read with an empty sbVal.
                            if (((str[i] == ' ') || (str[i] == '\r')) || (str[i] == '\n'))
                            {
                                if (sbKey.Length > 0)
                                {
                                    stage = ParseState.Reading;
                                    sbVal.Length = 0;
                                    continue;
                                }
                            }
                            else
                            {
                                if (str[i] == '(')
                                {
                                    // A '(' directly after '/' stays part of the key; otherwise it
                                    // starts a literal string value.
                                    if ((i <= 0) || (str[i - 1] != '/'))
                                    {
                                        stage = ParseState.Reading;
                                        literalDepth++;
                                        sbVal.Length = 0;
                                        sbVal.Append("(");
                                        continue;
                                    }
                                }
                                if (str[i] == '<')
                                {
                                    stage = ParseState.Reading;
                                    hexDepth++;
                                    sbVal.Length = 0;
                                    sbVal.Append("<");
                                }
                                else if (str[i] == '[')
                                {
                                    stage = ParseState.Reading;
                                    arrayDepth++;
                                    sbVal.Length = 0;
                                    sbVal.Append("[");
                                }
                                else if ((str[i] == '/') && (sbKey.Length > 0))
                                {
                                    stage = ParseState.Reading;
                                    sbVal.Length = 0;
                                    sbVal.Append("/");
                                }
                                else
                                {
                                    sbKey.Append(str[i]);
                                }
                            }
                        }
                    }
                    continue;
                }
                continue;
            }
            if (literalDepth > 0)
            {
                // Escaped parentheses inside a literal string are stored as \051 and \050 so they
                // do not change literalDepth; a backslash before a line break is dropped along
                // with that break.
                if ((str[i] == '\\') && (str[i + 1] == ')'))
                {
                    sbVal.Append(@"\051");
                    i++;
                    continue;
                }
                if ((str[i] == '\\') && (str[i + 1] == '('))
                {
                    sbVal.Append(@"\050");
                    i++;
                    continue;
                }
                if ((str[i] == '\\') && ((str[i + 1] == '\r') || (str[i + 1] == '\n')))
                {
                    i++;
                    continue;
                }
            }
            
            // A single '>' not followed by another '>' closes a hex string, and the entry is
            // stored if nothing else is open.
            if ((((str[i] == '>') && ((i == (str.Length - 1)) || ((i < (str.Length - 1)) && (str[i + 1] != '>')))) && (hexDepth > 0)) && (literalDepth == 0))
            {
                hexDepth--;
                if (((((literalDepth == 0) && (arrayDepth == 0)) && (hexDepth == 0)) && (dictDepth == 0)))
                {
                    sbVal.Append(str[i]);
                    AddEntry(sbKey.ToString(), sbVal.ToString());
                    sbKey.Length = 0;
                    sbVal.Length = 0;
                    stage = ParseState.Idle;
                    continue;
                }
            }
            if (((str[i] == '<') && (str[i + 1] == '<')) && (literalDepth == 0))
            {
                dictDepth++;
                i++;
                sbVal.Append("<<");
                continue;
            }
            // A '>' followed by '>', or a '>' at the very end, closes a dictionary. When a hex
            // string is open, the extra '>' characters after the pair are counted: an odd count
            // means one of them ends the hex string, so "<AB>>>" ends the hex string and then one
            // dictionary. With dictDepth at 0, this is the outer closer, which ends a pending bare
            // value such as /Count 3.
            if (((str[i] == '>') && ((i == (str.Length - 1)) || ((i < str.Length) && (str[i + 1] == '>')))) && (literalDepth == 0))
            {
                if (hexDepth > 0)
                {
                    int extra = 0;
                    while ((i + 2 + extra < str.Length) && (str[i + 2 + extra] == '>'))
                        extra++;
                    if (extra % 2 != 0)
                    {
                        sbVal.Append(">");
                        hexDepth--;
                        i++;
                    }
                }
                if (dictDepth > 0)
                {
                    sbVal.Append(">>");
                    dictDepth--;
                }
                if ((dictDepth == 0) && (arrayDepth == 0))
                {
                    AddEntry(sbKey.ToString(), sbVal.ToString());
                    sbKey.Length = 0;
                    sbVal.Length = 0;
                    stage = ParseState.Idle;
                }
                i++;
                continue;
            }
            if (str[i] == '(')
            {
                literalDepth++;
                sbVal.Append(str[i]);
                continue;
            }
            if ((str[i] == '<') && (literalDepth == 0))
            {
                hexDepth++;
                sbVal.Append(str[i]);
                continue;
            }
            if ((str[i] == '[') && (literalDepth == 0))
            {
                arrayDepth++;
                sbVal.Append(str[i]);
                continue;
            }
            // literalDepth is decremented only when the character is ')', because && stops
            // evaluation first; if other structures are still open the ')' is appended further
            // down.
            if ((str[i] == ')') && ((--literalDepth == 0) && (arrayDepth == 0) && (hexDepth == 0) && (dictDepth == 0)))
            {
                sbVal.Append(str[i]);
                AddEntry(sbKey.ToString(), sbVal.ToString());
                sbKey.Length = 0;
                sbVal.Length = 0;
                stage = ParseState.Idle;
                continue;
            }
            if ((((str[i] == ']') && (literalDepth == 0) && (--arrayDepth == 0)) && ((hexDepth == 0) && (dictDepth == 0))))
            {
                sbVal.Append(str[i]);
                AddEntry(sbKey.ToString(), sbVal.ToString());
                sbKey.Length = 0;
                sbVal.Length = 0;
                stage = ParseState.Idle;
                continue;
            }
            // Leading whitespace in a value is dropped; after that, or inside any nested
            // structure, whitespace is kept.
            if (((str[i] == ' ') || (str[i] == '\r')) || (str[i] == '\n'))
            {
                if ((((sbVal.Length != 0) || (arrayDepth != 0)) || (literalDepth != 0)) || ((hexDepth != 0) || (dictDepth != 0)))
                    sbVal.Append(str[i]);
                continue;
            }
            // At the top level, a '/' after a bare value ends that entry and begins the next key
            // with '/'.
            if ((((str[i] == '/') && (sbVal.Length > 0)) && ((arrayDepth == 0) && (literalDepth == 0) && (hexDepth == 0) && (dictDepth == 0))))
            {
                // For /Subtype values of /audio, /video or /application, the '/' is kept so that a
                // value such as /application/pdf is stored as one value.
                if ((sbKey.ToString() == "/Subtype") && ((sbVal.ToString() == "/audio") || (sbVal.ToString() == "/video") || (sbVal.ToString() == "/application")))
                {
                    sbVal.Append(str[i]);
                    continue;
                }
                AddEntry(sbKey.ToString(), sbVal.ToString());
                sbKey.Length = 0;
                sbKey.Append("/");
                sbVal.Length = 0;
                stage = ParseState.Idle;
                continue;
            }
            if (str[i] == '%')
            {
                // A '%' counts as a comment only at the start of the text or of a line; the rest
                // of that line is skipped.
                if ((i == 0) || (str[i - 1] == '\n'))
                {
                    while ((i + 1 < str.Length) && (str[i + 1] != '\n'))
                        i++;
                    continue;
                }
            }
            sbVal.Append(str[i]);
        }
        // Stores a final pair whose value ran to the end of the text with no closer.
        if ((sbKey.Length > 0) && (sbVal.Length > 0))
            AddEntry(sbKey.ToString(), sbVal.ToString());
    }
}
