/*
 * Converts byte arrays to and from two ASCII text encodings: base-85 in Ascii85Filter and
 * hexadecimal in AsciiHexFilter. Each direction has a static entry point. The base-85 side builds
 * a private instance for each call, so its running tuple, line column and block buffers start
 * fresh every time. Encoding turns each four input bytes into five characters and breaks lines as
 * it goes, and decoding reverses this while skipping whitespace. The hex side writes two uppercase
 * digits per byte followed by a closing '>', and its decoder stops at that marker.
 */
using System;
using System.IO;

namespace ByteScout.DocumentParser {
	class Ascii85Filter {
		const int AsciiOffset = 33;
		/// <summary>
		/// Output wraps after this many characters. The constructor sets it to 65, and a value of
		/// zero or less would turn wrapping off in WriteChar.
		/// </summary>
		int lineLength;
		/// <summary>
		/// Holds up to four input bytes big-endian, with the first byte in the top 8 bits.
		/// WriteBlock consumes it by repeated division by 85, so it ends at zero.
		/// </summary>
		uint tuple;
		/// <summary>
		/// Counts the characters written since the last newline and carries over between blocks for
		/// the whole output.
		/// </summary>
		int column;
		byte[] encodedBlock = new byte[5], input;
		byte[] tupleBuffer = new byte[4];
		uint[] powersOf85 = {85*85*85*85, 85*85*85, 85 * 85, 85, 1};

		public static byte[] Encode(byte[] input) {
			Ascii85Filter a85 = new Ascii85Filter(input);
			return a85.EncodeData();
		}

		private Ascii85Filter(byte[] input) {
			this.input = input;
			this.lineLength = 65;
		}

		private byte[] EncodeData() {
			MemoryStream output = new MemoryStream();

			this.column = 0;
			this.tuple = 0;
			byte[] data = this.input;
			int iBufIndex = 0;

			for(int iBufOffset = 0; iBufOffset < data.Length; iBufOffset++) {
				byte b = data[iBufOffset];

				// The fourth byte of a group lands here and fills the low 8 bits, and then the
				// full 32-bit group is emitted. Example: bytes 00 00 00 00 give a tuple of 0 and
				// the single character 'z' instead of five '!' characters.
				if(iBufIndex >= this.tupleBuffer.Length - 1) {
					this.tuple += b;

					if(this.tuple == 0)
						this.WriteChar(output, 'z');
					else
						this.EncodeBlock(output); // We've read 4 full bytes, convert it to base-85 and clear out the buffer

					this.tuple = 0;
					iBufIndex = 0;
				} else {
					// Bytes 0, 1 and 2 of a group are shifted to bits 24, 16 and 8.
					this.tuple += (uint)b << (24 - (iBufIndex * 8));
					iBufIndex++;
				} // if
			}

			// A trailing group of n bytes (1 to 3) still has zero low bytes and writes only n+1 of
			// its five digits, so a single leftover byte gives two characters. The 'z' shortcut is
			// not used for a partial group.
			if(iBufIndex > 0) {
				this.WriteBlock(iBufIndex + 1, output);
			} // if

			return output.ToArray();
		}

		private void EncodeBlock(MemoryStream output) {
			this.WriteBlock(this.encodedBlock.Length, output);
		}

		private void WriteBlock(int outLength, MemoryStream output) {
			// Digits come out least significant first, so the array is filled from the end. Each
			// digit is offset by 33, giving characters '!' through 'u'.
			for(int i = (this.encodedBlock.Length - 1); i >= 0; i--) {
				this.encodedBlock[i] = (byte)((this.tuple % 85) + 33);
				this.tuple /= 85;
			}

			for(int output_i = 0; output_i < outLength; output_i++)
				this.WriteChar(output, (char)this.encodedBlock[output_i]);
		}

		private void WriteChar(MemoryStream output, char c) {
			output.WriteByte(Convert.ToByte(c));

			this.column++;

			// A newline goes in after every lineLength characters, counted across all blocks.
			if(this.lineLength > 0) {
				if(this.column >= this.lineLength) {
					this.column = 0;
					output.WriteByte(Convert.ToByte('\n'));
				}
			} // if
		}

		////////////////////////////////////////////////////////////////////////
		// decode
		////////////////////////////////////////////////////////////////////////
		public static byte[] Decode(byte[] input) {
			Ascii85Filter a85 = new Ascii85Filter(input);
			return a85.DecodeData();
		}

