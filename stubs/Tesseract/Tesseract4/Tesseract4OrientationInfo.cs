// Stand-in for the Tesseract OCR wrapper (outside code that no served package provides): the orientation
// Tesseract's layout analysis gives a block.
namespace Tesseract4
{
    public struct Tesseract4OrientationInfo
    {
        private readonly Orientation orientation;

        public Tesseract4OrientationInfo(Orientation orientation)
        {
            this.orientation = orientation;
        }

        public Orientation Orientation
        {
            get { return orientation; }
        }
    }
}
