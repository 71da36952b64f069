// Adler32 implementation
internal sealed class Adler322
{
	// largest prime smaller than 65536
	private const int Base = 65521;

	// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(bases-1) <= 2^32-1
	private const int NMax = 5552;

	/// <summary>
	/// Folds length bytes of buffer, starting at index, into the running checksum adler and returns
	/// the new value; pass 1 to start a fresh checksum.
	/// </summary>
	internal long Update(long adler, byte[] buffer, int index, int length)
	{
		// A null buffer yields 1, the starting checksum, whatever adler was.
		if (buffer == null)
			return 1L;

		// The low 16 bits hold the byte sum s1 and the high 16 bits hold the sum of sums s2.
		long s1 = adler & 0xFFFF;
		long s2 = (adler >> 16) & 0xFFFF;
		while (length > 0) {
			// Bytes are taken in chunks of at most NMax, so both sums are reduced modulo Base at
			// least that often.
			int chunk = ((length < NMax) ? length : NMax);
			length -= chunk;
			// Sixteen bytes are handled per pass, and the do-while below takes the 1 to 15 bytes
			// left over.
			while (chunk >= 16) {
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				s1 += buffer[index++] & 0xFF;
				s2 = s2 + s1;
				chunk -= 16;
			}
			if (chunk != 0) {
				do {
					s1 += buffer[index++] & 0xFF;
					s2 = s2 + s1;
				}
				while (--chunk != 0);
			}
			s1 %= Base;
			s2 %= Base;
		}
		// For adler 1 and the single byte 97: s1 = 98, s2 = 98, and the result is 0x00620062.
		return (s2 << 16) | s1;
	}
}
