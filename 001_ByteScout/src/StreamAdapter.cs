/// <summary>
/// Forwards read, write, seek, close and length requests to a System.IO.Stream passed in as a plain
/// object. Each method checks that the source is a Stream and throws ArgumentException otherwise,
/// so a null source or one of another type is rejected before any stream call. The class holds no
/// state, and its virtual methods let a subclass handle other kinds of source.
/// </summary>
internal class StreamAdapter {
	public virtual int Read(object source, byte[] buffer, int offset, int count) {
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream)) {
			throw new System.ArgumentException(ResourceStrings.DecodeString("", 61276));
		}

		return stream.Read(buffer, offset, count);
	}

	public virtual void Write(object source, byte[] buffer, int offset, int count) {
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream)) {
			throw new System.ArgumentException(ResourceStrings.DecodeString("", 59186));
		}

		stream.Write(buffer, offset, count);
	}

	public virtual long Seek(object source, long offset, System.IO.SeekOrigin origin) {
		// An offset of -1 returns -1 at once, before the type check, so even a null or non-stream
		// source does not throw here.
		if (offset == -1L) {
			return -1;
		}

		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream)) {
			throw new System.ArgumentException(ResourceStrings.DecodeString("", 59273));
		}

		return stream.Seek(offset, origin);
	}

	public virtual void Close(object source) {
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream)) {
			throw new System.ArgumentException(ResourceStrings.DecodeString("", 63299));
		}

		stream.Close();
	}

	public virtual long GetLength(object source) {
		System.IO.Stream stream = source as System.IO.Stream;
		if (!(source is System.IO.Stream)) {
			throw new System.ArgumentException(ResourceStrings.DecodeString("", 57839));
		}

		return stream.Length;
	}
}