		private byte[] DecodeData() {
			MemoryStream output = new MemoryStream();
			int count = 0;
			int[] tmp5 = new int[5];

			for (int inputIndex = 0; inputIndex < this.input.Length; inputIndex++) {
				int inputChar = this.input[inputIndex] & 255;

				// A '~' ends decoding, so nothing after it, including the '>' of the end marker,
				// is read.
				if (inputChar == '~')
					break;

				switch (inputChar) {
					case '\0':
					case '\t':
					case '\n':
					case '\f':
					case '\r':
					case ' ':
						break;
					default:
						{
							// 'z' means four zero bytes only at the start of a group. Inside a
							// group it falls through to the range check and, being above 'u',
							// raises the exception.
							if (inputChar == 'z' && count == 0) {
								output.WriteByte(0);
								output.WriteByte(0);
								output.WriteByte(0);
								output.WriteByte(0);
							}
							else {
								if (inputChar < 33 || inputChar > 117) {
									throw (new Exception("Invalid character for ASCII85decode"));
								}

								tmp5[count] = inputChar - 33;
								count++;

								if (count == 5) {
									count = 0;
									// The five digits are combined most significant first into 32
									// bits and written big-endian. Large groups wrap negative in
									// int arithmetic, but each byte cast keeps only the low 8 bits
									// of its shift, so the bytes are the same.
									int tmp32 = 0;
									for (int i = 0; i < 5; i++) {
										tmp32 = (tmp32 * 85) + tmp5[i];
									}
									output.WriteByte((byte)(tmp32 >> 24));
									output.WriteByte((byte)(tmp32 >> 16));
									output.WriteByte((byte)(tmp32 >> 8));
									output.WriteByte((byte)(tmp32));
								} // if
							}
							break;
						} // case
				} // switch

			} // for inputIndex

			// Pad up to jump off the last section properly
			int iLastNum = 0;

			// A final group of 2, 3 or 4 digits gives 1, 2 or 3 bytes, taken from the top of the
			// rebuilt value with a fixed term standing in for the missing digits. A single
			// leftover digit gives no byte.
			if(count == 2) {
				iLastNum =
						(tmp5[0] * 85 * 85 * 85 * 85) + (tmp5[1] * 85 * 85 * 85) +
						(85 * 85 * 85) + (85 * 85) + (85);
				iLastNum = iLastNum >> 24;
				output.WriteByte((byte)(iLastNum));
			} else if(count == 3) {
				iLastNum =
						(tmp5[0] * 85 * 85 * 85 * 85) + (tmp5[1] * 85 * 85 * 85) + (tmp5[2] * 85 * 85) +
						(85 * 85) + 85;
				iLastNum = iLastNum >> 24;
				output.WriteByte((byte)(iLastNum));

				iLastNum =
						(((tmp5[0] * 85 * 85 * 85 * 85) + (tmp5[1] * 85 * 85 * 85) + (tmp5[2] * 85 * 85) +
						(85 * 85) + 85 & 16777215));
				iLastNum = iLastNum >> 16;
				output.WriteByte((byte)(iLastNum));
			} else if(count == 4) {
				iLastNum =
						(tmp5[0] * 85 * 85 * 85 * 85) + (tmp5[1] * 85 * 85 * 85) + (tmp5[2] * 85 * 85) + (tmp5[3] * 85) +
						85;
				iLastNum = iLastNum >> 24;
				output.WriteByte((byte)(iLastNum));
				iLastNum =
						(((tmp5[0] * 85 * 85 * 85 * 85) + (tmp5[1] * 85 * 85 * 85) + (tmp5[2] * 85 * 85) + (tmp5[3] * 85) + 85) & 16777215);
				iLastNum = iLastNum >> 16;
				output.WriteByte((byte)(iLastNum));
				iLastNum =
						(((tmp5[0] * 85 * 85 * 85 * 85) + (tmp5[1] * 85 * 85 * 85) + (tmp5[2] * 85 * 85) + (tmp5[3] * 85) + 85) & 65535);
				iLastNum = iLastNum >> 8;
				output.WriteByte((byte)(iLastNum));
			}

			return output.ToArray();
		}
	} // Ascii85Filter

	class AsciiHexFilter {
		/// <summary>
		/// Each byte becomes two uppercase hex digits (0x0A gives "0A") and a '&gt;' is appended.
		/// An empty input gives just "&gt;".
		/// </summary>
		public static byte[] EncodeHex(byte[] BufToEncode) {
			MemoryStream memStrEncoded = new MemoryStream(BufToEncode);
			MemoryStream memStrHexEncoded = new MemoryStream();
			byte[] bufFirstByte = null;
			memStrEncoded.Seek(0, SeekOrigin.Begin);

			int iCurByte;

			while((iCurByte = memStrEncoded.ReadByte()) != -1) {
				byte b = (byte)iCurByte;
				bufFirstByte = PdfUtil.ToAsciiBytes(b.ToString("X2"));

				memStrHexEncoded.Write(bufFirstByte, 0, 2);
			}

			memStrEncoded.Close();

			memStrHexEncoded.WriteByte((byte)'>');

			return memStrHexEncoded.ToArray();
		}

		public static byte[] DecodeHex(byte[] BufToDecode) {
			MemoryStream memStrDecoded = new MemoryStream();
			MemoryStream memStrHexEncoded = new MemoryStream(BufToDecode);

			// We're only grabbing 2 bytes at a time from the hex stream so we predefine this
			// because we keep the current byte
			string strNibble = "";
			memStrHexEncoded.Seek(0, SeekOrigin.Begin);
			bool bStopProcessing = false;
			// Reading ends at the end of the buffer or right after a '>' has been handled.
			while(memStrHexEncoded.Position < memStrHexEncoded.Length && bStopProcessing == false) {
				char c = Convert.ToChar(memStrHexEncoded.ReadByte());

				// Support CRLF spaces
				if(c == ' ' || c == '\r' || c == '\n')
					continue;
				else {
					if (c == '>') {
						// We don't want to write another byte here as the '>' should only come at the end
						// of the hex stream. If we're at the end of the hex stream with an odd # of bytes
						// we just write 0 but leave the others in tact along with a '>'
						if (strNibble.Length == 1)
							strNibble += "0";
						bStopProcessing = true;
					}
					else
						strNibble += c;

					// Each completed pair becomes one byte: "4A>" yields 0x4A, and "A>" yields
					// 0xA0 through the padding above. An odd digit left at the end with no '>'
					// after it is never written.
					if (strNibble.Length == 2) {
						memStrDecoded.WriteByte((byte)PdfUtil.ParseHex(strNibble));
						strNibble = "";
					}
				}
			}

			memStrHexEncoded.Close();

			return memStrDecoded.ToArray();
		}
	} // AsciiHexFilter
}
