using System.Collections.Generic;
using System.IO;

/// <summary>
/// Pairs a dictionary with a byte buffer. ApplyFilters decodes the buffer by running each entry of
/// the dictionary's filter list in order, and each step replaces data with the decoder's output.
/// Accept may pass the buffer through, copy it, or compress it into context.outputBuffer. It then
/// optionally encrypts it, sets the length entry, and writes the dictionary and the bracketed
/// bytes. Visit registers the stream in the builder's segment list and stores the index in Depth,
/// which lives in the dictionary.
/// </summary>
internal class PdfStream : PdfObject
{
  private PdfDictionary2 dictionary;
  private MemoryStream data;
  /// <summary>
  /// Byte sequences written just before and just after the stream data in Accept.
  /// </summary>
  private static readonly byte[] StreamKeyword = new byte[8]{ 10, 115, 116, 114, 101, 97, 109, 10 };
  private static readonly byte[] EndStreamKeyword = new byte[10]{ 10, 101, 110, 100, 115, 116, 114, 101, 97, 109 };

  public int Depth
  {
    get
    {
      return this.dictionary.Depth;
    }
    set
    {
      this.dictionary.Depth = value;
    }
  }

  public PdfDictionary2 Dictionary
  {
    get
    {
      return this.dictionary;
    }
    set
    {
      this.dictionary = value;
    }
  }

  public PdfStream()
  {
    this.dictionary = new PdfDictionary2();
    this.data = new MemoryStream();
  }

  public PdfStream(PdfDictionary2 dictionary, MemoryStream data)
  {
    this.dictionary = dictionary;
    this.data = data;
  }

  /// <summary>
  /// If any decoder throws, the method returns with data holding whatever the last completed step
  /// produced, and the two dictionary entries below stay in place.
  /// </summary>
  public void ApplyFilters()
  {
    FilterKind[] filters = this.GetFilters();
    if (filters.Length == 0)
      return;
    // Every decoder starts at position 0. Position is reset after each step so the next decoder,
    // and later callers, also read from the start.
    this.data.Position = 0L;
    try
    {
      for (int index = 0; index < filters.Length; ++index)
      {
        // FilterKind.Unknown matches no case, so that step leaves data unchanged.
        switch (filters[index])
        {
          case FilterKind.Ascii85:
            this.data = new MemoryStream(Ascii85Filter.Decode(this.data.ToArray()));
            break;
          case FilterKind.AsciiHex:
            this.data = new MemoryStream(AsciiHexFilter.DecodeHex(this.data.ToArray()));
            break;
          case FilterKind.RunLength:
            this.data = RunLengthDecoding.DecodeRunLength(this.data);
            break;
          case FilterKind.Jpx:
            this.data = StreamUnpacker.Unpack(this.data);
            break;
          case FilterKind.CcittFax:
            this.data = StreamDecoder.Decode(this.data, this.GetDecodeParms(index));
            break;
          case FilterKind.Dct:
            this.data = JpegEncoder.Decode(this.data, this.GetDecodeParms(index));
            break;
          case FilterKind.Flate:
            this.data = ZlibStreams.DecompressToMemory(this.data, this.GetDecodeParms(index));
            break;
          case FilterKind.Jbig2:
            this.data = Jbig2Decoding.Decode(this.data, this.GetDecodeParms(index));
            break;
          case FilterKind.Lzw:
            this.data = StreamDecoding.DecodeToMemory(this.data, this.GetDecodeParms(index));
            break;
        }
        this.data.Position = 0L;
      }
    }
    catch
    {
      return;
    }
    // Reached only when every filter step has completed.
    this.dictionary.Remove(ResourceStrings.DecodeString("\x0007\x0002\x00030\x00010·¡¾³ÜÎ", 63480));
    this.dictionary.Remove(ResourceStrings.DecodeString("\x0004\x0003\x00027\x00020¸¬ÂÎÎǻ¯ÿÓ¶Í", 62195));
  }

  public MemoryStream GetContentStream()
  {
    return this.data;
  }

