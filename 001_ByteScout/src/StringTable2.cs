/*
 * Decodes a table of string entries whose bytes may run past the record into continuation blocks.
 * AddBlock registers each block's start, then Build walks the entries as ValueRecord2 values. An
 * entry that fits its block is read in place. One that crosses a block end is copied piece by
 * piece into a scratch buffer and reparsed, converting characters between single-byte and UTF-16
 * form where a block's flag differs from the entry. GetString and GetEntry then index what Build
 * collected.
 */
using System;
using System.Text;

internal class StringTable2 : BiffRecord
{
    /// <summary>
    /// Decoded texts in entry order, filled by Build alongside entries.
    /// </summary>
    private StringList strings;

    /// <summary>
    /// Sum of the registered blocks' TotalLength values, grown by AddBlock.
    /// </summary>
    private uint totalLength;

    private ValueRecord2List entries;

    /// <summary>
    /// Offsets in data of each continuation block, in AddBlock order. Build reads each block's size
    /// at +2 and its data from +4.
    /// </summary>
    private UintBuffer continueOffsets = new UintBuffer();

    internal StringTable2(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    internal StringTable2(byte[] buffer) : this(buffer, 0u)
    {
    }

    public uint Count
    {
        get { return ReadUInt32(0); }
    }

    public uint Length
    {
        get { return ReadUInt32(4); }
    }

    /// <summary>
    /// Every continuation block must be registered before Build runs, and Build must run before
    /// GetString or GetEntry, which read the lists it creates. Calling Build again replaces both
    /// lists.
    /// </summary>
    public void Build()
    {
        // Caps the preallocated capacity at the buffer length, so a large Count cannot reserve
        // more slots than the data could hold.
        int capacity = (int)Math.Min(Count, data.Length);
        strings = new StringList(capacity);
        entries = new ValueRecord2List(capacity);
        // Entries start 8 bytes past offset, after the two 32-bit header values. blockEnd marks
        // where the current block's data stops, which is first the record's own payload end.
        uint position = (uint)(offset + 8);
        uint blockEnd = (uint)(offset + PayloadLength);
        // -1 means still inside the record itself; a value k refers to continueOffsets[k].
        int blockIndex = -1;
        // Iterates Length times, the second header value rather than Count, and stops early once
        // blockIndex has moved past the last registered block.
        for (int index = 0; index < Length && blockIndex < continueOffsets.Count; index++)
        {
            ValueRecord2 entry = new ValueRecord2(data, position);
            uint entrySize = entry.EndOffset;
            uint dataOffset = entry.DataOffset;
            uint totalSize = entry.TotalSize;
            uint charCount = entry.Count;
            // Rejects an entry whose declared size exceeds twice the bytes remaining in data.
            if (entrySize > 2L * (data.Length - position))
            {
                throw new ArgumentException("entrySize");
            }
            // The entry runs past the current block, so its pieces are gathered into buffer. The
            // buffer is twice entrySize to leave room for narrow characters widened to UTF-16.
            if (position + entrySize > blockEnd)
            {
                blockIndex++;
                uint blockStart;
                uint blockSize;
                byte wideFlag;
                byte[] buffer = new byte[(int)entrySize * 2];
                uint written = 0u;
                Buffer.BlockCopy(data, (int)position, buffer, (int)written, (int)(blockEnd - position));
                written = blockEnd - position;
                int charsLeft;
                // charsLeft counts the characters not yet copied, from the bytes before blockEnd
                // minus dataOffset. A narrow 10-character entry with dataOffset 3, split 7 bytes
                // in, has 10 - 4 = 6 left.
                if (entry.IsWide)
                {
                    charsLeft = (int)(charCount - (blockEnd - position - dataOffset) / 2u);
                }
                else
                {
                    charsLeft = (int)(charCount - (blockEnd - position - dataOffset));
                }
                // extraLeft counts the entry's bytes beyond blockEnd; in that example, entrySize
                // 13 gives 6.
                int extraLeft = (int)(position + entrySize - blockEnd);
                do
                {
                    // The byte at +4 is a flag: the code reads the continued characters as single
                    // bytes when it is 0 and as UTF-16 when it is 1.
                    blockStart = continueOffsets[blockIndex];
                    blockSize = BitConverter.ToUInt16(data, (int)blockStart + 2);
                    wideFlag = Buffer.GetByte(data, (int)blockStart + 4);
                    // Once all characters are copied, only the totalSize trailing bytes remain,
                    // read from +4 with no flag byte. A block too small for them is consumed whole
                    // and the next one is read.
                    if (charsLeft <= 0)
                    {
                        if (extraLeft > blockSize)
                        {
                            Buffer.BlockCopy(data, (int)blockStart + 4, buffer, (int)written, (int)blockSize);
                            written += blockSize;
                            position = blockStart + 4u + blockSize;
                            extraLeft -= (int)blockSize;
                            blockIndex++;
                        }
                        else
                        {
                            // An odd remainder smaller than totalSize is copied from +5, skipping
                            // the byte at +4. extraLeft is bumped so that position also passes
                            // that byte.
                            if (extraLeft < totalSize && extraLeft % 2 != 0)
                            {
                                Buffer.BlockCopy(data, (int)blockStart + 4 + 1, buffer, (int)written, extraLeft);
                                extraLeft++;
                            }
                            else
                            {
                                Buffer.BlockCopy(data, (int)blockStart + 4, buffer, (int)written, extraLeft);
                            }
                            written += (uint)extraLeft;
                            position = (uint)(blockStart + 4u + extraLeft);
                            extraLeft = 0;
                        }
                    }
                    else if (wideFlag == 0 && entry.IsWide)
                    {
                        // Single-byte characters continue a wide entry, so they are decoded with
                        // Encoding.Default and re-encoded as UTF-16. The branches cover characters
                        // running past this block, characters ending here with trailing bytes
                        // spilling over, and everything ending here.
                        if (charsLeft > blockSize)
                        {
                            string text = Encoding.Default.GetString(data, (int)blockStart + 5, (int)blockSize - 1);
                            byte[] converted = Encoding.Unicode.GetBytes(text);
                            Buffer.BlockCopy(converted, 0, buffer, (int)written, converted.Length);
                            written += (uint)converted.Length;
                            position = blockStart + 4u + blockSize;
                            charsLeft -= (int)blockSize - 1;
                            blockIndex++;
                        }
                        else if (charsLeft + totalSize > blockSize)
                        {
                            string text = Encoding.Default.GetString(data, (int)blockStart + 5, charsLeft);
                            byte[] converted = Encoding.Unicode.GetBytes(text);
                            Buffer.BlockCopy(converted, 0, buffer, (int)written, converted.Length);
                            Buffer.BlockCopy(data, (int)(blockStart + 5u + charsLeft), buffer, (int)(written + converted.Length), (int)(blockSize - charsLeft - 1L));
                            written += (uint)(converted.Length + blockSize - charsLeft - 1L);
                            position = blockStart + 4u + blockSize;
                            // Trailing bytes that did not fit become extraLeft, handled in the
                            // next block by the charsLeft <= 0 branch.
                            extraLeft = (int)(charsLeft + totalSize - (blockSize - 1u));
                            charsLeft = 0;
                            blockIndex++;
                        }
                        else
                        {
                            // Everything ends in this block, so blockIndex stays put and blockEnd
                            // after the loop is this block's end.
                            string text = Encoding.Default.GetString(data, (int)blockStart + 5, charsLeft);
                            byte[] converted = Encoding.Unicode.GetBytes(text);
                            Buffer.BlockCopy(converted, 0, buffer, (int)written, converted.Length);
                            Buffer.BlockCopy(data, (int)(blockStart + 5u + charsLeft), buffer, (int)(written + converted.Length), (int)totalSize);
                            written += (uint)converted.Length + totalSize;
                            position = (uint)(blockStart + 5u + charsLeft + totalSize);
                            extraLeft = 0;
                            charsLeft = 0;
                        }
                    }
                    else if (wideFlag == 1 && !entry.IsWide)
                    {
                        // The mirror case: UTF-16 characters continue a narrow entry, so they are
                        // decoded and re-encoded with Encoding.Default. Sizes in this block are
                        // measured as charsLeft * 2 bytes.
                        if (charsLeft * 2 > blockSize)
                        {
                            string text = Encoding.Unicode.GetString(data, (int)blockStart + 5, (int)blockSize - 1);
                            byte[] converted = Encoding.Default.GetBytes(text);
                            Buffer.BlockCopy(converted, 0, buffer, (int)written, converted.Length);
                            written += (uint)converted.Length;
                            position = blockStart + 4u + blockSize;
                            // Integer halving: a block of size 9 has 8 data bytes after the flag,
                            // and counts as 4 characters.
                            charsLeft -= (int)blockSize / 2;
                            blockIndex++;
                        }
                        else if (charsLeft * 2 + totalSize > blockSize)
                        {
                            string text = Encoding.Unicode.GetString(data, (int)blockStart + 5, charsLeft * 2);
                            byte[] converted = Encoding.Default.GetBytes(text);
                            Buffer.BlockCopy(converted, 0, buffer, (int)written, converted.Length);
                            Buffer.BlockCopy(data, (int)(blockStart + 5u + charsLeft * 2), buffer, (int)(written + converted.Length), (int)(blockSize - charsLeft * 2 - 1L));
                            written += (uint)(converted.Length + blockSize - charsLeft * 2 - 1L);
                            position = blockStart + 4u + blockSize;
                            extraLeft = (int)(charsLeft * 2 + totalSize - (blockSize - 1u));
                            charsLeft = 0;
                            blockIndex++;
                        }
                        else
                        {
                            string text = Encoding.Unicode.GetString(data, (int)blockStart + 5, charsLeft * 2);
                            byte[] converted = Encoding.Default.GetBytes(text);
                            Buffer.BlockCopy(converted, 0, buffer, (int)written, converted.Length);
                            Buffer.BlockCopy(data, (int)(blockStart + 5u + charsLeft * 2), buffer, (int)(written + converted.Length), (int)totalSize);
                            written += (uint)converted.Length + totalSize;
                            position = (uint)(blockStart + 5u + charsLeft * 2 + totalSize);
                            extraLeft = 0;
                            charsLeft = 0;
                        }
                    }
                    else
                    {
                        // The flag matches the entry's width, so bytes are copied unchanged, with
                        // charWidth turning character counts into byte counts.
                        int charWidth = entry.IsWide ? 2 : 1;
                        if (charsLeft * charWidth > blockSize)
                        {
                            Buffer.BlockCopy(data, (int)blockStart + 5, buffer, (int)written, (int)blockSize - 1);
                            written += blockSize - 1u;
                            position = blockStart + 4u + blockSize;
                            charsLeft -= (int)(blockSize - 1u) / charWidth;
                            blockIndex++;
                        }
                        else if (charsLeft * charWidth + totalSize > blockSize)
                        {
                            Buffer.BlockCopy(data, (int)blockStart + 5, buffer, (int)written, charsLeft * charWidth);
                            written += (uint)(charsLeft * charWidth);
                            Buffer.BlockCopy(data, (int)(blockStart + 5u + charsLeft * charWidth), buffer, (int)written, (int)(blockSize - charsLeft * charWidth - 1L));
                            written += (uint)(blockSize - charsLeft * charWidth - 1L);
                            position = blockStart + 4u + blockSize;
                            extraLeft = (int)(charsLeft * charWidth + totalSize - (blockSize - 1u));
                            charsLeft = 0;
                            blockIndex++;
                        }
                        else
                        {
                            Buffer.BlockCopy(data, (int)blockStart + 5, buffer, (int)written, charsLeft * charWidth);
                            Buffer.BlockCopy(data, (int)(blockStart + 5u + charsLeft * charWidth), buffer, (int)(written + charsLeft * charWidth), (int)totalSize);
                            written += (uint)(charsLeft * charWidth + totalSize);
                            position = (uint)(blockStart + 5u + charsLeft * charWidth + totalSize);
                            // When the entry ends exactly where the next registered block starts,
                            // that block's 4-byte header is skipped. blockStart and blockSize are
                            // then reloaded so that blockEnd below covers the new block.
                            if (blockIndex + 1 < continueOffsets.Count && position == continueOffsets[blockIndex + 1])
                            {
                                position += 4u;
                                blockIndex++;
                                if (blockIndex < continueOffsets.Count)
                                {
                                    blockStart = continueOffsets[blockIndex];
                                    blockSize = BitConverter.ToUInt16(data, (int)blockStart + 2);
                                }
                            }
                            extraLeft = 0;
                            charsLeft = 0;
                        }
                    }
                }
                while (charsLeft > 0 || extraLeft > 0);
                // Reparses the entry from the reassembled buffer, so Text reads contiguous
                // characters.
                entry = new ValueRecord2(buffer, 0u);
                blockEnd = blockStart + 4u + blockSize;
            }
            else
            {
                // An entry that fits is read in place. Landing exactly on blockEnd means the next
                // block starts there, so its 4-byte header is skipped and blockEnd moves to that
                // block's data end.
                position += entrySize;
                if (position == blockEnd)
                {
                    position += 4u;
                    blockIndex++;
                    if (blockIndex < continueOffsets.Count)
                    {
                        blockEnd = continueOffsets[blockIndex] + 4u + BitConverter.ToUInt16(data, (int)continueOffsets[blockIndex] + 2);
                    }
                }
            }
            strings.Add(entry.Text);
            entries.Add(entry);
        }
    }

    /// <summary>
    /// Out of range, it returns a message from ResourceStrings followed by the index instead of
    /// throwing.
    /// </summary>
    public string GetString(uint index)
    {
        if (index < strings.Count)
        {
            return strings[(int)index];
        }
        return ResourceStrings.DecodeString("ᠳ腱灯焳樳褱l禃徃浱党肉", 62800) + index.ToString();
    }

    /// <summary>
    /// Checks bounds against strings, which Build keeps the same length as entries; out of range
    /// returns null.
    /// </summary>
    public ValueRecord2 GetEntry(uint index)
    {
        if (index < strings.Count)
        {
            return entries[(int)index];
        }
        return null;
    }

    /// <summary>
    /// Call once per continuation block, in the order the blocks follow the record, before Build.
    /// block.Start is stored as that block's offset in data.
    /// </summary>
    public void AddBlock(EmptyRecord block)
    {
        continueOffsets.Add((uint)block.Start);
        totalLength += (uint)block.TotalLength;
    }
}
