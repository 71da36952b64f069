using System;
using System. IO;

/// <summary>
/// A helper class that encrypts and decrypts "streams" via
/// the RC4 symmetric stream cipher.
/// </summary>

internal class Rc4Cipher {
  private const int StateSize = 256;

  // The three state variables used in the algorithm, where "state" is just
  // the array of 256 bytes, and x and y are index variables.
  private byte x;
  private byte y;
  private byte[] key;

  private readonly byte[] state = new byte[256];


  /// <summary>
  /// Initializes a new instance of the Rc4Cipher class.
  /// </summary>
  /// <param name="key">The encryption key.</param>
  /// <param name="keyLength">Length of the encryption key.</param>
  public Rc4Cipher(byte[] key, int keyLength) {
    // The key is copied, so later changes to the caller's array do not affect this cipher.
    // keyLength must not exceed key.Length.
    this.key = new byte[keyLength];
    Array.Copy(key, this.key, keyLength);
  }

  /// <summary>
  /// Sets the new encryption key.
  /// </summary>
  /// <param name="key">The new encryption key.</param>
  public void SetKey(byte[] key) {
    // Unlike the constructor, this keeps the caller's array by reference.
    this.key = key;
  }

  /// <summary>
  /// Encrypts the specified number of bytes of the specified
  /// data with the specified offset.
  /// </summary>
  /// <param name="data">The data to encrypt.</param>
  /// <param name="offset">The offset in the data.</param>
  /// <param name="count">The number of bytes to encrypt.</param>
  /// <returns>The encrypted bytes.</returns>
  public byte[] Transform(byte[] data, int offset, int count) {
    // The state is rebuilt from the key on every call, so each call restarts the keystream from
    // its first byte. Applying the cipher twice with one key restores the data, but data split
    // across calls is not encrypted as one continuous stream.
    ScheduleKey();
    byte[] result = new byte[count];
    for (int index = 0; index < count; index++) {
      x = (byte)((x + 1) % 256);
      y = (byte)((y + state[this.x]) % 256);
      byte temp = state[x];
      state[x] = state[y];
      state[y] = temp;

      byte stateIndex = (byte)((state[this.x] + state[this.y]) % 256);
      byte keyStreamByte = state[stateIndex];

      result[index] = (byte)(data[offset + index] ^ keyStreamByte);
    }

    return result;
  }

  /// <summary>
  /// Encrypts the specified number of bytes of the specified data
  /// and writes it to the specified stream.
  /// </summary>
  /// <param name="data">The data.</param>
  /// <param name="offset">The data offset.</param>
  /// <param name="count">The count.</param>
  /// <param name="targetStream">The stream to write the encrypted bytes to.</param>
  public void TransformToStream(byte[] data, int offset, int count, Stream targetStream) {
    ScheduleKey();
    for (int index = 0; index < count; index++) {
      x = (byte)((x + 1) % 256);
      y = (byte)((y + state[this.x]) % 256);
      byte temp = state[x];
      state[x] = state[y];
      state[y] = temp;

      byte stateIndex = (byte)((state[this.x] + state[this.y]) % 256);
      byte keyStreamByte = state[stateIndex];

      targetStream.WriteByte((byte)(data[offset + index] ^ keyStreamByte));
    }
  }

  /// <summary>
  /// Encrypts the contents of a stream.
  /// </summary>
  /// <param name="sourceStream">The source stream.</param>
  /// <param name="sourceStreamCount">The number of bytes to encrypt from the source stream.</param>
  /// <param name="targetStream">The target stream to write the encrypted bytes to.</param>
  public void TransformStreams(Stream sourceStream, int sourceStreamCount, Stream targetStream) {
    ScheduleKey();
    for (int index = 0; index < sourceStreamCount; index++) {
      x = (byte)((x + 1) % 256);
      y = (byte)((y + state[this.x]) % 256);
      byte temp = state[x];
      state[x] = state[y];
      state[y] = temp;

      byte stateIndex = (byte)((state[this.x] + state[this.y]) % 256);
      byte keyStreamByte = state[stateIndex];
      // Past the end of the source, ReadByte returns -1, so the byte written is the keystream byte
      // with all bits inverted.
      int sourceByte = sourceStream.ReadByte();

      targetStream.WriteByte((byte)(sourceByte ^ keyStreamByte));
    }
  }


  /// <summary>
  /// Does the key scheduling. Must be called before every encryption operation.
  /// </summary>
  private void ScheduleKey() {
    // The initialization scheme below initializes the state array with
    // the numbers 0..255, and then mixes in the secret key.
    for (int i = 0; i < 256; i++)
      state[i] = (byte)i;

    // The key is repeated to fill 256 bytes; a 5-byte key gives k0..k4, k0..k4, and so on, ending
    // at k0. An empty key makes n % key.Length throw DivideByZeroException.
    byte[] expandedKey = new byte[256];
    int n;
    for (n = 0; n < 256; n++) {
      expandedKey[n] = key[n % key.Length];
    }

    int j = 0;
    for (int i = 0; i < 256; i++) {
      j = (j + state[i] + expandedKey[i]) % 256;
      byte t = state[i];
      state[i] = state[j];
      state[j] = t;
    }
    // Resetting the indices here makes every operation begin with x and y at zero.
    x = 0;
    y = 0;
  }
}
