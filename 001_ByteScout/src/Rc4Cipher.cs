/// <summary>
/// Implements RC4: SetKey builds a 256-entry permutation from the key and resets both indexes.
/// Transform XORs data with the keystream and keeps its state between calls, so successive calls
/// continue one stream. TransformWithKey does both steps on local arrays and leaves the instance
/// unchanged.
/// </summary>
internal class Rc4Cipher
{
	private int[] state;

	private int indexJ;

	private int indexI;

	public void SetKey(byte[] key)
	{
		int[] keyStream = new int[256];
		state = new int[256];
		for (int n = 0; n < 256; n++)
		{
			// The key repeats to fill all 256 entries; an empty key makes n % key.Length throw
			// DivideByZeroException.
			keyStream[n] = key[n % key.Length];
			state[n] = n;
		}
		indexJ = 0;
		for (int n = 0; n < 256; n++)
		{
			indexJ = (indexJ + state[n] + keyStream[n]) % 256;
			int temp = state[n];
			state[n] = state[indexJ];
			state[indexJ] = temp;
		}
		indexJ = 0;
		indexI = 0;
	}

	public byte[] Transform(byte[] data)
	{
		// Calling Transform before SetKey throws; encryption and decryption are the same
		// operation.
		if (state == null)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(ResourceStrings.DecodeString("", 59742));
		}
		byte[] result = new byte[data.Length];
		for (int n = 0; n < data.Length; n++)
		{
			indexI = (indexI + 1) % 256;
			indexJ = (indexJ + state[indexI]) % 256;
			int temp = state[indexI];
			state[indexI] = state[indexJ];
			state[indexJ] = temp;
			int streamByte = state[(state[indexI] + state[indexJ]) % 256];
			result[n] = (byte)(data[n] ^ streamByte);
		}
		return result;
	}

	public static byte[] TransformWithKey(byte[] key, byte[] data)
	{
		int[] keyStream = new int[256];
		int[] box = new int[256];
		for (int n = 0; n < 256; n++)
		{
			keyStream[n] = key[n % key.Length];
			box[n] = n;
		}
		int j = 0;
		int temp;
		for (int n = 0; n < 256; n++)
		{
			j = (j + box[n] + keyStream[n]) % 256;
			temp = box[n];
			box[n] = box[j];
			box[j] = temp;
		}
		j = 0;
		int i = 0;
		byte[] result = new byte[data.Length];
		for (int n = 0; n < data.Length; n++)
		{
			i = (i + 1) % 256;
			j = (j + box[i]) % 256;
			temp = box[i];
			box[i] = box[j];
			box[j] = temp;
			int streamByte = box[(box[i] + box[j]) % 256];
			result[n] = (byte)(data[n] ^ streamByte);
		}
		return result;
	}

	public Rc4Cipher()
	{
	}
}
