/*
 * Holds square ushort tables for the odd sizes from 7 to 47, read once from an embedded resource
 * into a static instance. Load must run before GetTable, which reads that instance. BuildResource
 * writes the binary format the constructor reads: per table, a 16-bit count followed by count by
 * count 16-bit values.
 */
using System;
using System.IO;
using System.Reflection;

internal class LookupTable2
{
    private const int MinSize = 7;
    private const int MaxSize = 40 + 7;
    /// <summary>
    /// Gives (47 - 7) / 2 + 1, which is 21 tables, one for each odd size.
    /// </summary>
    private const int TableCount = (MaxSize - MinSize) / 2 + 1;
    private static LookupTable2 instance = null;

    public static void Load(string a) {
        if (instance == null)
            instance = new LookupTable2(a);
    }

    private readonly ushort[][][] tables = new ushort[TableCount][][];

    private LookupTable2(string a) {
        Assembly assembly = Assembly.GetExecutingAssembly();
            string fullName = null;
            string[] manifestResourceNames = assembly.GetManifestResourceNames();
            foreach (string resNames in manifestResourceNames) {
                // Uses the first manifest resource whose name ends with a, compared ordinally.
                if (resNames.EndsWith(a, StringComparison.Ordinal)) {
                    fullName = resNames;
                    break;
                }
            }
            Stream asst = assembly.GetManifestResourceStream(fullName);

            if (asst == null)
                throw new Exception("Error through asst == null");

            BinaryReader br = new BinaryReader(asst);

            for (int i = 0; i < TableCount; i++) {
                // read set count
                int count = br.ReadUInt16();
                tables[i] = new ushort[count][];

                for (int k = 0; k < count; k++)
                {
                    // create set
                    tables[i][k] = new ushort[count];

                    // fill it
                    for (int j = 0; j < count; j++)
                        tables[i][k][j] = br.ReadUInt16();
                }
            }
        }

    public static ushort[][] GetTable(int a, int b)
    {
        // Accepts only square, odd requests from 7 to 47; a size of 11 maps to index 2, and any
        // other request returns null.
        if (a != b || a < MinSize || (a & 1) != 1 || a > MaxSize)
            return null;
        return instance.tables[(a - MinSize) / 2];
    }

    public static void BuildResource(string filename, string outfile)
    {
        StreamReader sr = new StreamReader(new FileStream(filename, FileMode.Open));

        short[][][] s = new short[TableCount][][];

        for (int i = 0; i < TableCount; i++)
        {
            int count = int.Parse(sr.ReadLine());
            s[i] = new short[count][];
            for (int j = 0; j < count; j++)
                s[i][j] = new short[count];

            // Text rows fill the table from the last row upward, so the first line after a count
            // becomes row count-1.
            for (int j = count - 1; j >= 0; j--)
            {
                var st = sr.ReadLine().Split(' ');
                for (int k = 0; k < count; k++)
                    s[i][j][k] = short.Parse(st[k]);
            }
        }
        FileStream fs = new FileStream(outfile, FileMode.Create);
        BinaryWriter bw = new BinaryWriter(fs);

        for (int i = 0; i < TableCount; i++)
        {
            // Counts and values are written as signed shorts, and the constructor reads the same
            // bytes back as unsigned 16-bit values.
            short lg = (short)s[i].Length;
            //write length
            bw.Write(lg);
            for (int j = 0; j < lg; j++)
                for (int k = 0; k < lg; k++)
                    bw.Write(s[i][j][k]);
        }
        bw.Flush();
        fs.Close();
    }
}
