/// <summary>
/// Base for forward-only, read-only streams. Subclasses supply Read. Seeking, Length, Position,
/// SetLength and Write all throw NotSupportedException, and Flush does nothing.
/// </summary>
abstract class ReadOnlyStreamBase : System.IO.Stream
{
public override bool CanRead
=> true;
public override bool CanSeek
=> false;
public override bool CanWrite
=> false;
public override long Length
=> throw new System.NotSupportedException();
public override long Position
{
get=> throw new System.NotSupportedException();
set=> throw new System.NotSupportedException();
}
public override void Flush(){}
public override long Seek(long offset,
System.IO.SeekOrigin origin) {
throw new System.NotSupportedException();
}
public override void SetLength(long value) {
throw new System.NotSupportedException();
}
public override void Write(byte[] buffer,int offset,int count) {
throw new System.NotSupportedException();
}
}
