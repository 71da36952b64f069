/// <summary>
/// CRC-32 (polynomial 0xEDB88320) as the gzip trailer holds it. Start with 0 and pass the
/// previous result to continue.
/// </summary>
internal static class GzipCrc32
{
    private static readonly uint[] table;

    static GzipCrc32()
    {
        table = new uint[256];
        for (uint i = 0; i < 256; i++)
        {
            uint value = i;
            for (int bit = 0; bit < 8; bit++)
                value = (value & 1) != 0 ? (value >> 1) ^ 0xEDB88320u : value >> 1;
            table[i] = value;
        }
    }

    internal static uint Update(uint crc, byte[] buffer, int offset, int count)
    {
        crc ^= 0xFFFFFFFFu;
        for (int i = 0; i < count; i++)
            crc = table[(crc ^ buffer[offset + i]) & 0xFF] ^ (crc >> 8);
        return crc ^ 0xFFFFFFFFu;
    }
}
