/// <summary>
/// Computes an Adler-32 checksum over a byte range and can continue from an earlier checksum. s1
/// sums the bytes and s2 sums the running s1 values, and both are reduced modulo Base. Passing one
/// call's result back in as adler for the next range gives the same checksum as a single call over
/// the joined data.
/// </summary>
internal sealed class Adler32Checksum
{
    // largest prime smaller than 65536
        private const int Base = 65521;

            // NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
            private const int NMax = 5552;
    internal long ComputeAdler32(long adler, byte[] buf, int index, int len)
        {
            // A null buffer yields 1, the Adler-32 starting value, whatever adler was passed.
            if (buf is null)
            {
                return 1L;
            }
            // The low 16 bits of adler hold s1 and the high 16 bits hold s2.
            long
        s1
        = adler & 65535L;
            long
        s2
        = adler >> 16 & 65535L;
            while (len > 0)
            {
                // Bytes are taken in chunks of at most NMax, and the sums are reduced only once
                // per chunk.
                int k = len < 5552 ? len : 5552;
                len -= k;
                // Sixteen bytes are handled per pass, and the remaining 0 to 15 go through the
                // loop below.
                while (k >= 16)
                {
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    s1 += buf[index++] & 255;
                    s2 += s1;
                    k -= 16;
                }
                if (k != 0)
                {
                    do
                    {
                        s1 += buf[index++] & 255;
                        s2 += s1;
                        k--;
                    }
                    while (k != 0);
                }
                s1 %= 65521L;
                s2 %= 65521L;
            }
            // For the single byte 'a' (97) starting from adler 1: s1 = 98 and s2 = 98, giving 98
            // << 16 | 98 = 0x00620062.
            return s2 << 16 | s1;
        }
}
