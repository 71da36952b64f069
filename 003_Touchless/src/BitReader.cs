/*
 * Reads bit fields from a stream least significant bit first within each byte, building the result
 * from its low bits up, and serves LzwDecoder's variable-width codes.
 */
using System.IO;

internal class BitReader {
	private int bitPosition;
	private byte currentByte;
	private readonly Stream stream;
	public Stream BaseStream {
		get {
			return this.stream;
		}
	}
	public BitReader(Stream stream) {
		this.stream = stream;
		this.bitPosition = 0;
	}
	public int ReadBits(int count) {
		if (count == 0) {
			return 0;
		}
		if (this.bitPosition == 0) {
			this.currentByte = (byte)this.stream.ReadByte();
		}
		int result = 0;
		int shift = 0;
		// A field that crosses a byte boundary is split: at bitPosition 6, ReadBits(3) takes bits
		// 6 and 7 as result bits 0 and 1, loads the next byte, then takes its bit 0 as result bit
		// 2.
		while (count != 0) {
			if (count + this.bitPosition <= 8) {
				result |= (this.currentByte >> this.bitPosition & (1 << count) - 1) << shift;
				this.bitPosition += count;
				this.bitPosition %= 8;
				count = 0;
			} else {
				result |= (this.currentByte >> this.bitPosition & (1 << 8 - this.bitPosition) - 1) << shift;
				count -= 8 - this.bitPosition;
				shift += 8 - this.bitPosition;
				this.bitPosition = 0;
				this.currentByte = (byte)this.stream.ReadByte();
			}
		}
		return result;
	}
}
