/*
 * Exposes System.IO.Stream operations through object-typed parameters. Each virtual method checks
 * that its argument is a Stream, throws ArgumentException if not, and otherwise forwards to the
 * matching Stream member. SeekStream alone returns early, for a position of -1.
 */
using System;
using System.IO;

internal class StreamAccessor {
    /// <summary>
    /// The result is Stream.Read's byte count, which can be less than count and is 0 at end of
    /// stream.
    /// </summary>
    public virtual int ReadFromStream(object source, byte[] buffer, int offset, int count) {
        System.IO.Stream stream = source as System.IO.Stream;
        // A null source also fails the is-check, so null raises ArgumentException rather than
        // NullReferenceException.
        if (!(source is System.IO.Stream))
        {
            throw new System.ArgumentException(StringLookup.bhtt("", 63531));
        }
        return stream.Read(buffer, offset, count);
    }
    public virtual void WriteToStream(object target, byte[] buffer, int offset, int count) {
        System.IO.Stream stream = target as System.IO.Stream;
        if (!(target is System.IO.Stream))
        {
            throw new System.ArgumentException(StringLookup.bhtt("", 63135));
        }
        stream.Write(buffer, offset, count);
    }
    public virtual long SeekStream(object source, long position, System.IO.SeekOrigin origin) {
        // A position of -1 returns -1 before the type check, so any source, even null, is accepted
        // then and nothing moves.
        if (position == -1L)
        {
            return -1L;
        }
        System.IO.Stream stream = source as System.IO.Stream;
        if (!(source is System.IO.Stream))
        {
            throw new System.ArgumentException(StringLookup.bhtt("", 60062));
        }
        return stream.Seek(position, origin);
    }
    public virtual void CloseStream(object source) {
        System.IO.Stream stream = source as System.IO.Stream;
        if (!(source is System.IO.Stream))
        {
            throw new System.ArgumentException(StringLookup.bhtt("", 63290));
        }
        stream.Close();
    }
    public virtual long GetStreamLength(object source) {
        System.IO.Stream stream = source as System.IO.Stream;
        if (!(source is System.IO.Stream))
        {
            throw new System.ArgumentException(StringLookup.bhtt("", 57926));
        }
        // Stream.Length throws NotSupportedException on streams that cannot seek.
        return stream.Length;
    }

}
