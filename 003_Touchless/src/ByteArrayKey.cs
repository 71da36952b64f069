/*
 * Wraps a byte array as a dictionary or set key whose hash and equality come from the bytes'
 * contents, not the array reference.
 */
using System;

internal class ByteArrayKey
{
    private Byte[] barray;

    public ByteArrayKey( Byte[] barray )
    {
        // Copies the input, so later changes to the caller's array cannot alter a stored key's
        // hash.
        this.barray = new byte[barray.Length];
        Array.Copy( barray, 0, this.barray, 0, barray.Length );
    }

    public override int GetHashCode()
    {
        int hash = 0;
        foreach (byte b in barray)
            hash = (hash * 31) ^ b;

        return hash;
    }

    public override bool Equals( Object ob )
    {
        ByteArrayKey objB = (ByteArrayKey)ob;
        if (barray.Length != objB.barray.Length)
            return false;

        for (int i = 0; i < barray.Length; i++)
            if (barray[i] != objB.barray[i])
                return false;

        return true;
    }
}
