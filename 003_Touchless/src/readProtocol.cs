/*
 * Reads the cross-reference data of a PDF-style file into a RecordTable, and provides TokenReader,
 * which parses numbers and compares text within a range of bytes. OpenWithPassword finds the last
 * occurrence of a marker string and reads the section at the offset that follows it. readPrevious
 * then follows chained sections, each of which may be a plain table or a cross-reference stream.
 * Slots are filled only while they are null, so entries from sections read earlier take
 * precedence. If neither form parses, scanSections searches the whole file for section positions
 * and reads those instead. Once the trailer is merged, any encryption dictionary is checked
 * against the password before the table loads its header.
 */
using System.Collections.Generic;
using System.IO;

internal class DocumentReader
{
    private readonly RecordTable mTable;
    private PdfDictionary2 mTrailer;
    private readonly ObjectStreamReader mFile;
    /// <summary>
    /// pendingSections holds offsets found by scanning. visitedSections holds offsets already
    /// followed through trailer keys, so a scan does not queue them again.
    /// </summary>
    private readonly List<int> pendingSections = new List<int>();
    private readonly List<int> visitedSections = new List<int>();

    public DocumentReader(Stream a)
    {
        mTable = new RecordTable();
        mFile = new ObjectStreamReader(a, mTable, null, 4096);
        // The table gets a reference to the reader, so it can load objects from this stream later.
        mTable.SetReader(mFile);
    }

    /// <summary>
    /// Throws CacheAccessException wrapping a KeyChecker when the password check fails. If
    /// EncryptionInfo cannot be built from the encryption dictionary (CacheErrorSeven), the file is
    /// read as unencrypted.
    /// </summary>
    public void OpenWithPassword(string password)
    {
        long startPosition = findStartPosition();
        readSection(startPosition);

        PdfDictionary2 encryptDictionary = mTrailer[StringTable.Get(313074)] as PdfDictionary2;

        if (encryptDictionary != null)
        {
            EncryptionInfo info = null;

            try
            {
                info = new EncryptionInfo(encryptDictionary, mTrailer[StringTable.Get(313034)] as PdfArray);
            }
            catch (CacheErrorSeven)
            {
                info = null;
            }

            if (info != null)
            {
                if (!info.CheckPassword(password))
                    throw new CacheAccessException(new KeyChecker(info));

                info.Initialize();
                mTable.Info = info;
                mFile.SetEncryption(info);
            }
        }

        // Releases the spare capacity left by ensureSize's growth.
        mTable.Slots.TrimExcess();
        mTable.LoadHeader(mTrailer);
    }

    internal RecordTable GetXrefTable()
    {
        return mTable;
    }

    private long findStartPosition()
    {
        // The search for the last occurrence means that, when a file holds several such markers,
        // the one nearest the end is used.
        long position = mFile.FindLast(StringTable.Get(313029));

        if (position < 0L)
            throw new CacheErrorFive();

        mFile.Position = position + 9L;

        bool hasNumber;
        position = mFile.ReadInteger(out hasNumber);

        // A missing or negative number yields 0, so readSection starts at offset 0.
        if (!hasNumber || position < 0L)
            return 0L;

        return position;
    }

    /// <summary>
    /// Collects every position of one marker into endPositions, which starts with 0. It then
    /// searches each gap between consecutive positions for a second marker. For example, markers at
    /// 500 and 900 give the windows 0 to 500 and 500 to 900, and each window adds at most one
    /// section. Text after the last marker is not searched, and a match at position 0 ends the
    /// loop. Returns true if anything is pending or already visited.
    /// </summary>
    private bool scanSections()
    {
        long searchFrom = 0L;
        List<long> endPositions = new List<long>();
        endPositions.Add(0L);

        long found;

        while ((found = mFile.Find(StringTable.Get(313055), searchFrom, mFile.Length)) > 0L)
        {
            endPositions.Add(found);
            searchFrom = found + 5L;
        }

        for (int i = 0; i < endPositions.Count - 1; i++)
        {
            long section = mFile.Find(StringTable.Get(313045), endPositions[i], endPositions[i + 1]);

            if (section > 0L && !visitedSections.Contains((int) section))
                pendingSections.Add((int) section);
        }

        return pendingSections.Count != 0 || visitedSections.Count != 0;
    }

