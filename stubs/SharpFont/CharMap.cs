// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): one character map
// (FT_CharMap) of a face; it belongs to the face and lives as long as the face.
using System;

namespace SharpFont
{
    public sealed class CharMap
    {
        private readonly IntPtr reference;

        internal CharMap(IntPtr reference)
        {
            this.reference = reference;
        }

        internal IntPtr Reference
        {
            get { return reference; }
        }
    }
}
