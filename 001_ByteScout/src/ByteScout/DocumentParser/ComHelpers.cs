/*
 * Exposes fixed integer codes as read-only properties so COM clients, which see this class through
 * an auto-dual interface, get named constants. Output formats are numbered 0 to 3 (JSON, YAML,
 * XML, CSV), and OCR modes 0 to 3 (disabled, auto, forced, font repair).
 */
using System.Runtime.InteropServices;

namespace ByteScout.DocumentParser
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ComHelpers
    {
        public int OUTPUTFORMAT_JSON
        {
            get { return 0; }
        }

        public int OUTPUTFORMAT_YAML
        {
            get { return 1; }
        }

        public int OUTPUTFORMAT_XML
        {
            get { return 2; }
        }

        public int OUTPUTFORMAT_CSV
        {
            get { return 3; }
        }

        public int OCRMODE_DISABLED
        {
            get { return 0; }
        }

        public int OCRMODE_AUTO
        {
            get { return 1; }
        }

        public int OCRMODE_FORCED
        {
            get { return 2; }
        }

        public int OCRMODE_REPAIRFONTS
        {
            get { return 3; }
        }
    }
}
