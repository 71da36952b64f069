/*
 * Turns a JP2 stream into one buffer of interleaved 8-bit samples, and does all of this work in
 * the constructor. The boxes are walked up to the contiguous codestream, whose header markers fill
 * a shared CodestreamInfo with tiles, channels, resolution taps, precincts and code-blocks. Each
 * tile-part's packet headers then select code-blocks, which are arithmetic-decoded into per-sample
 * magnitudes and flags. Reconstruct dequantizes each channel, undoes the wavelet levels and the
 * component transform, then shifts and clamps the samples, and BuildOutput copies each tile into
 * place. SIZ must be read before COD, COC, QCD and QCC, because ReadComponentSizes creates the
 * tiles they write into.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// JPEG2000 image (*.jp2) decoder
/// To find more details please see the following specification
/// http://www.jpeg.org/public/15444-1annexi.pdf
/// </summary>
internal class Jpeg2000Decoder
{

    // We need a transport bearer to store the characteristics of this image
    private CodestreamInfo codestream;

    // This stream is used to transport the decoded image
    private MemoryStream output;

    /// <summary>
    /// Runs the whole decode in a fixed order: signature boxes, header boxes including the
    /// codestream, reconstruction, then output. Any stage that reports failure ends construction
    /// with an InvalidDataException, so a decoder that finishes construction has Output filled and
    /// its size properties ready.
    /// </summary>
    public Jpeg2000Decoder(Stream stream)
    {

        if (!ReadSignature(stream))
        {
            throw new InvalidDataException();
        }

        // Created only after the signature check and before the header boxes, because
        // ReadColourBox, ReadCodestream and every later stage read and write this object.
        codestream = new CodestreamInfo();

        if (!ReadHeaderBoxes(stream))
        {
            throw new InvalidDataException();
        }

        if (!Reconstruct())
        {
            throw new InvalidDataException();
        }

        // BuildOutput reads the Marks arrays, so it has to follow Reconstruct, which leaves them
        // shifted and clamped to each channel's sample range.
        output = BuildOutput();

    }

    // Member Properties 

    internal MemoryStream Output
    {
        // The stream's Position is left where the last tile write ended, not at zero, so a reader
        // has to rewind it before reading.
        get { return this.output; }
    }

    // Size of the decoded image (the image area without its offset) and the samples a pixel in Output

    internal int Width
    {
        // Example: a reference grid width of 1024 with an OffsetX of 24 gives a Width of 1000;
        // Height works the same way with the Y values.
        get { return codestream.Width - codestream.OffsetX; }
    }

    internal int Height
    {
        get { return codestream.Height - codestream.OffsetY; }
    }

    internal int ComponentCount
    {
        // This is also the number of bytes each pixel takes in Output, because BuildOutput writes
        // one byte per component.
        get { return codestream.ComponentCount; }
    }

    // Member Functions

    private MemoryStream BuildOutput()
    {

        // A MemoryStream grows when a write lands past its end and fills any skipped gap with
        // zeros, so tiles can be written in any order.
        MemoryStream result = new MemoryStream();

        foreach (ChannelBank tile in codestream.Tiles)
        {

            // Step4 and Step5 are the tile's first and end column, and Step6 and Step7 its first
            // and end row on the reference grid, as SetupTile sets them.
            int tileWidth = tile.Step5 - tile.Step4;

            // Pixels are numbered row by row inside the tile. Example: image width 100 with zero
            // offsets, 3 components, a tile with Step4 = 64, Step6 = 0 and width 36; pixel 37 is
            // tile row 1, column 1, so its byte position is ((0 + 1) * 100 + 64 + 1) * 3 = 495.
            for (int pixel = 0; pixel < tileWidth * (tile.Step7 - tile.Step6); pixel++)
            {

                // Each tile's pixels go to their place in the whole image
                result.Position = ((tile.Step6 - codestream.OffsetY + pixel / tileWidth) * (codestream.Width - codestream.OffsetX) + tile.Step4 - codestream.OffsetX + pixel % tileWidth) * codestream.ComponentCount;

                for (int component = 0; component < codestream.ComponentCount; component++)
                {

                    // Each component's value for this pixel follows the previous one, which gives
                    // interleaved samples; the cast keeps only the low 8 bits of the clamped
                    // value.
                    result.WriteByte((byte)tile.Channels[component].Marks[pixel]);

                }

            }

        }

        return result;

    }

    /// <summary>
    /// Reads exactly two boxes from the start of the stream with one BoxReader: the first must be
    /// the signature box and the second the file type box. Only Kind is checked; neither the
    /// ReadNext result nor the box contents are examined here.
    /// </summary>
    private bool ReadSignature(Stream stream)
    {

        BoxReader box = new BoxReader();

        box.ReadNext(stream);

        if (box.Kind != BoxKind.Signature)
        {
            return false;
        }

        box.ReadNext(stream);

        if (box.Kind != BoxKind.FileType)
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// Walks the remaining top-level boxes until ReadNext stops returning true or a contiguous
    /// codestream box has been decoded. A failing colour, codestream or image header box makes it
    /// return false. When the boxes run out without a codestream box, it still returns true.
    /// </summary>
    private bool ReadHeaderBoxes(Stream stream)
    {

        BoxReader box = new BoxReader();
        // Set once the codestream has been decoded. A plain break inside the switch would only
        // leave the switch, so the loop tests this flag afterwards.
        bool done = false;

        while (box.ReadNext(stream))
        {

            switch (box.Kind)
            {

                case BoxKind.ColourSpecification:
                    if (!ReadColourBox(box))
                    {
                        return false;
                    }
                    break;

                case BoxKind.ContiguousCodestream:
                    // The codestream is read from the stream passed in rather than from
                    // box.Content, so the tile data is consumed from that stream directly.
                    if (!ReadCodestream(stream))
                    {
                        return false;
                    }
                    done = true;
                    break;

                case BoxKind.ImageHeader:
                    if (!ReadImageHeaderBox(box))
                    {
                        return false;
                    }
                    break;

                case BoxKind.DisplayResolution:
                    ReadResolutionBox(box);
                    break;

                // These kinds, like any other unlisted kind, are passed over without their content
                // being read here.
                case BoxKind.BitsPerComponent:
                case BoxKind.ChannelDefinition:
                case BoxKind.ComponentMapping:
                case BoxKind.Palette:
                default:
                    break;

            }

            if (done)
            {
                break;
            }

        }

        return true;

    }

    private void ReadResolutionBox(BoxReader box)
    {

        int verticalNumerator = 0, horizontalNumerator = 0, verticalDenominator = 0;
        int horizontalDenominator = 0, verticalExponent = 0, horizontalExponent = 0;

        // The fields are read in this order: vertical numerator, vertical denominator, horizontal
        // numerator, horizontal denominator, then the two one-byte exponents.
        StreamReadHelpers.TryReadUInt16(box.Content, ref verticalNumerator);
        StreamReadHelpers.TryReadUInt16(box.Content, ref verticalDenominator);
        StreamReadHelpers.TryReadUInt16(box.Content, ref horizontalNumerator);
        StreamReadHelpers.TryReadUInt16(box.Content, ref horizontalDenominator);

        StreamReadHelpers.TryReadByte(box.Content, ref verticalExponent);
        StreamReadHelpers.TryReadByte(box.Content, ref horizontalExponent);

        // Example: numerator 72, denominator 1 and exponent 1 give 72 * 10 = 720.
        int verticalResolution = (int)((verticalNumerator / verticalDenominator) * Math.Pow(10, verticalExponent));
        int horizontalResolution = (int)((horizontalNumerator / horizontalDenominator) * Math.Pow(10, horizontalExponent));

    }

    /// <summary>
    /// Works tile by tile in a fixed order. Every channel is first dequantized and
    /// inverse-transformed. Then the component transform mixes channels 0 to 2, so it works on
    /// values before the level shift is added. Only after that is each channel shifted and clamped,
    /// which also limits the transform's results to the sample range. A failed transform stops the
    /// loop at once and returns false.
    /// </summary>
    private bool Reconstruct()
    {

        foreach (ChannelBank tile in codestream.Tiles)
        {

            foreach (ChannelState component in tile.Channels)
            {

                DecodeComponent(component);
            }

            if (!ApplyComponentTransform(tile))
            {
                return false;
            }

            foreach (ChannelState component in tile.Channels)
            {

                ShiftAndClamp(component);
            }

        }

        return true;

    }

    /// <summary>
    /// Step3 holds the COD transform-components byte. Only the value 1 triggers a transform; any
    /// other value leaves the tile untouched and returns true. With value 1, the tile needs at
    /// least three components, and its first three channels must share Cycle and Ratio; otherwise
    /// the method returns false and decoding fails. Tally, the COD transform byte, picks the
    /// formula: 0 selects the floating-point branch, and anything else selects the integer one.
    /// </summary>
    private bool ApplyComponentTransform(ChannelBank tile)
    {

        if (tile.Step3 == 1)
        {
            if (codestream.ComponentCount >= 3)
            {

                if (tile.Channels[0].Cycle == tile.Channels[1].Cycle && tile.Channels[0].Ratio == tile.Channels[1].Ratio && tile.Channels[2].Cycle == tile.Channels[1].Cycle && tile.Channels[2].Ratio == tile.Channels[1].Ratio)
                {

                    if (tile.Channels[0].Tally == 0)
                    { // 9-7 ICT

                        int index = 0;

                        // The loop bounds are channel 0's Pivot..Offset rows and Lead..Trail
                        // columns. index walks all three Marks arrays in step, which works because
                        // the check above gave the three channels equal sampling and so equal
                        // bounds.
                        for (int row = 0; row < tile.Channels[0].Offset - tile.Channels[0].Pivot; row++)
                        {

                            for (int column = 0; column < tile.Channels[0].Trail - tile.Channels[0].Lead; column++)
                            {

                                int y = tile.Channels[0].Marks[index];
                                int cb = tile.Channels[1].Marks[index];
                                int cr = tile.Channels[2].Marks[index];

                                // Each result adds 0.5 and then truncates, which rounds to nearest
                                // for non-negative results. Example: y = 100, cb = 0, cr = 10
                                // gives channel 0 = 100 + 14.02 + 0.5 → 114, channel 1 = 100 -
                                // 7.1414 + 0.5 → 93, and channel 2 = 100 + 0.5 → 100.
                                tile.Channels[0].Marks[index] = (int)(y + 1.402 * cr + 0.5);
                                tile.Channels[1].Marks[index] = (int)(y - 0.34413 * cb - 0.71414 * cr + 0.5);
                                tile.Channels[2].Marks[index] = (int)(y + 1.772 * cb + 0.5);

                                index++;

                            }

                        }
                    }
                    else
                    { // 5-3 RCT

                        int y, u, v;
                        int index = 0;
                        int green;

                        for (int row = 0; row < tile.Channels[0].Offset - tile.Channels[0].Pivot; row++)
                        {

                            for (int column = 0; column < tile.Channels[0].Trail - tile.Channels[0].Lead; column++)
                            {

                                y = tile.Channels[0].Marks[index];
                                u = tile.Channels[1].Marks[index];
                                v = tile.Channels[2].Marks[index];

                                // green is found first because the other two channels are rebuilt
                                // from it; the right shift floors, so negative sums round down.
                                // Example: y = 100, u = 8, v = -4 gives green = 100 - (4 >> 2) =
                                // 99, channel 2 = 8 + 99 = 107 and channel 0 = -4 + 99 = 95.
                                tile.Channels[1].Marks[index] = green = y - ((v + u) >> 2);
                                tile.Channels[2].Marks[index] = u + green;
                                tile.Channels[0].Marks[index] = v + green;

                                index++;

                            }

                        }

                    }

                }

                else
                {

                    return false;

                }

            }
            else
            {

                return false;

            }

        }

        return true;

    }

    /// <summary>
    /// Brings every decoded value into its channel's range. Phase holds the bit depth from SIZ, and
    /// IsActive holds SIZ's signed flag. When Tally is 0, the values still carry 16 fraction bits
    /// from dequantization, and these are dropped before clamping.
    /// </summary>
    private void ShiftAndClamp(ChannelState component)
    {

        if (component.IsActive)
        {

            // Signed range for Phase bits: with Phase 8, the minimum is -128 and the maximum is
            // 127.
            int minimum = -(1 << (component.Phase - 1));
            int maximum = -minimum - 1;
            int index = 0;

            for (int row = 0; row < component.Offset - component.Pivot; row++)
            {

                for (int column = 0; column < component.Trail - component.Lead; column++)
                {

                    int value = component.Marks[index];

                    if (component.Tally == 0)
                    {
                        // This is an arithmetic shift: 0x00A48000 becomes 0xA4 = 164, and negative
                        // values stay negative.
                        value = value >> 16;
                    }

                    value = Math.Max(value, minimum);
                    value = Math.Min(value, maximum);

                    component.Marks[index++] = value;

                }

            }

        }

        else
        {

            // Unsigned samples get half the range added back. With Phase 8, levelShift is 128 and
            // maximum is 255, so a decoded -5 becomes 123, and 200 becomes 328, which is then
            // clamped to 255.
            int maximum = (1 << component.Phase) - 1;
            int levelShift = 1 << (component.Phase - 1);
            int index = 0;

            for (int row = 0; row < component.Offset - component.Pivot; row++)
            {

                for (int column = 0; column < component.Trail - component.Lead; column++)
                {

                    int value = component.Marks[index];

                    if (component.Tally == 0)
                    {
                        value = value >> 16;
                    }

                    value += levelShift;

                    value = Math.Max(value, 0);
                    value = Math.Min(value, maximum);

                    component.Marks[index++] = value;

                }

            }
        }

    }

    /// <summary>
    /// Prepares the dequantization numbers shared by the whole channel and then rebuilds the
    /// channel. The lowest band comes from Taps[0]'s single precinct, and InverseWavelet then adds
    /// the higher bands level by level. Anchor is the QCD or QCC style byte, and Samples holds its
    /// step entries.
    /// </summary>
    private void DecodeComponent(ChannelState component)
    {

        Precinct precinct = component.Taps[0].Band.Precincts[0];

        int style, guardBits;
        int exponent = 0;
        int magnitudeBits;
        double scale = 0;

        style = component.Anchor & 0x1F; // low 5 bits: quantization style
        guardBits = (component.Anchor >> 5) & 0x7; // upper 3 bits: number of guard bits

        if (style == 0)
        { // no quantization

            // Without quantization, the exponent is bits 3 to 7 of the first step entry. Example:
            // guard bits 2 and entry 0x48 give exponent 9, so magnitudeBits = 2 + 9 - 1 = 10.
            exponent = ((component.Samples[0] >> 3) & 31);

            magnitudeBits = guardBits + exponent - 1;

        }
        else
        {

            // Quantized steps use the channel's bit depth instead. The scale is 1 plus the low 11
            // bits over 2048: a mantissa of 1024 gives 1.5, and a mantissa of 0 gives 1.0.
            magnitudeBits = guardBits - 1 + component.Phase;
            scale = (2048 + (component.Samples[0] & 2047)) / 2048.0;

        }

        if (component.Tally == 0)
        {

            // With Tally 0, the values are built 16 bits higher, so the later steps work with 16
            // fraction bits, which ShiftAndClamp drops again.
            magnitudeBits += 16;

        }

        // Must run before InverseWavelet, which reads these low-band values from the top-left part
        // of Marks.
        DequantizeLowBand(component, precinct, precinct.Blocks, magnitudeBits, style, scale);

        InverseWavelet(component);

    }

    /// <summary>
    /// Copies every code-block of the lowest band into Marks, turning each sample's decoded
    /// bit-planes into a value. Block samples use a row stride of 2^Depth, while Marks rows are
    /// Trail - Lead wide. The target starts at the block's offset from the precinct origin. Zero
    /// magnitudes are written as 0 unchanged.
    /// </summary>
    private void DequantizeLowBand(ChannelState component, Precinct precinct, CodeBlock[] blocks, int magnitudeBits, int style, double scale)
    {

        int blockIndex = 0;
        int stride = (int)Math.Pow(2, component.Depth);

        for (int row = 0; row < precinct.BlocksHigh; row++)
        {

            for (int column = 0; column < precinct.BlocksWide; column++)
            {

                CodeBlock block = blocks[blockIndex];
                int rowStart = 0;

                for (int y = block.Y0; y < block.Y1; y++)
                {

                    int target = (y - precinct.Y0) * (component.Trail - component.Lead) + (block.X0 - precinct.X0);

                    for (int x = block.X0, source = rowStart; x < block.X1; x++, source++)
                    {

                        int value = block.Samples[source].Magnitude;

                        if (value != 0)
                        { // not zero

                            // shift is how many of the magnitudeBits planes were never decoded for
                            // this sample. Example: magnitude 5, magnitudeBits 10, ZeroPlanes 2
                            // and Planes 3 give shift 5, so value = (5 << 5) + 16 = 176, near the
                            // middle of the undecoded interval 160 to 191.
                            int shift = magnitudeBits - (block.ZeroPlanes + block.Samples[source].Planes);

                            if (shift > 0)
                            {
                                // add 2^(shift - 1) to the magnitude
                                value = (value << shift) + (1 << (shift - 1));
                            }
                            else
                            {
                                // A zero or negative shift means at least as many planes were
                                // decoded as magnitudeBits allows, and the extra low bits are
                                // dropped.
                                value = value >> (-shift);
                            }

                            if (style == 0)
                            {

                                if (component.Tally == 0)
                                {

                                    value = value & (-65536); // clear the 16 least significant bits
                                }

                            }
                            else
                            {

                                // The scale comes from the step mantissa; the cast truncates
                                // toward zero.
                                value = (int)(value * scale);

                            }

                            // Bit 128 of Flags records a negative sign, which the coding passes
                            // set.
                            if ((block.Samples[source].Flags & 128) != 0)
                            {

                                value = -value;

                            }

                        }

                        component.Marks[target++] = value;

                    }

                    // Moves to the next row of the block's sample array, which has 2^Depth entries
                    // per row however narrow the clipped block is.
                    rowStart += stride;

                }

                blockIndex++;

            }

        }

    }

    /// <summary>
    /// Runs one synthesis step per decomposition level, from level 1 up to Weight. Each level grows
    /// the rebuilt area from Taps[level]'s bounds to the next tap's bounds; the last level grows it
    /// to the full Lead..Trail, Pivot..Offset area. Example: with Weight 2, level 1 writes into
    /// Taps[2]'s area and level 2 into the whole channel.
    /// </summary>
    private void InverseWavelet(ChannelState component)
    {

        int x0, x1, y0, y1;

        for (int level = 1; level <= component.Weight; level++)
        {

            ChannelTap resolution = component.Taps[level];

            if (level != component.Weight)
            {

                x0 = component.Taps[level + 1].X0;
                x1 = component.Taps[level + 1].X1;
                y0 = component.Taps[level + 1].Y0;
                y1 = component.Taps[level + 1].Y1;

            }
            else
            {

                x0 = component.Lead;
                x1 = component.Trail;
                y0 = component.Pivot;
                y1 = component.Offset;

            }

            InverseLevel(component, level, resolution, x0, y0, x1, y1);

        }
    }

    /// <summary>
    /// Rebuilds one level in place inside Marks in three steps. The low band is spread to even
    /// positions, the three high bands are dequantized into the odd positions, and the interleaved
    /// result is filtered along every row and then every column. All steps use the channel's full
    /// row width, Trail - Lead, as the Marks stride.
    /// </summary>
    private void InverseLevel(ChannelState component, int level, ChannelTap resolution, int x0, int y0, int x1, int y1)
    {

        // Walks from the last sample back to the first because each target index is at least its
        // source index. Copying forward would overwrite low-band values before they are moved.
        for (int y = resolution.Y1 - 1; y >= resolution.Y0; y--)
        {

            for (int x = resolution.X1 - 1; x >= resolution.X0; x--)
            {

                component.Marks[(2 * y - y0) * (component.Trail - component.Lead) + (2 * x - x0)] = component.Marks[(y - resolution.Y0) * (component.Trail - component.Lead) + (x - resolution.X0)];

            }

        }

        // Must follow the spreading above, because it writes into the odd positions between the
        // values just moved.
        DequantizeHighBands(component, resolution, level, x0, y0, x1, y1);

        int start = 0;

        for (int row = 0; row < (y1 - y0); row++)
        {

            // Each of the y1 - y0 rows is filtered with step 1; x0 and x1 are the row's
            // coordinates, and their parity sets the phase of the filter.
            Synthesize1D(component, start, 1, x0, x1);

            start = start + (component.Trail - component.Lead);
        }

        start = 0;

        for (int column = 0; column < (x1 - x0); column++)
        {

            // Columns use the row width as their step, so Synthesize1D reads down the column; they
            // are filtered only after every row has been done.
            Synthesize1D(component, start, (component.Trail - component.Lead), y0, y1);

            start++;

        }

    }

    /// <summary>
    /// Runs one inverse lifting filter over the samples at start, start + step, and so on. They are
    /// copied into the Indices scratch array, extended symmetrically past both ends, filtered and
    /// copied back. first is the coordinate of the first sample, and its parity decides which
    /// samples count as low-pass.
    /// </summary>
    private void Synthesize1D(ChannelState component, int start, int step, int first, int end)
    {

        int count = end - first;

        if (count == 1)
        { // In case of one sample at an odd index

            // A single sample is left as it is at an even coordinate and halved at an odd one.
            if ((first & 1) != 0)

                component.Marks[start] = component.Marks[start] >> 1;

            return;

        }

        // offset is 3 for an even first coordinate and 4 for an odd one, which puts even
        // coordinates on odd Indices positions, so the lifting loops below select samples by index
        // parity. Example: first = 6 puts coordinate 6 at index 3; first = 7 puts coordinate 8 at
        // index 5.
        int offset = 3 + (first & 1);

        // last is the slot just past the copied samples. Indices is sized to the longest side plus
        // 8, which covers an offset of up to 4 plus the three slots past last that ExtendRight
        // fills.
        int last = (offset + end - first);

        for (int i = 0; i < (end - first); i++)
            component.Indices[offset + i] = component.Marks[start + i * step];

        // Mirrors the second-to-last sample across the last one into the first slot past the end.
        component.Indices[last] = component.Indices[last - 2];

        // Both ends must be extended before filtering, because every lifting step reads one
        // neighbour on each side.
        ExtendRight(component, first, end, offset, last);

        ExtendLeft(component, offset);

        // Floating-point branch: odd indices (even coordinates) are scaled by OddScale and even
        // indices by EvenScale. Then four lifting steps run on alternating parities with Delta,
        // Gamma, Beta and Alpha. Each step's index range shrinks by one slot at each end, since
        // the outer slots have already served as neighbours, and each cast truncates the step's
        // result.
        if (component.Tally == 0)
        {

            for (int k = 1; k <= (last + 2); k = k + 2)
                component.Indices[k] = (int)(CodingTables.OddScale * component.Indices[k]);

            for (int n = 0; n <= (last + 3); n = n + 2)
                component.Indices[n] = (int)(CodingTables.EvenScale * component.Indices[n]);

            for (int o = 1; o <= (last + 2); o = o + 2)
                component.Indices[o] = (int)(component.Indices[o] - CodingTables.Delta * (component.Indices[o - 1] + component.Indices[o + 1]));

            for (int p = 2; p <= last + 1; p = p + 2)
                component.Indices[p] = (int)(component.Indices[p] - CodingTables.Gamma * (component.Indices[p - 1] + component.Indices[p + 1]));

            for (int q = 3; q <= last; q = q + 2)
                component.Indices[q] = (int)(component.Indices[q] - CodingTables.Beta * (component.Indices[q - 1] + component.Indices[q + 1]));

            for (int s = 4; s <= last - 1; s = s + 2)
                component.Indices[s] = (int)(component.Indices[s] - CodingTables.Alpha * (component.Indices[s - 1] + component.Indices[s + 1]));

        }
        else
        {

            // 5/3 reversible filtering

            for (int s = 3; s <= last; s = s + 2)
                component.Indices[s] = component.Indices[s] - ((component.Indices[s - 1] + component.Indices[s + 1] + 2) >> 2);


            // The loop above updated the even-coordinate samples (odd indices) from their
            // neighbours with (left + right + 2) >> 2. This loop adds the floored mean of the
            // updated neighbours to the odd-coordinate samples. Example: a low value 10 between
            // highs 2 and -2 stays 10, and a high value 3 between updated lows 10 and 12 becomes 3
            // + 11 = 14.
            for (int s = 4; s <= last; s = s + 2)
                component.Indices[s] = component.Indices[s] + ((component.Indices[s - 1] + component.Indices[s + 1]) >> 1);

        }

        // Writes the filtered samples back to the same Marks positions they were taken from.
        for (int x = 0; x < (end - first); x++)
            component.Marks[start + x * step] = component.Indices[offset + x];

    }

    /// <summary>
    /// Fills Indices[last + 1] to Indices[last + 3] by mirroring the samples about the last one.
    /// There are special cases for 2, 3 and 4 samples, where the mirror reaches the first sample.
    /// Example with four samples s0..s3: the caller has put s2 at last, and this adds s1, s0, s1.
    /// </summary>
    private void ExtendRight(ChannelState component, int first, int end, int offset, int last)
    {
        int count = end - first;

        // With two samples, the sequence simply alternates: s0 s1 | s0 s1 s0 s1.
        if (count == 2)
        {

            component.Indices[last + 1] = component.Indices[offset + 1];
            component.Indices[last + 2] = component.Indices[offset];
            component.Indices[last + 3] = component.Indices[offset + 1];
            return;

        }

        else
        {

            component.Indices[last + 1] = component.Indices[last - 3];

            // With three samples, the extended sequence is s0 s1 s2 | s1 s0 s1 s2.
            if ((end - first) == 3)
            {

                component.Indices[last + 2] = component.Indices[offset + 1];
                component.Indices[last + 3] = component.Indices[offset + 2];

                return;

            }

            else
            {

                component.Indices[last + 2] = component.Indices[last - 4];


            }

        }

        // Five or more samples keep mirroring one step further back; four samples reflect off the
        // first sample and take s1 again.
        component.Indices[last + 3] = ((end - first) == 4) ? (component.Indices[offset + 1]) : (component.Indices[last + 3] = component.Indices[last - 5]);

    }

    /// <summary>
    /// Mirrors the first three samples to the left of offset. When offset is 4, it also mirrors a
    /// fourth sample into index 0, so the floating-point loops can start at index 0. Example with
    /// offset 3: indices 0 to 2 take the values at 6, 5 and 4, giving s3 s2 s1 | s0 s1 s2 s3.
    /// </summary>
    private void ExtendLeft(ChannelState component, int offset)
    {

        component.Indices[offset - 1] = component.Indices[offset + 1];

        component.Indices[offset - 2] = component.Indices[offset + 2];

        component.Indices[offset - 3] = component.Indices[offset + 3];

        if (offset == 4)
        {

            component.Indices[0] = component.Indices[offset + 4];

        }
    }

    /// <summary>
    /// Works out the dequantization numbers for the three high bands of one level and passes each
    /// band to DequantizeBand. Under style 0 or 2, each band has its own step entry at 3 * level -
    /// 2 + orientation, so level 1 uses entries 1 to 3 and level 2 uses entries 4 to 6. Under style
    /// 1, every band's scale comes from entry 0.
    /// </summary>
    private void DequantizeHighBands(ChannelState component, ChannelTap resolution, int level, int x0, int y0, int x1, int y1)
    {

        int style = component.Anchor & 0x1F; // low 5 bits: quantization style

        int guardBits = ((component.Anchor >> 5) & 0x7); // upper 3 bits: number of guard bits

        Subband band = resolution.Band;

        int exponent, magnitudeBits;
        double scale;

        for (int orientation = 0; orientation < 3; orientation++)
        {

            if (style == 0)
            {

                exponent = ((component.Samples[3 * level - 2 + orientation] >> 3) & 31);

                magnitudeBits = guardBits + exponent - 1; scale = 0d;

            }

            else
            {

                // Quantized high bands start from the bit depth plus the guard bits, one more than
                // the low band, and orientation 2 adds one more bit.
                magnitudeBits = guardBits + component.Phase;

                if (orientation == 2)
                {
                    magnitudeBits = magnitudeBits + 1;
                }

                int stepSize = (style == 1) ? component.Samples[0] : component.Samples[3 * level - 2 + orientation];

                scale = (2048 + (stepSize & 2047)) / 2048.0;

            }

            if (component.Tally == 0)
            {
                magnitudeBits = magnitudeBits + 16;
            }

            DequantizeBand(component, band, orientation, magnitudeBits, style, scale, x0, y0, x1, y1);

        }

    }

    /// <summary>
    /// Writes one high band of a level into Marks, between the low-band values that InverseLevel
    /// spread out. The offsets put orientation 0 on odd columns of even rows, orientation 1 on even
    /// columns of odd rows, and orientation 2 on odd columns of odd rows; target advances by 2 per
    /// sample for the same reason. Values are rebuilt with the same rules as in DequantizeLowBand.
    /// </summary>
    private void DequantizeBand(ChannelState component, Subband band, int orientation, int magnitudeBits, int style, double scale, int x0, int y0, int x1, int y1)
    {

        int columnOffset = ((orientation & 1) != 0) ? 0 : 1;
        int rowOffset = (orientation > 0) ? 1 : 0;

        Precinct precinct = band.Precincts[orientation];

        CodeBlock[] blocks = precinct.Blocks;
        int blockIndex = 0;

        int stride = (int)Math.Pow(2, component.Depth);

        for (int row = 0; row < precinct.BlocksHigh; row++)
        {

            for (int column = 0; column < precinct.BlocksWide; column++)
            {

                int rowStart = 0;

                int y = blocks[blockIndex].Y0;

                while (y < blocks[blockIndex].Y1)
                {

                    // Band coordinates are doubled to reach the level's coordinates and then made
                    // relative to the level origin x0, y0. Example: y = 5, rowOffset 1 and y0 = 8
                    // give row 2 * 5 + 1 - 8 = 3.
                    int target = (2 * y + rowOffset - y0) * (component.Trail - component.Lead) + (2 * blocks[blockIndex].X0 + columnOffset - x0);

                    int x = blocks[blockIndex].X0;
                    int source = rowStart;

                    while (x < blocks[blockIndex].X1)
                    {

                        int value = blocks[blockIndex].Samples[source].Magnitude;

                        if (value != 0)
                        {

                            // Same midpoint reconstruction as the low band: the undecoded planes
                            // are shifted in, and half of the last step is added.
                            int shift = magnitudeBits - (blocks[blockIndex].ZeroPlanes + blocks[blockIndex].Samples[source].Planes);

                            if (shift > 0)
                            {

                                value = (value << shift) + (1 << (shift - 1));

                            }

                            else
                            {

                                value = value >> (-shift);

                            }

                            if (style == 0)
                            {

                                if (component.Tally == 0)
                                {

                                    value = value & (-65536); // clear the 16 least significant bits

                                }

                            }
                            else
                            {

                                value = (int)(value * scale);

                            }

                            if ((blocks[blockIndex].Samples[source].Flags & 128) != 0)
                            {

                                value = -value;

                            }

                        }

                        component.Marks[target] = value;

                        target = target + 2;

                        x++;

                        source++;

                    }

                    y = y + 1;
                    rowStart = rowStart + stride;

                }

                blockIndex = blockIndex + 1;

            }

        }

    }

    /// <summary>
    /// Reads the image header fields in the order height and width (4 bytes each), component count
    /// (2 bytes), then four one-byte fields, and returns true whatever the reads give.
    /// </summary>
    private bool ReadImageHeaderBox(BoxReader box)
    {

        int height = 0, width = 0, components = 0;
        int bitsPerComponent = 0, compression = 0, unknownColourspace = 0, intellectualProperty = 0;

        StreamReadHelpers.TryReadUInt32(box.Content, ref height); StreamReadHelpers.TryReadUInt32(box.Content, ref width); StreamReadHelpers.TryReadUInt16(box.Content, ref components);

        StreamReadHelpers.TryReadByte(box.Content, ref bitsPerComponent); StreamReadHelpers.TryReadByte(box.Content, ref compression);
        StreamReadHelpers.TryReadByte(box.Content, ref unknownColourspace); StreamReadHelpers.TryReadByte(box.Content, ref intellectualProperty);

        return true;

    }

    /// <summary>
    /// Reads the method, precedence and approximation bytes, and a short box makes it return false.
    /// Method and precedence are stored on ColourSpec. Only method 1 reads further, through the
    /// enumerated colour space; methods 2, 4 and any other value are accepted with nothing more
    /// read.
    /// </summary>
    private bool ReadColourBox(BoxReader box)
    {

        int approximation = 0, method = 0, precedence = 0;

        if (!StreamReadHelpers.TryReadByte(box.Content, ref method) || !StreamReadHelpers.TryReadByte(box.Content, ref precedence) || !StreamReadHelpers.TryReadByte(box.Content, ref approximation))
        {
            return false;
        }

        codestream.ColourSpec.Method = method;
        codestream.ColourSpec.Precedence = precedence;

        switch (codestream.ColourSpec.Method)
        {

            case 1: // enumerated colour space
                if (!ReadEnumeratedColourSpace(box))
                {
                    return false;
                }

                return true;

            case 2:
            case 4:
            default:
                return true;

        }

    }

    /// <summary>
    /// Reads the 4-byte enumerated colour space and accepts it only if it is one of the listed
    /// kinds. Any other value returns false, which ends decoding. CIE Lab is the only kind that
    /// reads further parameters.
    /// </summary>
    private bool ReadEnumeratedColourSpace(BoxReader box)
    {
        int space = 0;

        if (!StreamReadHelpers.TryReadUInt32(box.Content, ref space))
        {
            return false;
        }

        ComponentParameters parameters = codestream.ColourSpec.Parameters;
        parameters.ColourSpace = (MarkerKind)space;

        switch (codestream.ColourSpec.Parameters.ColourSpace)
        {

            case MarkerKind.CieLab:

                // The lengths match the content: 3 header bytes plus the 4-byte enumeration make
                // 7, and seven more 4-byte parameters make 35. A 35-byte box supplies the ranges,
                // offsets and illuminant, a 7-byte box gets fixed defaults, and any other length
                // fails.
                if (box.Length == 35)
                {

                    if (!StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.RangeL)
                        || !StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.OffsetL)
                        || !StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.RangeA)
                        || !StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.OffsetA)
                        || !StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.RangeB)
                        || !StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.OffsetB)
                        || !StreamReadHelpers.TryReadUInt32(box.Content, ref codestream.ColourSpec.Parameters.Lab.Illuminant))
                    {
                        return false;
                    }

                }
                else if (box.Length == 7)
                {

                    // Fixed defaults for the ranges, offsets and illuminant, used when the box
                    // carries no Lab parameters.
                    codestream.ColourSpec.Parameters.Lab.RangeL = 100;
                    codestream.ColourSpec.Parameters.Lab.OffsetL = 0;
                    codestream.ColourSpec.Parameters.Lab.RangeA = 255;
                    codestream.ColourSpec.Parameters.Lab.OffsetA = 128;

                    codestream.ColourSpec.Parameters.Lab.RangeB = 255;
                    codestream.ColourSpec.Parameters.Lab.OffsetB = 96;
                    codestream.ColourSpec.Parameters.Lab.Illuminant = 4470064;

                }
                else return false;

                break;

            case MarkerKind.Bilevel:
            case MarkerKind.YCbCr1:
            case MarkerKind.YCbCr2:
            case MarkerKind.YCbCr3:
            case MarkerKind.PhotoYcc:
            case MarkerKind.Cmy:
            case MarkerKind.Cmyk:
            case MarkerKind.Ycck:
            case MarkerKind.Srgb:
            case MarkerKind.Greyscale:
            case MarkerKind.Sycc:
            case MarkerKind.ESrgb:
            case MarkerKind.RommRgb:
            case MarkerKind.YPbPr112560:
            case MarkerKind.YPbPr125050:
            case MarkerKind.ESycc:
                break;

            default:
                return false;

        }

        return true;
    }

    /// <summary>
    /// Reads the main header up to the first SOT and notes which of SIZ, COD, QCD and SOT were
    /// seen; it fails unless all four were. It then reads tile-parts one after another. After each
    /// one, another SOT continues the loop, and the first marker that is not SOT must be EOC for
    /// success.
    /// </summary>
    private bool ReadCodestream(Stream stream)
    {
        // Read and process marker segments in the main header
        bool hasSiz = false, hasCod = false, hasQcd = false, hasSot = false;
        int marker = 0; int length = 0;

        while (true)
        {

            if (!ReadMarker(stream, ref marker, ref length))
            {
                return false;
            }

            switch (marker)
            {
                case 0xFF90: // SOT
                    hasSot = true;
                    break;

                case 0xFF51: // SIZ
                    hasSiz = true;
                    break;

                case 0xFF52: // COD
                    hasCod = true;
                    break;

                case 0xFF5C: // QCD
                    hasQcd = true;
                    break;

            }

            // For SOT this reads nothing, so the SOT segment body stays in the stream for
            // ReadTilePart to read.
            if (!ReadMarkerSegment(stream, marker, length))
            {
                return false;
            }

            if (hasSot) break;
        }

        if (!hasCod || !hasQcd || !hasSiz || !hasSot)
        {

            return false;

        }

        while (true)
        {

            if (!ReadTilePart(stream))
            {
                return false;
            }

            // Read straight after the tile-part's packets, so the stream must sit just past their
            // data for the next marker to be found.
            if (!ReadMarker(stream, ref marker, ref length))
            {
                return false;
            }

            if (marker != 0xFF90)
            {
                break;
            }

        }

        // Any final marker other than EOC makes the codestream fail.
        if (marker != 0xFFD9) // EOC
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// Reads the rest of an SOT segment, then the tile-part's own header markers up to SOD, then
    /// its packets. Tile geometry and code-blocks are built only for part 0, so later parts of a
    /// tile continue with the same code-block and tag-tree state.
    /// </summary>
    private bool ReadTilePart(Stream stream)
    {

        int remaining = 0;
        int tileIndex = 0;
        int partIndex = 0;
        int partCount = 0;
        bool dataStart = false;

        // The SOT body: tile index (2 bytes), tile-part length (4 bytes), part index (1 byte) and
        // part count (1 byte).
        if (!StreamReadHelpers.TryReadUInt16(stream, ref tileIndex) || !StreamReadHelpers.TryReadUInt32(stream, ref remaining) || !StreamReadHelpers.TryReadByte(stream, ref partIndex) || !StreamReadHelpers.TryReadByte(stream, ref partCount))
        {
            return false;
        }

        // The tile index must address an existing tile of the TilesAcross by TilesDown grid.
        if (tileIndex >= (codestream.TilesAcross * codestream.TilesDown))
        {
            return false;
        }

        // The SOT length counts from the start of the SOT marker: 2 marker bytes, 2 length bytes
        // and the 8 bytes just read make 12. Example: a length of 1000 with only SOD following
        // leaves 1000 - 12 - 2 = 986 bytes of packet data.
        remaining = remaining - 12;

        int marker = 0, length = 0;

        while (true)
        {

            if (!ReadMarker(stream, ref marker, ref length))
            {

                return false;

            }

            // Each marker costs its 2 code bytes plus its segment length. ReadMarker reports
            // length 0 for SOD, so SOD costs 2.
            remaining = remaining - (length + 2);

            if (marker == 0xFF93) // SOD
            {

                dataStart = true;

            }

            if (!ReadMarkerSegment(stream, marker, length))
            {
                return false;
            }

            if (dataStart) break;

        }

        // SetupTile allocates fresh code-blocks and tag trees, so it runs only for the first part
        // of a tile.
        if (partIndex == 0)
        {
            SetupTile(stream, tileIndex);
        }

        return ReadPackets(stream, tileIndex, remaining);

    }

    private bool ReadPackets(Stream stream, int tileIndex, int remaining)
    {

        // Each packet of the tile is read in turn:
        // first the packet header, then the data of its code-blocks

        ChannelBank tile = codestream.Tiles[tileIndex];

        // Reads packets while the tile-part's byte budget lasts. Each packet belongs to component
        // Step9 and resolution Step10 of the tile. Its header is read bit by bit, the budget
        // becomes what BitSource.End returns, the included code-blocks are decoded, and the
        // counters move on to the next packet.
        while (remaining > 0)
        {

            ChannelState component = tile.Channels[tile.Step9];
            ChannelTap resolution = component.Taps[tile.Step10];
            Subband band = resolution.Band;

            BitSource.Begin(remaining);

            if (!ReadPacketHeader(stream, tile, band))
            {

                return false;

            }

            remaining = BitSource.End(stream);

            // DecodeCodeBlocks lowers remaining by the DataLength of each included block.
            DecodeCodeBlocks(stream, component, resolution, band, tile.Step10, ref remaining);

            AdvanceProgression(tile);

        }

        return true;

    }

    /// <summary>
    /// Moves the tile's packet counters: Step9 (component), Step10 (resolution, 0 to Step8) and
    /// Step12 (layer, below Step2). Step1 is the progression byte from COD. For 0, the component
    /// changes fastest, then the resolution, then the layer. For 1, the component changes fastest,
    /// then the layer, then the resolution. Any other value leaves the counters as they are.
    /// </summary>
    private void AdvanceProgression(ChannelBank tile)
    {

        int progression = tile.Step1;

        if (progression == 0)
        {

            // Example for progression 0 with 3 components and Step8 = 1: (c0 r0), (c1 r0), (c2
            // r0), (c0 r1), (c1 r1), (c2 r1), then the layer advances and the resolution restarts
            // at 0.
            if ((++tile.Step9) == codestream.ComponentCount)
            {

                tile.Step9 = 0;

                if ((++tile.Step10) == (tile.Step8 + 1))
                {

                    tile.Step10 = 0;

                    if ((++tile.Step12) == tile.Step2)
                    {

                        tile.Step12 = 0;

                    }

                }

            }

        }

        else if (progression == 1)
        {

            if ((++tile.Step9) == codestream.ComponentCount)
            {

                tile.Step9 = 0;

                if ((++tile.Step12) == tile.Step2)
                {

                    tile.Step12 = 0;

                    if ((++tile.Step10) == (tile.Step8 + 1))
                    {

                        tile.Step10 = 0;

                    }

                }

            }

        }

    }

    /// <summary>
    /// Decodes every code-block of the packet's bands that the header marked as included: one band
    /// at resolution 0 and three otherwise. Each decoded block's DataLength is taken off remaining,
    /// and Included is set so that later packets read a single inclusion bit for it.
    /// </summary>
    private bool DecodeCodeBlocks(Stream stream, ChannelState component, ChannelTap resolution, Subband band, int resolutionIndex, ref int remaining)
    {

        int bandIndex = 0;

        while (bandIndex < ((resolutionIndex == 0) ? 1 : 3))
        {

            Precinct precinct = band.Precincts[bandIndex];

            for (int row = 0; row < precinct.BlocksHigh; row++)
            {

                for (int column = 0; column < precinct.BlocksWide; column++)
                {

                    CodeBlock block = precinct.Blocks[row * precinct.BlocksWide + column];

                    if (block.Inclusion > 0)
                    {

                        DecodeCodeBlock(stream, block, component, bandIndex, resolutionIndex);

                        remaining = remaining - block.DataLength; block.Included = true;

                    }

                }

            }

            bandIndex++;

        }


        return true;

    }

    /// <summary>
    /// Passes cycle through Cleanup, SignificancePropagation and MagnitudeRefinement. Pass starts
    /// at Cleanup, so a block's first pass is a cleanup, and Pass carries over between packets.
    /// </summary>
    private void DecodeCodeBlock(Stream stream, CodeBlock block, ChannelState component, int bandIndex, int resolutionIndex)
    {

        PrepareDecoder(stream, block);

        for (int pass = 0; pass < block.PassCount; pass++)
        {

            DecodePass(stream, block, block.Pass, component, bandIndex, resolutionIndex);

        }

        block.Decoder.Finish();

    }

    /// <summary>
    /// The first packet that includes a block creates its arithmetic decoder over DataLength bytes,
    /// with 19 contexts; contexts 0, 17 and 18 get starting states, and 17 and 18 are the ones
    /// CleanupPass uses for run-length coding. Later packets extend the same decoder with their own
    /// DataLength bytes, so its state carries across layers.
    /// </summary>
    private void PrepareDecoder(Stream stream, CodeBlock block)
    {

        if (block.Decoder == null)
        {

            block.Decoder = new ArithmeticDecoder();
            block.Decoder.Load(stream, block.DataLength);
            block.Decoder.Start();

            block.Contexts = new ContextTable(19);

            block.Contexts.SetState(0, 4, 0); block.Contexts.SetState(17, 3, 0);
            block.Contexts.SetState(18, 46, 0);

        }

        else
        {

            block.Decoder.Extend(block.DataLength);

        }

    }

    /// <summary>
    /// Runs the pass that Pass names and sets Pass to the one after it.
    /// </summary>
    private bool DecodePass(Stream stream, CodeBlock block, PassKind pass, ChannelState component, int bandIndex, int resolutionIndex)
    {

        switch (pass)
        {

            case PassKind.SignificancePropagation: SignificancePass(block, component, bandIndex, resolutionIndex); block.Pass = PassKind.MagnitudeRefinement; break;
            case PassKind.MagnitudeRefinement: RefinementPass(block, component, bandIndex, resolutionIndex); block.Pass = PassKind.Cleanup; break;
            case PassKind.Cleanup: CleanupPass(block, component, bandIndex, resolutionIndex); block.Pass = PassKind.SignificancePropagation; break;

            default: break;

        }

        return true;

    }

    /// <summary>
    /// For one bit-plane, codes the samples that are not yet significant and whose zero coding
    /// context is not 0. The block is scanned in stripes of four rows, column by column, and top to
    /// bottom inside each stripe. Samples sit in a row-major array with stride 2^Depth, so one
    /// stripe spans 4 &lt;&lt; Depth entries.
    /// </summary>
    private void SignificancePass(CodeBlock block, ChannelState component, int bandIndex, int resolutionIndex)
    {

        SampleState[] samples = block.Samples;
        int stride = (int)Math.Pow(2, component.Depth);
        int stripeStart = 0;

        // stripeStart moves four rows of the sample array at a time; index then moves one column
        // within the stripe, and position moves one row.
        for (int stripe = block.Y0; stripe < block.Y1; stripe += 4, stripeStart += 4 << component.Depth)
        {

            int index = stripeStart;

            for (int column = block.X0; column < block.X1; column++, index++)
            {

                int position = index;

                for (int line = 0; line < 4 && stripe + line < block.Y1; line++, position += stride)
                {

                    // In Flags, bit 1 marks a significant sample, bit 2 a sample already coded in
                    // this bit-plane, bit 4 a sample that became significant and has not been
                    // refined yet, and bit 128 a negative sign.
                    if ((samples[position].Flags & 1) == 0)
                    {

                        // The neighbour counts run 0 to 2 for horizontal and vertical and 0 to 4
                        // for diagonal. The sign sums start at 2 and move +1 for each significant
                        // positive neighbour and -1 for each negative one, so they range from 0 to
                        // 4. Neighbours outside the block count as insignificant.
                        int horizontal = 0, vertical = 0, diagonal = 0;
                        int horizontalSign = 2, verticalSign = 2;

                        if (column > block.X0)
                        {

                            if ((samples[position - 1].Flags & 1) != 0) { horizontal++; horizontalSign += ((samples[position - 1].Flags & 128) != 0) ? -1 : 1; }

                            if (stripe + line > block.Y0)
                            {

                                diagonal += samples[position - stride - 1].Flags & 1;

                            }

                            if (stripe + line < block.Y1 - 1)
                            {

                                diagonal += samples[position + stride - 1].Flags & 1;

                            }

                        }

                        if (column < block.X1 - 1)
                        {

                            if ((samples[position + 1].Flags & 1) != 0) { horizontal++; horizontalSign += ((samples[position + 1].Flags & 128) != 0) ? -1 : 1; }

                            if (stripe + line > block.Y0)
                            {

                                diagonal += samples[position - stride + 1].Flags & 1;

                            }

                            if (stripe + line < block.Y1 - 1)
                            {

                                diagonal += samples[position + stride + 1].Flags & 1;

                            }

                        }

                        if (stripe + line > block.Y0 && (samples[position - stride].Flags & 1) != 0)
                        {

                            vertical++; verticalSign += ((samples[position - stride].Flags & 128) != 0) ? -1 : 1;

                        }

                        if (stripe + line < block.Y1 - 1 && (samples[position + stride].Flags & 1) != 0)
                        {

                            vertical++; verticalSign += ((samples[position + stride].Flags & 128) != 0) ? -1 : 1;

                        }

                        // The band at resolution 0 uses the same context column as band 1.
                        int context = CodingTables.ZeroCodingContexts[horizontal, vertical, diagonal, (resolutionIndex == 0) ? 1 : bandIndex];

                        // A context of 0 skips the sample here. Its bit 2 stays clear, so
                        // CleanupPass codes it.
                        if (context != 0)
                        {

                            if (block.Decoder.Decode((uint)context, block.Contexts) != 0)
                            {

                                // 5 sets bits 1 and 4, marking the sample significant but not yet
                                // refined; the magnitude gains a leading 1 bit.
                                samples[position].Flags |= 5;
                                samples[position].Magnitude = (samples[position].Magnitude << 1) | 1;

                                context = CodingTables.SignContexts[horizontalSign, verticalSign, 0];
                                // The decoded sign bit is XORed with the table's flip bit, and a
                                // result of 1 means negative.
                                int flip = CodingTables.SignContexts[horizontalSign, verticalSign, 1];

                                if ((block.Decoder.Decode((uint)context, block.Contexts) ^ flip) != 0)
                                {

                                    samples[position].Flags |= 128;

                                }

                            }

                            // Every sample coded here counts the plane and gets bit 2, whether or
                            // not it became significant, so RefinementPass and CleanupPass leave
                            // it alone in this plane.
                            samples[position].Planes++;
                            samples[position].Flags |= 2;

                        }

                    }

                }

            }
        }

    }

    /// <summary>
    /// Adds one magnitude bit to each significant sample that was not coded in this plane's
    /// significance pass (bit 2 clear). The first refinement after a sample became significant (bit
    /// 4 set) uses context 15 if any of its eight neighbours is significant and 14 if none is;
    /// later refinements use context 16.
    /// </summary>
    private void RefinementPass(CodeBlock block, ChannelState component, int bandIndex, int resolutionIndex)
    {

        SampleState[] samples = block.Samples;
        int stride = (int)Math.Pow(2, component.Depth);
        int stripeStart = 0;

        for (int stripe = block.Y0; stripe < block.Y1; stripe += 4, stripeStart += 4 << component.Depth)
        {

            int index = stripeStart;

            for (int column = block.X0; column < block.X1; column++, index++)
            {

                int position = index;

                for (int line = 0; line < 4 && stripe + line < block.Y1; line++, position += stride)
                {

                    if ((samples[position].Flags & 1) != 0 && (samples[position].Flags & 2) == 0)
                    {

                        int context;

                        if ((samples[position].Flags & 4) != 0)
                        {

                            // Counts the significant samples among the eight neighbours, treating
                            // those outside the block as insignificant.
                            int neighbours = 0;

                            if (column > block.X0)
                            {

                                neighbours += samples[position - 1].Flags & 1;

                                if (stripe + line > block.Y0)
                                {

                                    neighbours += samples[position - stride - 1].Flags & 1;

                                }

                                if (stripe + line < block.Y1 - 1)
                                {

                                    neighbours += samples[position + stride - 1].Flags & 1;

                                }

                            }

                            if (column < block.X1 - 1)
                            {

                                neighbours += samples[position + 1].Flags & 1;

                                if (stripe + line > block.Y0)
                                {

                                    neighbours += samples[position - stride + 1].Flags & 1;

                                }
                                if (stripe + line < block.Y1 - 1)
                                {

                                    neighbours += samples[position + stride + 1].Flags & 1;

                                }

                            }

                            if (stripe + line > block.Y0)
                            {

                                neighbours += samples[position - stride].Flags & 1;

                            }

                            if (stripe + line < block.Y1 - 1)
                            {

                                neighbours += samples[position + stride].Flags & 1;

                            }

                            context = (neighbours != 0) ? 15 : 14;

                        }

                        else context = 16;

                        // The new bit is appended below the existing ones. Bit 2 then marks the
                        // sample as coded in this plane, and bit 4 is cleared (-5 is ~4) so later
                        // refinements use context 16.
                        samples[position].Magnitude = (samples[position].Magnitude << 1) | block.Decoder.Decode((uint)context, block.Contexts);
                        samples[position].Planes++;
                        samples[position].Flags |= 2;
                        samples[position].Flags &= -5;

                    }

                }

            }
        }

    }

    /// <summary>
    /// Codes every sample not yet coded in this bit-plane, then clears bit 2 on the others so the
    /// next plane starts fresh. A full four-row column whose samples and neighbours all look empty
    /// is first tried in run-length mode.
    /// </summary>
    private void CleanupPass(CodeBlock block, ChannelState component, int bandIndex, int resolutionIndex)
    {

        SampleState[] samples = block.Samples;
        int stride = (int)Math.Pow(2, component.Depth);
        int stripeStart = 0;

        for (int stripe = block.Y0; stripe < block.Y1; stripe += 4, stripeStart += 4 << component.Depth)
        {

            int index = stripeStart;

            for (int column = block.X0; column < block.X1; column++, index++)
            {

                int line = 0;
                int position;
                int context, flip;

                // Run-length mode needs all four rows inside the block and none of the four with
                // bit 2 set. It also needs no significant sample among the column's neighbours in
                // the rows above and below and in the columns on either side; neighbours outside
                // the block count as insignificant.
                if (stripe + 3 < block.Y1 &&

                    (samples[index].Flags & 2) == 0 &&
                    (samples[index + stride].Flags & 2) == 0 &&
                    (samples[index + 2 * stride].Flags & 2) == 0 &&
                    (samples[index + 3 * stride].Flags & 2) == 0 &&

                    (column == block.X0 || stripe == block.Y0 || (samples[index - stride - 1].Flags & 1) == 0) &&
                    (stripe == block.Y0 || (samples[index - stride].Flags & 1) == 0) &&
                    (column == block.X1 - 1 || stripe == block.Y0 || (samples[index - stride + 1].Flags & 1) == 0) &&

                    (column == block.X0 ||
                        (samples[index - 1].Flags & 1) == 0 &&
                        (samples[index + stride - 1].Flags & 1) == 0 &&
                        (samples[index + 2 * stride - 1].Flags & 1) == 0 &&
                        (samples[index + 3 * stride - 1].Flags & 1) == 0) &&

                    (column == block.X1 - 1 ||
                        (samples[index + 1].Flags & 1) == 0 &&
                        (samples[index + stride + 1].Flags & 1) == 0 &&
                        (samples[index + 2 * stride + 1].Flags & 1) == 0 &&
                        (samples[index + 3 * stride + 1].Flags & 1) == 0) &&

                    (column == block.X0 || (stripe + 4 == block.Y1) || (samples[index + 4 * stride - 1].Flags & 1) == 0) &&
                    (stripe + 4 == block.Y1 || (samples[index + 4 * stride].Flags & 1) == 0) &&
                    (column == block.X1 - 1 || (stripe + 4 == block.Y1) || (samples[index + 4 * stride + 1].Flags & 1) == 0)

                )
                {

                    // Context 17 says whether any of the four becomes significant in this plane.
                    if (block.Decoder.Decode(17, block.Contexts) != 0)
                    {

                        line = block.Decoder.Decode(18, block.Contexts);
                        line = (line << 1) | block.Decoder.Decode(18, block.Contexts);

                        position = index;

                        for (int skipped = 0; skipped < line; skipped++, position += stride)
                            samples[position].Planes++;

                        samples[position].Flags |= 5;
                        samples[position].Magnitude = (samples[position].Magnitude << 1) | 1;
                        samples[position].Planes++;

                        // This sample's sign uses the neutral neighbour state 2, 2 to pick its
                        // context.
                        context = CodingTables.SignContexts[2, 2, 0];
                        flip = CodingTables.SignContexts[2, 2, 1];

                        if ((block.Decoder.Decode((uint)context, block.Contexts) ^ flip) != 0)
                        {

                            samples[position].Flags |= 128;

                        }

                        // Coding resumes at the row after the one just found.
                        line++;

                    }

                    else

                    {

                        // All four stay insignificant and only count the plane; setting line to 4
                        // skips the loop below for this column.
                        line = 0;
                        position = index;

                        while (line < 4)
                        {
                            samples[position].Planes++;
                            line++;
                            position += stride;
                        }

                        line = 4;

                    }

                }

                // Codes the remaining rows of the column one by one; line << Depth moves position
                // down line rows in the stride-2^Depth array. Unlike SignificancePass, a zero
                // context is decoded here too.
                for (position = index + (line << component.Depth); line < 4 && stripe + line < block.Y1; line++, position += stride)
                {

                    if ((samples[position].Flags & 2) == 0)
                    {

                        int horizontal = 0, vertical = 0, diagonal = 0;
                        int horizontalSign = 2, verticalSign = 2;

                        if (column > block.X0)
                        {
                            if ((samples[position - 1].Flags & 1) != 0) { horizontal++; horizontalSign += ((samples[position - 1].Flags & 128) != 0) ? -1 : 1; }

                            if (stripe + line > block.Y0)
                            {

                                diagonal += samples[position - stride - 1].Flags & 1;

                            }

                            if (stripe + line < block.Y1 - 1)
                            {

                                diagonal += samples[position + stride - 1].Flags & 1;

                            }
                        }

                        if (column < block.X1 - 1)
                        {

                            if ((samples[position + 1].Flags & 1) != 0) { horizontal++; horizontalSign += ((samples[position + 1].Flags & 128) != 0) ? -1 : 1; }

                            if (stripe + line > block.Y0)
                            {

                                diagonal += samples[position - stride + 1].Flags & 1;

                            }

                            if (stripe + line < block.Y1 - 1)
                            {

                                diagonal += samples[position + stride + 1].Flags & 1;

                            }

                        }

                        if (stripe + line > block.Y0 && (samples[position - stride].Flags & 1) != 0)
                        {

                            vertical++; verticalSign += ((samples[position - stride].Flags & 128) != 0) ? -1 : 1;

                        }

                        if (stripe + line < block.Y1 - 1 && (samples[position + stride].Flags & 1) != 0)
                        {

                            vertical++; verticalSign += ((samples[position + stride].Flags & 128) != 0) ? -1 : 1;

                        }

                        context = CodingTables.ZeroCodingContexts[horizontal, vertical, diagonal, (resolutionIndex == 0) ? 1 : bandIndex];

                        if (block.Decoder.Decode((uint)context, block.Contexts) != 0)
                        {

                            samples[position].Flags |= 5;
                            samples[position].Magnitude = (samples[position].Magnitude << 1) | 1;

                            context = CodingTables.SignContexts[horizontalSign, verticalSign, 0];
                            flip = CodingTables.SignContexts[horizontalSign, verticalSign, 1];

                            if ((block.Decoder.Decode((uint)context, block.Contexts) ^ flip) != 0)
                            {

                                samples[position].Flags |= 128;

                            }

                        }

                        samples[position].Planes++;

                    }

                    else

                    {

                        // Samples coded in an earlier pass of this plane are not coded again;
                        // clearing bit 2 (-3 is ~2) readies them for the next plane.
                        samples[position].Flags &= -3;

                    }

                }

            }
        }

    }

    /// <summary>
    /// A first header bit of 0 marks every code-block of the packet's bands as not included, so
    /// DecodeCodeBlocks decodes nothing for this packet; a 1 leads to the per-block headers.
    /// </summary>
    private bool ReadPacketHeader(Stream stream, ChannelBank tile, Subband band)
    {

        int bit = 0;

        if (!BitSource.TryRead(stream, 1, ref bit))
        {
            return false;
        }

        if (bit == 0)
        {

            ClearInclusion(tile, band);

        }

        else
        {

            if (!ReadCodeBlockHeaders(stream, tile, band)) return false;

        }

        return true;

    }

    /// <summary>
    /// The band count follows the current resolution, Step10: one band at resolution 0 and three
    /// otherwise.
    /// </summary>
    private void ClearInclusion(ChannelBank tile, Subband band)
    {

        for (int bandIndex = 0; bandIndex < ((tile.Step10 == 0) ? 1 : 3); bandIndex++)
        {

            Precinct precinct = band.Precincts[bandIndex];

            for (int row = 0; row < precinct.BlocksHigh; row++)
            {

                for (int column = 0; column < precinct.BlocksWide; column++)
                {

                    precinct.Blocks[row * precinct.BlocksWide + column].Inclusion = 0;

                }

            }

        }

    }

    /// <summary>
    /// Reads each code-block's header in band order and then row-major block order. Blocks with no
    /// area get Inclusion 0 and use no bits. An included block then has its zero bit-planes (only
    /// the first time), its pass count and its data length read.
    /// </summary>
    private bool ReadCodeBlockHeaders(Stream stream, ChannelBank tile, Subband band)
    {

        for (int bandIndex = 0; bandIndex < ((tile.Step10 == 0) ? 1 : 3); bandIndex++)
        {

            Precinct precinct = band.Precincts[bandIndex];

            for (int row = 0; row < precinct.BlocksHigh; row++)
            {

                for (int column = 0; column < precinct.BlocksWide; column++)
                {

                    CodeBlock block = precinct.Blocks[row * precinct.BlocksWide + column];

                    if (block.X0 < block.X1 && block.Y0 < block.Y1)
                    {

                        if (!ReadInclusion(stream, tile, precinct, block, column, row))
                        {
                            return false;
                        }

                        if (block.Inclusion > 0 && !ReadCodeBlockInfo(stream, tile, precinct, block, column, row))
                        {
                            return false;
                        }

                    }

                    else
                    {

                        block.Inclusion = 0;

                    }

                }

            }

        }

        return true;

    }

    /// <summary>
    /// A block included before gets a single bit for this layer. Otherwise the inclusion tag tree
    /// is decoded from the root (level Levels) down to the block's leaf (level 0), against the
    /// current layer Step12. levelStart adds up the node counts of the coarser levels, so a node
    /// index is levelStart plus the block's row and column shifted down by the level. The block is
    /// included only if the walk gets past the leaf; stopping at any level leaves Inclusion 0.
    /// </summary>
    private bool ReadInclusion(Stream stream, ChannelBank tile, Precinct precinct, CodeBlock block, int column, int row)
    {

        int bit = 0;

        if (block.Included)
        {

            if (!BitSource.TryRead(stream, 1, ref bit)) return false;

            block.Inclusion = bit;

            return true;

        }

        int value = 0;
        int levelStart = 0, node = 0;
        int level = precinct.Levels;

        for (; level >= 0; level--)
        {

            int levelWidth = StreamReadHelpers.CeilingShiftRight(precinct.BlocksWide, level);
            int levelHeight = StreamReadHelpers.CeilingShiftRight(precinct.BlocksHigh, level);

            node = levelStart + ((row >> level) * levelWidth) + (column >> level);

            // A node never touched starts from its parent's value, and a node already raised keeps
            // its stored lower bound.
            if (!precinct.InclusionTree[node].Enabled && precinct.InclusionTree[node].Count == 0) { precinct.InclusionTree[node].Count = value; }
            else { value = precinct.InclusionTree[node].Count; }

            // Each 0 bit raises the node's value by one, and a 1 bit fixes it. Reading stops once
            // the value passes the current layer, so later layers resume from the stored Count.
            while (!precinct.InclusionTree[node].Enabled && value <= tile.Step12)
            {

                if (!BitSource.TryRead(stream, 1, ref bit)) return false;

                if (bit == 1) { precinct.InclusionTree[node].Enabled = true; }
                else { value++; }

            }

            precinct.InclusionTree[node].Count = value;

            if (value > tile.Step12)
            {
                break;
            }

            levelStart = levelStart + levelWidth * levelHeight;

        }

        block.Inclusion = (level < 0) ? 1 : 0;

        return true;
    }

    /// <summary>
    /// On a block's first inclusion, the zero bit-plane tag tree is decoded with no threshold, and
    /// its leaf value becomes ZeroPlanes, which the dequantization subtracts from magnitudeBits.
    /// The pass count, the length indicator increments and the data length follow.
    /// </summary>
    private bool ReadCodeBlockInfo(Stream stream, ChannelBank tile, Precinct precinct, CodeBlock block, int column, int row)
    {

        int bit = 0;
        int zeroPlanes = 0;

        if (!block.Included)
        {

            int levelStart = 0;
            int node = 0;

            for (int level = precinct.Levels; level >= 0; level--)
            {

                int levelWidth = StreamReadHelpers.CeilingShiftRight(precinct.BlocksWide, level);
                int levelHeight = StreamReadHelpers.CeilingShiftRight(precinct.BlocksHigh, level);

                node = levelStart + ((row >> level) * levelWidth) + (column >> level);

                if (!precinct.ZeroPlaneTree[node].Enabled && precinct.ZeroPlaneTree[node].Count == 0) { precinct.ZeroPlaneTree[node].Count = zeroPlanes; }
                else { zeroPlanes = precinct.ZeroPlaneTree[node].Count; }

                // With no threshold, the loop reads until the node's value is fixed, so every node
                // on the path is finished during this first inclusion.
                while (!precinct.ZeroPlaneTree[node].Enabled)
                {

                    if (!BitSource.TryRead(stream, 1, ref bit)) return false;

                    if (bit == 1) { precinct.ZeroPlaneTree[node].Enabled = true; }
                    else { zeroPlanes++; }

                }

                precinct.ZeroPlaneTree[node].Count = zeroPlanes;

                levelStart = levelStart + levelWidth * levelHeight;

            }

            block.ZeroPlanes = zeroPlanes;

        }

        int passes = 0;

        if (!ReadPassCount(stream, ref passes)) return false;

        block.PassCount = passes;

        // Each 1 bit adds one to LengthIndicator, which starts at 3 and keeps its value for later
        // packets; a 0 bit ends the run.
        while (true)
        {

            if (!BitSource.TryRead(stream, 1, ref bit)) return false;

            if (bit == 0)
                break;

            block.LengthIndicator++;

        }

        // The length field has LengthIndicator plus floor(log2(passes)) bits. Example: with
        // LengthIndicator 3 and 5 passes, 5 >> 1 = 2 adds one bit and 2 >> 1 = 1 adds another,
        // giving 5 bits.
        int lengthBits = block.LengthIndicator;
        int remainder = block.PassCount >> 1;

        while (remainder != 0)
        {

            lengthBits++; remainder = remainder >> 1;

        }

        if (!BitSource.TryRead(stream, lengthBits, ref bit)) return false;

        block.DataLength = bit;

        return true;
    }

    /// <summary>
    /// Decodes the pass count codeword: 0 means 1, and 10 means 2. 11 followed by two bits below 3
    /// means 3 to 5, 1111 followed by five bits below 31 means 6 to 36, and 1111 11111 followed by
    /// seven bits means 37 to 164. Any failed read returns false. Example: 1, 1, 11, then 00101
    /// gives 6 + 5 = 11.
    /// </summary>
    private bool ReadPassCount(Stream stream, ref int count)
    {

        int bits = 0;
        bool read = BitSource.TryRead(stream, 1, ref bits);

        if (read)
        {

            int first = bits;

            if (first == 0)
            {

                count = 1;

                return true;

            }
            else
            {
                read = BitSource.TryRead(stream, 1, ref bits);

                if (read)
                {

                    if (bits == 0)
                    {

                        count = 2;

                        return true;

                    }
                    else
                    {
                        read = BitSource.TryRead(stream, 2, ref bits);

                        if (read)
                        {

                            if (bits < 3)
                            {

                                count = 3 + bits;
                                return true;

                            }
                            else
                            {

                                read = BitSource.TryRead(stream, 5, ref bits);

                                if (read)
                                {

                                    if (bits < 31)
                                    {

                                        count = 6 + bits;

                                        return true;

                                    }

                                    read = BitSource.TryRead(stream, 7, ref bits);

                                    if (read)
                                    {

                                        count = 37 + bits;

                                        return true;

                                    }

                                    else return false;

                                }

                                else return false;

                            }


                        }

                        else return false;

                    }

                }

                else return false;

            }

        }

        else return false;

    }

    /// <summary>
    /// Works out a tile's bounds from its index and builds every component's resolution, precinct
    /// and code-block structures. Each bound is clipped to the image area. Example: TileWidth 256,
    /// TileOffsetX 0, OffsetX 10, Width 600 and column 2 give Step4 = max(512, 10) = 512 and Step5
    /// = min(768, 600) = 600.
    /// </summary>
    private bool SetupTile(Stream stream, int tileIndex)
    {

        ChannelBank tile = codestream.Tiles[tileIndex];

        // Tile bounds on the reference grid (T.800 equation B-7)

        int row = tileIndex / codestream.TilesAcross;

        // Tiles are numbered row by row: with TilesAcross 4, index 6 is row 1, column 2.
        int column = tileIndex % codestream.TilesAcross;

        tile.Step4 = Math.Max(codestream.TileOffsetX + column * codestream.TileWidth, codestream.OffsetX);
        tile.Step6 = Math.Max(codestream.TileOffsetY + row * codestream.TileHeight, codestream.OffsetY);
        tile.Step5 = Math.Min(codestream.TileOffsetX + (column + 1) * codestream.TileWidth, codestream.Width);
        tile.Step7 = Math.Min(codestream.TileOffsetY + (row + 1) * codestream.TileHeight, codestream.Height);
        // SetupComponent raises Step8 to the largest Weight among the tile's components, and
        // AdvanceProgression uses it as the top resolution.
        tile.Step8 = 0;

        for (uint component = 0; component < codestream.ComponentCount; component++)
        {

            SetupComponent(tile, component);
        }

        return true;

    }

    /// <summary>
    /// Scales the tile bounds by the component's Cycle and Ratio with CeilingDivide and allocates
    /// its buffers. Marks holds one value per component sample of the tile. Indices, the scratch
    /// line for Synthesize1D, is the longer side plus 8, so the start offset and the three
    /// extension slots past the end fit.
    /// </summary>
    private void SetupComponent(ChannelBank tile, uint index)
    {

        ChannelState component = tile.Channels[index];

        tile.Step8 = Math.Max(tile.Step8, component.Weight);
        component.Lead = StreamReadHelpers.CeilingDivide(tile.Step4, component.Cycle);
        component.Trail = StreamReadHelpers.CeilingDivide(tile.Step5, component.Cycle);
        component.Pivot = StreamReadHelpers.CeilingDivide(tile.Step6, component.Ratio);
        component.Offset = StreamReadHelpers.CeilingDivide(tile.Step7, component.Ratio);
        component.Marks = new int[(component.Trail - component.Lead) * (component.Offset - component.Pivot)];
        component.Indices = new int[Math.Max(component.Trail - component.Lead, component.Offset - component.Pivot) + 8];

        for (uint level = 0; level <= component.Weight; level++)
        {

            SetupResolution(component, level);

        }

    }

    /// <summary>
    /// Sets a resolution tap's bounds and band bounds, then builds its precincts. Levels 0 and 1
    /// share the largest shift, Weight, because Taps[level] holds the low-band input that
    /// InverseLevel enlarges at that level. Example with Weight 3: levels 0, 1, 2 and 3 use shifts
    /// 3, 3, 2 and 1.
    /// </summary>
    private void SetupResolution(ChannelState component, uint level)
    {

        ChannelTap resolution = component.Taps[level];

        int shift = (level == 0) ? component.Weight : component.Weight - (int)level + 1;

        resolution.X0 = StreamReadHelpers.CeilingShiftRight(component.Lead, shift);
        resolution.X1 = StreamReadHelpers.CeilingShiftRight(component.Trail, shift);
        resolution.Y0 = StreamReadHelpers.CeilingShiftRight(component.Pivot, shift);
        resolution.Y1 = StreamReadHelpers.CeilingShiftRight(component.Offset, shift);

        // Level 0 has one band covering the whole tap. Other levels have three bands: index 0
        // takes shifted X bounds and the tap's Y bounds, index 1 the tap's X bounds and shifted Y
        // bounds, and index 2 shifted bounds on both axes. Shifted means 2^(shift - 1) is
        // subtracted before the shift.
        if (level == 0)
        {

            resolution.BandX0[0] = resolution.X0;
            resolution.BandX1[0] = resolution.X1;
            resolution.BandY0[0] = resolution.Y0;
            resolution.BandY1[0] = resolution.Y1;
        }
        else
        {

            resolution.BandX0[0] = resolution.BandX0[2] = StreamReadHelpers.CeilingShiftRight(component.Lead - (int)Math.Pow(2, shift - 1), shift);
            resolution.BandX1[0] = resolution.BandX1[2] = StreamReadHelpers.CeilingShiftRight(component.Trail - (int)Math.Pow(2, shift - 1), shift);
            resolution.BandY0[0] = resolution.Y0;
            resolution.BandY1[0] = resolution.Y1;

            resolution.BandX0[1] = resolution.X0;
            resolution.BandX1[1] = resolution.X1;
            resolution.BandY0[1] = resolution.BandY0[2] = StreamReadHelpers.CeilingShiftRight(component.Pivot - (int)Math.Pow(2, shift - 1), shift);
            resolution.BandY1[1] = resolution.BandY1[2] = StreamReadHelpers.CeilingShiftRight(component.Offset - (int)Math.Pow(2, shift - 1), shift);

        }

        resolution.Band = new Subband();

        resolution.Band.X0 = resolution.X0;
        resolution.Band.X1 = resolution.X1;
        resolution.Band.Y0 = resolution.Y0;

        resolution.Band.Y1 = resolution.Y1;

        SetupPrecincts(component, resolution, level);

    }

    /// <summary>
    /// Creates one precinct per band, one at level 0 and three otherwise, each covering its whole
    /// band. Blocks are counted on a 2^Depth by 2^Span grid, and Levels is the number of halvings
    /// that take the larger block count, minus one, down to zero. Example: 5 blocks across give
    /// size 4, and 4, 2, 1 are three halvings, so Levels = 3; a single block gives Levels = 0.
    /// </summary>
    private void SetupPrecincts(ChannelState component, ChannelTap resolution, uint level)
    {

        int count = (level == 0) ? 1 : 3;

        resolution.Band.Precincts = new Precinct[count];

        for (int index = 0; index < count; index++)
        {

            Precinct precinct = resolution.Band.Precincts[index] = new Precinct();

            precinct.X0 = resolution.BandX0[index];
            precinct.X1 = resolution.BandX1[index];
            precinct.Y0 = resolution.BandY0[index];
            precinct.Y1 = resolution.BandY1[index];

            precinct.BlocksWide = StreamReadHelpers.CeilingShiftRight(precinct.X1, component.Depth) - StreamReadHelpers.DivideByPowerOfTwo(precinct.X0, component.Depth);
            precinct.BlocksHigh = StreamReadHelpers.CeilingShiftRight(precinct.Y1, component.Span) - StreamReadHelpers.DivideByPowerOfTwo(precinct.Y0, component.Span);

            int size = Math.Max(precinct.BlocksWide, precinct.BlocksHigh); precinct.Levels = 0; size--;
            for (; size > 0; size = size >> 1) { precinct.Levels++; }

            CreateTagTrees(precinct); CreateCodeBlocks(component, precinct);

        }
    }

    /// <summary>
    /// Sizes both tag trees to hold every level from the root (Levels) down to the leaves, with the
    /// coarser levels' nodes first; ReadInclusion and ReadCodeBlockInfo index into this layout.
    /// Every node starts not enabled, with Count 0.
    /// </summary>
    private void CreateTagTrees(Precinct precinct)
    {

        int nodes = 0;

        for (int level = precinct.Levels; level >= 0; level--)
            nodes = nodes + StreamReadHelpers.CeilingShiftRight(precinct.BlocksWide, level) * StreamReadHelpers.CeilingShiftRight(precinct.BlocksHigh, level);

        precinct.InclusionTree = new TagTreeNode[nodes];
        precinct.ZeroPlaneTree = new TagTreeNode[nodes];

        for (int node = 0; node < nodes; node++)
        {

            precinct.InclusionTree[node].Enabled = precinct.ZeroPlaneTree[node].Enabled = false;

        }

        for (int node = 0; node < nodes; node++)
        {

            precinct.InclusionTree[node].Count = precinct.ZeroPlaneTree[node].Count = 0;

        }

    }

    /// <summary>
    /// Lays the code-blocks on a grid aligned to multiples of 2^Depth and 2^Span and clips each
    /// block to the precinct. Every block starts not included, with LengthIndicator 3, Pass set to
    /// Cleanup and no zero bit-planes. Each gets a full 2^Depth by 2^Span sample array whatever its
    /// clipped size. Example: Depth 6 and Span 6 give 4096 samples per block.
    /// </summary>
    private void CreateCodeBlocks(ChannelState component, Precinct precinct)
    {

        CodeBlock[] blocks = new CodeBlock[precinct.BlocksWide * precinct.BlocksHigh];

        precinct.Blocks = blocks;

        for (int k = 0; k < precinct.BlocksWide * precinct.BlocksHigh; k++)
        {
            precinct.Blocks[k] = new CodeBlock();
        }

        int firstColumn = StreamReadHelpers.DivideByPowerOfTwo(precinct.X0, component.Depth);
        int firstRow = StreamReadHelpers.DivideByPowerOfTwo(precinct.Y0, component.Span);

        // These are the nominal block sides; the clipped blocks below may be smaller.
        uint blockWidth = (uint)Math.Pow(2, component.Depth);
        uint blockHeight = (uint)Math.Pow(2, component.Span);

        int index = 0;

        for (int row = 0; row < precinct.BlocksHigh; row++)
        {

            for (int column = 0; column < precinct.BlocksWide; column++)
            {

                // A block starts at the larger of the precinct start and its grid line. It spans
                // at most one nominal block from that start, capped by the precinct end.
                blocks[index].X0 = Math.Max(precinct.X0, (firstColumn + column) << component.Depth);
                blocks[index].X1 = (int)Math.Min(precinct.X1, blocks[index].X0 + blockWidth);
                blocks[index].Y0 = Math.Max(precinct.Y0, (firstRow + row) << component.Span);
                blocks[index].Y1 = (int)Math.Min(precinct.Y1, blocks[index].Y0 + blockHeight);

                blocks[index].Included = false; blocks[index].LengthIndicator = 3; blocks[index].Pass = PassKind.Cleanup; blocks[index].ZeroPlanes = 0;

                CreateSamples(blocks[index], blockWidth * blockHeight);

                index++;

            }

        }

    }

    /// <summary>
    /// Starts every sample with no planes, no magnitude bits and no flags.
    /// </summary>
    private void CreateSamples(CodeBlock block, uint count)
    {

        SampleState[] samples = new SampleState[count];

        block.Samples = samples;

        for (int c = 0; c < count; c++)
        {

            block.Samples[c].Planes = 0;
            block.Samples[c].Magnitude = block.Samples[c].Flags = 0;

        }

    }

    /// <summary>
    /// Dispatches a header marker by its offset from 0xFF4F. SIZ, COD, COC, QCD and QCC are parsed,
    /// COM and the other listed segments are skipped by their length, and SOC needs nothing. The
    /// codes that return false make the header fail. SOT, SOP, EPH and SOD return true without
    /// reading, and apart from EOC any other marker fails.
    /// </summary>
    private bool ReadMarkerSegment(Stream stream, int marker, int length)
    {

        switch (marker - 0xff4f)
        {

            case 0x02: // SIZ
                return ReadSiz(stream);
            case 0x03: // COD
                return ReadCod(stream);
            case 0x04: // COC
                return ReadCoc(stream);
            case 0x0D: // QCD
                return ReadQcd(stream, length);
            case 0x0E: // QCC
                return ReadQcc(stream, length);
            case 0x15: // COM
                SkipSegment(stream, length);
                return true;
            case 0x01:
            case 0x05:
            case 0x07:
            case 0x0A:
            case 0x0B:
            case 0x0C:
            case 0x13:
            case 0x14:
                return false;
            case 0x00: // SOC
                return true;
            case 0x06: // TLM
            case 0x08: // PLM
            case 0x09: // PLT
            case 0x0F: // RGN
            case 0x10: // POC
            case 0x11: // PPM
            case 0x12: // PPT
                SkipSegment(stream, length);
                return true;
        }

        switch (marker - 0xff90)
        {

            case 0: // SOT
            case 1: // SOP
            case 2: // EPH
            case 3: // SOD
                return true;
        }

        return marker == 0xffd9; // EOC

    }

    /// <summary>
    /// Reads the fixed SIZ fields: 2 bytes each for the capabilities and the component count, and 4
    /// bytes for each size and offset. It stores them through SetSize, then reads one entry per
    /// component. SetSize runs before ReadComponentSizes, which reads TilesAcross, TilesDown and
    /// ComponentCount.
    /// </summary>
    private bool ReadSiz(Stream stream)
    {

        int capabilities = 0, width = 0, height = 0, offsetX = 0, offsetY = 0;
        int tileWidth = 0, tileHeight = 0, tileOffsetX = 0, tileOffsetY = 0, components = 0;

        if (!StreamReadHelpers.TryReadUInt16(stream, ref capabilities) || !StreamReadHelpers.TryReadUInt32(stream, ref width) || !StreamReadHelpers.TryReadUInt32(stream, ref height) ||
            !StreamReadHelpers.TryReadUInt32(stream, ref offsetX) || !StreamReadHelpers.TryReadUInt32(stream, ref offsetY) || !StreamReadHelpers.TryReadUInt32(stream, ref tileWidth) ||
            !StreamReadHelpers.TryReadUInt32(stream, ref tileHeight) || !StreamReadHelpers.TryReadUInt32(stream, ref tileOffsetX) || !StreamReadHelpers.TryReadUInt32(stream, ref tileOffsetY) ||
            !StreamReadHelpers.TryReadUInt16(stream, ref components))
        {
            return false;
        }

        codestream.SetSize(width, height, offsetX, offsetY, tileWidth, tileHeight, tileOffsetX, tileOffsetY, components);

        return ReadComponentSizes(stream);

    }

    private bool ReadComponentSizes(Stream stream)
    {

        int precision = 0, separationX = 0, separationY = 0;

        // Tiles are created here, so COD, COC, QCD and QCC, which write into Tiles, depend on SIZ
        // coming first.
        codestream.CreateTiles(codestream.TilesAcross * codestream.TilesDown);

        for (int i = 0; i < codestream.ComponentCount; i++)
        {

            if (!StreamReadHelpers.TryReadByte(stream, ref precision) || !StreamReadHelpers.TryReadByte(stream, ref separationX) || !StreamReadHelpers.TryReadByte(stream, ref separationY))
            {
                return false;
            }

            // Example: a precision byte of 0x07 makes an unsigned 8-bit channel, and 0x8B makes a
            // signed 12-bit one.
            codestream.Tiles[0].Channels[i].Phase = precision;
            codestream.Tiles[0].Channels[i].Cycle = separationX;
            codestream.Tiles[0].Channels[i].Ratio = separationY;
            codestream.Tiles[0].Channels[i].IsActive = (codestream.Tiles[0].Channels[i].Phase & 0x80) != 0; // MSB: are the samples signed?
            codestream.Tiles[0].Channels[i].Phase = ((codestream.Tiles[0].Channels[i].Phase & 0x7f) + 1); // first 7 bits : number of bits

            for (int tile = 1; tile < (codestream.TilesAcross * codestream.TilesDown); tile++)
            {

                // Each other tile gets a Clone of tile 0's channel instead of a shared reference.
                codestream.Tiles[tile].Channels[i] = (ChannelState)codestream.Tiles[0].Channels[i].Clone();

            }

        }

        return true;

    }

    /// <summary>
    /// length counts its own 2 bytes, which ReadMarker has already read, so length - 2 bytes remain
    /// in the segment.
    /// </summary>
    private void SkipSegment(Stream stream, int length)
    {

        for (int i = 0; i < length - 2; i++) stream.ReadByte();

    }

    /// <summary>
    /// Reads the COD fields and copies them into every tile and every component. Progression,
    /// layers and the transform-components byte go to Step1, Step2 and Step3. The style,
    /// decomposition levels, block size exponents, block style and transform byte go to each
    /// channel. Each channel gets its own Clone of every resolution tap, so that SetupResolution
    /// can fill them per channel.
    /// </summary>
    private bool ReadCod(Stream stream)
    {

        int style = 0, progression = 0, layers = 0, transformComponents = 0, levels = 0;
        int blockWidth = 0, blockHeight = 0, blockStyle = 0, transform = 0;

        if (!StreamReadHelpers.TryReadByte(stream, ref style) || !StreamReadHelpers.TryReadByte(stream, ref progression) ||
            !StreamReadHelpers.TryReadUInt16(stream, ref layers) || !StreamReadHelpers.TryReadByte(stream, ref transformComponents) ||
            !StreamReadHelpers.TryReadByte(stream, ref levels) || !StreamReadHelpers.TryReadByte(stream, ref blockWidth) ||
            !StreamReadHelpers.TryReadByte(stream, ref blockHeight) || !StreamReadHelpers.TryReadByte(stream, ref blockStyle) ||
            !StreamReadHelpers.TryReadByte(stream, ref transform))
        {
            return false;
        }

        // The stored values are exponents minus 2. Example: a byte of 4 becomes 6, a block side of
        // 64 samples.
        blockWidth += 2;
        blockHeight += 2;

        // Precinct sizes follow the fixed COD fields, one byte per level when style bit 0 is set.
        ChannelTap[] resolutions = ReadPrecinctSizes(stream, style, levels);

        for (int tile = 0; tile < codestream.TilesAcross * codestream.TilesDown; tile++)
        {

            codestream.Tiles[tile].Step1 = progression;
            codestream.Tiles[tile].Step2 = layers;
            codestream.Tiles[tile].Step3 = transformComponents;

            for (int component = 0; component < codestream.ComponentCount; component++)
            {

                codestream.Tiles[tile].Channels[component].Bias = style;
                codestream.Tiles[tile].Channels[component].Weight = levels;
                codestream.Tiles[tile].Channels[component].Depth = blockWidth;
                codestream.Tiles[tile].Channels[component].Span = blockHeight;
                codestream.Tiles[tile].Channels[component].Margin = blockStyle;
                codestream.Tiles[tile].Channels[component].Tally = transform;

                codestream.Tiles[tile].Channels[component].Taps = new ChannelTap[levels + 1];

                for (int m = 0; m < (levels + 1); m++)
                {

                    codestream.Tiles[tile].Channels[component].Taps[m] = (ChannelTap)resolutions[m].Clone();

                }

            }

        }

        return true;

    }

    /// <summary>
    /// Builds one tap per resolution level, from 0 to levels. When bit 0 of the style is set, one
    /// byte per level follows, with the width exponent in the low nibble and the height exponent in
    /// the high nibble, so 0x54 gives width 4 and height 5. Otherwise both exponents are 15.
    /// </summary>
    private ChannelTap[] ReadPrecinctSizes(Stream stream, int style, int levels)
    {

        ChannelTap[] resolutions = new ChannelTap[levels + 1];

        for (int l = 0; l < resolutions.Length; l++)
        {
            resolutions[l] = new ChannelTap();
        }

        for (int level = 0; level <= levels; level++)
        {

            if ((style & 1) != 0)
            {

                int size = 0;

                StreamReadHelpers.TryReadByte(stream, ref size);

                resolutions[level].PrecinctWidthExponent = size & 0xf;
                resolutions[level].PrecinctHeightExponent = (size >> 4) & 0xf;

            }

            else resolutions[level].PrecinctWidthExponent = resolutions[level].PrecinctHeightExponent = 0xf;

        }

        return resolutions;

    }

    /// <summary>
    /// Overrides the COD values for one component in every tile. The component index takes 1 byte
    /// with up to 256 components and 2 bytes above that, and it must be below the component count.
    /// </summary>
    private bool ReadCoc(Stream stream)
    {

        int component = 0; int style = 0; int levels = 0; int blockWidth = 0; int blockHeight = 0; int blockStyle = 0;
        int transform = 0;

        if (codestream.ComponentCount > 256)
        {

            if (!StreamReadHelpers.TryReadUInt16(stream, ref component))
            {

                return false;

            }

        }

        else if (!StreamReadHelpers.TryReadByte(stream, ref component))
        {
            return false;
        }

        if (component >= codestream.ComponentCount)
        {
            return false;
        }

        if (!StreamReadHelpers.TryReadByte(stream, ref style) || !StreamReadHelpers.TryReadByte(stream, ref levels) ||
            !StreamReadHelpers.TryReadByte(stream, ref blockWidth) || !StreamReadHelpers.TryReadByte(stream, ref blockHeight) ||
            !StreamReadHelpers.TryReadByte(stream, ref blockStyle) || !StreamReadHelpers.TryReadByte(stream, ref transform))
        {
            return false;
        }

        blockWidth += 2;
        blockHeight += 2;
        // Only bit 0 comes from this segment; the other style bits keep the value already stored
        // for the component.
        style = codestream.Tiles[0].Channels[component].Bias & ~0x1 | style & 0x1;
        ChannelTap[] resolutions = ReadPrecinctSizes(stream, style, levels);

        for (int l = 0; l < (codestream.TilesAcross * codestream.TilesDown); l++)
        {

            codestream.Tiles[l].Channels[component].Bias = style;
            codestream.Tiles[l].Channels[component].Weight = levels;
            codestream.Tiles[l].Channels[component].Depth = blockWidth;
            codestream.Tiles[l].Channels[component].Span = blockHeight;
            codestream.Tiles[l].Channels[component].Margin = blockStyle;
            codestream.Tiles[l].Channels[component].Tally = transform;

            codestream.Tiles[l].Channels[component].Taps = new ChannelTap[levels + 1];

            for (int m = 0; m < (levels + 1); m++)
            {

                codestream.Tiles[l].Channels[component].Taps[m] = (ChannelTap)resolutions[m].Clone();

            }
        }

        return true;

    }

    /// <summary>
    /// Reads the default quantization for every component of every tile. length counts the 2 length
    /// bytes and the style byte, so length - 3 bytes of step data follow. Style 0 uses one byte per
    /// entry, style 1 a single 2-byte entry, and style 2 has (length - 3) / 2 two-byte entries.
    /// Example: length 19 with style 2 gives 8 entries. Other styles fail.
    /// </summary>
    private bool ReadQcd(Stream stream, int length)
    {

        int style = 0;
        int quantization;
        int[] steps;

        StreamReadHelpers.TryReadByte(stream, ref style);

        quantization = style & 0x1F; // low 5 bits: quantization style

        switch (quantization)
        {
            case 0:
                steps = new int[length - 3];
                for (int g1 = 0; g1 < steps.Length; g1++)
                    StreamReadHelpers.TryReadByte(stream, ref steps[g1]);
                break;

            case 1:
                steps = new int[1];
                StreamReadHelpers.TryReadUInt16(stream, ref steps[0]);
                break;

            case 2:
                steps = new int[(length - 3) / 2];
                for (int g2 = 0; g2 < steps.Length; g2++)
                    StreamReadHelpers.TryReadUInt16(stream, ref steps[g2]);
                break;

            default:
                return false;

        }

        for (int tile = 0; tile < codestream.TilesAcross * codestream.TilesDown; tile++)
            for (int component = 0; component < codestream.ComponentCount; component++)
            {
                // Every channel refers to the same steps array. A later QCC assigns a new array to
                // its component instead of changing this one.
                codestream.Tiles[tile].Channels[component].Samples = steps;
                codestream.Tiles[tile].Channels[component].Anchor = style;
            }
        return true;

    }

    /// <summary>
    /// Works like ReadQcd but for a single component across all tiles; the step data length also
    /// leaves out the 1- or 2-byte component index, hence 4 or 5.
    /// </summary>
    private bool ReadQcc(Stream stream, int length)
    {

        int component = 0; int style = 0;
        int[] steps;

        if (codestream.ComponentCount <= 256)
        {
            if (!StreamReadHelpers.TryReadByte(stream, ref component)) { return false; } // if error return false
        }
        else
        { // 2 bytes
            if (!StreamReadHelpers.TryReadUInt16(stream, ref component)) { return false; }
        }

        if (component >= codestream.ComponentCount) { return false; }


        StreamReadHelpers.TryReadByte(stream, ref style);
        int quantization = style & 0x1F; // low 5 bits: quantization style

        switch (quantization)
        { // read the step sizes
            case 0:
                steps = new int[length - ((codestream.ComponentCount > 256) ? 5 : 4)];
                for (int h = 0; h < steps.Length; h++)
                {
                    StreamReadHelpers.TryReadByte(stream, ref steps[h]);
                }
                break;
            case 1:
                steps = new int[1];
                StreamReadHelpers.TryReadUInt16(stream, ref steps[0]);
                break;
            case 2:
                steps = new int[(length - ((codestream.ComponentCount > 256) ? 5 : 4)) / 2];
                for (int h = 0; h < steps.Length; h++)
                {
                    StreamReadHelpers.TryReadUInt16(stream, ref steps[h]);
                }
                break;
            default:
                return false;
        }

        for (int h = 0; h < codestream.TilesAcross * codestream.TilesDown; h++)
        {
            codestream.Tiles[h].Channels[component].Samples = steps;
            codestream.Tiles[h].Channels[component].Anchor = style;
        }

        return true;
    }


    /// <summary>
    /// Reads a 2-byte marker code. For markers that carry a segment, the 2-byte length follows, and
    /// reading it decides the result.
    /// </summary>
    private bool ReadMarker(Stream stream, ref int marker, ref int length)
    {

        StreamReadHelpers.TryReadUInt16(stream, ref marker);

        // markers without a segment: reserved range, SOC, EPH, SOD, EOC
        if ((marker >= 0xff30 && marker <= 0xff3f) || marker == 0xff4f || marker == 0xff92 || marker == 0xff93 || marker == 0xffd9)
        {
            length = 0;
            return true;
        }

        return StreamReadHelpers.TryReadUInt16(stream, ref length);

    }


}