  /// <summary>
  /// context.outputBuffer is shared across objects, so the bytes in content are valid only until
  /// the next Accept that uses it.
  /// </summary>
  public void Accept(WriteContext context)
  {
    this.data.Position = 0L;
    MemoryStream content = this.data;
    bool prepared = false;
    bool compressed = false;
    if (context.mode == OutputMode.Compressed)
    {
      string typeName = "";
      if (this.dictionary[ResourceStrings.DecodeString("\x0007\x0002\x00030\x00010", 58774)] != null && this.dictionary[ResourceStrings.DecodeString("\x0007\x0002\x00030\x00010", 58774)] is PdfName)
        typeName = ((PdfName) this.dictionary[ResourceStrings.DecodeString("\x0007\x0002\x00030\x00010", 58774)]).GetName();
      FilterKind[] filters = this.GetFilters();
      // When the name entry matches and the first filter is Dct, the data is copied unchanged into
      // the shared buffer. This gives the encryption step below a prepared buffer.
      if (typeName == ResourceStrings.DecodeString("\x0003\x0002\x00020\x00010×¡¡¤ÈòÿæÇÄÜ", 58222) && filters.Length != 0 && filters[0] == FilterKind.Dct)
      {
        content = context.outputBuffer;
        content.SetLength(0L);
        this.data.WriteTo(content);
        prepared = true;
      }
      else if (context.mode != OutputMode.Plain && this.GetFilters().Length == 0)
      {
        content = context.outputBuffer;
        content.SetLength(0L);
        ZlibStreams.CompressStream(this.data, content);
        // Sets the filter entry so the written dictionary describes the compressed bytes. The
        // compressed flag makes sure it is removed again after writing.
        this.dictionary.Set(ResourceStrings.DecodeString("\x0002\x0001\x00050\x00040¨²ÀÊɾÓÛ", 62296), new PdfName(ResourceStrings.DecodeString("\x0003\x0004\x00050\x00060×¡¡¤ÈòÿæÇÄÜ", 59328)));
        prepared = true;
        compressed = true;
      }
    }
    // A per-object key is computed from parmOffset and parmLength before each stream is processed.
    if (context.filter != null)
    {
      context.filter.ComputeObjectKey(context.parmOffset, context.parmLength, CryptScope.Stream);
      // A prepared buffer is rewritten in place. Its underlying array is the source, and the
      // stream is truncated and refilled with the result.
      if (prepared)
      {
        byte[] buffer = content.GetBuffer();
        int length = (int) content.Length;
        content.SetLength(0L);
        context.filter.DecryptBytes(buffer, 0, length, content, CryptScope.Stream);
      }
      else
      {
        // An unprepared stream is processed straight from data into the shared buffer, so data
        // itself is never changed.
        content = context.outputBuffer;
        content.SetLength(0L);
        context.filter.DecryptBytes(this.data.GetBuffer(), 0, (int) this.data.Length, content, CryptScope.Stream);
      }
    }
    content.Position = 0L;
    // Length is set from the final content, after compression and encryption, so it matches the
    // bytes written below. For example, 100 raw bytes compressed to 40 give a length of 40.
    this.dictionary.Set(ResourceStrings.DecodeString("\x0002\x0003\x00010\x00050×·¿ÏÆ¸ÍöÎǻ¯ÿÓ¶Í", 58685), new PdfNumber(content.Length));
    this.dictionary.Accept(context);
    context.output.Write(PdfStream.StreamKeyword, 0, PdfStream.StreamKeyword.Length);
    // GetBuffer may return an array longer than the stream, so only Length bytes are written.
    context.output.Write(content.GetBuffer(), 0, (int) content.Length);
    context.output.Write(PdfStream.EndStreamKeyword, 0, PdfStream.EndStreamKeyword.Length);
    // Restores the dictionary to its state before Accept, so later writes or clones do not inherit
    // the temporary filter entry.
    if (compressed)
      this.dictionary.Remove(ResourceStrings.DecodeString("\x0002\x0001\x00050\x00040¨²ÀÊɾÓÛ", 62296));
  }

  /// <summary>
  /// Deep copy: the bytes are copied into a new stream and the dictionary is cloned. As a side
  /// effect, this stream's position is reset to 0.
  /// </summary>
  public PdfObject Clone()
  {
    this.data.Position = 0L;
    MemoryStream copy = new MemoryStream();
    this.data.WriteTo(copy);
    return new PdfStream((object)this.dictionary.Clone() as PdfDictionary2, copy);
  }

  public override string ToString()
  {
    return ResourceStrings.DecodeString("\x0007\x0002\x00030\x00010", 58962);
  }

