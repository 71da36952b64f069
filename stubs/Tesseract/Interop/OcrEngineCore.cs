// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): one TessBaseAPI
// handle of Debian's libtesseract5, shared by Tesseract.Tesseract3Api and Tesseract4.Tesseract4Api. Failures
// are raised through the exception factory the public class gives, so that each namespace throws its own
// TesseractException.
using System;

namespace Tesseract.Interop
{
    internal sealed class OcrEngineCore : IDisposable
    {
        private const int OsdOnlyMode = 0;

        private const int TesseractOnlyEngine = 0;

        private const string OsdLanguage = "osd";

        private readonly Func<string, Exception> failure;

        private readonly string dataPath;

        private readonly string language;

        private IntPtr handle;

        internal OcrEngineCore(string dataPath, string language, int engineMode, Func<string, Exception> failure)
        {
            this.failure = failure;
            this.dataPath = dataPath;
            this.language = language;
            handle = TessApi.TessBaseAPICreate();
            if (handle == IntPtr.Zero)
            {
                throw failure("Failed to create the Tesseract engine.");
            }

            // The data path is the folder that holds the .traineddata files.
            if (TessApi.TessBaseAPIInit2(handle, Utf8.ToNative(dataPath), Utf8.ToNative(language), engineMode) != 0)
            {
                TessApi.TessBaseAPIDelete(handle);
                handle = IntPtr.Zero;
                throw failure("Failed to initialise the Tesseract engine for language \"" + language + "\" with the data in \"" + dataPath + "\".");
            }
        }

        internal Func<string, Exception> Failure
        {
            get { return failure; }
        }

        internal IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("TesseractEngine");
                }

