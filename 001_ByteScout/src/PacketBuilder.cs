/*
 * Builds a byte array in a ByteBuffer2: records are appended, prepended or written over at an
 * offset, and ToBytes copies the result out. Each record built here starts with a two-byte type
 * and a two-byte body length. SendHandshake puts its record at the front, so it can be called
 * after other data has been appended. Reset empties the buffer.
 */
using System;

internal class PacketBuilder {
	protected ByteBuffer2 buffer;
	public PacketBuilder() {
		buffer = new ByteBuffer2();
	}
	internal int Position {
		get {
			return buffer.Capacity;
		}
		set {
			buffer.Capacity = value;
		}
	}
	protected void SendBuffer(byte[] data) {
		buffer.InsertRange(0, data);
	}
	internal void AppendBytes(byte[] data) {
		buffer.AddRange(data);
	}
	internal void WriteAt(byte[] data, int offset) {
		for (int i = 0; i < data.Length; i++) {
			if (offset + data.Length < buffer.Length && offset >= 0) {
				buffer[offset + i] = data[i];
			}
			else {
				throw new IndexOutOfRangeException(ResourceStrings.DecodeString("", 62185));
			}
		}
	}
	internal void SendHandshake(ChartFlags flags) {
		int size = 16;
		// The record is a 4-byte header plus the 16-byte body, 20 bytes in all, and the fields
		// from offset 4 fill the body exactly: the uint at offset 16 ends at byte 20.
		byte[] record = new byte[size + 4];
		BitConverter.GetBytes((ushort) 2057).CopyTo(record, 0);
		byte[] sizeBytes = BitConverter.GetBytes((ushort) size);
		sizeBytes.CopyTo(record, 2);
		byte[] versionBytes = BitConverter.GetBytes((ushort) 1536);
		versionBytes.CopyTo(record, 4);
		byte[] flagBytes = BitConverter.GetBytes((ushort) flags);
		flagBytes.CopyTo(record, 6);
		BitConverter.GetBytes((ushort) 8326).CopyTo(record, 8);
		BitConverter.GetBytes((ushort) 1997).CopyTo(record, 10);
		BitConverter.GetBytes((uint) 49353).CopyTo(record, 12);
		BitConverter.GetBytes((uint) 774).CopyTo(record, 16);
		SendBuffer(record);
	}
	internal void SendHeartbeat() {
		byte[] record = new byte[4];
		// A type-10 record whose header gives a zero length, so no body follows.
		BitConverter.GetBytes((ushort) 10).CopyTo(record, 0);
		BitConverter.GetBytes((ushort) 0).CopyTo(record, 2);
		AppendBytes(record);
	}
	public int Capacity {
		get {
			return buffer.Length;
		}
	}
	public byte[] ToBytes() {
		return buffer.ToArray();
	}
	public void Reset() {
		buffer.Clear();
	}
}
