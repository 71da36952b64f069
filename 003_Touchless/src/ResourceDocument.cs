/// <summary>
/// Builds a two-entry array of a name and a PdfStream2 that holds the full bytes of a profile,
/// taken from a stream, a byte array or a file path. Each constructor reads four bytes at offset 16
/// and compares them with three known signatures. On a match it records a component count of 4, 1
/// or 3 and an alternate name in the stream dictionary; an unmatched signature leaves both entries
/// unset. Name and ComponentCount read the two array entries back by index.
/// </summary>
internal class ResourceDocument : PdfArray, IDocumentSource {
	public ResourceDocument(System.IO.Stream source) {
		Add(new PdfName(StringTable.Get(282769)));
		PdfStream2 profileStream = new PdfStream2();
		byte[] buffer = new byte[4];
		// Only four bytes at offset 16 decide the count. The position is then reset to 0 so the
		// whole source, header included, is copied.
		source.Position = 16L;
		source.Read(buffer, 0, buffer.Length);
		string signature = ByteConverter.BytesToString(buffer);
		if (signature == StringTable.Get(282858)) {
			SetColorInfo(profileStream.Dictionary, 4, StringTable.Get(282870));
		} else if (signature == StringTable.Get(282855)) {
			SetColorInfo(profileStream.Dictionary, 1, StringTable.Get(282825));
		} else if (signature == StringTable.Get(282876)) {
			SetColorInfo(profileStream.Dictionary, 3, StringTable.Get(282844));
		}
		source.Position = 0L;
		buffer = new byte[source.Length];
		source.Read(buffer, 0, buffer.Length);
		profileStream.GetData().Write(buffer, 0, buffer.Length);
		Add(profileStream);
	}

	public ResourceDocument(byte[] profile) {
		Add(new PdfName(StringTable.Get(282838)));
		PdfStream2 profileStream = new PdfStream2();
		byte[] buffer = new byte[4];
		// Copies profile[16] through profile[19]; an array shorter than 20 bytes throws
		// IndexOutOfRangeException here.
		for (int index = 16; index < 20; index++) {
			buffer[index - 16] = profile[index];
		}
		string signature = ByteConverter.BytesToString(buffer);
		if (signature == StringTable.Get(282671)) {
			SetColorInfo(profileStream.Dictionary, 4, StringTable.Get(282683));
		} else if (signature == StringTable.Get(282660)) {
			SetColorInfo(profileStream.Dictionary, 1, StringTable.Get(282638));
		} else if (signature == StringTable.Get(282657)) {
			SetColorInfo(profileStream.Dictionary, 3, StringTable.Get(282625));
		}
		profileStream.GetData().Write(profile, 0, profile.Length);
		Add(profileStream);
	}

	public ResourceDocument(string path) {
		// The file is disposed when the using block ends, after its bytes have been copied into
		// the stream.
		using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open)) {
			Add(new PdfName(StringTable.Get(282651)));
			PdfStream2 profileStream = new PdfStream2();
			byte[] buffer = new byte[4];
			file.Position = 16L;
			file.Read(buffer, 0, buffer.Length);
			string signature = ByteConverter.BytesToString(buffer);
			if (signature == StringTable.Get(282732)) {
				SetColorInfo(profileStream.Dictionary, 4, StringTable.Get(282744));
			} else if (signature == StringTable.Get(282729)) {
				SetColorInfo(profileStream.Dictionary, 1, StringTable.Get(282739));
			} else if (signature == StringTable.Get(282726)) {
				SetColorInfo(profileStream.Dictionary, 3, StringTable.Get(282694));
			}
			file.Position = 0L;
			buffer = new byte[file.Length];
			file.Read(buffer, 0, buffer.Length);
			profileStream.GetData().Write(buffer, 0, buffer.Length);
			Add(profileStream);
		}
	}

	public string Name {
		get {
			return (this[0] as PdfName).GetValue();
		}
	}

	public int ComponentCount {
		get {
			return (int)((this[1] as PdfStream2).Dictionary[StringTable.Get(282712)] as PdfNumber).GetValue();
		}
	}

	private void SetColorInfo(PdfDictionary2 dictionary, int count, string alternate) {
		dictionary.Set(StringTable.Get(282714), new PdfNumber(count));
		dictionary.Set(StringTable.Get(282708), new PdfName(alternate));
	}
}
