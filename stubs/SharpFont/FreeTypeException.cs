// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the error raised
// when a libfreetype6 call returns a non-zero FT_Error.
using System;

namespace SharpFont
{
    public class FreeTypeException : Exception
    {
        private readonly int error;

        public FreeTypeException(int error)
            : base("FreeType error " + error + " (0x" + error.ToString("X2") + ").")
        {
            this.error = error;
        }

        /// <summary>The FT_Error code.</summary>
        public int Error
        {
            get { return error; }
        }

        internal static void Check(int error)
        {
            if (error != 0)
            {
                throw new FreeTypeException(error);
            }
        }
    }
}
