/// <summary>
/// Keeps a table of Segment4 entries indexed by object number and fills their values lazily. Plain
/// entries are read through the lexer, and kind-2 entries are unpacked from a container stream. It
/// also builds a dictionary holding the primary and secondary items, an ID array, the segment count
/// and, when encryption is on, an encryption dictionary. SetSource must run before plain segments
/// are read. BuildHeader must run before BuildNode, so that BuildNode includes the encryption
/// dictionary and both use the same file ID.
/// </summary>
internal class ResourceBuilder {
    private PdfLexer lexer;
    /// <summary>
    /// Entries may be null; GetSegmentValue caches each loaded object in the entry's Value.
    /// </summary>
    private readonly System.Collections.Generic.List<Segment4> segments;
    private PdfDictionary2 primaryItem;
    private PdfDictionary2 secondaryItem;
    /// <summary>
    /// Null means no encryption, and BuildNode then leaves out the encryption dictionary.
    /// </summary>
    private PdfEncryption header;

    internal System.Collections.Generic.List<Segment4> Segments {
        get { return segments; }
    }

    internal PdfEncryption Header {
        get { return header; }
        set { header = value; }
    }

    internal ResourceBuilder() {
        segments = new System.Collections.Generic.List<Segment4>();
    }

    internal void SetSource(PdfLexer source) {
        lexer = source;
    }

    internal void LoadEntries(PdfDictionary2 source) {
        // Either item becomes null if its entry is missing or is not a dictionary.
        primaryItem = source[ResourceStrings.DecodeString("", 59387)] as PdfDictionary2;
        secondaryItem = source[ResourceStrings.DecodeString("", 63046)] as PdfDictionary2;
    }

    internal PdfDictionary2 GetPrimaryItem() {
        return primaryItem;
    }

    internal void SetPrimaryItem(PdfDictionary2 item) {
        primaryItem = item;
    }

    internal PdfDictionary2 GetSecondaryItem() {
        return secondaryItem;
    }

    internal void SetSecondaryItem(PdfDictionary2 item) {
        secondaryItem = item;
    }

    /// <summary>
    /// Null options or level None clear the header. The levels map as follows: 40-bit RC4 gives key
    /// length 40, V1, R2; 128-bit RC4 gives 128, V2, R3; 128-bit AES gives 128, V4, R4. Any other
    /// level gives 256, V5, R5. The file ID is set before GenerateEncryptionValues runs.
    /// </summary>
    internal void BuildHeader(EncryptionOptions options) {
        if (options == null || options.EncryptionType == EncryptionLevel.None) {
            header = null;
            return;
        }

        PdfEncryption encryption = new PdfEncryption();
        encryption.UserPassword = options.UserPassword;
        encryption.OwnerPassword = options.OwnerPassword;
        encryption.Permissions = options.GetPermissions();
        encryption.SetFileId(CreateFileId());
        if (options.EncryptionType == EncryptionLevel.Rc4_40Bit) {
            encryption.KeyLength = 40;
            encryption.Version = 1;
            encryption.Revision = 2;
        } else if (options.EncryptionType == EncryptionLevel.Rc4_128Bit) {
            encryption.KeyLength = 128;
            encryption.Version = 2;
            encryption.Revision = 3;
        } else if (options.EncryptionType == EncryptionLevel.Aes_128Bit) {
            encryption.KeyLength = 128;
            encryption.Version = 4;
            encryption.Revision = 4;
        } else {
            encryption.KeyLength = 256;
            encryption.Version = 5;
            encryption.Revision = 5;
        }

        encryption.GenerateEncryptionValues();
        header = encryption;
    }

