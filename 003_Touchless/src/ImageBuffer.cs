/*
 * Holds an image as separate byte planes, one per channel, each of Width*Height bytes in row-major
 * order, with ChannelFlags deciding which planes exist. Gray images keep their single plane in
 * Red, leaving Green and Blue null, and every reader falls back to Red when they are missing.
 * ChangeChannels and Resize replace the plane arrays in place. ToRgbaBytes and ToTga read
 * whichever planes are present to build interleaved output, so the flags and the non-null planes
 * must stay in step.
 */
using System;

internal class ImageBuffer
{
    /// <summary>
    /// Width and Height set the length of every plane; pixel (x, y) lives at index y * Width + x.
    /// </summary>
    public int Width;
    public int Height;
    public ChannelFlags Channels;
    public byte[] Red;
    public byte[] Green;
    public byte[] Blue;
    public byte[] Alpha;
    public byte[] Mask;

    /// <summary>
    /// Values are bit flags meant to be combined, for example Color | HasAlpha gives 6.
    /// </summary>
    [Flags]
    public enum ChannelFlags
    {
        Gray = 1,
        Color = 2,
        HasAlpha = 4,
        HasMask = 8
    }

    public enum ResultCode
    {
        Success = 0
    }

    public ImageBuffer(int width, int height, ChannelFlags channels)
    {
        this.Width = width;
        this.Height = height;
        this.Channels = channels;
        int num = width * height;
        // When Gray and Color are both set, the else branch is skipped, so only Red is allocated
        // and Green and Blue stay null.
        if ((channels & ChannelFlags.Gray) != 0)
        {
            this.Red = new byte[num];
        }
        else if ((channels & ChannelFlags.Color) != 0)
        {
            this.Red = new byte[num];
            this.Green = new byte[num];
            this.Blue = new byte[num];
        }
        if ((channels & ChannelFlags.HasAlpha) != 0)
        {
            this.Alpha = new byte[num];
        }
        if ((channels & ChannelFlags.HasMask) != 0)
        {
            this.Mask = new byte[num];
        }
    }

    public void ChangeChannels(ChannelFlags channels)
    {
        if (this.Channels == channels)
            return;

        int num = this.Width * this.Height;
        // Added flags are those present in the new flags but not in the old ones.
        int added = ((int)this.Channels ^ (int)channels) & (int)channels;
        // Because & binds tighter than ^, this is old ^ (new & old), the flags present before but
        // not after; for old 6 (Color|HasAlpha) and new 5 (Gray|HasAlpha) it gives 2, so only
        // Color counts as removed, while added above gives 1 (Gray).
        ChannelFlags removed = this.Channels ^ channels & this.Channels;

        if ((added & (int)ChannelFlags.Color) != 0)
        {
            // Adding Color also replaces Red, so gray values held there are dropped and all three
            // planes start at zero.
            this.Red = new byte[num];
            this.Green = new byte[num];
            this.Blue = new byte[num];
        }
        else if ((removed & ChannelFlags.Color) != 0)
        {
            // Red stays when Gray remains, because it is the gray plane.
            if ((channels & ChannelFlags.Gray) == 0)
                this.Red = null;
            this.Green = null;
            this.Blue = null;
        }

        if ((added & (int)ChannelFlags.HasAlpha) != 0)
        {
            this.Alpha = new byte[num];
            // A new alpha plane is filled with 255 so existing pixels stay fully opaque; a new
            // mask plane is left at zero.
            Fill(this.Alpha, 255);
        }
        else if ((removed & ChannelFlags.HasAlpha) != 0)
        {
            this.Alpha = null;
        }

        if ((added & (int)ChannelFlags.HasMask) != 0)
        {
            this.Mask = new byte[num];
        }
        else if ((removed & ChannelFlags.HasMask) != 0)
        {
            this.Mask = null;
        }

        this.Channels = channels;
    }

