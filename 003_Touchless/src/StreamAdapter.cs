/*
 * Forwards reads, writes, seeks, closes and length queries on an untyped object to
 * System.IO.Stream, throwing ArgumentException when the object is not a Stream; every method is
 * virtual and can be overridden.
 */
using System;

internal class StreamAdapter {
    public virtual int ReadFrom(Object source, byte[] buffer, int offset, int count) {
        System.IO.Stream s=source as System.IO.Stream;
        if (!(source is System.IO.Stream)) {throw new System.ArgumentException(StringTable.bdnr(261958));}
        // Returns how many bytes were actually read, which can be fewer than count, and 0 at end
        // of stream.
        return s.Read(buffer, offset, count);
    }
    public virtual void WriteTo(Object target, byte[] buffer, int offset, int count) {
        System.IO.Stream s = target as System.IO.Stream;
        if (!(target is System.IO.Stream)) { throw new System.ArgumentException(StringTable.bdnr(261311)); }
        s.Write(buffer, offset, count);
    }
    public virtual long SeekPosition(Object source, long position, System.IO.SeekOrigin origin) {
        // A position of -1 returns -1 before the type check, so even a non-stream source passes
        // without error.
        if (position == -1) { return -1; }
        System.IO.Stream s = source as System.IO.Stream;
        if (!(source is System.IO.Stream)) {throw new System.ArgumentException(StringTable.bdnr(261271));}
        return s.Seek(position, origin);
    }
    public virtual void CloseStream(Object source) {
        System.IO.Stream s = source as System.IO.Stream;
        if (!(source is System.IO.Stream)) {throw new System.ArgumentException(StringTable.bdnr(261326));}
        s.Close();
    }
    public virtual long GetStreamLength(Object source) {
        System.IO.Stream s = source as System.IO.Stream;
        if (!(source is System.IO.Stream)) {throw new System.ArgumentException(StringTable.bdnr(261163));}
        // Streams that cannot seek throw NotSupportedException here.
        return s.Length;
    }
}
