/*
 * Decrypts and encrypts byte ranges with one Rijndael instance, where the first block of the
 * ciphertext holds the initialization vector. Its key comes from the constructor or SetKey. Both
 * decrypt methods read that leading block as the IV, send the middle blocks through TransformBlock
 * and give the remaining bytes to TransformFinalBlock. EncryptTo generates a new IV and writes it
 * ahead of the ciphertext. Every call replaces the shared instance's IV, so calls on one object
 * must not overlap.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal class AesCipher
{
	private readonly RijndaelManaged cipher;

	public AesCipher(byte[] key)
	{
		cipher = new RijndaelManaged();
		cipher.Key = key;
	}

	public void DecryptTo(byte[] data, int offset, int length, Stream output)
	{
		// BlockSize is in bits, so 128 gives 16 bytes; input shorter than one block produces no
		// output at all.
		int blockSize = cipher.BlockSize / 8;
		if (length < blockSize)
		{
			return;
		}
		byte[] iv = new byte[blockSize];
		Array.Copy(data, offset, iv, 0, blockSize);
		cipher.IV = iv;
		ICryptoTransform decryptor = cipher.CreateDecryptor();
		// Counts the ciphertext blocks after the IV, rounded up: 40 bytes with 16-byte blocks
		// leaves 24, which gives 2 blocks.
		int blockCount = length - blockSize;
		if (blockCount % blockSize == 0)
		{
			blockCount /= blockSize;
		}
		else
		{
			blockCount = blockCount / blockSize + 1;
		}
		byte[] buffer = new byte[blockSize];
		int position = offset + blockSize;
		try
		{
			// All but the last block go through TransformBlock, and the first iteration's output
			// is not written; the bytes left after the loop go to TransformFinalBlock, which
			// removes the padding.
			for (int i = 0; i < blockCount - 1; i++)
			{
				decryptor.TransformBlock(data, position, blockSize, buffer, 0);
				position += blockSize;
				if (i != 0)
				{
					output.Write(buffer, 0, blockSize);
				}
			}
			buffer = decryptor.TransformFinalBlock(data, position, offset + length - position);
			output.Write(buffer, 0, buffer.Length);
		}
		catch
		{
		}
		// Runs after the try block, so the decryptor is disposed even when a transform throws and
		// the catch ignores the exception.
		decryptor.Dispose();
	}

	public void DecryptStream(Stream input, int length, Stream output)
	{
		int blockSize = cipher.BlockSize / 8;
		if (length < blockSize)
		{
			return;
		}
		byte[] block = new byte[blockSize];
		// The first block read from the input stream becomes the IV.
		input.Read(block, 0, blockSize);
		cipher.IV = block;
		ICryptoTransform decryptor = cipher.CreateDecryptor();
		int blockCount = length - blockSize;
		if (blockCount % blockSize == 0)
		{
			blockCount /= blockSize;
		}
		else
		{
			blockCount = blockCount / blockSize + 1;
		}
		byte[] buffer = new byte[blockSize];
		try
		{
			for (int i = 0; i < blockCount - 1; i++)
			{
				input.Read(block, 0, blockSize);
				decryptor.TransformBlock(block, 0, blockSize, buffer, 0);
				if (i != 0)
				{
					output.Write(buffer, 0, blockSize);
				}
			}
			// Gives the size of the final read: 48 % 16 is 0, so a full 16-byte block is read.
			int lastLength = length % blockSize;
			if (lastLength == 0)
			{
				lastLength = blockSize;
			}
			input.Read(block, 0, lastLength);
			buffer = decryptor.TransformFinalBlock(block, 0, lastLength);
			output.Write(buffer, 0, buffer.Length);
		}
		catch
		{
		}
		decryptor.Dispose();
	}

	public void EncryptTo(byte[] data, int offset, int length, Stream output)
	{
		RijndaelManaged algorithm = cipher;
		algorithm.GenerateIV();
		byte[] previous = cipher.IV;
		ICryptoTransform encryptor = cipher.CreateEncryptor();
		int blockSize = previous.Length;
		byte[] current = new byte[blockSize];
		// When length is an exact multiple of the block size, one full block is kept back for
		// TransformFinalBlock: 32 bytes gives 2 − 1 = 1 block in the loop.
		int blockCount = length / blockSize;
		if (length % blockSize == 0)
		{
			blockCount--;
		}
		int position = offset;
		for (int i = 0; i < blockCount; i++)
		{
			encryptor.TransformBlock(data, position, blockSize, current, 0);
			position += blockSize;
			// Output runs one block behind: the first iteration writes the IV, and the buffer swap
			// means each ciphertext block is written on the next iteration or just before the
			// final block.
			output.Write(previous, 0, blockSize);
			byte[] swap = previous;
			previous = current;
			current = swap;
		}
		int lastLength = length % blockSize;
		// A length of 0 keeps lastLength at 0, so TransformFinalBlock gets no input and returns
		// only padding.
		if (lastLength == 0 && length != 0)
		{
			lastLength = blockSize;
		}
		current = encryptor.TransformFinalBlock(data, position, lastLength);
		output.Write(previous, 0, blockSize);
		output.Write(current, 0, current.Length);
		encryptor.Dispose();
	}

	/// <summary>
	/// Only the key changes here; each encrypt or decrypt call still sets its own IV.
	/// </summary>
	public void SetKey(byte[] key)
	{
		cipher.Key = key;
	}
}