  /// <summary>
  /// Depth -1 means not yet registered, which stops a stream reached twice from being added twice.
  /// With 3 existing segments, this stream gets Depth 3, and then each dictionary value is visited.
  /// </summary>
  public void Visit(ResourceBuilder resources)
  {
    if (this.Depth != -1)
      return;
    Segment4 segment = new Segment4(0, 0);
    segment.Value = this;
    resources.Segments.Add(segment);
    this.Depth = resources.Segments.Count - 1;
    string[] keys = this.dictionary.GetKeys();
    for (int index = 0; index < keys.Length; ++index)
      this.dictionary[keys[index]].Visit(resources);
  }

  /// <summary>
  /// The filter entry may be a single name or an array. Array items that are not names are skipped,
  /// and a missing entry gives an empty array.
  /// </summary>
  private FilterKind[] GetFilters()
  {
    PdfObject filter = this.dictionary[ResourceStrings.DecodeString("\x0005\x0003\x00010\x00040, ¶ÈÔÂÕÁÙÀ:Î", 62727)];
    if (filter == null)
      return new FilterKind[0];
    List<FilterKind> filterList = new List<FilterKind>();
    PdfArray array = filter as PdfArray;
    if (array != null)
    {
      for (int index = 0; index < array.Count; ++index)
      {
        PdfName name = array[index] as PdfName;
        if (name != null)
          filterList.Add(this.ParseFilterName(name.GetName()));
      }
    }
    else if (filter is PdfName)
      filterList.Add(this.ParseFilterName((filter as PdfName).GetName()));
    return filterList.ToArray();
  }

  private FilterKind ParseFilterName(string name)
  {
    // The hash only narrows the choice. The exact string comparison in each case still decides, so
    // a colliding name falls through to Unknown.
    switch (Fnv1aHasher.ComputeHash(name))
    {
      case 323972855:
        if (name == ResourceStrings.DecodeString("\x0006\x0002\x00030\x00010ÊÄÈÎÚÎÅÎÌ", 62731))
          return FilterKind.Jpx;
        break;
      case 356758843:
        if (name == ResourceStrings.DecodeString("\x0006\x0001\x00020\x00010ÂÄÈÎΧÉÎÅÜ", 63000))
          return FilterKind.Jbig2;
        break;
      case 403494454:
        if (name == ResourceStrings.DecodeString("\x0004\x0005\x00060\x00050ÊÄÈÎĨÈÀÌÎÉ", 60406))
          return FilterKind.Lzw;
        break;
      case 407375879:
        if (name == ResourceStrings.DecodeString("\x0005\x0006\x00080\x00050ÊÄÈÎÎÊÈÆÖÎÍÎÉÎØÛÈ", 60781))
          return FilterKind.Flate;
        break;
      case 746344055:
        if (name == ResourceStrings.DecodeString("\x0006\x0008\x00090\x00080ÊÄÈÎÚÎÇÎÝÏÈÅÞÎÙÆÈ", 63339))
          return FilterKind.AsciiHex;
        break;
      case 1556236523:
        if (name == ResourceStrings.DecodeString("\x0007\x000F\x00100\x000F¸ÄÈÎΨÆÔÀÐÉÎÑÈ", 57821))
          return FilterKind.CcittFax;
        break;
      case 1798291153:
        if (name == ResourceStrings.DecodeString("\x0004\x000B\x000C0\x000BÂÄÈÎèòÀøÙÆÀÏ", 59144))
          return FilterKind.Ascii85;
        break;
      case 2729069446:
        if (name == ResourceStrings.DecodeString("\x0003\b\t0\bí³÷¿ÍÉ", 58843))
          return FilterKind.Dct;
        break;
      case 4054904808:
        if (name == ResourceStrings.DecodeString("\x0004\f\r0\fÊÄÈÎâÆÐÐÑÎÉ", 60852))
          return FilterKind.RunLength;
        break;
    }
    return FilterKind.Unknown;
  }

  /// <summary>
  /// A single parameter dictionary applies only to the first filter. An array is indexed in step
  /// with the filter list, and a non-dictionary element gives null.
  /// </summary>
  private PdfDictionary2 GetDecodeParms(int index)
  {
    PdfObject parms = this.dictionary[ResourceStrings.DecodeString("\x0007\x0001\x00020\x00010× SLE¢P£årEß", 58669)];
    if (parms is PdfDictionary2 && index == 0)
      return parms as PdfDictionary2;
    if (parms is PdfArray)
      return (parms as PdfArray)[index] as PdfDictionary2;
    return null;
  }
}