    private void readSection(long position)
    {
        bool hasSeparator = false;

        mFile.Position = position;
        // Stepping back two bytes lets the code read the character just before the given offset.
        // The plain-table form is accepted only if that character is whitespace or a delimiter and
        // the keyword follows after the separators. At offset 0 or 1 there is no step back.
        mFile.ResetBuffer();

        if (mFile.Position > 1L)
            mFile.Position -= 2L;

        int c = mFile.ReadChar();

        if (ObjectStreamReader.IsWhiteSpace(c) || ObjectStreamReader.IsDelimiter(c))
            hasSeparator = true;

        mFile.SkipSeparators();

        if (mFile.MatchKeyword(StringTable.Get(312876)) & hasSeparator)
        {
            readXrefTable();
            readTrailer();
            readPrevious();
            return;
        }

        PdfStream2 xrefStream;

        // If the plain-table form doesn't match, the bytes at the current position are parsed as a
        // stream object holding a cross-reference stream.
        if (tryReadXrefStream(out xrefStream))
        {
            readXrefStream(xrefStream);
            mergeTrailer(xrefStream.Dictionary);
            readPrevious();
            return;
        }

        // Neither form parsed, so the reader falls back to scanning the whole file. If the scan
        // finds nothing, the file is rejected.
        if (!scanSections())
            throw new CacheErrorFive();

        // Count is read again on every pass, so sections added while reading are also processed.
        for (int i = 0; i < pendingSections.Count; i++)
            readSection(pendingSections[i]);
    }

    private bool tryReadXrefStream(out PdfStream2 a)
    {
        a = mFile.ReadStream();
        return a != null;
    }

    /// <summary>
    /// Returns early while scanned sections are pending, because the loop in readSection reads
    /// those. The stream-offset key is followed before the previous-section key. Each key is
    /// removed from the merged trailer before recursing, so any value present afterwards comes from
    /// a trailer merged later. Each offset is recorded as visited before it is read.
    /// </summary>
    private void readPrevious()
    {
        if (pendingSections.Count != 0)
            return;

        PdfNumber previous = mTrailer[StringTable.Get(312873)] as PdfNumber;
        PdfNumber xrefStreamPosition = mTrailer[StringTable.Get(312870)] as PdfNumber;

        if (xrefStreamPosition != null)
        {
            int position = (int) xrefStreamPosition.GetValue();
            mTrailer.Remove(StringTable.Get(312870));
            visitedSections.Add(position);
            readSection(position);
        }

        if (previous == null)
            return;

        int previousPosition = (int) previous.GetValue();
        mTrailer.Remove(StringTable.Get(312873));
        visitedSections.Add(previousPosition);
        readSection(previousPosition);
    }

    /// <summary>
    /// Each entry is three big-endian fields whose byte widths come from the width array. For
    /// example, widths [1,2,1] read 4 bytes per entry, and the bytes 01 00 1F 00 give type 1,
    /// second 31 and third 0. A type field of width 0 reads as 1, because readBigEndian returns 1
    /// for an empty array.
    /// </summary>
    private void readXrefStream(PdfStream2 a)
    {
        int[] widths = getFieldWidths(a.Dictionary);
        int[] ranges = getIndexRanges(a.Dictionary);

        a.Decode();

        Stream data = a.GetData();
        data.Position = 0L;

        byte[] typeField = new byte[widths[0]];
        byte[] secondField = new byte[widths[1]];
        byte[] thirdField = new byte[widths[2]];

        // The index array holds pairs of a first object number and an entry count.
        for (int q = 0; q < ranges.Length / 2; q++)
        {
            int first = ranges[2 * q];
            int count = ranges[2 * q + 1];

            // Rejects a range whose end exceeds the file length, which bounds how far the slot
            // list can grow.
            if ((long) first + count > mFile.Length)
                throw new CacheErrorFive();

            ensureSize(first + count);

            for (int s = 0; s < count; s++)
            {
                if (data.Read(typeField, 0, typeField.Length) < 0)
                    return;

                int type = readBigEndian(typeField);

                if (data.Read(secondField, 0, secondField.Length) < 0)
                    return;

                int second = readBigEndian(secondField);

                if (data.Read(thirdField, 0, thirdField.Length) < 0)
                    return;

                int third;

                // A third field of width 0 becomes 0 here, rather than the 1 that readBigEndian
                // would return.
                if (widths[2] == 0)
                    third = 0;
                else
                    third = readBigEndian(thirdField);

                // Only empty slots are filled, so entries from sections read earlier keep their
                // values.
                if (mTable.Slots[first + s] == null)
                    mTable.Slots[first + s] = new CellEntry((byte) type, second, third);
            }
        }
    }

