// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): what Tesseract's
// layout analysis found for the first block of a Tesseract4Page.
namespace Tesseract4
{
    public sealed class Tesseract4Layout
    {
        private readonly Tesseract4OrientationInfo properties;

        internal Tesseract4Layout(Tesseract4OrientationInfo properties)
        {
            this.properties = properties;
        }

        public Tesseract4OrientationInfo GetProperties()
        {
            return properties;
        }
    }
}
