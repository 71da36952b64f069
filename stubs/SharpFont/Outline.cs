// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): the outline
// (FT_Outline) of the glyph in a glyph slot; it belongs to the slot and changes with the next glyph loaded.
using System;
using System.Runtime.InteropServices;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class Outline
    {
        private readonly IntPtr reference;

        internal Outline(IntPtr reference)
        {
            this.reference = reference;
        }

        /// <summary>The exact bounding box of the outline, curves included (FT_Outline_Get_BBox).</summary>
        public BBox GetBBox()
        {
            BBox box;
            FreeTypeException.Check(FT.FT_Outline_Get_BBox(reference, out box));
            return box;
        }

        /// <summary>Applies the 16.16 matrix to every point (FT_Outline_Transform).</summary>
        public void Transform(FTMatrix matrix)
        {
            FT.FT_Outline_Transform(reference, ref matrix);
        }

        /// <summary>Moves every point by the offsets, in the outline's units (FT_Outline_Translate).</summary>
        public void Translate(int xOffset, int yOffset)
        {
            FT.FT_Outline_Translate(reference, FT.Long(xOffset), FT.Long(yOffset));
        }

        /// <summary>
        /// Walks the outline's contours, calling the move, line, conic and cubic functions in turn
        /// (FT_Outline_Decompose); user is handed to each call. A function that returns non-zero stops the walk,
        /// and that value comes back as a FreeTypeException.
        /// </summary>
        public void Decompose(OutlineFuncs funcInterface, IntPtr user)
        {
            if (funcInterface == null)
            {
                throw new ArgumentNullException("funcInterface");
            }

            OutlineFuncsRec record = funcInterface.ToRecord();
            FreeTypeException.Check(FT.FT_Outline_Decompose(reference, ref record, user));
            GC.KeepAlive(funcInterface);
        }
    }
}
