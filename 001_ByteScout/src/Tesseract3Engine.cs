/*
 * Runs Tesseract OCR over System.Drawing images through the Tesseract3Api wrapper. The constructor
 * unpacks native libraries embedded as resources into a platform folder under the temp directory,
 * once per process under a static lock. It then points the library loader's search path there
 * before any engine is created. Each recognition or orientation call builds its own engine,
 * converts the image to a Tesseract3Image, processes it, and disposes everything before returning.
 * No engine state is kept between calls, only the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using Tesseract;
using Orientation = Tesseract.Orientation;
using PageSegMode = Tesseract.PageSegMode;
using PageIteratorLevel = Tesseract.PageIteratorLevel;
using TesseractException = Tesseract.TesseractException;


internal class Tesseract3Engine : OcrEngine, System.IDisposable
{
  private readonly string dataPath;

  /// <summary>
  /// Counts constructions across all instances; only the construction that raises it to 1 extracts
  /// the libraries.
  /// </summary>
  private static int instanceCount;

  private string whitelist;
  private string blacklist;
  private bool isEnabled;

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
    get { return isEnabled; }
    set { isEnabled = value; }
  }

  private readonly string[] libraryFiles = new[]
  {
    "libtesseract420.dll",
    "libleptonica-1.78.0.dll",
  };

  #region Constructors

  public Tesseract3Engine(string dataPath)
  {

    // Pointer size picks the resource folder: IntPtr.Size 4 means a 32-bit process, so "x86";
    // otherwise "x64".
    string strPlatform = (IntPtr.Size == 4 ? "x86" : "x64");
    string tmpPath = Path.Combine(System.IO.Path.GetTempPath(), @"tessdata");
    string tmpFileName = Path.Combine(tmpPath, strPlatform);

    this.dataPath = dataPath;
    lock (syncRoot)
    {
      // Incrementing inside the lock makes a concurrent second constructor wait until extraction
      // finishes, instead of going on while the files are still half-written.
      if (Interlocked.Increment(ref instanceCount) == 1)
      {

        if (!Directory.Exists(tmpFileName))
        {
          Directory.CreateDirectory(tmpFileName);
        }



        foreach (string file in libraryFiles)
        {
          string destFile = Path.Combine(tmpFileName, file);

          using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + @"." + strPlatform + @"." + file))
          {
            // The whole resource is read into memory so it can be both written out and compared
            // with a copy already on disk.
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
              // A failed write, such as when the destination is held open elsewhere, is tolerated
              // only if the file on disk already holds exactly these bytes; otherwise the original
              // exception is rethrown.
              if (!FileMatches(destFile, resBuf))
              {
                throw;
              }
            }

          }

        }
      }
    }

    InteropDotNet.LibraryLoader.Instance.CustomSearchPath = tmpPath;   // look for native dll's in the extracted temp directory
  }

  #endregion Constructors

  /// <summary>
  /// Compares a file byte for byte with an expected buffer; a length mismatch, any differing byte,
  /// or any read error yields false.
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
  /// Uses its own datapath argument rather than the path given to the constructor. OSD-only
  /// processing yields a Tesseract orientation, which is cast to PageOrientation2 by numeric value.
  /// If Tesseract throws, the result defaults to PageUp with confidence 20.
  /// </summary>
  public void DetectOrientation(Image image, string datapath, string language, out PageOrientation2 orientation, out float confidence)
  {
    using (var engine = new Tesseract3Api(datapath, language, Tesseract.Stage.Default))
    {
      using (var img = ConvertToPix(image))
      {
        try
        {
          Orientation pageOrientation;
          using (var page = engine.Process(img, PageSegMode.OsdOnly))
          {
            page.DetectOrientation(out pageOrientation, out confidence);
          }
          orientation = (PageOrientation2)pageOrientation;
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
    // Word-level recognition with automatic page segmentation; UseSparseText is not consulted
    // here.
    return RecognizeWords(image, language, PageSegMode.Auto, PageIteratorLevel.Word);
  }



  /// <summary>
  /// Builds a fresh engine per call and passes any non-empty Whitelist and Blacklist to it as debug
  /// variables before processing. The iterator walks elements at the requested level and keeps
  /// those with non-blank text, recording confidence and, when one is reported, the bounding box.
  /// </summary>
  public RecognizedWord[] RecognizeWords(Image image, string language, PageSegMode pageSegMode, PageIteratorLevel pageIteratorLevel)
  {
    List<RecognizedWord> result = new List<RecognizedWord>();
    using (var engine = new Tesseract3Api(dataPath, language, Tesseract.Stage.Default))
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

                Tesseract3Box rect;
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
                  // An element whose box covers the whole image is dropped: on an 800x600 image,
                  // (0, 0, 800, 600) is skipped, while any smaller box is kept.
                  result.Add(d);
                }
              }

            } while (iter.Next(pageIteratorLevel));
          }

          // An empty array comes back when no element has visible text.
          return result.ToArray();
        }
      }
    }
  }



  /// <summary>
  /// Direct conversion is tried first; any failure, such as the Bitmap cast throwing for another
  /// Image type, falls back to a round trip through a PNG file.
  /// </summary>
  private static Tesseract3Image ConvertToPix(Image image)
  {
    Tesseract3Image img;
    try
    {
      img = Tesseract3PixFactory.ToPix((Bitmap)image);
    }
    catch
    {
      img = ConvertViaTempFile(image);
    }
    return img;
  }



  private static Tesseract3Image ConvertViaTempFile(Image image)
  {
    // A GUID-named PNG in the temp directory keeps concurrent calls from sharing a file; it is
    // deleted once loaded.
    string tempFile = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString() + ".png";
    image.Save(tempFile, ImageFormat.Png);
    Tesseract3Image p = Tesseract3Image.LoadFromFile(tempFile);
    System.IO.File.Delete(tempFile);
    return p;
  }



  #endregion Functions
}
