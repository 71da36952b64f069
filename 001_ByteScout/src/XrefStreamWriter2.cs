/*
 * Rebuilds cross reference stream data with a four-byte offset column and moved offsets, then
 * reports how many bytes each cross reference section grows. Both public methods walk objs in
 * order and return one pair per section: its Size and a byte delta. A stream section whose /W
 * offset width is below 4 is re-encoded row by row, optionally predicted and Flate compressed, and
 * measured against its old stream length. Any other stream section gets 20 and any non-stream
 * section 10. The methods differ only in how offsets move: a list of shifts, or one position with
 * one amount.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.IO.Compression;


class XrefStreamWriter2
{
    /// <summary>
    /// Compute the size change of each cross reference section when offsets are moved by the given shifts
    /// </summary>
    public static List<long[]> BuildXrefEntries(ref List<XrefStreamWriter> objs, List<long[]> shifs, PdfRewriter dd)
    {
        // One pair per element of objs, in the same order: index 0 is obj.Size, index 1 the size
        // delta.
        List<long[]> ret = new List<long[]>();

        for (int i = 0; i < objs.Count; i++)
        {
            XrefStreamWriter obj = objs[i];

            switch (obj.EntryType)
            {
                case XrefStreamWriter.EntryType2.Stream:

                    string wd = obj.Trailer["/W"];
                    // Drops the first and last characters (the array brackets) and collapses runs
                    // of spaces so Split yields the three widths, e.g. "[1  2 1]" becomes "1 2 1".
                    wd = wd.Substring(1, wd.Length - 2).Trim();
                    while (wd.IndexOf("  ") > -1) wd = wd.Replace("  ", " ");

                    // Only sections whose offset column is narrower than four bytes are rebuilt;
                    // the rest fall through to the fixed delta of 20.
                    if (PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[1]) < 4)
                    {

                        wd = obj.Trailer["/W"];
                        wd = wd.Substring(1, wd.Length - 2).Trim();
                        while (wd.IndexOf("  ") > -1) wd = wd.Replace("  ", " ");

                        uint[] w = new uint[3];
                        w[0] = (uint)PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[0]);
                        w[1] = 4;	//normally one or two, but in fact no reach 4 gb
                        w[2] = (uint)PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[2]);
                        // Throws if any width or the row sum would not fit in an int, since the
                        // widths become array sizes.
                        CheckWidths(w);

                        uint sum = w[0] + w[1] + w[2];

                        MemoryStream ms = new MemoryStream();
                        foreach (XRefEntry sub in obj.Entries)
                        {
                            // Keeps the buffer length within int, because it is later read as
                            // (int)ms.Length.
                            if (ms.Length + sum > int.MaxValue)
                                throw new InvalidDataException("Cross reference stream too large");

                            byte[] coltype = new byte[w[0]];
                            byte[] colpos = new byte[w[1]];
                            byte[] colgen = new byte[w[2]];

                            // The type code goes into byte 0 and the reverse moves it to the last
                            // byte, giving big-endian order; with width 0 nothing is written for
                            // the type.
                            if (coltype.Length > 0) coltype[0] = sub.TypeCode;
                            Array.Reverse(coltype);

                            // Written low byte first, then reversed to big-endian; bytes beyond
                            // the width are dropped, so with w[2] = 1 a generation of 300 is
                            // stored as 44.
                            uint rspos = (uint)sub.Generation;
                            for (int j = 0; j < colgen.Length; j++)
                            {
                                colgen[j] = (byte)(rspos & 0xff);
                                rspos >>= 8;
                            }
                            Array.Reverse(colgen);

                            rspos = (uint)sub.Offset;

                            // Each shift whose position shif[0] lies below the offset adds
                            // shif[3]; entries typed 'c' keep their offset. Each comparison uses
                            // the offset as already moved by earlier shifts. Example: offset 1000
                            // with a shift {500, _, _, 30} becomes 1030.
                            for (int j = 0; j < shifs.Count; j++)
                            {
                                long[] shif = shifs[j];

                                if (sub.EntryType != 'c' && rspos > shif[0])
                                    rspos += (uint)shif[3];
                            }

                            // Four big-endian bytes: 1030 is stored as 00 00 04 06.
                            for (int j = 0; j < colpos.Length; j++)
                            {
                                colpos[j] = (byte)(rspos & 0xff);
                                rspos >>= 8;
                            }
                            Array.Reverse(colpos);

                            ms.Write(coltype, 0, coltype.Length);
                            ms.Write(colpos, 0, colpos.Length);
                            ms.Write(colgen, 0, colgen.Length);
                        }

                        string flt = dd.Document.GetFilterName(obj.Trailer);
                        int predictor = -1;

                        // Only the first DecodeParms entry is read; with none, predictor stays -1
                        // and the rows are left unpredicted.
                        if (obj.Trailer.DecodeParms != null) predictor = obj.Trailer.DecodeParms[0].Predictor;

                        // For predictor values of 10 or more the rows are passed to
                        // EncodeUpPredictor with sum, the new row width.
                        if (predictor >= 10)
                            ms = PdfRewriter.EncodeUpPredictor(ms.ToArray(), sum);

                        // Compression happens only for /FlateDecode; under any other filter the
                        // uncompressed rows are what gets measured.
                        if (flt == "/FlateDecode")
                        {
                            //compress new embedded cross reference
                            MemoryStream new_ms = new MemoryStream();
                            ZlibCompressor rsout = new ZlibCompressor(new_ms, 5);

                            rsout.Write(ms.ToArray(), 0, (int)ms.Length);
                            rsout.Finish();

                            ms = new_ms;
                        }

                        int len = (int)ms.Length;
                        ms.Close();
                        // len becomes new encoded length minus the length the document reports for
                        // the existing stream, and can be negative.
                        len -= dd.Document.GetStreamLength(obj.Trailer);		//substract old ref len

                        // The delta adds 20 to the change in stream data length.
                        ret.Add(new long[] { obj.Size, len + 20 });
                        break;
                    }
                    ret.Add(new long[] { obj.Size, 20 });
                    break;

                default:
                    // Sections that are not cross reference streams get a fixed delta of 10.
                    ret.Add(new long[] { obj.Size, 10 });
                    break;
            }
        }

        // objs is taken by ref but is not reassigned or modified here.
        return ret;

    }



    /// <summary>
    /// Compute the size change of each cross reference section when offsets past a position are moved by a fixed amount
    /// </summary>
    public static List<long[]> BuildXrefEntriesWithShift(ref List<XrefStreamWriter> objs, long ollen, PdfRewriter dd, int ns)
    {
        List<long[]> ret = new List<long[]>();

        for (int i = 0; i < objs.Count; i++)
        {
            XrefStreamWriter obj = objs[i];

            switch (obj.EntryType)
            {
                case XrefStreamWriter.EntryType2.Stream:

                    // Same /W parsing and width test as BuildXrefEntries.
                    string wd = obj.Trailer["/W"];
                    wd = wd.Substring(1, wd.Length - 2).Trim();
                    while (wd.IndexOf("  ") > -1) wd = wd.Replace("  ", " ");

                    if (PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[1]) < 4)
                    {

                        wd = obj.Trailer["/W"];
                        wd = wd.Substring(1, wd.Length - 2).Trim();
                        while (wd.IndexOf("  ") > -1) wd = wd.Replace("  ", " ");

                        uint[] w = new uint[3];
                        w[0] = (uint)PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[0]);
                        w[1] = (uint)PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[1]);
                        // This branch is entered only when the parsed width is below 4, so the
                        // offset column here is always four bytes.
                        w[1] = w[1] < 4 ? 4 : w[1];	//normally one or two, but in fact no reach 4 gb
                        w[2] = (uint)PdfUtil.ParseInt(wd.Split(new char[] { ' ' })[2]);
                        CheckWidths(w);

                        uint sum = w[0] + w[1] + w[2];

                        MemoryStream ms = new MemoryStream();
                        foreach (XRefEntry sub in obj.Entries)
                        {
                            if (ms.Length + sum > int.MaxValue)
                                throw new InvalidDataException("Cross reference stream too large");

                            byte[] coltype = new byte[w[0]];
                            byte[] colpos = new byte[w[1]];
                            byte[] colgen = new byte[w[2]];

                            if (coltype.Length > 0) coltype[0] = sub.TypeCode;
                            Array.Reverse(coltype);

                            uint rspos = (uint)sub.Generation;
                            for (int j = 0; j < colgen.Length; j++)
                            {
                                colgen[j] = (byte)(rspos & 0xff);
                                rspos >>= 8;
                            }
                            Array.Reverse(colgen);

                            rspos = (uint)sub.Offset;
                            // One shift for all: a non-'c' entry whose offset is strictly past
                            // ollen moves by ns. With ollen 2000 and ns 64, offset 2500 becomes
                            // 2564 while 2000 stays.
                            if (sub.EntryType != 'c' && rspos > ollen) rspos += (uint)ns;
                            for (int j = 0; j < colpos.Length; j++)
                            {
                                colpos[j] = (byte)(rspos & 0xff);
                                rspos >>= 8;
                            }
                            Array.Reverse(colpos);

                            ms.Write(coltype, 0, coltype.Length);
                            ms.Write(colpos, 0, colpos.Length);
                            ms.Write(colgen, 0, colgen.Length);
                        }

                        string flt = dd.Document.GetFilterName(obj.Trailer);
                        int predictor = -1;

                        if (obj.Trailer.DecodeParms != null) predictor = obj.Trailer.DecodeParms[0].Predictor;

                        // Predictor and Flate handling follow BuildXrefEntries.
                        if (predictor >= 10)
                            ms = PdfRewriter.EncodeUpPredictor(ms.ToArray(), sum);

                        if (flt == "/FlateDecode")
                        {
                            //compress new embedded cross reference
                            MemoryStream new_ms = new MemoryStream();
                            ZlibCompressor rsout = new ZlibCompressor(new_ms, 5);

                            rsout.Write(ms.ToArray(), 0, (int)ms.Length);
                            rsout.Finish();

                            ms = new_ms;
                        }

                        int len = (int)ms.Length;
                        ms.Close();

                        // Negative when the re-encoded data is shorter than the old stream.
                        len -= dd.Document.GetStreamLength(obj.Trailer);		//substract old ref len

                        ret.Add(new long[] { obj.Size, len + 20 });
                        break;
                    }
                    ret.Add(new long[] { obj.Size, 20 });
                    break;

                default:
                    ret.Add(new long[] { obj.Size, 10 });
                    break;
            }
        }

        return ret;

    }

    /// <summary>
    /// Rejects /W widths unusable as array sizes or whose row sum exceeds int.MaxValue.
    /// </summary>
    private static void CheckWidths(uint[] w)
    {
        // The sum is taken in long so three large uint widths cannot wrap before the comparison.
        if (w[0] > int.MaxValue || w[1] > int.MaxValue || w[2] > int.MaxValue
            || (long)w[0] + w[1] + w[2] > int.MaxValue)
            throw new InvalidDataException("Invalid /W entry in cross reference stream");
    }
}