    internal PdfDictionary2 BuildNode() {
        PdfDictionary2 node = new PdfDictionary2();
        node.Set(ResourceStrings.DecodeString("", 60679), primaryItem);
        node.Set(ResourceStrings.DecodeString("", 62036), secondaryItem);
        // With a header, the ID array reuses the header's file ID; without one, a new ID is
        // hashed.
        node.Set(ResourceStrings.DecodeString("", 63165), BuildIdArray());
        // The count is taken before BuildEncryptionDictionary appends its own segment, so the
        // written number leaves that segment out.
        node.Set(ResourceStrings.DecodeString("", 60199), new PdfNumber(segments.Count));
        if (header != null) {
            node.Set(ResourceStrings.DecodeString("", 59766), BuildEncryptionDictionary());
        }

        return node;
    }

    /// <summary>
    /// Checks in this order: an out-of-range index or null entry gives null; a cached Value is
    /// returned as is; kind 2 is unpacked from the container stream whose object number is in
    /// Offset; any other kind is read by the lexer at Offset and Length. A failed read is cached as
    /// PdfNull so it is not tried again.
    /// </summary>
    internal PdfObject GetSegmentValue(int index) {
        if (index < 0 || index >= segments.Count) {
            return null;
        }

        Segment4 segment = segments[index];
        if (segment == null) {
            return null;
        }

        if (segment.Value != null) {
            return segment.Value;
        }

        if (segment.Kind == 2) {
            LoadCompressedSegment(segment);
            if (segment.Value != null) {
                return segment.Value;
            }

            PdfObject empty = new PdfNull();
            // Caching PdfNull stops repeated attempts to extract an object the container does not
            // supply.
            return segment.Value = empty;
        }

        PdfObject result = lexer.ReadIndirectObject(index, segment.Offset, segment.Length);
        if (result == null) {
            result = new PdfNull();
        }

        return segment.Value = result;
    }

    private void LoadCompressedSegment(Segment4 segment) {
        // The container is fetched through GetSegmentValue, so it is read and cached first,
        // recursing if it is itself kind 2.
        PdfStream stream = GetSegmentValue(segment.Offset) as PdfStream;
        if (stream == null) {
            return;
        }

        PdfNumber number = stream.Dictionary[ResourceStrings.DecodeString("", 60233)] as PdfNumber;
        if (number == null) {
            return;
        }

        // count is the number of header pairs; first is where the objects start, relative to the
        // decoded content.
        int count = (int)number.GetValue();
        if (count <= 0) {
            return;
        }

        number = stream.Dictionary[ResourceStrings.DecodeString("", 62465)] as PdfNumber;
        if (number == null) {
            return;
        }

        int first = (int)number.GetValue();
        if (first < 0) {
            return;
        }

        stream.ApplyFilters();
        System.Collections.Generic.List<int> numbers = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<int> offsets = new System.Collections.Generic.List<int>();
        PdfLexer reader = new PdfLexer(stream.GetContentStream(), this, null, 512);
        reader.SourcePosition = 0L;
        // Reads up to count pairs of object number and relative offset, stopping at the first
        // integer that fails to read, so a cut-short header yields only the pairs before it.
        for (int i = 0; i < count; ++i) {
            int objectNumber = reader.ReadInteger(out bool ok);
            if (!ok) {
                break;
            }

            int objectOffset = reader.ReadInteger(out ok);
            if (!ok) {
                break;
            }

            numbers.Add(objectNumber);
            offsets.Add(objectOffset);
        }

        int loaded = numbers.Count;
        for (int i = 0; i < loaded; ++i) {
            // Offsets are relative to first; for example, first 40 and offset 12 give position 52.
            reader.SourcePosition = offsets[i] + first;
            PdfObject value = reader.ReadNextObject();
            if (value == null) {
                value = new PdfNull();
            }

            int target = numbers[i];
            // Object numbers outside the table are ignored, but every valid object in the stream
            // is cached, not just the requested one.
            if (target >= 0 && target < segments.Count) {
                if (segments[target] == null) {
                    segments[target] = new Segment4(0, 0);
                }

                // A value is stored only if the target entry names this same container. A newly
                // made Segment4(0, 0) has Offset 0, so it matches only when the container is
                // object 0.
                if (segment.Offset == segments[target].Offset) {
                    segments[target].Value = value;
                }
            }
        }
    }