    public void Resize(int width, int height)
    {
        if (width == this.Width && height == this.Height)
            return;

        byte[] red = null;
        byte[] green = null;
        byte[] blue = null;
        byte[] alpha = null;
        byte[] mask = null;
        int num = width * height;
        int index = 0;

        // Only planes that already exist get a resized array, so which planes are null stays the
        // same after the resize.
        if (this.Red != null) red = new byte[num];
        if (this.Green != null) green = new byte[num];
        if (this.Blue != null) blue = new byte[num];
        if (this.Alpha != null) alpha = new byte[num];
        if (this.Mask != null) mask = new byte[num];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Nearest-neighbour sampling with integer division: shrinking a 4x4 image to 2x2,
                // pixel (1, 1) reads source row 1*4/2 = 2 and column 1*4/2 = 2, index 2*4+2 = 10.
                int source = y * this.Height / height * this.Width + x * this.Width / width;
                if (this.Red != null) red[index] = this.Red[source];
                if (this.Green != null) green[index] = this.Green[source];
                if (this.Blue != null) blue[index] = this.Blue[source];
                if (this.Alpha != null) alpha[index] = this.Alpha[source];
                if (this.Mask != null) mask[index] = this.Mask[source];
                index++;
            }
        }

        // The new size is stored only after the loop because the source index depends on the old
        // Width and Height.
        this.Width = width;
        this.Height = height;
        this.Red = red;
        this.Green = green;
        this.Blue = blue;
        this.Alpha = alpha;
        this.Mask = mask;
    }

    // Rows are written bottom-up
    public byte[] ToRgbaBytes()
    {
        // Output is always four bytes per pixel, whatever channels the image has.
        byte[] rgbaArray = new byte[this.Width * this.Height * 4];

        if ((this.Channels & ChannelFlags.HasAlpha) != 0)
        {
            if ((this.Channels & ChannelFlags.Color) != 0)
            {
                for (int y = 0; y < this.Height; y++)
                {
                    for (int x = 0; x < this.Width; x++)
                    {
                        // Source row y is written to output row Height-1-y; with Height 3, row 0
                        // lands in row 2.
                        int target = (this.Height - 1 - y) * this.Width + x;
                        int source = y * this.Width + x;
                        rgbaArray[target * 4] = this.Red[source];
                        // Green and Blue are null when Gray was set alongside Color, so Red then
                        // supplies all three components.
                        rgbaArray[target * 4 + 1] = (this.Green ?? this.Red)[source];
                        rgbaArray[target * 4 + 2] = (this.Blue ?? this.Red)[source];
                        rgbaArray[target * 4 + 3] = this.Alpha[source];
                    }
                }
            }
            else
            {
                // Without Color, the alpha plane becomes the visible content: it is copied into R,
                // G and B and the output alpha is forced to 255.
                for (int y = 0; y < this.Height; y++)
                {
                    for (int x = 0; x < this.Width; x++)
                    {
                        int target = (this.Height - 1 - y) * this.Width + x;
                        int source = y * this.Width + x;
                        rgbaArray[target * 4] = this.Alpha[source];
                        rgbaArray[target * 4 + 1] = this.Alpha[source];
                        rgbaArray[target * 4 + 2] = this.Alpha[source];
                        rgbaArray[target * 4 + 3] = 255;
                    }
                }
            }
        }
        else
        {
            // Green and Blue exist only when Color was set without Gray; otherwise Red is used.
            for (int y = 0; y < this.Height; y++)
            {
                for (int x = 0; x < this.Width; x++)
                {
                    int target = (this.Height - 1 - y) * this.Width + x;
                    int source = y * this.Width + x;
                    rgbaArray[target * 4] = this.Red[source];
                    rgbaArray[target * 4 + 1] = (this.Green ?? this.Red)[source];
                    rgbaArray[target * 4 + 2] = (this.Blue ?? this.Red)[source];
                    rgbaArray[target * 4 + 3] = 255;
                }
            }
        }

        return rgbaArray;
    }

    // Uncompressed true-color TGA with an 18-byte header
    public byte[] ToTga()
    {
        bool hasAlpha = (this.Channels & ChannelFlags.HasAlpha) != 0;
        // The buffer is the pixel data plus 32 bytes; the 18-byte header comes first and the last
        // 14 bytes are never written, so they stay zero.
        byte[] tgaArray = new byte[this.Width * this.Height * (hasAlpha ? 4 : 3) + 32];
        int offset = 0;

        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        // Byte 2 is the TGA image type, 2 meaning uncompressed true-color; the colour-map and
        // origin fields around it stay zero.
        tgaArray[offset++] = 2;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        tgaArray[offset++] = 0;
        // Width and height are stored as little-endian 16-bit values, so only their low 16 bits
        // are kept.
        tgaArray[offset++] = (byte)(this.Width & 255);
        tgaArray[offset++] = (byte)(this.Width >> 8);
        tgaArray[offset++] = (byte)(this.Height & 255);
        tgaArray[offset++] = (byte)(this.Height >> 8);
        // Bits per pixel are 32 or 24; in the descriptor byte, 32 (0x20) sets the top-left origin
        // flag and 40 adds 8 alpha bits, so rows go out in source order without the flip used by
        // ToRgbaBytes.
        tgaArray[offset++] = (byte)(hasAlpha ? 32 : 24);
        tgaArray[offset++] = (byte)(hasAlpha ? 40 : 32);

        int num = this.Width * this.Height;
        if (hasAlpha)
        {
            if ((this.Channels & ChannelFlags.Color) != 0)
            {
                for (int index = 0; index < num; index++)
                {
                    // TGA stores each pixel's components as blue, green, red, then alpha.
                    tgaArray[offset++] = (this.Blue ?? this.Red)[index];
                    tgaArray[offset++] = (this.Green ?? this.Red)[index];
                    tgaArray[offset++] = this.Red[index];
                    tgaArray[offset++] = this.Alpha[index];
                }
            }
            else
            {
                for (int index = 0; index < num; index++)
                {
                    tgaArray[offset++] = this.Alpha[index];
                    tgaArray[offset++] = this.Alpha[index];
                    tgaArray[offset++] = this.Alpha[index];
                    tgaArray[offset++] = 255;
                }
            }
        }
        else
        {
            for (int index = 0; index < num; index++)
            {
                tgaArray[offset++] = (this.Blue ?? this.Red)[index];
                tgaArray[offset++] = (this.Green ?? this.Red)[index];
                tgaArray[offset++] = this.Red[index];
            }
        }

        return tgaArray;
    }

    /// <summary>
    /// A null plane is ignored, so callers can pass planes that the current flags leave
    /// unallocated.
    /// </summary>
    private static void Fill(byte[] plane, byte value)
    {
        if (plane == null)
            return;

        for (int index = 0; index < plane.Length; index++)
        {
            plane[index] = value;
        }
    }

    public void ResetPlanes()
    {
        // Alpha is zeroed too, so an image with HasAlpha becomes fully transparent rather than
        // opaque.
        Fill(this.Red, 0);
        Fill(this.Green, 0);
        Fill(this.Blue, 0);
        Fill(this.Alpha, 0);
        Fill(this.Mask, 0);
    }

    public ImageBuffer Clone()
    {
        // The constructor allocates planes from the flags, then each non-null plane of this image
        // replaces them with a copy, so the clone shares no array with the original; a plane that
        // is null here but implied by the flags stays a fresh zeroed array.
        ImageBuffer copy = new ImageBuffer(this.Width, this.Height, this.Channels);
        if (this.Red != null) copy.Red = (byte[])this.Red.Clone();
        if (this.Green != null) copy.Green = (byte[])this.Green.Clone();
        if (this.Blue != null) copy.Blue = (byte[])this.Blue.Clone();
        if (this.Alpha != null) copy.Alpha = (byte[])this.Alpha.Clone();
        if (this.Mask != null) copy.Mask = (byte[])this.Mask.Clone();
        return copy;
    }
}
