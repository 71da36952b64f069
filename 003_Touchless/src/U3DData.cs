using System.IO;

/// <summary>
/// Represents an U3D file.
/// </summary>
internal class U3DData
{
	readonly PdfStream2 u3d;

	/// <summary>
	/// Creates a new instance from the specified file.
	/// </summary>
	public U3DData(string file)
	{
		// The file stays open if reading throws, because Close is not reached.
		var f = new FileStream(file, FileMode.Open, FileAccess.Read);
		u3d = new PdfStream2();
		FillStream(f, u3d);
		f.Close();
	}

	/// <summary>
	/// Creates a new instance from the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	public U3DData(Stream stream)
	{
		u3d = new PdfStream2();
		FillStream(stream, u3d);
	}

	/// <summary>
	/// Saves the u3d to a file at the specified path.
	/// </summary>
	/// <param name="path">A path to save the u3d to.</param>
	public void Save(string path)
	{
		using (var s = new FileStream(path, FileMode.Create))
		{
			DoSave(s);
		}
	}

	/// <summary>
	/// Saves the u3d to the specified stream.
	/// </summary>
	/// <param name="stream">The stream to save the u3d to.</param>
	public void SaveToStream(Stream stream)
	{
		DoSave(stream);
	}

	internal PdfStream2 GetStream()
	{
		return u3d;
	}

	private void DoSave(Stream output)
	{
		// Prepare runs before writing so the data written out reflects the stream's current state.
		u3d.Decode();
		u3d.GetData().WriteTo(output);
	}

	private void FillStream(Stream inf, PdfStream2 stream)
	{
		stream.Dictionary.Set(StringTable.Get(278815), new PdfName(StringTable.Get(278804)));
		stream.Dictionary.Set(StringTable.Get(278807), new PdfName(StringTable.Get(278895)));
		// Sizes the buffer to the full input length and reads it in a single call, which assumes a
		// seekable stream under 2 GB.
		stream.GetData().SetLength(inf.Length);
		inf.Read(stream.GetData().GetBuffer(), 0, (int)inf.Length);
	}

	internal static PdfObject CloneValue(PdfObject src)
	{
		// Values that are not dictionaries are returned as is and are shared, not copied.
		if (!(src is PdfDictionary2)) return src;

		var u3dDict = new PdfDictionary2();
		u3dDict.Set(StringTable.Get(278891), new PdfName(StringTable.Get(278880)));

		var litr = (src as PdfDictionary2)[StringTable.Get(278910)];
		// This entry is shared by reference between the source and the new dictionary.
		u3dDict.Set(StringTable.Get(278910), litr);

		return u3dDict;
	}
}
