/*
 * Reads a block whose first 8 bytes give a size, followed by the payload bytes.
 */
using System;
using System.IO;

class SignatureBlock : SectorChainStream
{
    public SignatureBlock(Stream stream, ISectorChain chain, uint sector, uint size) : base(stream, chain, sector, size) { }
    public SignatureBlock(byte[] bytes) { data = bytes; }

    public ulong TotalSize { get { return BitConverter.ToUInt64(data, 0); } }
    public byte[] Payload
    {
        get
        {
            // Rounds up to the next multiple of 16 and adds a full 16 when already aligned: 20
            // gives 32, and 32 gives 48.
            ulong payloadLength = TotalSize + (16 - TotalSize % 16);
            if (payloadLength > (ulong)(data.Length - 8))
                throw new InvalidDataException("Payload size exceeds the available data.");
            byte[] payload = new byte[(int)payloadLength];
            Buffer.BlockCopy(data, 8, payload, 0, payload.Length);
            return payload;
        }
    }
}