    /// <summary>
    /// Reads subsections, each a first object number and a count followed by that many offset and
    /// generation pairs, until the keyword that ends the table. A missing or invalid number stops
    /// the whole table read.
    /// </summary>
    private void readXrefTable()
    {
        while (true)
        {
            mFile.SkipSeparators();

            if (mFile.MatchKeyword(StringTable.Get(312894)))
                break;

            bool hasNumber;
            int first = mFile.ReadLeadingInteger(out hasNumber);

            if (!hasNumber || first < 0)
                return;

            int count = mFile.ReadInteger(out hasNumber);

            if (!hasNumber || count < 0 || (long) first + count > mFile.Length)
                return;

            ensureSize(first + count);

            for (int i = 0; i < count; i++)
            {
                int offset = mFile.ReadInteger(out hasNumber);

                if (!hasNumber)
                    return;

                int generation = mFile.ReadInteger(out hasNumber);

                if (!hasNumber)
                    return;

                mFile.SkipSeparators();

                // A new entry is created only for an empty slot, so a slot already filled by an
                // earlier section keeps its offset and generation.
                if (mTable.Slots[first + i] == null)
                    mTable.Slots[first + i] = new CellEntry(offset, generation);
            }
        }
    }

    private void readTrailer()
    {
        PdfDictionary2 dictionary = mFile.ReadObject() as PdfDictionary2;
        mergeTrailer(dictionary);
    }

    /// <summary>
    /// The first dictionary read becomes the trailer. Each later one is merged into it after one
    /// key is removed from the current trailer.
    /// </summary>
    private void mergeTrailer(PdfDictionary2 a)
    {
        if (a == null)
            throw new CacheErrorFive();

        if (mTrailer == null)
        {
            mTrailer = a;
            return;
        }

        mTrailer.Remove(StringTable.Get(312886));
        mTrailer.Merge(a);
    }

    /// <summary>
    /// Pads Slots with nulls up to size so entries can be assigned by index. For example, Count 3
    /// and size 8 adds five nulls. The list never shrinks here.
    /// </summary>
    private void ensureSize(int size)
    {
        if (size <= mTable.Slots.Count)
            return;

        if (mTable.Slots.Capacity < size)
            mTable.Slots.Capacity = size;

        int missing = size - mTable.Slots.Count;

        for (int i = 0; i < missing; i++)
            mTable.Slots.Add(null);
    }

    /// <summary>
    /// Every width starts at 1 and is overwritten from the array. A non-numeric or negative item
    /// keeps 1. A missing array is an error.
    /// </summary>
    private int[] getFieldWidths(PdfDictionary2 a)
    {
        PdfArray array = a[StringTable.Get(312883)] as PdfArray;

        if (array == null)
            throw new CacheErrorFive();

        int[] widths = new int[] {1, 1, 1};

        for (int i = 0; i < array.Count; i++)
        {
            PdfNumber number = array[i] as PdfNumber;

            if (number != null && number.GetValue() >= 0d)
                widths[i] = (int) number.GetValue();
        }

        return widths;
    }

    /// <summary>
    /// Without an index array the range is a single pair starting at object 0, with the size value
    /// as the count. For example, size 12 gives {0, 12}. A non-numeric or negative item in the
    /// index array is an error.
    /// </summary>
    private int[] getIndexRanges(PdfDictionary2 a)
    {
        PdfArray array = a[StringTable.Get(312845)] as PdfArray;

        if (array != null)
        {
            int[] ranges = new int[array.Count];

            for (int i = 0; i < array.Count; i++)
            {
                PdfNumber number = array[i] as PdfNumber;

                if (number == null || number.GetValue() < 0d)
                    throw new CacheErrorFive();

                ranges[i] = (int) number.GetValue();
            }

            return ranges;
        }

        int[] whole = new int[2];
        PdfNumber size = a[StringTable.Get(312843)] as PdfNumber;

        if (size == null || size.GetValue() <= 0d)
            throw new CacheErrorFive();

        whole[1] = (int) size.GetValue();
        return whole;
    }

