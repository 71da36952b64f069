/*
 * Runs Tesseract OCR over System.Drawing images through the Tesseract4Api wrapper. The constructor
 * chooses between two sets of native libraries embedded as resources. It unpacks the chosen set
 * into a temp folder once per process under a static lock, then points the library loader's search
 * path there. Recognition and orientation calls each create an engine, convert the image to a Pix,
 * process it, and dispose it. Orientation detection adds a word-shape check that can override a
 * sideways result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using Tesseract4;

internal class Tesseract4Engine : OcrEngine, System.IDisposable
{

  private readonly string dataPath;

  /// <summary>
  /// Shared by both constructor branches, so only the first construction in the process extracts
  /// anything, whichever branch it takes.
  /// </summary>
  private static int instanceCount;


  private string whitelist;
  private string blacklist;
  private bool useSparseText;

  private static readonly object syncRoot = new object();

  public string Whitelist
  {
    get { return whitelist; }
    set { whitelist = value; }
  }

  public string Blacklist
  {
    get { return blacklist; }
    set { blacklist = value; }
  }

  public bool UseSparseText
  {
    get { return useSparseText; }
    set { useSparseText = value; }
  }

  /// <summary>
  /// The second entry is a decoded name; the alternative branch also compares against it to choose
  /// that file's resource prefix.
  /// </summary>
  readonly string[] libraryFiles = new[] { "libtesseract41.dll", ResourceStrings.DecodeString("", 62012), };

  #region Constructors

  public Tesseract4Engine(string dataPath, bool useAlternativeLibraries)
  {
    this.dataPath = dataPath;
    string strPlatform = (IntPtr.Size == 4 ? "x86" : "x64");

    // The check is guarded because resolving or probing the system folder can throw; a failure
    // counts as the file being absent.
    bool requiredFileExists = false;
    try
    {
      requiredFileExists = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), ResourceStrings.DecodeString("", 58107)));
    }
    catch
    {
    }

    // The alternative set is used only when the caller asks for it and the system file exists; the
    // early return skips the default extraction below.
    if (requiredFileExists & useAlternativeLibraries)
    {
      Log2.AppendLog(ResourceStrings.DecodeString("", 62554));
      string alternativePath = Path.Combine(System.IO.Path.GetTempPath(), ResourceStrings.DecodeString("", 61953));
      string alternativeFileName = Path.Combine(alternativePath, strPlatform);
      lock (syncRoot)
      {
        if (Interlocked.Increment(ref instanceCount) == 1)
        {
          foreach (string file in this.libraryFiles)
          {
            // The resource prefix is the platform name, with a decoded suffix appended only for
            // the second library entry.
            ExtractLibrary(alternativeFileName, strPlatform + (file == ResourceStrings.DecodeString("", 62012) ? ResourceStrings.DecodeString("", 62920) : ""), file);
          }
        }
      }
      // Points the loader at the alternative folder, the parent of the platform subfolder the
      // files went into.
      InteropDotNet.LibraryLoader.Instance.CustomSearchPath = alternativePath;
      return;
    }

    // Records which condition led to the default libraries: the system file missing, or
    // alternatives not requested.
    Log2.AppendLog(!requiredFileExists ? ResourceStrings.DecodeString("", 61297) : ResourceStrings.DecodeString("", 61149));

    string tmpPath = Path.Combine(System.IO.Path.GetTempPath(), @"tessdata");
    string tmpFileName = Path.Combine(tmpPath, strPlatform);
    lock (syncRoot)
    {
      if (Interlocked.Increment(ref instanceCount) == 1)
      {
        foreach (string file in this.libraryFiles)
        {
          ExtractLibrary(tmpFileName, strPlatform, file);
        }
      }
    }
    InteropDotNet.LibraryLoader.Instance.CustomSearchPath = tmpPath;   // look for native dll's in the extracted temp directory
  }

  #endregion Constructors

  private static void ExtractLibrary(string directory, string platform, string file)
  {
    if (!Directory.Exists(directory))
    {
      DirectoryInfo di = Directory.CreateDirectory(directory);
    }

    string destFile = Path.Combine(directory, file);

    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + @"." + platform + @"." + file))
    {
      byte[] resBuf = new byte[stream.Length];
      stream.Read(resBuf, 0, resBuf.Length);
      try
      {
        using (System.IO.FileStream fs = new System.IO.FileStream(destFile, System.IO.FileMode.Create))
        {
          fs.Write(resBuf, 0, resBuf.Length);
          fs.Flush();
        }
      }
      catch
      {
        // A failed write is tolerated only when the file already on disk is byte-identical to the
        // resource, such as a copy held open elsewhere; otherwise the exception propagates.
        if (!FileMatches(destFile, resBuf))
        {
          throw;
        }
      }
    }
  }

  /// <summary>
  /// True only for identical length and identical bytes; an unreadable file gives false.
  /// </summary>
  private static bool FileMatches(string path, byte[] expected)
  {
    try
    {
      byte[] actual = File.ReadAllBytes(path);
      if (actual.Length != expected.Length)
      {
        return false;
      }
      for (int i = 0; i < actual.Length; i++)
      {
        if (actual[i] != expected[i])
        {
          return false;
        }
      }
      return true;
    }
    catch
    {
      return false;
    }
  }

  public void Dispose()
  {

  }


  /// <summary>
  /// Processes in sparse-text-with-OSD mode and takes the layout's orientation at confidence 100.
  /// Any TesseractException resets the result to PageUp at confidence 20.
  /// </summary>
  public void DetectOrientation(Image image, string datapath, string language, out PageOrientation2 orientation, out float confidence)
  {
    using (var engine = new Tesseract4Api(datapath, language, Tesseract4.Tone.Default))
    {
      using (var img = ConvertToPix(image))
      {
        try
        {
          using (var page = engine.Process(img, PageSegMode.SparseTextOsd))
          {
            Tesseract4OrientationInfo info = page.AnalyseLayout().GetProperties();
            orientation = (PageOrientation2)info.Orientation;
            confidence = 100f;
            // A PageLeft result is double-checked against word shapes: it stands only if enough
            // sampled words are taller than they are wide.
            if (info.Orientation == Orientation.PageLeft)
            {
              using (var iter = page.GetIterator())
              {
                int wordCount = 0;
                int tallWordCount = 0;
                do
                {
                  string text = iter.GetText(PageIteratorLevel.Word);
                  // Only words with at least three non-blank characters count, and an element
                  // spanning the whole image is skipped unless it has no bounding box.
                  if (text != null && text.Trim().Length >= 3)
                  {
                    Tesseract4Box rect;
                    if (!iter.TryGetBoundingBox(PageIteratorLevel.Word, out rect)
                        || rect.X != 0
                        || rect.Y != 0
                        || rect.Width != image.Width
                        || rect.Height != image.Height)
                    {
                      wordCount++;
                      if (rect.Height > rect.Width)
                      {
                        tallWordCount++;
                      }
                    }
                  }
                } while (wordCount <= 20 && iter.Next(PageIteratorLevel.Word));

                // Sampling stops once 21 words have been counted. With 21 words and 2 tall ones,
                // 2*100/21 is 9 in integer arithmetic, which is below 10, so the page becomes
                // PageUp at confidence 20. With 3 tall ones the ratio is 14, and PageLeft stays.
                // If no words were counted, PageLeft also stays.
                if (wordCount > 0 && tallWordCount * 100 / wordCount < 10)
                {
                  orientation = PageOrientation2.PageUp;
                  confidence = 20f;
                }
              }
            }
          }
        }
        catch (TesseractException)
        {
          orientation = PageOrientation2.PageUp;
          confidence = 20f;
        }
      }
    }
  }


  #region Functions

  public RecognizedWord[] GetWords(Image image, string language)
  {
    // UseSparseText switches segmentation from automatic to sparse text for word recognition.
    PageSegMode pageSegMode = UseSparseText ? PageSegMode.SparseText : PageSegMode.Auto;
    return RecognizeWords(image, language, pageSegMode, PageIteratorLevel.Word);
  }


  /// <summary>
  /// Each call builds and disposes its own engine and passes non-empty Whitelist and Blacklist
  /// values as debug variables. Elements at the given level are kept when their text is non-blank,
  /// with confidence and, if reported, the bounding box.
  /// </summary>
  public RecognizedWord[] RecognizeWords(Image image, string language, PageSegMode pageSegMode, PageIteratorLevel pageIteratorLevel)
  {
    List<RecognizedWord> result = new List<RecognizedWord>();

    using (var engine = new Tesseract4Api(dataPath, language, Tesseract4.Tone.Default))
    {

      if (!string.IsNullOrEmpty(Whitelist))
      {
        engine.SetDebugVariable("load_system_dawg", Whitelist);
      }

      if (!string.IsNullOrEmpty(Blacklist))
      {
        engine.SetDebugVariable("load_freq_dawg", Blacklist);
      }

      using (var img = ConvertToPix(image)) //Convert the Bitmap to Pix
      {
        using (var page = engine.Process(img, pageSegMode))
        {
          using (var iter = page.GetIterator())
          {
            do
            {
              string text = iter.GetText(pageIteratorLevel);

              if (text != null && text.Trim().Length > 0)
              {
                RecognizedWord d = new RecognizedWord();
                d.Confidence = iter.GetConfidence(pageIteratorLevel);
                d.Text = text;
                Tesseract4Box rect;
                if (iter.TryGetBoundingBox(pageIteratorLevel, out rect))
                {
                  d.Bounds = new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
                }

                // Bug fix: don't doing anything for the whole-image element
                if (rect.X != 0
                    || rect.Y != 0
                    || rect.Width != image.Width
                    || rect.Height != image.Height)
                {
                  // Boxes equal to the full image at the origin are left out, so a 1000x700 image
                  // never yields a (0, 0, 1000, 700) entry.
                  result.Add(d);
                }
              }

            } while (iter.Next(pageIteratorLevel));
          }
          // An empty array comes back when nothing survives the filters.
          return result.ToArray();
        }
      }
    }
  }



  /// <summary>
  /// Direct conversion needs a Bitmap; a failing cast or conversion falls back to writing and
  /// reloading a temporary PNG.
  /// </summary>
  private static Pix ConvertToPix(Image image)
  {
    Pix img;

    try
    {
      img = Tesseract4PixFactory.ToPix((Bitmap)image);
    }
    catch
    {
      img = ConvertViaTempFile(image);
    }

    return img;
  }



  private static Pix ConvertViaTempFile(Image image)
  {
    // A unique GUID name keeps parallel calls from sharing a file, and the file is removed right
    // after the Pix loads it.
    string tempFile = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString() + ".png";
    image.Save(tempFile, ImageFormat.Png);
    Pix p = Pix.LoadFromFile(tempFile);
    System.IO.File.Delete(tempFile);
    return p;
  }


  #endregion Functions
}
