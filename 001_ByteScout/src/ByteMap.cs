/*
 * Keeps a two-way mapping between byte sequences, with forwardMap going from code to value and
 * reverseMap from value back to code, both compared by contents through ByteKey.
 */
using System.Collections.Generic;

internal class ByteMap {
    private readonly Dictionary<ByteKey, ByteKey> forwardMap = new Dictionary<ByteKey, ByteKey>();
    private readonly Dictionary<ByteKey, ByteKey> reverseMap = new Dictionary<ByteKey, ByteKey>();
    private int codeLength;

    internal int CodeLength {
        get {
            return codeLength;
        }
        private set {
            codeLength = value;
        }
    }

    internal void Add(byte[] key, byte[] value) {
        // Assignment overwrites, so adding a key again replaces its value. When two keys share one
        // value, the reverse lookup returns the key added later.
        forwardMap[new ByteKey(key)] = new ByteKey(value);
        reverseMap[new ByteKey(value)] = new ByteKey(key);
        // CodeLength holds the length of the first non-empty key added and is not changed
        // afterwards.
        if (CodeLength == 0) {
            CodeLength = key.Length;
        }
    }

    internal void Remove(byte[] keyBytes) {
        ByteKey key = new ByteKey(keyBytes);
        ByteKey abs;
        if (forwardMap.TryGetValue(key, out abs)) {
            forwardMap.Remove(key);
            reverseMap.Remove(abs);
        }
    }

    internal int Count {
        get { return forwardMap.Count; }
    }

    internal byte[] this[byte[] key] {
        get {
            ByteKey abs;
            if (!forwardMap.TryGetValue(new ByteKey(key), out abs)) {
                return null;
            }
            return abs.Bytes;
        }
    }

    internal byte[] FindKeyByValue(byte[] value) {
        ByteKey abs;
        if (!reverseMap.TryGetValue(new ByteKey(value), out abs)) {
            return null;
        }
        return abs.Bytes;
    }
}
