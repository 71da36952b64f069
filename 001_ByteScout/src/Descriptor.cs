/// <summary>
/// Models a reference record that names a local workbook, an add-in, a linked path or an external
/// source with a list of names, and keeps the child text records and keyed binding collections that
/// follow it. Its kind comes from the first two body words: a zero count gives OleLink, a count of
/// one with GOLDEN_SIGNATURE gives AddIn, WINDOW2_SIGNATURE gives Local, and other values give
/// External. The byte constructors parse an existing block. The name-based constructors assemble a
/// body, prepend the length and type words, and call ParseHeader so Kind is read back from the
/// bytes. Serialize writes the record, then Entries, then Bindings.
/// </summary>
internal class Descriptor : BiffRecord
{
    /// <summary>
    /// Second body word that marks a Local descriptor.
    /// </summary>
    private const ushort WINDOW2_SIGNATURE = 0x0401;
    /// <summary>
    /// Second body word of an AddIn descriptor, which also needs a count of exactly one.
    /// </summary>
    private const ushort GOLDEN_SIGNATURE = 0x3A01;
    /// <summary>
    /// First body word, the entry count; zero makes the descriptor OleLink.
    /// </summary>
    private ushort m_numFonts;
    /// <summary>
    /// Second body word: the source name length for External, otherwise one of the two signatures.
    /// </summary>
    private ushort m_nameLength;
    /// <summary>
    /// Set only by the byte-parsing constructor; SourceName prefers it over RawText.
    /// </summary>
    private string m_fontName;
    private CellKind2 m_fontType;
    /// <summary>
    /// Names that follow the source name; filled only for External.
    /// </summary>
    private StringList m_altFontNames;

    internal Descriptor(byte[] data)
        : this(data, 0)
    {
    }
	
	/// <summary>
	/// Child text records, kept in order and written after this record by Serialize.
	/// </summary>
	internal TextRecordList Entries = new TextRecordList();

/// <summary>
/// Binding collections keyed by HeaderRecord3.Value and serialized after Entries.
/// </summary>
internal RecordCollectionsByKey Bindings = new RecordCollectionsByKey();

/// <summary>
/// Parses an existing block; unlike ParseHeader it accepts External only when the name length is 1
/// to 255 and throws for any other unmatched value.
/// </summary>
internal Descriptor(byte[] data, uint offset)
        : base(data, offset)
    {
        m_numFonts = ReadUInt16(0);
        m_nameLength = ReadUInt16(2);
        if (m_numFonts == 0)
            m_fontType = CellKind2.OleLink;
        else if ((m_numFonts == 0x0001) && (m_nameLength == GOLDEN_SIGNATURE))
            m_fontType = CellKind2.AddIn;
        else if (m_nameLength == WINDOW2_SIGNATURE)
            m_fontType = CellKind2.Local;
        else if ((m_nameLength > 0) && (m_nameLength < 256))
        {
            int i, pos;

            m_fontType = CellKind2.External;
            m_altFontNames = new StringList();
            pos = End + 4;
            m_fontName = StringCodec.ReadFlaggedString(this.data, pos, m_nameLength);
            // Skips the flag byte and the characters: with bit 0 set each character takes two
            // bytes, so a 4-character name advances 9 bytes, otherwise 5.
            pos += (this.data[pos] & 1) == 1 ? ((m_fontName.Length * 2) + 1) : m_fontName.Length + 1;
            // Each following name is a two-byte length, a flag byte and the characters, so a
            // 6-character name takes 9 bytes when compressed and 15 with two bytes per character.
            for (i = 0; i < m_numFonts; i++)
            {
                m_altFontNames.Add(StringCodec.ReadDisplayString(this.data, pos));
                pos += (this.data[pos + 2] & 1) == 1 ? m_altFontNames[i].Length * 2 + 3 : m_altFontNames[i].Length + 3;
            }
        }
        else
            throw new System.Exception(ResourceStrings.DecodeString("", 61826));
    }

    /// <summary>
    /// Builds an 8-byte Local descriptor: type word 0x01AE, body size 4, the argument as the count
    /// word and WINDOW2_SIGNATURE as the second word.
    /// </summary>
    internal Descriptor(ushort nameLength)
    {
        data = new byte[8];
        System.BitConverter.GetBytes((ushort)0x01AE).CopyTo(data, 0);
        System.BitConverter.GetBytes((ushort)0x04).CopyTo(data, 2);
        m_numFonts = nameLength;
        System.BitConverter.GetBytes(nameLength).CopyTo(data, 4);
        m_nameLength = WINDOW2_SIGNATURE;
        System.BitConverter.GetBytes(m_nameLength).CopyTo(data, 6);
        m_fontType = CellKind2.Local;
    }

