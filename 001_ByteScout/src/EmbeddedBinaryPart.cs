using System;

/// <summary>
/// The printer settings of a sheet: the DEVMODE block that a PLS record (XLS) or a printerSettings
/// part (XLSX) carries unchanged. Data holds the block; Orientation writes the paper orientation
/// into it (1 portrait, 2 landscape), so a saved file prints the way the page setup says.
/// </summary>
internal class EmbeddedBinaryPart
{
	// DEVMODEW: 32 wide characters of device name (64 bytes), then dmSpecVersion, dmDriverVersion,
	// dmSize, dmDriverExtra (2 bytes each), dmFields (4 bytes) at 72 and dmOrientation at 76.
	private const int FieldsOffset = 72;

	private const int OrientationOffset = 76;

	private const uint OrientationField = 1;

	private byte[] data;

	private bool modifiable;

	public EmbeddedBinaryPart()
		: this(new byte[0], true)
	{
	}

	/// <summary>
	/// A block that is not modifiable still belongs to the record it was read from; it is copied
	/// before the first change.
	/// </summary>
	public EmbeddedBinaryPart(byte[] data, bool modifiable)
	{
		this.data = data ?? new byte[0];
		this.modifiable = modifiable;
	}

	public byte[] Data
	{
		get
		{
			return data;
		}
	}

	/// <summary>
	/// dmOrientation, or 0 when the block is too short to hold it. Setting it also marks the field
	/// as present in dmFields; a block too short to hold it is left as it is.
	/// </summary>
	public short Orientation
	{
		get
		{
			if (data.Length < OrientationOffset + 2)
			{
				return 0;
			}
			return BitConverter.ToInt16(data, OrientationOffset);
		}
		set
		{
			if (data.Length < OrientationOffset + 2)
			{
				return;
			}
			if (!modifiable)
			{
				data = (byte[])data.Clone();
				modifiable = true;
			}
			BitConverter.GetBytes(value).CopyTo(data, OrientationOffset);
			uint fields = BitConverter.ToUInt32(data, FieldsOffset) | OrientationField;
			BitConverter.GetBytes(fields).CopyTo(data, FieldsOffset);
		}
	}
}
