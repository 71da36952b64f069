extern alias Touchless;
using System.Text;
using Xunit;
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
}