                return handle;
            }
        }

        /// <summary>Sets a Tesseract variable through SetDebugVariable; false when Tesseract refuses it.</summary>
        internal bool SetDebugVariable(string name, string value)
        {
            return TessApi.TessBaseAPISetDebugVariable(Handle, Utf8.ToNative(name), Utf8.ToNative(value)) != 0;
        }

        /// <summary>Gives the image to Tesseract with the segmentation mode; recognition runs when a page asks for it.</summary>
        internal OcrPageCore Process(PixImage image, int pageSegMode)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            TessApi.TessBaseAPISetPageSegMode(Handle, pageSegMode);
            TessApi.TessBaseAPISetImage2(Handle, image.Handle);
            return new OcrPageCore(this, image);
        }

        /// <summary>
        /// Orientation and script detection of the image. libtesseract5 runs it with the classifier of the engine
        /// it is called on, so it needs an engine loaded with the "osd" data (osd.traineddata in the data folder);
        /// an engine of another language gets one of its own for the call.
        /// </summary>
        internal bool DetectOrientationScript(PixImage image, out int degrees, out float confidence)
        {
            IntPtr scriptName;
            float scriptConfidence;
            if (language == OsdLanguage)
            {
                return TessApi.TessBaseAPIDetectOrientationScript(Handle, out degrees, out confidence, out scriptName, out scriptConfidence) != 0;
            }

            IntPtr osd = TessApi.TessBaseAPICreate();
            if (osd == IntPtr.Zero)
            {
                throw failure("Failed to create the Tesseract engine for orientation detection.");
            }

            try
            {
                if (TessApi.TessBaseAPIInit2(osd, Utf8.ToNative(dataPath), Utf8.ToNative(OsdLanguage), TesseractOnlyEngine) != 0)
                {
                    throw failure("Failed to load the orientation detection data (osd.traineddata) from \"" + dataPath + "\".");
                }

                TessApi.TessBaseAPISetPageSegMode(osd, OsdOnlyMode);
                TessApi.TessBaseAPISetImage2(osd, image.Handle);
                bool detected = TessApi.TessBaseAPIDetectOrientationScript(osd, out degrees, out confidence, out scriptName, out scriptConfidence) != 0;
                TessApi.TessBaseAPIEnd(osd);
                return detected;
            }
            finally
            {
                TessApi.TessBaseAPIDelete(osd);
            }
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                TessApi.TessBaseAPIEnd(handle);
                TessApi.TessBaseAPIDelete(handle);
                handle = IntPtr.Zero;
            }
        }
    }

    internal sealed class OcrPageCore : IDisposable
    {
        private readonly OcrEngineCore engine;

        private readonly PixImage image;

        private bool recognized;

        private bool disposed;

        internal OcrPageCore(OcrEngineCore engine, PixImage image)
        {
            this.engine = engine;
            this.image = image;
        }

        private IntPtr Handle
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException("Page");
                }

                return engine.Handle;
            }
        }

        /// <summary>Runs recognition once and returns an iterator over the results (empty when nothing was found).</summary>
        internal OcrResultIteratorCore GetIterator()
        {
            IntPtr api = Handle;
            if (!recognized)
            {
                if (TessApi.TessBaseAPIRecognize(api, IntPtr.Zero) != 0)
                {
                    throw engine.Failure("Tesseract failed to recognise the image.");
                }

                recognized = true;
            }

            return new OcrResultIteratorCore(TessApi.TessBaseAPIGetIterator(api));
        }

        /// <summary>
        /// Orientation and script detection (needs osd.traineddata in the data folder). The orientation is 0 (up),
        /// 1 (right), 2 (down) or 3 (left), as in Tesseract's own numbering.
        /// </summary>
        internal void DetectOrientation(out int orientation, out float confidence)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Page");
            }

            int degrees;
            if (!engine.DetectOrientationScript(image, out degrees, out confidence))
            {
                throw engine.Failure("Tesseract failed to detect the page orientation.");
            }

            orientation = (degrees / 90) & 3;
        }

        /// <summary>Runs layout analysis and reads the orientation of the first block it found.</summary>
        internal int AnalyseLayoutOrientation()
        {
            IntPtr iterator = TessApi.TessBaseAPIAnalyseLayout(Handle);
            if (iterator == IntPtr.Zero)
            {
                throw engine.Failure("Tesseract's layout analysis found no block.");
            }

            try
            {
                int orientation;
                int writingDirection;
                int textlineOrder;
                float deskewAngle;
                TessApi.TessPageIteratorOrientation(iterator, out orientation, out writingDirection, out textlineOrder, out deskewAngle);
                return orientation;
            }
            finally
            {
                TessApi.TessPageIteratorDelete(iterator);
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                IntPtr api;
                try
                {
                    api = engine.Handle;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                TessApi.TessBaseAPIClear(api);
            }
        }
    }

    internal sealed class OcrResultIteratorCore : IDisposable
    {
        // Zero when recognition found nothing: then there is no element at all.
        private IntPtr handle;

        internal OcrResultIteratorCore(IntPtr handle)
        {
            this.handle = handle;
        }

        /// <summary>The UTF-8 text of the current element at the level, or null where there is none.</summary>
        internal string GetText(int level)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }

            IntPtr text = TessApi.TessResultIteratorGetUTF8Text(handle, level);
            try
            {
                return Utf8.FromNative(text);
            }
            finally
            {
                if (text != IntPtr.Zero)
                {
                    TessApi.TessDeleteText(text);
                }
            }
        }

        /// <summary>Mean confidence (0 to 100) of the current element at the level.</summary>
        internal float GetConfidence(int level)
        {
            if (handle == IntPtr.Zero)
            {
                return 0f;
            }

            return TessApi.TessResultIteratorConfidence(handle, level);
        }

        /// <summary>Bounding box in image pixels, top-left origin; right and bottom are exclusive.</summary>
        internal bool TryGetBoundingBox(int level, out int left, out int top, out int right, out int bottom)
        {
            left = top = right = bottom = 0;
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            IntPtr pageIterator = TessApi.TessResultIteratorGetPageIterator(handle);
            return TessApi.TessPageIteratorBoundingBox(pageIterator, level, out left, out top, out right, out bottom) != 0;
        }

        internal bool Next(int level)
        {
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            return TessApi.TessResultIteratorNext(handle, level) != 0;
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                TessApi.TessResultIteratorDelete(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
