/*
 * Implements the RC4 stream cipher over a stored key. Every public transform runs Reset first, so
 * each call restarts the keystream from its first byte and never continues an earlier call; the
 * same call therefore both encrypts and decrypts. The three variants differ only in where bytes
 * come from and go.
 */
using System;
using System.IO;

internal class Rc4Cipher2
{
	private readonly byte[] state = new byte[256];

	private byte x;

	private byte y;

	private byte[] key;

	private const int StateSize = 256;

	public Rc4Cipher2(byte[] key, int length)
	{
		this.key = new byte[length];
		// Only the first length bytes are kept. A zero length leaves an empty key, and Reset then
		// throws on j % 0.
		Array.Copy(key, this.key, length);
	}

	public void SetKey(byte[] key)
	{
		// Stores the array itself, not a copy, and takes effect at the next transform call.
		this.key = key;
	}

	public byte[] TransformBytes(byte[] data, int offset, int count)
	{
		byte[] array;
		int i;
		for (this.Reset(), array = new byte[count], i = 0; i < count; i++)
		{
			// x and y are bytes, so += wraps modulo 256.
			this.x += 1;
			this.y += this.state[this.x];
			byte b2 = this.state[this.x];
			this.state[this.x] = this.state[this.y];
			this.state[this.y] = b2;
			// Example: state[x] = 200 and state[y] = 100 give index 300 % 256 = 44.
			byte b3 = (byte)((this.state[this.x] + this.state[this.y]) % 256);
			byte b4 = this.state[b3];
			array[i] = (byte)(data[offset + i] ^ b4);
		}
		return array;
	}

	public void WriteTransformed(byte[] data, int offset, int count, Stream output)
	{
		this.Reset();
		for (int i = 0; i < count; i++)
		{
			this.x += 1;
			this.y += this.state[this.x];
			byte b2 = this.state[this.x];
			this.state[this.x] = this.state[this.y];
			this.state[this.y] = b2;
			byte b3 = (byte)((this.state[this.x] + this.state[this.y]) % 256);
			byte value = this.state[b3];
			output.WriteByte((byte)(data[offset + i] ^ value));
		}
	}

	public void TransformStream(Stream input, int count, Stream output)
	{
		this.Reset();
		for (int i = 0; i < count; i++)
		{
			this.x += 1;
			this.y += this.state[this.x];
			byte b2 = this.state[this.x];
			this.state[this.x] = this.state[this.y];
			this.state[this.y] = b2;
			byte b3 = (byte)((this.state[this.x] + this.state[this.y]) % 256);
			byte b4 = this.state[b3];
			int num = input.ReadByte();
			output.WriteByte((byte)((byte)num ^ b4));
		}
	}

	private void Reset()
	{
		for (int i = 0; i < 256; i++)
		{
			this.state[i] = (byte)i;
		}
		byte[] array = new byte[256];
		for (int j = 0; j < 256; j++)
		{
			// The key repeats to fill 256 bytes, so a 5-byte key starts over at index 5, 10 and so
			// on.
			array[j] = this.key[j % this.key.Length];
		}
		int num = 0;
		for (int k = 0; k < 256; k++)
		{
			num = (num + this.state[k] + array[k]) % 256;
			byte b = this.state[k];
			this.state[k] = this.state[num];
			this.state[num] = b;
		}
		this.x = 0;
		this.y = 0;
	}
}
