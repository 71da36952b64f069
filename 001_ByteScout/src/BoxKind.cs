/// <summary>
/// Box types of the JP2 file format (T.800 Annex I): each value is the box's four-character type
/// read as a big-endian integer.
/// </summary>
internal enum BoxKind {
  Signature = 0x6A502020,            // 'jP  '
  FileType = 0x66747970,             // 'ftyp'
  JP2Header = 0x6A703268,            // 'jp2h' (super box)
  ImageHeader = 0x69686472,          // 'ihdr'
  BitsPerComponent = 0x62706363,     // 'bpcc'
  ColourSpecification = 0x636F6C72,  // 'colr'
  Palette = 0x70636C72,              // 'pclr'
  ComponentMapping = 0x636D6170,     // 'cmap'
  ChannelDefinition = 0x63646566,    // 'cdef'
  Resolution = 0x72657320,           // 'res ' (super box)
  DisplayResolution = 0x72657364,    // 'resd'
  ContiguousCodestream = 0x6A703263, // 'jp2c'
  UuidInfo = 0x75696E66              // 'uinf' (super box)
}
