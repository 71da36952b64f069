/*
 * Wraps a byte array so that dictionaries compare and hash it by its contents rather than by
 * reference; ByteMap uses it for both keys and values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

[DebuggerDisplay("<{System.BitConverter.ToString(Bytes).Replace(\"-\", string.Empty)}>")]
internal class ByteKey {
    internal readonly byte[] Bytes;

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int memcmp(byte[] b1, byte[] b2, long count);

    public ByteKey(byte[] bytes) {
        Bytes = bytes;
    }

    protected bool KeyEquals(ByteKey other) {
        // memcmp from the C runtime is only called once the lengths match, so it never reads past
        // the shorter array.
        return Bytes.Length == other.Bytes.Length && memcmp(Bytes, other.Bytes, Bytes.Length) == 0;
    }

    public override bool Equals(object obj) {
        if (obj == null)
            return false;
        if (this == obj)
            return true;
        if (obj.GetType() != GetType())
            return false;
        return KeyEquals((ByteKey)obj);
    }

    public override int GetHashCode() {
        if (Bytes != null) {
            int hash = 17;
            for (int i = 0; i < Bytes.Length; i++) {
                // The hash starts at 17 and multiplies by 31 before adding each byte; a null array
                // hashes to 0.
                hash = hash * 31 + ByteComparer.GetHashCode(Bytes[i]);
            }
            return hash;
        }
        return 0;
    }
    static readonly EqualityComparer<byte> ByteComparer = EqualityComparer<byte>.Default;
}