    /// <summary>
    /// Only CellKind2.AddIn is accepted; 430 equals 0x01AE and 14849 equals GOLDEN_SIGNATURE, so
    /// ParseHeader would read these bytes as AddIn. Any other kind throws.
    /// </summary>
    internal Descriptor(CellKind2 type)
    {
        if (type == CellKind2.AddIn)
        {
            data = new byte[8];
            System.BitConverter.GetBytes((ushort)430).CopyTo(data, 0);
            System.BitConverter.GetBytes((ushort)0x04).CopyTo(data, 2);
            m_numFonts = 1;
            System.BitConverter.GetBytes(m_numFonts).CopyTo(data, 4);
            m_nameLength = 14849;
            System.BitConverter.GetBytes((ushort)14849).CopyTo(data, 6);
            m_fontType = CellKind2.AddIn;
        }
        else
            throw new System.Exception(ResourceStrings.DecodeString("", 61670));
    }

    /// <summary>
    /// Body is the workbook's sheet count, the encoded path and each sheet name in sheet order;
    /// with zero sheets the count word is 0, so the result parses as OleLink.
    /// </summary>
    internal Descriptor(string name, Workbook collection)
    {
		Entries = new TextRecordList();
		Bindings = new RecordCollectionsByKey();
        ByteBuffer2 tmp = new ByteBuffer2();
        tmp.AddRange(System.BitConverter.GetBytes((ushort)collection.Sheets.Count));

        tmp.AddRange(EncodedPathName.EncodePath(name));

        for (int i = 0; i < collection.Sheets.Count; ++i)
        {
            tmp.AddRange(StringCodec.EncodeWordString(collection.Sheets[i].Name));
        }
        // The length goes in before the type word so it counts only the body; inserting the type
        // at index 0 afterwards gives type, length, body.
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)tmp.Length)));
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)430)));

        data = tmp.ToArray();

        // Kind and the name list are taken from the finished bytes, not from the arguments.
        ParseHeader();
    }

    /// <summary>
    /// Same layout as the workbook overload with the given names in place of sheet names; an empty
    /// list also yields OleLink.
    /// </summary>
    internal Descriptor(string name, StringList altFonts)
    {
		Entries = new TextRecordList();
		Bindings = new RecordCollectionsByKey();
        ByteBuffer2 tmp = new ByteBuffer2();
        tmp.AddRange(System.BitConverter.GetBytes((ushort)altFonts.Count));

        tmp.AddRange(EncodedPathName.EncodePath(name));

        for (int i = 0; i < altFonts.Count; ++i)
        {
            tmp.AddRange(StringCodec.EncodeWordString(altFonts[i]));
        }
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)tmp.Length)));
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)430)));

        data = tmp.ToArray();

        ParseHeader();
    }

    /// <summary>
    /// Writes a zero count and the encoded path only, so ParseHeader classifies it as OleLink.
    /// </summary>
    internal Descriptor(string name)
    {
        ByteBuffer2 tmp = new ByteBuffer2();
        tmp.AddRange(System.BitConverter.GetBytes((ushort)0));
        tmp.AddRange( EncodedPathName.EncodePath(name));

        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)tmp.Length)));
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)430)));

        data = tmp.ToArray();

        ParseHeader();
    }

    /// <summary>
    /// Picks the body from the shape of fontName, which must hold at least one character; the kind
    /// set in each branch is replaced by ParseHeader's reading of the finished bytes.
    /// </summary>
    internal Descriptor(char[] fontName, Workbook collection, Worksheet fontEntity)
    {
        ByteBuffer2 tmp = new ByteBuffer2();
        int length = fontName.Length;

        // A single 0x00, 0x02 or 0x04 gives Local with the sheet count, ':' gives AddIn, and any
        // other single character throws.
        if (length == 1)
        {
            switch (fontName[0])
            {
                case (char)0x02:
                case (char)0x00:
                case (char)0x04:
                    {
                        m_fontType = CellKind2.Local;
                        ushort numFonts = 0;
                        // The worksheet's workbook takes precedence over collection; with both
                        // null the count stays 0, which ParseHeader reads as OleLink.
                        if( fontEntity != null )
                        {
                            numFonts = (ushort) fontEntity.Workbook.Sheets.Count;
                        }
                        else if( collection != null )
                        {
                            numFonts = (ushort) collection.Sheets.Count;
                        }
                        tmp.AddRange(System.BitConverter.GetBytes(numFonts));
                        tmp.AddRange(System.BitConverter.GetBytes(WINDOW2_SIGNATURE));
                    }
                    break;

                case ':':
                    m_fontType = CellKind2.AddIn;
                    tmp.AddRange(System.BitConverter.GetBytes((ushort)1));
                    tmp.AddRange(System.BitConverter.GetBytes(GOLDEN_SIGNATURE));
                    break;

                default:
                    throw new System.Exception(ResourceStrings.DecodeString("", 58549));
            }
        }
        else
        {
            // A name not starting with 0x01 that holds 0x03 after its first character is stored
            // whole as an OleLink path with count 0; a 0x03 at index 0 alone fails this test
            // because IndexOf must exceed 0.
            if (fontName[0] != (char)1 && System.Array.IndexOf(fontName, (char)3) > 0)
            {
                m_fontType = CellKind2.OleLink;
                tmp.AddRange(System.BitConverter.GetBytes((ushort)0));
                tmp.AddRange(StringCodec.EncodeWordString(new string(fontName)));
            }
            else if (fontName[0] != (char)3)
            {
                // Any other name not starting with 0x03 becomes Local, counted as in the
                // single-character case.
                m_fontType = CellKind2.Local;
                ushort numFonts = 0;
                if( fontEntity != null )
                {
                    numFonts = (ushort) fontEntity.Workbook.Sheets.Count;
                }
                else if( collection != null )
                {
                    numFonts = (ushort) collection.Sheets.Count;
                }
                tmp.AddRange(System.BitConverter.GetBytes(numFonts));
                tmp.AddRange(System.BitConverter.GetBytes(WINDOW2_SIGNATURE));
            }
            else
            {
                // A name starting with 0x03 is split at the first ']', and the part before it
                // becomes the source name.
                System.Text.StringBuilder name = new System.Text.StringBuilder(fontName.Length);

                for (int i = 0; i < fontName.Length; ++i)
                {
                    if (fontName[i] == (char)(0x005d))
                    {
                        break;
                    }
                    name.Append(fontName[i]);
                }

                tmp.AddRange(StringCodec.EncodeWordString(name.ToString()));

                // With a ']' found, the count is 1 and the rest, starting with the ']' itself, is
                // the single entry: \x03Book]Sheet1 gives source \x03Book and entry ]Sheet1.
                // Without one the count is 0.
                if (name.Length < fontName.Length)
                {
                    tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)(1))));
                    System.Text.StringBuilder uniname = new System.Text.StringBuilder();
                    for (int i = name.Length; i < fontName.Length; ++i)
                    {
                        uniname.Append(fontName[i]);
                    }

                    tmp.AddRange(StringCodec.EncodeWordString(uniname.ToString()));
                }
                else
                {
                    tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)(0))));
                }
            }
        }
        // Prepends body length and then record type, as the other builders do.
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)tmp.Length)));
        tmp.InsertRange(0, (System.BitConverter.GetBytes((ushort)430)));

        data = tmp.ToArray();

        ParseHeader();
    }

    /// <summary>
    /// Re-derives Kind from the first two body words in the same test order as the byte
    /// constructor; for External it skips the source name at End + 2 and reads EntryCount names
    /// after it, without storing the source name, so SourceName falls back to RawText.
    /// </summary>
    internal void ParseHeader()
    {
        ushort numFonts = ReadUInt16(0);
        ushort nameLength = ReadUInt16(2);

        if (numFonts == 0)
            m_fontType = CellKind2.OleLink;
        else if ((numFonts == 0x0001) && (nameLength == GOLDEN_SIGNATURE))
            m_fontType = CellKind2.AddIn;
        else if (nameLength == WINDOW2_SIGNATURE)
            m_fontType = CellKind2.Local;
        else
        {
            m_fontType = CellKind2.External;
            m_altFontNames = new StringList();
            int pos = End + 2;
            // Bit 0 of the flag byte after the length means two bytes per character: a length of 5
            // advances 13 bytes when set and 8 when clear.
            if ((data[pos + 2] & 0x01) == 0x01)
            {
                pos += (System.BitConverter.ToUInt16(data, pos) * 2 + 3);
            }
            else
            {
                pos += (System.BitConverter.ToUInt16(data, pos) + 3);
            }
            for (int i = 0; i < EntryCount; ++i)
            {
                m_altFontNames.Add(StringCodec.ReadDisplayString(data, pos));
                pos += (data[pos + 2] & 0x01) == 0x01 ? (m_altFontNames[i].Length * 2 + 3) : (m_altFontNames[i].Length + 3);
            }
        }
    }

    public CellKind2 Kind
    {
        get
        {
            return m_fontType;
        }
    }

    /// <summary>
    /// For OleLink only the text after the first 0x03 is returned, or the whole text when there is
    /// none.
    /// </summary>
    internal string DisplayName
    {
        get
        {
            string name = RawText;

            switch (m_fontType)
            {
                case CellKind2.OleLink:
                    {
                        int leaf = name.IndexOf('\x03');
                        if (leaf > -1)
                            return name.Substring(leaf + 1);
                        else
                            return name;
                    }
                default:
                    return name;
            }
        }
    }

    /// <summary>
    /// Only OleLink and External carry a path, decoded two bytes past the record offset; other
    /// kinds give an empty string.
    /// </summary>
    public string RawText
    {
        get
        {
            switch (m_fontType)
            {
                case CellKind2.OleLink:
                case CellKind2.External:
                    EncodedPathName rec = new EncodedPathName(data, (uint)(offset + 2));
                    return rec.DisplayName;
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// Resolves through EncodedPathName for the same two kinds and gives an empty string for the
    /// rest.
    /// </summary>
    public string ResolveText(string name)
    {
        switch (m_fontType)
        {
            case CellKind2.OleLink:
			case CellKind2.External:
                EncodedPathName rec = new EncodedPathName(data, (uint)(offset + 2));
                return rec.ResolveRelativeName(name);
            default:
                return "";
        }
    }

    /// <summary>
    /// Null for Local and AddIn, which tells them apart from an empty path.
    /// </summary>
    public string SourceName
    {
        get
        {
            switch (m_fontType)
            {
                case CellKind2.OleLink:
                case CellKind2.External:
                    if (m_fontName != null)
                        return m_fontName;
                    return RawText;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// The count is the first body word only for External and Local; the getter returns 0 and the
    /// setter does nothing for other kinds.
    /// </summary>
    public ushort EntryCount
    {
        get
        {
            switch (m_fontType)
            {
                case CellKind2.External:
                case CellKind2.Local:
                    return ReadUInt16(0);
                default:
                    return 0;
            }
        }
        set
        {
            switch (m_fontType)
            {
                case CellKind2.External:
                case CellKind2.Local:
                    WriteUInt16(value, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Non-External kinds give an empty string for any index.
    /// </summary>
    public string GetStringAt(int index)
    {
        if (m_fontType == CellKind2.External)
            return m_altFontNames[index];

        return "";
    }

    /// <summary>
    /// For External only, appends to the in-memory list, creating it if no parse did, and raises
    /// the count word by one; other kinds ignore the call.
    /// </summary>
    public void AddString(string str)
    {
        if (m_fontType == CellKind2.External)
        {
		    if (m_altFontNames == null)
		    {
                m_altFontNames = new StringList();
            }
            m_altFontNames.Add(str);
            ushort val = EntryCount;
            EntryCount = (ushort)(val + 1);
        }
    }

    public void AddEntry(TextRecord bulletInfo)
    {
        Entries.Add(bulletInfo);
    }

    /// <summary>
    /// Gives null for an index at or past Entries.Count instead of throwing.
    /// </summary>
    public TextRecord GetEntry(ushort recordIndex)
    {
        if (recordIndex < Entries.Count)
            return Entries[recordIndex];

        return null;
    }

    /// <summary>
    /// Duplicate keys are ignored, so the first HeaderRecord3 with a given Value keeps its
    /// collection.
    /// </summary>
    public void RegisterBinding(HeaderRecord3 recInfo)
    {
        if (!Bindings.ContainsKey(recInfo.Value))
        {
            Bindings.Add(recInfo.Value, new RecordCollection(recInfo));
        }
    }

    /// <summary>
    /// Adds to the collection in the last position, so at least one binding must exist; after a
    /// duplicate RegisterBinding the atom goes to that last collection, not to the duplicate key's.
    /// </summary>
    public void UpdateLastBinding(ParameterRecord atom)
    {
        Bindings.ValueAt(Bindings.Count - 1).Add(atom);
    }

    /// <summary>
    /// Output order is this record's bytes, then each entry record, then each binding collection by
    /// position.
    /// </summary>
    internal byte[] Serialize()
    {
        ByteBuffer2 tmp = new ByteBuffer2();
        tmp.AddRange(CopyRecord());

        for (int i = 0; i < Entries.Count; i++)
        {
            tmp.AddRange(Entries[i].CopyRecord());
        }

        for (int i = 0; i < Bindings.Count; i++)
        {
            tmp.AddRange(Bindings.ValueAt(i).SerializeAll());
        }

        return tmp.ToArray();
    }
}
