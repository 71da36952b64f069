/*
 * Wraps a PdfGraphics content stream as an image XObject. Every constructor calls Initialize,
 * which puts the inherited Content stream into a PdfStream2 with a BBox of the page size and, if
 * given, a six-number Matrix. WriteTo registers that stream with an ExportProfile and emits an
 * operator that paints it. The static Decode makes a standalone copy of another image stream's
 * bytes and selected dictionary entries.
 */
using System;
using System.IO;

internal class ImageContent : PdfGraphics {
	private PdfStream2 imageStream;
	public ImageContent(float width, float height) : base(width, height) {
		this.Initialize(null);
	}
	internal ImageContent(float width, float height, float[] matrix) : base(width, height) {
		this.Initialize(matrix);
	}
	internal ImageContent(MemoryStream data, ExportProfile profile, float width, float height) : base(data, profile, width, height) {
		this.Initialize(null);
	}
	internal void WriteTo(MemoryStream output, ExportProfile profile) {
		// The image stream is stored in the profile under ContextKey 5, and the paint operator is
		// built from SetValue's result and written to output.
		XObjectPaintOperator paintOperator = new XObjectPaintOperator(profile.SetValue((ContextKey)5, this.imageStream));
		((IContentOperator)paintOperator).WriteTo(output);
	}
	/// <summary>
	/// Produces an independent stream. The source bytes are read from position 0 into a new
	/// MemoryStream. Only the listed keys that are present in the source dictionary are cloned, and
	/// absent keys are skipped.
	/// </summary>
	internal static PdfStream2 Decode(PdfStream2 source) {
		MemoryStream sourceData = source.GetData();
		byte[] buffer = new byte[sourceData.Length];
		sourceData.Position = 0L;
		sourceData.Read(buffer, 0, buffer.Length);
		MemoryStream data = new MemoryStream();
		data.Write(buffer, 0, buffer.Length);
		PdfDictionary2 sourceDictionary = source.Dictionary;
		PdfDictionary2 dictionary = new PdfDictionary2();
		string[] keys = new string[] {
			"Filter", 
			"ColorSpace", 
			"ColorTransform", 
			"DecodeParms", 
			"DecodeParms", 
			"Decode", 
			"BitsPerComponent", 
			"Height", 
			"Width"
		};
		foreach (string key in keys) {
			PdfObject value = sourceDictionary[key];
			if (value != null) {
				dictionary.Set(key, value.Clone());
			}
		}
		// FDecodeParms and JBIG2Globals are carried over only when stored as a PdfDictionary2, and
		// values of any other type under those keys are not copied.
		PdfDictionary2 decodeParms = sourceDictionary["FDecodeParms"] as PdfDictionary2;
		if (decodeParms != null) {
			dictionary.Set("FDecodeParms", DictionaryCopier.CopyDictionary(decodeParms));
		}
		PdfDictionary2 globals = sourceDictionary["JBIG2Globals"] as PdfDictionary2;
		if (globals != null) {
			dictionary.Set("JBIG2Globals", PropertyCloner.CloneProperties(globals));
		}
		PdfObject dctDecode = sourceDictionary["DCTDecode"];
		if (dctDecode != null) {
			dictionary.Set("DCTDecode", dctDecode.Clone());
		}
		PdfObject length = sourceDictionary["Length"];
		if (length != null) {
			dictionary.Set("Length", length.Clone());
		}
		return new PdfStream2(dictionary, data);
	}
	internal PdfStream2 GetContent() {
		return this.imageStream;
	}
	private void Initialize(float[] matrix) {
		this.imageStream = new PdfStream2(new PdfDictionary2(), this.Content);
		this.imageStream.Dictionary.Set("Type", new PdfName("XObject"));
		this.imageStream.Dictionary.Set("Subtype", new PdfName("Image"));
		PdfArray array = new PdfArray();
		array.Add(new PdfNumber(0d));
		array.Add(new PdfNumber(0d));
		array.Add(new PdfNumber(this.Width));
		array.Add(new PdfNumber(this.Height));
		this.imageStream.Dictionary.Set("BBox", array);
		this.imageStream.Dictionary.Set("BitsPerComponent", this.Resources.Root);
		array = new PdfArray();
		// A non-null matrix must supply at least six numbers. With null, no Matrix entry is
		// written.
		if (matrix != null) {
			array.Add(new PdfNumber(matrix[0]));
			array.Add(new PdfNumber(matrix[1]));
			array.Add(new PdfNumber(matrix[2]));
			array.Add(new PdfNumber(matrix[3]));
			array.Add(new PdfNumber(matrix[4]));
			array.Add(new PdfNumber(matrix[5]));
			this.imageStream.Dictionary.Set("Matrix", array);
		}
	}
}
