/*
 * Keeps the object table of a PDF file: a list of CellEntry slots indexed by object number, two
 * header dictionaries and optional encryption settings. ReadCell loads objects on demand, either
 * through the ObjectStreamReader given to SetReader or by unpacking an object stream, and caches
 * each result in its slot. For writing, BuildInfo turns encryption options into an EncryptionInfo.
 * BuildNode then assembles a dictionary from the header nodes, a file ID and the slot count, and
 * adds an encryption dictionary as a new slot when BuildInfo produced settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

internal class RecordTable {
    private ObjectStreamReader reader;
    private readonly List<CellEntry> slots;
    private PdfDictionary2 firstNode;
    private PdfDictionary2 secondNode;
    private EncryptionInfo info;
    private DateTime? timestamp;
    private bool legacy;

    internal List<CellEntry> Slots {
        get {
            return slots;
        }
    }

    internal DateTime? Timestamp {
        get {
            return timestamp;
        }
        set {
            timestamp = value;
        }
    }

    internal bool Legacy {
        get {
            return legacy;
        }
        set {
            legacy = value;
        }
    }

    internal EncryptionInfo Info {
        get {
            return info;
        }
        set {
            info = value;
        }
    }

    internal RecordTable() {
        slots = new List<CellEntry>();
    }

    internal void SetReader(ObjectStreamReader a) {
        reader = a;
    }

    /// <summary>
    /// Either field becomes null when its key is missing or holds something other than a
    /// dictionary, because of the as casts.
    /// </summary>
    internal void LoadHeader(PdfDictionary2 a) {
        firstNode = a[StringTable.Get(244969)] as PdfDictionary2;
        secondNode = a[StringTable.Get(244966)] as PdfDictionary2;
    }

    internal PdfDictionary2 GetFirstNode() {
        return firstNode;
    }

    internal void SetFirstNode(PdfDictionary2 a) {
        firstNode = a;
    }

    internal PdfDictionary2 GetSecondNode() {
        return secondNode;
    }

    internal void SetSecondNode(PdfDictionary2 a) {
        secondNode = a;
    }

    /// <summary>
    /// Null options or CipherType.None clear info, so BuildNode writes no encryption dictionary.
    /// Otherwise the document ID is stored before Reset runs and is reused later by BuildFileId.
    /// </summary>
    internal void BuildInfo(PdfEncryptionOptions a) {
        if (a == null || a.Revision == CipherType.None) {
            info = null;
            return;
        }
        EncryptionInfo b = new EncryptionInfo();
        b.OwnerPassword = a.OwnerPassword;
        b.UserPassword = a.UserPassword;
        b.Permissions = a.GetPermissionFlags();
        b.SetDocumentId(CreateDocumentId());
        // Each cipher maps to a key length in bits, a version and a revision: RC4 40 gives 40/1/2,
        // RC4 128 gives 128/2/3, AES 128 gives 128/4/4, and any other value falls through to
        // 256/5/5.
        if (a.Revision == CipherType.RC4Bits40) {
            b.KeyLength = 40;
            b.Version = 1;
            b.Revision = 2;
        } else if (a.Revision == CipherType.RC4Bits128) {
            b.KeyLength = 128;
            b.Version = 2;
            b.Revision = 3;
        } else if (a.Revision == CipherType.Aes128) {
            b.KeyLength = 128;
            b.Version = 4;
            b.Revision = 4;
        } else {
            b.KeyLength = 256;
            b.Version = 5;
            b.Revision = 5;
        }
        // Legacy must be set before BuildInfo runs, because its value is copied here and later
        // changes to the table's flag do not reach the built info.
        b.Legacy = legacy;
        b.Reset();
        info = b;
    }

    internal PdfDictionary2 BuildNode() {
        PdfDictionary2 a = new PdfDictionary2();
        a.Set(StringTable.Get(244963), firstNode);
        a.Set(StringTable.Get(244984), secondNode);
        a.Set(StringTable.Get(244981), BuildFileId());
        // The count is read before BuildEncryptDictionary appends its slot, so it does not include
        // that new entry.
        a.Set(StringTable.Get(244976), new PdfNumber(slots.Count));
        if (info != null) {
            a.Set(StringTable.Get(244941), BuildEncryptDictionary());
        }
        return a;
    }

    /// <summary>
    /// Out-of-range indexes and empty slots give null. Otherwise the cached Value is returned, or
    /// the object is loaded once and stored. A failed load is stored as DataEmpty so it is not
    /// retried.
    /// </summary>
    internal PdfObject ReadCell(int a) {
        if (a < 0 || a >= slots.Count) {
            return null;
        }
        CellEntry b = slots[a];
        if (b == null) {
            return null;
        }
        if (b.Value != null) {
            return b.Value;
        }
        // Flags 2 marks an object kept inside an object stream whose own slot index is Row.
        // Entries with other flags load directly through the reader, using the index, Row and
        // Column.
        if (b.Flags == 2) {
            LoadFromObjectStream(b);
            if (b.Value == null) {
                b.Value = new DataEmpty();
            }
            return b.Value;
        }
        PdfObject d = reader.LoadObject(a, b.Row, b.Column);
        if (d == null) {
            d = new DataEmpty();
        }
        b.Value = d;
        return d;
    }

    /// <summary>
    /// Reads the containing stream through ReadCell, which also caches it. It then takes the object
    /// count and the first-object offset from the stream's dictionary and parses that many integer
    /// pairs of object index and relative offset. Example: count 2, offset 12 and header "5 0 6 20"
    /// put object 5 at byte 12 and object 6 at byte 32.
    /// </summary>
    private void LoadFromObjectStream(CellEntry a) {
        PdfStream2 b = ReadCell(a.Row) as PdfStream2;
        if (b == null) {
            return;
        }
        PdfNumber c = b.Dictionary[StringTable.Get(244933)] as PdfNumber;
        if (c == null) {
            return;
        }
        int d = (int)c.GetValue();
        if (d <= 0) {
            return;
        }
        c = b.Dictionary[StringTable.Get(244935)] as PdfNumber;
        if (c == null) {
            return;
        }
        int e = (int)c.GetValue();
        if (e < 0) {
            return;
        }
        b.Decode();
        List<int> f = new List<int>();
        List<int> g = new List<int>();
        ObjectStreamReader i = new ObjectStreamReader(b.GetData(), this, null, 512);
        i.Position = 0L;
        // A short or malformed header stops the loop early and keeps only the pairs already read.
        for (int n = 0; n < d; n++) {
            bool o;
            int p = i.ReadInteger(out o);
            if (!o) {
                break;
            }
            int q = i.ReadInteger(out o);
            if (!o) {
                break;
            }
            f.Add(p);
            g.Add(q);
        }
        // Every object in the stream is unpacked in one pass, not just the requested one, so later
        // lookups of its sibling objects hit the cache.
        for (int s = 0; s < f.Count; s++) {
            i.Position = g[s] + e;
            PdfObject t = i.ReadObject();
            if (t == null) {
                t = new DataEmpty();
            }
            int v = f[s];
            if (v < 0 || v >= slots.Count) {
                continue;
            }
            if (slots[v] == null) {
                slots[v] = new CellEntry(0, 0);
            }
            // An object is stored only where the slot's Row names this same stream, so entries
            // that point to another source are left alone.
            if (a.Row == slots[v].Row) {
                slots[v].Value = t;
            }
        }
    }

    private PdfObject BuildFileId() {
        PdfArray b = new PdfArray();
        // With encryption the ID already held by info is reused, so the file ID and the encryption
        // settings rest on the same bytes. Both array elements carry the same 16-byte MD5 value.
        byte[] a = info != null ? info.GetDocumentId() : CreateDocumentId();
        b.Add(new PdfString(a, true));
        b.Add(new PdfString(a, true));
        return b;
    }

    /// <summary>
    /// Hashes the ASCII text of Timestamp, or of the current time when it is unset, formatted with
    /// the invariant culture. A fixed Timestamp therefore gives the same ID on every call, while an
    /// unset one can differ between calls.
    /// </summary>
    private byte[] CreateDocumentId() {
        MD5 a = MD5.Create();
        if (!timestamp.HasValue) {
            return a.ComputeHash(Encoding.ASCII.GetBytes(DateTime.Now.ToString(CultureInfo.InvariantCulture)));
        }
        return a.ComputeHash(Encoding.ASCII.GetBytes(timestamp.Value.ToString(CultureInfo.InvariantCulture)));
    }

    private PdfObject BuildEncryptDictionary() {
        PdfDictionary2 a = new PdfDictionary2();
        a.Set(StringTable.Get(244957), new PdfName(StringTable.Get(244948)));
        a.Set(StringTable.Get(244781), new PdfNumber(info.Permissions));
        a.Set(StringTable.Get(244783), new PdfNumber(info.Revision));
        a.Set(StringTable.Get(244777), new PdfNumber(info.Version));
        a.Set(StringTable.Get(244779), new PdfNumber(info.KeyLength));
        a.Set(StringTable.Get(244770), new PdfString(info.GetOwnerHash(), true));
        a.Set(StringTable.Get(244796), new PdfString(info.GetUserHash(), true));
        // Revisions 4 and above add a nested filter dictionary under one key, which two entries
        // refer to by name. Its length entry is 16 for revision 4 and 32 for any higher revision.
        if (info.Revision >= 4) {
            a.Set(StringTable.Get(244798), new PdfBoolean(info.EncryptMetadata));
            a.Set(StringTable.Get(244750), new PdfName(StringTable.Get(244747)));
            a.Set(StringTable.Get(244737), new PdfName(StringTable.Get(244747)));
            PdfDictionary2 c = new PdfDictionary2();
            c.Set(StringTable.Get(244766), new PdfName(StringTable.Get(244752)));
            if (info.Revision == 4) {
                c.Set(StringTable.Get(244840), new PdfName(StringTable.Get(244836)));
                c.Set(StringTable.Get(244779), new PdfNumber(16d));
            } else {
                c.Set(StringTable.Get(244840), new PdfName(StringTable.Get(244834)));
                c.Set(StringTable.Get(244779), new PdfNumber(32d));
            }
            PdfDictionary2 d = new PdfDictionary2();
            d.Set(StringTable.Get(244747), c);
            a.Set(StringTable.Get(244856), d);
        }
        // Revision 5 also writes the owner key, user key and permissions strings held by info.
        if (info.Revision == 5) {
            a.Set(StringTable.Get(244859), new PdfString(info.GetOwnerKey(), true));
            a.Set(StringTable.Get(244854), new PdfString(info.GetUserKey(), true));
            a.Set(StringTable.Get(244849), new PdfString(info.GetPerms(), true));
        }
        // The dictionary takes the next free index as its object number and is appended as a
        // pre-filled slot, so its number equals its slot index.
        CellEntry b = new CellEntry(0, 0);
        a.ObjectNumber = slots.Count;
        b.Value = a;
        slots.Add(b);
        return a;
    }
}
