extern alias Touchless;
using System.IO;
using System.Text;
using Xunit;
using Crc32 = Touchless::Crc32;
using Gs1DataDecoder = Touchless::Gs1DataDecoder;
using Rc4Cipher = Touchless::Rc4Cipher;

public class PdfEngineTests
{
    [Fact]
    public void Rc4CipherEncryptsTheStandardVector()
    {
        var key = Encoding.ASCII.GetBytes("Key");
        var cipher = new Rc4Cipher(key, key.Length);
        var data = Encoding.ASCII.GetBytes("Plaintext");
        Assert.Equal(new byte[] { 0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3 }, cipher.Transform(data, 0, data.Length));
    }

    [Fact]
    public void Crc32MatchesTheCheckValueAndCombinesBlocks()
    {
        Assert.Equal(unchecked((int)0xCBF43926), new Crc32().ComputeChecksum(new MemoryStream(Encoding.ASCII.GetBytes("123456789"))));
        var joined = new Crc32();
        joined.ComputeChecksum(new MemoryStream(Encoding.ASCII.GetBytes("1234")));
        int tail = new Crc32().ComputeChecksum(new MemoryStream(Encoding.ASCII.GetBytes("56789")));
        joined.Combine(tail, 5);
        Assert.Equal(unchecked((int)0xCBF43926), joined.Checksum);
    }

    [Fact]
    public void Gs1CheckDigitWeighsEvenPositionsByThree()
    {
        Assert.Equal(2, Gs1DataDecoder.ComputeCheckDigit("1001234567890"));
        Assert.Equal(0, Gs1DataDecoder.ComputeCheckDigit("0000000000000"));
    }
}