    private PdfObject BuildIdArray() {
        PdfArray ids = new PdfArray();
        byte[] fileId = header != null ? header.GetFileId() : CreateFileId();
        ids.Add(new PdfString(fileId, true));
        // Both array elements hold the same bytes.
        ids.Add(new PdfString(fileId, true));
        return ids;
    }

    /// <summary>
    /// MD5 of the current local time written in invariant format; two calls within the same clock
    /// tick produce the same ID.
    /// </summary>
    private byte[] CreateFileId() {
        return System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(
            System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    private PdfObject BuildEncryptionDictionary() {
        PdfDictionary2 dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 60170), new PdfName(ResourceStrings.DecodeString("", 59436)));
        dictionary.Set(ResourceStrings.DecodeString("", 61322), new PdfNumber(header.Permissions));
        dictionary.Set(ResourceStrings.DecodeString("", 60274), new PdfNumber(header.Revision));
        dictionary.Set(ResourceStrings.DecodeString("", 59791), new PdfNumber(header.Version));
        dictionary.Set(ResourceStrings.DecodeString("", 62196), new PdfNumber(header.KeyLength));
        dictionary.Set(ResourceStrings.DecodeString("", 61662), new PdfString(header.GetUserHash(), true));
        dictionary.Set(ResourceStrings.DecodeString("", 62843), new PdfString(header.GetOwnerHash(), true));
        // Revisions 4 and up add crypt-filter entries. The inner length is 16 for revision 4 and
        // 32 for revision 5, which is the 128-bit and 256-bit key size in bytes.
        if (header.Revision >= 4) {
            dictionary.Set(ResourceStrings.DecodeString("", 60969), new PdfBoolean(header.EncryptMetadata));
            dictionary.Set(ResourceStrings.DecodeString("", 60510), new PdfName(ResourceStrings.DecodeString("", 59735)));
            dictionary.Set(ResourceStrings.DecodeString("", 59434), new PdfName(ResourceStrings.DecodeString("", 59735)));
            PdfDictionary2 filter = new PdfDictionary2();
            filter.Set(ResourceStrings.DecodeString("", 61123), new PdfName(ResourceStrings.DecodeString("", 58298)));
            if (header.Revision <= 4) {
                filter.Set(ResourceStrings.DecodeString("", 59490), new PdfName(ResourceStrings.DecodeString("", 60686)));
                filter.Set(ResourceStrings.DecodeString("", 62196), new PdfNumber(16d));
            } else {
                filter.Set(ResourceStrings.DecodeString("", 59490), new PdfName(ResourceStrings.DecodeString("", 60020)));
                filter.Set(ResourceStrings.DecodeString("", 62196), new PdfNumber(32d));
            }

            PdfDictionary2 filters = new PdfDictionary2();
            filters.Set(ResourceStrings.DecodeString("", 59735), filter);
            dictionary.Set(ResourceStrings.DecodeString("", 60993), filters);
        }

        // Only revision 5 adds these three extra strings.
        if (header.Revision == 5) {
            dictionary.Set(ResourceStrings.DecodeString("", 61063), new PdfString(header.GetOwnerKey(), true));
            dictionary.Set(ResourceStrings.DecodeString("", 62097), new PdfString(header.GetUserKey(), true));
            dictionary.Set(ResourceStrings.DecodeString("", 62833), new PdfString(header.GetPerms(), true));
        }

        // The dictionary is added as a new segment that already holds its Value, and Depth is set
        // to its index. For example, with 10 segments it becomes index 10 and the count rises to
        // 11. Each call to BuildNode with a header appends another one.
        Segment4 segment = new Segment4(0, 0);
        dictionary.Depth = segments.Count;
        segment.Value = dictionary;
        segments.Add(segment);
        return dictionary;
    }
}
