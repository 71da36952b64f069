// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): one font face
// (FT_Face) of libfreetype6. The constructors and SetCharSize are here because nothing in the callers makes a
// face yet and a scalable glyph cannot be loaded before a size is set.
using System;
using System.Runtime.InteropServices;
using System.Text;
using SharpFont.Interop;

namespace SharpFont
{
    public sealed class Face : IDisposable
    {
        private IntPtr reference;

        // Font data of a face made from memory; FreeType reads it for as long as the face lives.
        private IntPtr memory;

        private GlyphSlot glyph;

        public Face(Library library, string path, int faceIndex)
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            byte[] name = new byte[Encoding.UTF8.GetByteCount(path) + 1];
            Encoding.UTF8.GetBytes(path, 0, path.Length, name, 0);
            FreeTypeException.Check(FT.FT_New_Face(library.Reference, name, FT.Long(faceIndex), out reference));
        }

        public Face(Library library, byte[] file, int faceIndex)
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            memory = Marshal.AllocHGlobal(file.Length);
            Marshal.Copy(file, 0, memory, file.Length);
            int error = FT.FT_New_Memory_Face(library.Reference, memory, FT.Long(file.Length), FT.Long(faceIndex), out reference);
            if (error != 0)
            {
                Marshal.FreeHGlobal(memory);
                memory = IntPtr.Zero;
                throw new FreeTypeException(error);
            }
        }

        internal IntPtr Reference
        {
            get
            {
                if (reference == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("Face");
                }

                return reference;
            }
        }

        private FaceRec Record
        {
            get { return (FaceRec)Marshal.PtrToStructure(Reference, typeof(FaceRec)); }
        }

        /// <summary>Number of glyphs in the face.</summary>
        public int GlyphCount
        {
            get { return (int)Record.num_glyphs.ToInt64(); }
        }

        /// <summary>The character maps of the face, in the font's order.</summary>
        public CharMap[] CharMaps
        {
            get
            {
                FaceRec record = Record;
                CharMap[] charMaps = new CharMap[record.num_charmaps];
                for (int i = 0; i < charMaps.Length; i++)
                {
                    charMaps[i] = new CharMap(Marshal.ReadIntPtr(record.charmaps, i * IntPtr.Size));
                }

                return charMaps;
            }
        }

        /// <summary>The glyph slot that LoadGlyph fills.</summary>
        public GlyphSlot Glyph
        {
            get
            {
                if (glyph == null)
                {
                    glyph = new GlyphSlot(Record.glyph);
                }

                return glyph;
            }
        }

        /// <summary>Sets the character size in points (26.6) at the given resolutions in dpi.</summary>
        public void SetCharSize(Fixed26Dot6 width, Fixed26Dot6 height, uint horizontalResolution, uint verticalResolution)
        {
            FreeTypeException.Check(FT.FT_Set_Char_Size(Reference, FT.Long(width.Value), FT.Long(height.Value), horizontalResolution, verticalResolution));
        }

        public void SetCharmap(CharMap charmap)
        {
            if (charmap == null)
            {
                throw new ArgumentNullException("charmap");
            }

            FreeTypeException.Check(FT.FT_Set_Charmap(Reference, charmap.Reference));
        }

        /// <summary>Loads a glyph into the glyph slot; the target picks the hinting (and, with Render, the bitmap kind).</summary>
        public void LoadGlyph(uint glyphIndex, LoadFlags flags, LoadTarget target)
        {
            FreeTypeException.Check(FT.FT_Load_Glyph(Reference, glyphIndex, (int)flags | (int)target));
        }

        /// <summary>Glyph index of a glyph name, or 0 when the font has no such name.</summary>
        public uint GetNameIndex(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            byte[] bytes = new byte[Encoding.ASCII.GetByteCount(name) + 1];
            Encoding.ASCII.GetBytes(name, 0, name.Length, bytes, 0);
            return FT.FT_Get_Name_Index(Reference, bytes);
        }

        /// <summary>Glyph index of a character code in the selected charmap, or 0 when it is not mapped.</summary>
        public uint GetCharIndex(uint charCode)
        {
            return FT.FT_Get_Char_Index(Reference, new UIntPtr(charCode));
        }

        /// <summary>First character code of the selected charmap and its glyph index (0 when the charmap is empty).</summary>
        public uint GetFirstChar(out uint glyphIndex)
        {
            return (uint)FT.FT_Get_First_Char(Reference, out glyphIndex).ToUInt64();
        }

        /// <summary>Next character code after charCode and its glyph index (0 past the last one).</summary>
        public uint GetNextChar(uint charCode, out uint glyphIndex)
        {
            return (uint)FT.FT_Get_Next_Char(Reference, new UIntPtr(charCode), out glyphIndex).ToUInt64();
        }

        public void Dispose()
        {
            if (reference != IntPtr.Zero)
            {
                FT.FT_Done_Face(reference);
                reference = IntPtr.Zero;
                glyph = null;
            }

            if (memory != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(memory);
                memory = IntPtr.Zero;
            }
        }
    }
}
