/*
 * Holds three helpers used by PDF processing. XrefStreamWriter collects cross-reference entries
 * keyed by object reference and serialises them into a compressed cross-reference stream, adding
 * /W, /Index, /DecodeParms and /Length keys to its trailer dictionary as it goes.
 * NativeLibraryLoader's static constructor copies embedded native DLLs for the current bitness
 * into a temp folder and loads them; the IsXxxAvailable checks then report, per thread, whether
 * those files exist. ImageDeskewer estimates a page's skew angle from paired dark pixels and
 * rotates the bitmap back when the angle exceeds a limit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

/// <summary>
/// Entries, their object numbers and their positions in objectIndex stay aligned by list index, so
/// any change to one list must be made to the other two.
/// </summary>
internal class XrefStreamWriter {
    /// <summary>
    /// Maps each entry's reference to its slot in entries and offsets, which lets AddEntry replace
    /// a repeated reference in place instead of appending a duplicate.
    /// </summary>
    Dictionary<ObjectRef, int> objectIndex;
    /// <summary>
    /// Despite the name, each slot holds the object number passed to AddEntry; WriteStream reads
    /// these to build the /Index runs.
    /// </summary>
    List<int> offsets;
    List<XRefEntry> entries;
    PdfDictionary trailer;
    long size;
    int generation;
    string label;
    EntryType2 entryType;

    public Dictionary<ObjectRef, int> ObjectIndex { get { return objectIndex; } }

    public List<int> Offsets {
      get { return offsets; }
      set { offsets = value; }
    }

    public List<XRefEntry> Entries {
      get { return entries; }
      set { entries = value; }
    }

    public PdfDictionary Trailer {
      get { return trailer; }
      set { trailer = value; }
    }

    public long Size {
      get { return size; }
      set { size = value; }
    }

    public int Generation {
      get { return generation; }
      set { generation = value; }
    }

    /// <summary>
    /// Reads /Prev, or /Previous when /Prev is absent, from the trailer and caches the parsed
    /// value; -1 means neither key exists, and such a result is not cached, so the lookup repeats
    /// on later calls.
    /// </summary>
    public int PreviousOffset {
      get {
        if (previousOffset != -1) return previousOffset;
        string value = trailer["/Prev"] ?? trailer["/Previous"];
        if (value == null) return -1;
        previousOffset = int.Parse(value);
        return previousOffset;
      }
    }

    /// <summary>
    /// Entries are written in insertion order, so callers that add objects in ascending number
    /// order get the fewest /Index runs.
    /// </summary>
    public void AddEntry(int objectNumber, XRefEntry entry) {
      entry.ObjectNumber = objectNumber;
      ObjectRef reference = entry.Reference;
      // A repeated reference overwrites the earlier entry and its object number at the same slot,
      // keeping list order unchanged.
      if (objectIndex.ContainsKey(reference)) {
        int position = objectIndex[reference];
        entries[position] = entry;
        offsets[position] = objectNumber;
        return;
      }

      objectIndex.Add(entry.Reference, entries.Count);
      entries.Add(entry);
      offsets.Add(objectNumber);
    }

    /// <summary>
    /// Sentinel -1 means the trailer has not yet been parsed successfully for a previous-section
    /// offset.
    /// </summary>
    int previousOffset = -1;
    public XrefStreamWriter(long size) : base() {
      Size = size;
      objectIndex = new Dictionary<ObjectRef, int>();
      entries = new List<XRefEntry>();
      offsets = new List<int>();
    }

    public string Label {
      get { return label; }
      set { label = value; }
    }

    public EntryType2 EntryType {
      get { return entryType; }
      set { entryType = value; }
    }

    /// <summary>
    /// Needs at least one entry, because offsets[0] seeds the /Index string. Each row is type,
    /// offset and generation as big-endian fields whose byte widths come from the largest values.
    /// The trailer must already exist, since the /W, /Index, optional /DecodeParms and /Length keys
    /// are added to it.
    /// </summary>
    public MemoryStream WriteStream() {
      byte[] widths = {
        0,
        0,
        0
      };

      // The type column is always one byte, since TypeCode fits in a single byte.
      widths[0] = 1;
      long maxOffset = 0;

      foreach (var entry in entries) {
        if (entry.Offset > maxOffset) maxOffset = entry.Offset;
      }

      int maxGeneration = 0;
      foreach (var entry in entries) {
        if (entry.Generation > maxGeneration) maxGeneration = entry.Generation;
      }

      // Bytes needed to hold the largest value: with maxOffset 70000, log2(70001) is about 16.1,
      // /8 is 2.01, rounded up to 3 bytes. A maximum of 0 gives log2(1) = 0, a zero-width column,
      // which the format reads as the default value.
      widths[1] = (byte) Math.Ceiling(Math.Log(maxOffset + 1, 2) / 8);
      widths[2] = (byte) Math.Ceiling(Math.Log(maxGeneration + 1, 2) / 8);
      byte rowLength = (byte) (widths[0] + widths[1] + widths[2]);
      MemoryStream data = new MemoryStream();
      // Builds /Index as "first count" pairs over runs of consecutive object numbers, e.g. numbers
      // 5, 6, 7, 10 give "5 3 10 1".
      int lastNumber = offsets[0];
      int runLength = 1;
      string index = lastNumber.ToString();
      for (int j = 0; j < entries.Count; j++) {
        var entry = entries[j];
        int number = offsets[j];
        if (j > 0) {
          // A gap in the numbering closes the current run with its length and starts a new run at
          // this number.
          if (number - lastNumber != 1) {
            index += " " + runLength + " " + number.ToString();
            lastNumber = number;
            runLength = 1;
          } else {
            runLength++;
            lastNumber = number;
          }
        }

        byte[] typeBytes = new byte[(widths[0])];
        byte[] offsetBytes = new byte[(widths[1])];
        byte[] generationBytes = new byte[(widths[2])];
        typeBytes[0] = entry.TypeCode;
        uint generationValue = (uint) entry.Generation;
        // Fills the field least significant byte first; the reverse below makes it big-endian,
        // e.g. 0x012345 in 3 bytes becomes 01 23 45.
        for (int s = 0; s < generationBytes.Length; s++) {
          generationBytes[s] = (byte) (generationValue & 0xff);
          generationValue >>= 8;
        }

        Array.Reverse(generationBytes);
        uint offsetValue = (uint) entry.Offset;
        for (int w = 0; w < offsetBytes.Length; w++) {
          offsetBytes[w] = (byte) (offsetValue & 0xff);
          offsetValue >>= 8;
        }

        Array.Reverse(offsetBytes);
        data.Write(typeBytes, 0, typeBytes.Length);
        data.Write(offsetBytes, 0, offsetBytes.Length);
        data.Write(generationBytes, 0, generationBytes.Length);
      }

      // Closes the last open run, which the loop never writes out itself.
      index += " " + runLength;
      trailer.Add("/W", "[" + widths[0] + " " + widths[1] + " " + widths[2] + "]");
      if (index.IndexOf(' ') > 0) trailer.Add("/Index", "[" + index + "]");
      // Two candidates are compressed: the rows after the Up predictor with rowLength columns, and
      // the raw rows. The smaller one is kept.
      MemoryStream predicted = PdfRewriter.EncodeUpPredictor(data.ToArray(), rowLength);
      MemoryStream predictedCompressed = new MemoryStream();
      ZlibCompressor compressor = new ZlibCompressor(predictedCompressed, 6);
      compressor.Write(predicted.ToArray(), 0, (int) predicted.Length);
      compressor.Finish();
      predicted = predictedCompressed;
      MemoryStream plainCompressed = new MemoryStream();
      ZlibCompressor plainCompressor = new ZlibCompressor(plainCompressed, 6);
      plainCompressor.Write(data.ToArray(), 0, (int) data.Length);
      plainCompressor.Finish();
      data = plainCompressed;
      // /Predictor 12 is the PDF value for the PNG Up filter; /Columns must equal the row length
      // so a reader can undo the prediction.
      if (predicted.Length < data.Length) {
        trailer.Add("/DecodeParms", "<</Columns " + rowLength + "/Predictor 12>>");
        data = predicted;
      }

      // /Length is the compressed size of whichever candidate was kept.
      trailer.Add("/Length", data.Length.ToString());
      return data;
    }

    public enum EntryType2 {
      Free = 0,
      InUse = 1,
      // the kind of a section read from the file: a classic "xref" table, or a cross reference stream
      Table = 2,
      Stream = 3
    }
}
/// <summary>
/// Native dependencies are unpacked and loaded once, in the static constructor. The availability
/// checks only look for the files on disk and cache the answer per thread.
/// </summary>
internal class NativeLibraryLoader : IDisposable {
    public const string PdfExternsFileName = "pdfexterns.dll";
    public const string OpenJpegFileName = "openjpeg.dll";
    public const string OpenJpeg64FileName = "openjpeg64.dll";
    public const string Base14FileName = "base14.dll";
    public const string Lcms2FileName = "lcms2.dll";
    public const string Lcms264FileName = "lcms264.dll";
    public const string LibWebpX86FileName = "libwebp_x86.dll";
    public const string LibWebpX64FileName = "libwebp_x64.dll";
    /// <summary>
    /// A null array means "not checked yet on this thread"; after the first check it holds one
    /// flag, so later calls skip the file lookup.
    /// </summary>
    [ThreadStatic] static bool[] pdfExternsAvailable;
    [ThreadStatic] static bool[] openJpegAvailable;
    [ThreadStatic] static bool[] lcmsAvailable;
    [ThreadStatic] static bool[] libWebpAvailable;
    /// <summary>
    /// Per-thread override for the native folder; while null, NativeDirectory fills it from the
    /// executing assembly's location.
    /// </summary>
    [ThreadStatic] public static string nativeDirectoryPath;
    [ThreadStatic] public static Assembly LoadedAssembly;
    [ThreadStatic] public static Assembly ResolvedAssembly;
    /// <summary>
    /// Assigned only in the static constructor, to true, so the availability checks look in the
    /// temp folder.
    /// </summary>
    public static readonly bool UseTempDirectory;

    internal static bool Is64Bit {
      get {
        if (IntPtr.Size != 8) return false;
        else return true;
      }
    }

    /// <summary>
    /// Frees every handle recorded in NativeModules.Handles, then clears the list, so a second
    /// Dispose has nothing left to free.
    /// </summary>
    public void Dispose() {
      foreach (IntPtr handle in NativeModules.Handles) {
        NativeModules.Free(handle);
      }

      NativeModules.Handles.Clear();
    }

    public static string NativeDirectory {
      get {
        if (nativeDirectoryPath == null) nativeDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
        return nativeDirectoryPath;
      }
      set { nativeDirectoryPath = value; }
    }

    /// <summary>
    /// Native DLLs are extracted to a "bt" subfolder of the user's temp path.
    /// </summary>
    internal static string GetTempDirectory() {
      return Path.Combine(Path.GetTempPath(), "bt\\");
    }

    /// <summary>
    /// Handles OpenJpeg, Lcms2 and LibWebp the same way, choosing the 32- or 64-bit build from
    /// Is64Bit: read the embedded bytes, write them to the temp folder, and load the file only if
    /// its contents match the resource. Every failure is swallowed, so a library that cannot be
    /// extracted or loaded is just left out.
    /// </summary>
    static NativeLibraryLoader() {
      UseTempDirectory = true;
      string directory = GetTempDirectory();
      if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
      byte[] bytes = null;
      if (!Is64Bit) {
        try {
          string path = Path.Combine(directory, NativeLibraryLoader.OpenJpegFileName);
          bytes = null;
          // If the write throws, for example because another process already holds the file, bytes
          // still holds the resource, and the match check below can accept an identical existing
          // copy.
          try {
            bytes = LoadResource(NativeLibrary.OpenJpeg);
            File.WriteAllBytes(path, bytes);
          } catch (Exception) {
          }

          // A null bytes value (the resource could not be read) or a differing file skips loading.
          // A handle is recorded only when Load returns non-zero.
          if (MatchesResource(path, bytes) && !NativeModules.LoadedNames.Contains(path)) {
            try {
              IntPtr handle = NativeModules.Load(path);
              if (handle != IntPtr.Zero) {
                NativeModules.LoadedNames.Add(Path.GetFileNameWithoutExtension(path));
                NativeModules.Handles.Add(handle);
              }
            } catch (Exception) {
              System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
          }
        } catch {
        }
      } else {
        try {
          string path = Path.Combine(directory, NativeLibraryLoader.OpenJpeg64FileName);
          bytes = null;
          try {
            bytes = LoadResource(NativeLibrary.OpenJpeg64);
            File.WriteAllBytes(path, bytes);
          } catch (Exception) {
          }

          if (MatchesResource(path, bytes) && !NativeModules.LoadedNames.Contains(path)) {
            try {
              IntPtr handle = NativeModules.Load(path);
              if (handle != IntPtr.Zero) {
                NativeModules.LoadedNames.Add(Path.GetFileNameWithoutExtension(path));
                NativeModules.Handles.Add(handle);
              }
            } catch (Exception) {
              System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
          }
        } catch {
        }
      }

      // Same extract, verify and load sequence as above, for the colour-management library.
      if (!Is64Bit) {
        try {
          string path = Path.Combine(directory, NativeLibraryLoader.Lcms2FileName);
          bytes = null;
          try {
            bytes = LoadResource(NativeLibrary.Lcms2);
            File.WriteAllBytes(path, bytes);
          } catch (Exception) {
          }

          if (MatchesResource(path, bytes) && !NativeModules.LoadedNames.Contains(path)) {
            try {
              IntPtr handle = NativeModules.Load(path);
              if (handle != IntPtr.Zero) {
                NativeModules.LoadedNames.Add(Path.GetFileNameWithoutExtension(path));
                NativeModules.Handles.Add(handle);
              }
            } catch (Exception) {
              System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
          }
        } catch {
        }
      } else {
        try {
          string path = Path.Combine(directory, NativeLibraryLoader.Lcms264FileName);
          bytes = null;
          try {
            bytes = LoadResource(NativeLibrary.Lcms264);
            File.WriteAllBytes(path, bytes);
          } catch (Exception) {
          }

          if (MatchesResource(path, bytes) && !NativeModules.LoadedNames.Contains(path)) {
            try {
              IntPtr handle = NativeModules.Load(path);
              if (handle != IntPtr.Zero) {
                NativeModules.LoadedNames.Add(Path.GetFileNameWithoutExtension(path));
                NativeModules.Handles.Add(handle);
              }
            } catch (Exception) {
              System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
          }
        } catch {
        }
      }

      // Same sequence again, for the WebP library.
      if (!Is64Bit) {
        try {
          string path = Path.Combine(directory, NativeLibraryLoader.LibWebpX86FileName);
          bytes = null;
          try {
            bytes = LoadResource(NativeLibrary.LibWebpX86);
            File.WriteAllBytes(path, bytes);
          } catch (Exception) {
          }

          if (MatchesResource(path, bytes) && !NativeModules.LoadedNames.Contains(path)) {
            try {
              IntPtr handle = NativeModules.Load(path);
              if (handle != IntPtr.Zero) {
                NativeModules.LoadedNames.Add(Path.GetFileNameWithoutExtension(path));
                NativeModules.Handles.Add(handle);
              }
            } catch (Exception) {
              System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
          }
        } catch {
        }
      } else {
        try {
          string path = Path.Combine(directory, NativeLibraryLoader.LibWebpX64FileName);
          bytes = null;
          try {
            bytes = LoadResource(NativeLibrary.LibWebpX64);
            File.WriteAllBytes(path, bytes);
          } catch (Exception) {
          }

          if (MatchesResource(path, bytes) && !NativeModules.LoadedNames.Contains(path)) {
            try {
              IntPtr handle = NativeModules.Load(path);
              if (handle != IntPtr.Zero) {
                NativeModules.LoadedNames.Add(Path.GetFileNameWithoutExtension(path));
                NativeModules.Handles.Add(handle);
              }
            } catch (Exception) {
              System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }
          }
        } catch {
        }
      }
    }

    /// <summary>
    /// Compares the file with the expected bytes one by one. Null expected bytes, a missing file, a
    /// length difference or a read error all give false.
    /// </summary>
    static bool MatchesResource(string path, byte[] expected) {
      if (expected == null || !File.Exists(path)) return false;
      try {
        byte[] actual = File.ReadAllBytes(path);
        if (actual.Length != expected.Length) return false;
        for (int i = 0; i < actual.Length; i++) {
          if (actual[i] != expected[i]) return false;
        }

        return true;
      } catch (Exception) {
        return false;
      }
    }

    static byte[] LoadResource(NativeLibrary library) {
      byte[] data = null;
      string fileName;
      switch (library) {
        case NativeLibrary.OpenJpeg: {
            fileName = NativeLibraryLoader.OpenJpegFileName;
            break;
          }

        case NativeLibrary.OpenJpeg64: {
            fileName = NativeLibraryLoader.OpenJpeg64FileName;
            break;
          }

        case NativeLibrary.Lcms264: {
            fileName = NativeLibraryLoader.Lcms264FileName;
            break;
          }

        case NativeLibrary.Lcms2: {
            fileName = NativeLibraryLoader.Lcms2FileName;
            break;
          }

        case NativeLibrary.LibWebpX64: {
            fileName = NativeLibraryLoader.LibWebpX64FileName;
            break;
          }

        case NativeLibrary.LibWebpX86: {
            fileName = NativeLibraryLoader.LibWebpX86FileName;
            break;
          }

        default: {
            return null;
          }
      }

      string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
      // A missing resource leaves stream null, so stream.Length throws; the static constructor's
      // catch blocks absorb this and bytes stays null.
      Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName + "." + fileName);
      try {
        data = new byte[(int) stream.Length];
        stream.Seek(0, SeekOrigin.Begin);
        stream.Read(data, 0, data.Length);
      } finally {
        if (stream != null) stream.Dispose();
      }

      return data;
    }

    /// <summary>
    /// True when the OpenJpeg build matching the process bitness exists in the chosen folder; it
    /// does not check that the library actually loaded.
    /// </summary>
    public static bool IsOpenJpegAvailable() {
      if (openJpegAvailable == null) {
        string directory = UseTempDirectory ? GetTempDirectory() : NativeDirectory;
        if ((Is64Bit && File.Exists(Path.Combine(directory, NativeLibraryLoader.OpenJpeg64FileName))) || (!Is64Bit && File.Exists(Path.Combine(directory, NativeLibraryLoader.OpenJpegFileName)))) {
          openJpegAvailable = new bool[] {
            true
          };
        } else {
          openJpegAvailable = new bool[1];
        }
      }

      return openJpegAvailable[0];
    }

    public static bool IsPdfExternsAvailable() {
      if (pdfExternsAvailable == null) {
        try {
          pdfExternsAvailable = new bool[1];
        } catch {
          pdfExternsAvailable = new bool[1];
        }
      }

      return pdfExternsAvailable[0];
    }

    /// <summary>
    /// Same file-existence check as IsOpenJpegAvailable, for the Lcms2 build of the current
    /// bitness.
    /// </summary>
    public static bool IsLcmsAvailable() {
      if (lcmsAvailable == null) {
        string directory = UseTempDirectory ? GetTempDirectory() : NativeDirectory;
        if ((Is64Bit && File.Exists(Path.Combine(directory, NativeLibraryLoader.Lcms264FileName))) || (!Is64Bit && File.Exists(Path.Combine(directory, NativeLibraryLoader.Lcms2FileName)))) {
          lcmsAvailable = new bool[] {
            true
          };
        } else {
          lcmsAvailable = new bool[1];
        }
      }

      return lcmsAvailable[0];
    }

    /// <summary>
    /// Same file-existence check, for the LibWebp build of the current bitness.
    /// </summary>
    public static bool IsLibWebpAvailable() {
      if (libWebpAvailable == null) {
        string directory = UseTempDirectory ? GetTempDirectory() : NativeDirectory;
        if ((Is64Bit && File.Exists(Path.Combine(directory, NativeLibraryLoader.LibWebpX64FileName))) || (!Is64Bit && File.Exists(Path.Combine(directory, NativeLibraryLoader.LibWebpX86FileName)))) {
          libWebpAvailable = new bool[] {
            true
          };
        } else {
          libWebpAvailable = new bool[1];
        }
      }

      return libWebpAvailable[0];
    }

    internal enum NativeLibrary {
      None = 0,
      PdfExterns = 1,
      OpenJpeg = 2,
      OpenJpeg64 = 3,
      Lcms2 = 4,
      Lcms264 = 5,
      LibWebpX86 = 6,
      LibWebpX64 = 7
    }
}
internal class ImageDeskewer {
    /// <summary>
    /// DetectSkew returns radians, which are converted to degrees before comparing with minAngle.
    /// When the page is rotated, the caller's bitmap is disposed and replaced through the ref
    /// parameter.
    /// </summary>
    static public void Deskew(ref Bitmap image, double minAngle) {
      var angle = SkewDetector.DetectSkew(image) * 180 / Math.PI;
      if (Math.Abs(angle) > minAngle) {
        var rotated = Rotate(image, angle);
        image.Dispose();
        image = rotated;
      }
    }

    /// <summary>
    /// Rotates about the centre onto a canvas of the same size, so the corners that move outside
    /// the frame are cut off and uncovered areas stay transparent.
    /// </summary>
    static Bitmap Rotate(Bitmap source, double angle, InterpolationMode mode = InterpolationMode.Bilinear) {
      var result = new Bitmap(source.Width, source.Height);
      result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
      using (Graphics graphics = Graphics.FromImage(result)) {
        graphics.InterpolationMode = mode;
        // Moving the origin to the centre, then drawing at minus half the size, makes the rotation
        // turn the image around its middle.
        graphics.TranslateTransform(source.Width / 2, source.Height / 2);
        graphics.RotateTransform(-(float) angle);
        graphics.DrawImage(source, -source.Width / 2, -source.Height / 2, source.Width, source.Height);
      }

      return result;
    }

    static class SkewDetector {
      /// <summary>
      /// Looks for a dark pixel step columns to the right of each dark pixel and counts matches by
      /// vertical shift. The most common shift over step gives the slope of the text lines.
      /// </summary>
      public static double DetectSkew(Bitmap image, float sampleFraction = 0.2f, int maxAngle = 5, bool useDefaultThreshold = false) {
        using (LockedBitmap2 locked = new LockedBitmap2(image, ImageLockMode.ReadOnly)) {
          int threshold = ComputeThreshold(locked, useDefaultThreshold);
          // With a width of 2000 and fraction 0.2, step = 3 + 100 = 103, and maxShift = tan(5°) ×
          // 103 ≈ 9.01, which truncates to 9, so the histogram has 19 bins.
          int step = 3 + (int) (sampleFraction * image.Width / 4f);
          int maxShift = (int) (Math.Tan(maxAngle * Math.PI / 180) * step);
          return FindPeakAngle(ComputeProjection(locked, threshold, step, maxShift), maxShift, step);
        }
      }

      /// <summary>
      /// Finds the bin with the highest count, then refines it to within 0.05 of a bin using a
      /// parabola through that bin and its neighbours.
      /// </summary>
      static double FindPeakAngle(int[] histogram, int maxShift, int step) {
        int max = 0;
        int peak = -1;
        for (int index = 0; index < histogram.Length; index++) {
          if (histogram[index] > max) {
            max = histogram[index];
            peak = index;
          }
        }

        // Bin index minus maxShift gives the signed row shift. If every bin is zero, peak stays -1
        // and the shift is -1 - maxShift with no refinement.
        float shift = peak - maxShift;
        if (peak > 0 && peak < histogram.Length - 2) {
          float left = peak - 1;
          float center = peak;
          float right = peak + 1;
          float leftValue = histogram[(int) left];
          float centerValue = histogram[(int) center];
          float rightValue = histogram[(int) right];
          float best = 0;
          // Samples 41 positions from peak - 1 to peak + 1 in steps of 0.05.
          for (int v = -20; v <= 20; v++) {
            float position = center + v / 20f;
            // Lagrange quadratic through (left, leftValue), (center, centerValue), (right,
            // rightValue) with unit spacing; at position = center it gives centerValue.
            float value = leftValue * (position - center) * (position - right) / (2f) - centerValue * (position - left) * (position - right) + rightValue * (position - left) * (position - center) / (2f);
            if (value > best) {
              best = value;
              shift = position - maxShift;
            }
          }
        }

        // Converts rise over run to an angle in radians: a shift of 9 rows over 103 columns gives
        // about 0.087 rad, roughly 5 degrees.
        return Math.Atan2(shift, step);
      }

      /// <summary>
      /// Hands image geometry and parameters to a worker whose AccumulateRow runs once per row
      /// through ParallelLoop.ParallelFor, all adding into one histogram.
      /// </summary>
      static int[] ComputeProjection(LockedBitmap2 bitmap, int threshold, int step, int maxShift) {
        ProjectionWorker worker = new ProjectionWorker();
        worker.bitmap = bitmap;
        worker.threshold = threshold;
        worker.step = step;
        worker.maxShift = maxShift;
        worker.width = worker.bitmap.Width;
        worker.height = worker.bitmap.Height;
        worker.bytesPerPixel = worker.bitmap.PixelSize;
        worker.stride = worker.bitmap.Stride;
        // One bin per shift from -maxShift to +maxShift, so a shift s is stored at index s +
        // maxShift.
        worker.histogram = new int[1 + worker.maxShift * 2];
        ParallelLoop.ParallelFor(0, worker.height, worker.AccumulateRow);
        return worker.histogram;
      }

      /// <summary>
      /// Uses only the first byte of each pixel. The threshold is 0.6 × (mean + minimum): with min
      /// 20 and mean 200 it is 132, and the defaults give (127 + 0) × 0.6 = 76.
      /// </summary>
      static unsafe int ComputeThreshold(LockedBitmap2 bitmap, bool useDefaults) {
        long min = 255;
        long max = 0;
        long total = 0;
        if (!useDefaults) {
          int width = bitmap.Width;
          int height = bitmap.Height;
          int bytesPerPixel = bitmap.PixelSize;
          for (int y = 0; y < height; y++) {
            byte* row = bitmap.Scan0 + y * bitmap.Stride;
            for (int x = 0; x < width; x++) {
              byte value = row[x * bytesPerPixel];
              if (value < min) min = value;
              if (value > max) max = value;
              total += value;
            }
          }

          // Reduces the running sum to the mean over all width × height sampled pixels.
          total /= width * height;
        } else {
          min = 0;
          max = 255;
          total = 127;
        }

        return (int) ((total + min) * 0.6f);
      }

      internal sealed class ProjectionWorker {
        public LockedBitmap2 bitmap;
        public int bytesPerPixel;
        public int threshold;
        public int step;
        public int width;
        public int maxShift;
        public int height;
        public int stride;
        public int[] histogram;

        /// <summary>
        /// For each dark pixel, checks the pixel step columns to the right on every row within
        /// ±maxShift and adds one to that shift's bin when it is also dark. Pixels too close to the
        /// right edge are skipped.
        /// </summary>
        internal unsafe void AccumulateRow(int row) {
          byte* line = bitmap.Scan0 + row * bitmap.Stride;
          for (int x = 0; x < width; x++) {
            byte value = line[x * bytesPerPixel];
            if (value < threshold) {
              int target = x + step;
              if (target >= width) continue;
              byte* pixel = line + target * bytesPerPixel;
              // Limits shifts to rows that exist: with maxShift 9 at row 3, first = max(0, -6) - 3
              // = -3, so rows above the top are never read.
              int first = Math.Max(0, row - maxShift) - row;
              int last = Math.Min(height - 1, row + maxShift) - row;
              for (int shift = first; shift <= last; shift++) {
                // pixel[shift * stride] steps shift whole rows up or down from the target pixel in
                // the locked buffer.
                if (pixel[shift * stride] < threshold) histogram[shift + maxShift]++;
              }
            }
          }
        }
      }
    }
}
