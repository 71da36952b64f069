/// <summary>
/// Loads three codebooks of eight-element width vectors from an embedded text resource and finds
/// the entry nearest to a measured vector. The constructor fills the three books in parallel, one
/// row per line. Both lookups go through FindClosest, which picks the book from the cluster number
/// and applies a squared-distance cutoff; FindNearest then adds a stricter cutoff.
/// </summary>
internal class ResourceCodebook {
    private readonly float[][][] codebooks = new float[3][][];
    private int tag;

    public int FindNearest(int cluster, float[] widths) {
        float distance;
        int index = FindNearestWithDistance(cluster, widths, out distance);
        // FindClosest already rejects sums of 2 or more, and this keeps only sums under 0.5. A sum
        // of 1.0 is accepted there but returns -1 here.
        if (distance < 0.5f) {
            return index;
        }
        return -1;
    }

    public int FindNearestWithDistance(int cluster, float[] widths, out float distance) {
        return FindClosest(cluster, widths, out distance);
    }

    public ResourceCodebook(string resourceName, int tag) {
        this.tag = tag;
        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
        string fullName = null;
        foreach (string name in assembly.GetManifestResourceNames()) {
            // Uses the first manifest name that ends with resourceName, compared ordinally.
            if (name.EndsWith(resourceName, System.StringComparison.Ordinal)) {
                fullName = name;
                break;
            }
        }
        System.IO.Stream stream = assembly.GetManifestResourceStream(fullName);
        if (stream == null) {
            throw new System.Exception(ResourceStrings.DecodeString("", 58906));
        }
        string[] lines = new System.IO.StreamReader(stream).ReadToEnd().Split(new char[] {'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
        codebooks[0] = new float[lines.Length][];
        codebooks[1] = new float[lines.Length][];
        codebooks[2] = new float[lines.Length][];
        int index = 0;
        foreach (string line in lines) {
            string[] parts = line.Split(new char[] {' '});
            // The first field is parsed but not kept. Fields 1 to 3 fill codebooks 0 to 2 at the
            // same row index.
            int.Parse(parts[0]);
            int first = int.Parse(parts[1]);
            int second = int.Parse(parts[2]);
            int third = int.Parse(parts[3]);
            codebooks[0][index] = ExpandWidths(first);
            codebooks[1][index] = ExpandWidths(second);
            codebooks[2][index] = ExpandWidths(third);
            index++;
        }
        stream.Close();
    }

    private float[] ExpandWidths(int packed) {
        int[] digits = new int[8];
        // Takes the eight lowest decimal digits, with the last digit going into position 7. Higher
        // digits are dropped, and short numbers get leading zeros.
        for (int position = 7; position >= 0; position--) {
            int digit = packed % 10;
            packed = packed / 10;
            digits[position] = digit;
        }
        float[] widths = new float[8];
        for (int position = 0; position < 8; position++) {
            // Each width is the sum of two neighbouring digits, with the last wrapping onto the
            // first, so 12345678 gives 3, 5, 7, 9, 11, 13, 15, 9.
            widths[position] = digits[position] + digits[(position + 1) % 8];
        }
        return widths;
    }

    private int FindClosest(int cluster, float[] widths, out float distance) {
        int best = -1;
        distance = float.MaxValue;
        // Only clusters 0, 3 and 6 are accepted, mapping to books 0, 1 and 2. Any other cluster
        // returns -1 with distance left at float.MaxValue.
        if (cluster % 3 != 0 || cluster > 6 || cluster < 0) {
            return -1;
        }
        float[][] entries = codebooks[cluster / 3];
        for (int entry = 0; entry < entries.Length; entry++) {
            float[] candidate = entries[entry];
            float sum = 0f;
            for (int k = 0; k < candidate.Length; k++) {
                float difference = candidate[k] - widths[k];
                sum = sum + difference * difference;
            }
            // The strict comparison keeps the earliest entry on ties.
            if (sum < distance) {
                distance = sum;
                best = entry;
            }
        }
        if (distance < 2f) {
            return best;
        }
        return -1;
    }
}
