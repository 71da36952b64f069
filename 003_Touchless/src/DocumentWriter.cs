/*
 * Serializes a RecordTable as a PDF-style byte stream: a header, each table object from slot 1
 * upward, a cross-reference table of fixed-width offsets, the trailer dictionary and a closing
 * marker carrying the cross-reference position. writeObjects stores each object's byte offset in
 * its slot's Row, and writeXrefTable prints those values, so the two must run in that order. When
 * ObjectStreamNumber matches an object and objectStreamBuilder is set, that object's dictionary
 * goes through PdfWriter.WriteDictionary, which returns a position and an offset array. After the
 * whole file is written, the writer seeks back to that position, writes the array in brackets, and
 * passes the stream to ObjectStreamWriter.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

internal class DocumentWriter
{
    private readonly RecordTable mTable;
    /// <summary>
    /// Byte offset where the cross-reference table starts. writeXrefTable sets it and
    /// writeStartXref prints it, so it is only valid after the table has been written.
    /// </summary>
    private long mXrefPosition;
    private readonly DocumentRenderMode mContext;
    /// <summary>
    /// Filled by PdfWriter.WriteDictionary for the object-stream object. WriteToStream later
    /// overwrites element 3 using element 2 and the final stream length.
    /// </summary>
    private int[] mObjectStreamOffsets;
    internal PdfSecurityConfig objectStreamBuilder;
    /// <summary>
    /// -1 means no object gets the object-stream treatment. WriteToStream skips the patch step for
    /// any value of zero or less.
    /// </summary>
    private int mObjectStreamNumber = -1;
    private int mObjectStreamDictionaryPosition = -1;

    public DocumentWriter(RecordTable table, DocumentRenderMode context)
    {
        mTable = table;
        mContext = context;
    }

    public int ObjectStreamNumber
    {
        get { return mObjectStreamNumber; }
        set { mObjectStreamNumber = value; }
    }

    public void SaveToFile(string a)
    {
        // Creates any missing parent directory first. FileMode.Create truncates a file that
        // already exists.
        createDirectory(a);

        FileStream file = new FileStream(a, FileMode.Create);
        WriteToStream(file);
        file.Close();
    }

    public void WriteToStream(Stream a)
    {
        string header = StringTable.Get(312832);
        a.Write(Encoding.Default.GetBytes(header), 0, header.Length);

        PdfDictionary2 trailer = mTable.BuildNode();

        writeObjects(a);
        writeXrefTable(a);
        writeTrailer(a, trailer);
        writeStartXref(a);

        int count;
        int i;

        // After writing, the object number of every slot from 1 onward is reset to -1. A later
        // write then no longer matches ObjectStreamNumber through these values. Slot 0 is skipped
        // here, as it is in writeObjects.
        for (count = mTable.Slots.Count, i = 1; i < count; i++)
            mTable.Slots[i].Value.ObjectNumber = -1;

        string end = StringTable.Get(312940);
        a.Write(Encoding.ASCII.GetBytes(end), 0, end.Length);

        // The patch step runs only when an object-stream number above zero and a builder are both
        // set.
        if (mObjectStreamNumber <= 0 || objectStreamBuilder == null)
            return;

        // Element 3 becomes the number of bytes from the position held in element 2 to the end of
        // the output. For example, start 1000 and final length 5200 give 4200.
        mObjectStreamOffsets[3] = (int) (a.Length - mObjectStreamOffsets[2]);
        // Seeks back into output that is already written, so the stream must support seeking. The
        // bracketed array overwrites bytes in place, starting at the position WriteDictionary
        // returned.
        a.Position = mObjectStreamDictionaryPosition;
        a.WriteByte((byte) '[');

        // Each value is written as invariant-culture digits followed by a space. For example, {0,
        // 12, 1000, 4200} becomes "[0 12 1000 4200 ]".
        for (int g = 0; g < mObjectStreamOffsets.Length; g++)
        {
            string number = mObjectStreamOffsets[g].ToString(CultureInfo.InvariantCulture);

            for (int k = 0; k < number.Length; k++)
                a.WriteByte((byte) number[k]);

            a.WriteByte((byte) ' ');
        }

        a.WriteByte((byte) ']');

        ObjectStreamWriter writer = new ObjectStreamWriter(a, mObjectStreamOffsets, objectStreamBuilder);
        writer.Write();
    }

    private void createDirectory(string a)
    {
        // Only a backslash counts as a separator. A path without one, or whose only backslash is
        // the first character, leads to no directory being created.
        int index = a.LastIndexOf('\\');

        if (index == -1)
            return;

        string directory = a.Substring(0, index);

        if (directory == "")
            return;

        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);
    }

    private void writeObjects(Stream a)
    {
        int count = mTable.Slots.Count;
        byte[] endObject = Encoding.ASCII.GetBytes(StringTable.Get(312938));

        // One context, including its two scratch buffers, is reused for every object. Only
        // ObjectNumber changes from one object to the next.
        PdfWriteContext context = default(PdfWriteContext);
        context.Output = a;
        context.IsEncryptDictionary = false;
        context.Buffer = new MemoryStream(4096);
        context.SecondaryBuffer = new MemoryStream(1024);
        context.Context = mContext;
        context.Encryption = mTable.Info;

        // When encryption info exists, the last slot holds the encryption dictionary. The main
        // loop stops one slot early, and the block below writes that slot on its own.
        if (mTable.Info != null)
            count--;

        // Slot 0 is never written. Each object number equals its slot index, so slot 5's object
        // header starts with "5".
        for (int i = 1; i < count; i++)
        {
            CellEntry entry = mTable.Slots[i];
            entry.Row = (int) a.Position;

            string objectHeader = i.ToString() + StringTable.Get(312931);
            a.Write(Encoding.ASCII.GetBytes(objectHeader), 0, objectHeader.Length);

            context.ObjectNumber = i;

            // The object whose number matches ObjectStreamNumber is written by
            // PdfWriter.WriteDictionary, which returns the position WriteToStream patches later.
            // Every other object writes itself.
            if (entry.Value.ObjectNumber == mObjectStreamNumber)
                mObjectStreamDictionaryPosition =
                    PdfWriter.WriteDictionary(context, entry.Value as PdfDictionary2, out mObjectStreamOffsets);
            else
                entry.Value.Write(context);

            a.Write(endObject, 0, endObject.Length);
        }

        if (mTable.Info != null)
        {
            // The encryption dictionary is written with no encryption context and flagged as the
            // encryption dictionary.
            context.Encryption = null;
            context.IsEncryptDictionary = true;

            CellEntry encryptEntry = mTable.Slots[count];
            encryptEntry.Row = (int) a.Position;

            string objectHeader = count.ToString() + StringTable.Get(312931);
            a.Write(Encoding.ASCII.GetBytes(objectHeader), 0, objectHeader.Length);

            encryptEntry.Value.Write(context);
            a.Write(endObject, 0, endObject.Length);
        }

        context.Buffer.Dispose();
        context.SecondaryBuffer.Dispose();
    }

    private void writeXrefTable(Stream a)
    {
        mXrefPosition = a.Position;

        string header = StringTable.Get(312955) + mTable.Slots.Count.ToString() + StringTable.Get(312947);
        a.Write(Encoding.ASCII.GetBytes(header), 0, header.Length);

        int count = mTable.Slots.Count;
        byte[] offset = new byte[10];
        byte[] generation = new byte[5];

        // Every entry is 20 bytes: 10 offset digits, a space, 5 generation digits, a space, a type
        // letter, CR and LF. Slot 0 gets 'f' and every other slot gets 'n'.
        for (int i = 0; i < count; i++)
        {
            writeOffsetDigits(mTable.Slots[i].Row, offset);
            a.Write(offset, 0, offset.Length);
            a.WriteByte((byte) ' ');

            writeGenerationDigits(mTable.Slots[i].Column, generation);
            a.Write(generation, 0, generation.Length);
            a.WriteByte((byte) ' ');

            if (i != 0)
                a.WriteByte((byte) 'n');
            else
                a.WriteByte((byte) 'f');

            a.WriteByte((byte) '\r');
            a.WriteByte((byte) '\n');
        }
    }

    private void writeTrailer(Stream a, PdfDictionary2 trailer)
    {
        string header = StringTable.Get(312909);
        a.Write(Encoding.ASCII.GetBytes(header), 0, header.Length);

        PdfWriteContext context = new PdfWriteContext(a);
        context.IsEncryptDictionary = false;
        trailer.Write(context);

        // Only the first byte of this string is written.
        a.Write(Encoding.ASCII.GetBytes(StringTable.Get(312902)), 0, 1);
    }

    private void writeStartXref(Stream a)
    {
        string text = StringTable.Get(312896);
        text = text + mXrefPosition.ToString() + StringTable.Get(312923);
        a.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
    }

    /// <summary>
    /// Fills the array from right to left with decimal digits, padding with zeros on the left. For
    /// example, 1234 in 10 bytes gives "0000001234". Higher digits that don't fit are dropped.
    /// </summary>
    private void writeOffsetDigits(long value, byte[] digits)
    {
        for (int i = digits.Length - 1; i >= 0; i--)
        {
            digits[i] = (byte) (value % 10L + 48L);
            value /= 10L;
        }
    }

    /// <summary>
    /// Works like writeOffsetDigits on an int. For example, generation 0 gives "00000" and 65535
    /// gives "65535".
    /// </summary>
    private void writeGenerationDigits(int value, byte[] digits)
    {
        for (int i = digits.Length - 1; i >= 0; i--)
        {
            digits[i] = (byte) (value % 10 + 48);
            value /= 10;
        }
    }
}
