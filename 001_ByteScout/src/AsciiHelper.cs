/// <summary>
/// Turns single-byte text into strings: every byte becomes the character with the same code, so
/// ASCII comes out as it is and the bytes 128 to 255 map to Latin-1.
/// </summary>
internal static class AsciiHelper
{
	public static string ToAsciiString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length];
		for (int i = 0; i < bytes.Length; i++)
		{
			chars[i] = (char)bytes[i];
		}
		return new string(chars);
	}

	public static char ToChar(byte value)
	{
		return (char)value;
	}
}