    /// <summary>
    /// Treats the first byte as most significant. For example, 01 02 gives 2 + 1*256 = 258. An
    /// empty array returns 1.
    /// </summary>
    private static int readBigEndian(byte[] a)
    {
        if (a.Length == 0)
            return 1;

        int result = a[a.Length - 1];
        int factor = 256;

        for (int i = a.Length - 2; i >= 0; i--)
        {
            result += a[i] * factor;
            factor *= 256;
        }

        return result;
    }
}

/// <summary>
/// Views the slice from Start of Length bytes in a shared array, set by SetRange, and parses or
/// compares it in place.
/// </summary>
internal class TokenReader
{
    private readonly byte[] mData;
    private int mStart;
    private int mLength;

    internal int Start
    {
        get { return mStart; }
    }

    internal int Length
    {
        get { return mLength; }
    }

    internal TokenReader(byte[] a)
    {
        mData = a;
    }

    internal void SetRange(int start, int length)
    {
        mStart = start;
        mLength = length;
    }

    /// <summary>
    /// Scans from the last byte back to the second, collecting digits into fraction. On reaching
    /// '.', it collects the digits before the point into integer. The first byte may be a digit,
    /// '-', '+' or '.'; any other byte returns false and 0. For "-3.25": fraction is 25 with factor
    /// 100, integer is 3, and the sign is -1, giving -3.25. Without a point, fraction holds the
    /// whole value.
    /// </summary>
    internal double ParseReal(out bool a)
    {
        if (mLength == 0)
        {
            a = false;
            return 0d;
        }

        int fraction = 0;
        int integer = 0;
        int fractionFactor = 1;
        int integerFactor = 1;
        bool hasPoint = false;

        for (int i = mStart + mLength - 1; i > mStart; i--)
        {
            if (mData[i] >= 48 && mData[i] <= 57)
            {
                fraction += (mData[i] - 48) * fractionFactor;
                fractionFactor *= 10;
            }
            else
            {
                if (mData[i] == 46)
                {
                    for (int k = i - 1; k > mStart; k--)
                    {
                        if (mData[k] >= 48 && mData[k] <= 57)
                        {
                            integer += (mData[k] - 48) * integerFactor;
                            integerFactor *= 10;
                        }
                        else
                        {
                            a = false;
                            return 0d;
                        }
                    }

                    hasPoint = true;
                    break;
                }

                a = false;
                return 0d;
            }
        }

        sbyte sign = 1;

        if (mData[mStart] >= 48 && mData[mStart] <= 57)
        {
            if (hasPoint)
                integer += (mData[mStart] - 48) * integerFactor;
            else
                fraction += (mData[mStart] - 48) * fractionFactor;
        }
        else if (mData[mStart] == 45)
        {
            sign = -1;
        }
        else if (mData[mStart] == 46)
        {
            hasPoint = true;
        }
        else if (mData[mStart] != 43)
        {
            a = false;
            return 0d;
        }

        a = true;

        if (!hasPoint)
            return fraction * sign;

        return (integer + fraction * 1d / fractionFactor) * sign;
    }

    /// <summary>
    /// Uses the same right-to-left scan. For "-42", the 2 is read, then 4 times 10 gives 42, and
    /// the leading '-' negates it. A leading '+' is accepted.
    /// </summary>
    internal int ParseInteger(out bool a)
    {
        if (mLength == 0)
        {
            a = false;
            return 0;
        }

        int result = 0;
        int factor = 1;

        for (int i = mStart + mLength - 1; i > mStart; i--)
        {
            if (mData[i] >= 48 && mData[i] <= 57)
            {
                result += (mData[i] - 48) * factor;
                factor *= 10;
            }
            else
            {
                a = false;
                return 0;
            }
        }

        if (mData[mStart] >= 48 && mData[mStart] <= 57)
        {
            result += (mData[mStart] - 48) * factor;
        }
        else if (mData[mStart] == 45)
        {
            result = -result;
        }
        else if (mData[mStart] != 43)
        {
            a = false;
            return 0;
        }

        a = true;
        return result;
    }

    /// <summary>
    /// Compares each byte with the character code at the same index. The lengths must be equal.
    /// </summary>
    internal bool MatchesText(string a)
    {
        if (a.Length != mLength)
            return false;

        for (int i = 0; i < mLength; i++)
        {
            if (mData[i + mStart] != a[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Maps each byte directly to the char with the same code.
    /// </summary>
    public override string ToString()
    {
        char[] chars = new char[mLength];

        for (int i = 0; i < mLength; i++)
            chars[i] = (char) mData[mStart + i];

        return new string(chars);
    }
}
