/// <summary>
/// Defines the shared numbers and member contracts for reading and writing spreadsheets. It has
/// enums whose values match fields of BIFF records, compound file structures and Excel object-model
/// constants, one class of shared constants, and interfaces for cells, ranges, rows, columns,
/// names, hyperlinks, page setup, views and document properties. Nothing here has a method body, so
/// there is no shared state and no call order. What matters is that each value equals the number
/// stored in a file, or the number another enum uses for the same thing. Some enums share numbers
/// and can be cast across, such as CellKind and RecordSubKind.
/// </summary>
internal enum VerticalAlignment : byte
{
    Top = 0,
    Center = 16,
    Bottom = 32,
    Justify = 48,
    Distributed = 64
}

/// <summary>
/// The version field of a BOF record, read as a little-endian ushort: 1280 is 0x0500 and 1536 is
/// 0x0600. A version number with no member here still casts without error to an unnamed BofVersion,
/// so a check for a supported version has to compare against these two members explicitly.
/// </summary>
internal enum BofVersion : ushort
{
    Biff5 = 1280,
    Biff8 = 1536
}

/// <summary>
/// The record type numbers of a BIFF stream, the two-byte type at the head of each record, before
/// its two-byte length. Casting a type read from a stream gives an unnamed value when no member
/// matches, so a switch over this enum needs a default branch for the records it does not handle.
/// Values are written in decimal; for example, Bof 2057 is 0x0809 and Row 520 is 0x0208.
/// </summary>
internal enum RecordSubKind : ushort
{
    /// <summary>
    /// Continue (0x003C) records carry the overflow of the record before them, so data split across
    /// records, such as a long Sst, must be joined before it is parsed.
    /// </summary>
    Continue = 60,
    Bof = 2057,
    Eof = 10,
    DateMode = 34,
    Dimensions = 512,
    Row = 520,
    Window1 = 61,
    Window2 = 574,
    Scl = 160,
    Pane = 65,
    Selection = 29,
    Font = 49,
    Format = 1054,
    ExtendedFormat = 224,
    /// <summary>
    /// XFCrc 2172 is 0x087C and XFExt 2173 is 0x087D. The same 0x08xx range also holds Bof 0x0809,
    /// HyperlinkTooltip 0x0800, FeatHeader 0x0867, Feat 0x0868, StyleExt 0x0892, NameComment
    /// 0x0894, HeaderFooter 0x089C and ForceFullCalculation 0x08A3.
    /// </summary>
    XFCrc = 2172,
    XFExt = 2173,
    Style = 659,
    StyleExt = 2194,
    BoundSheet = 133,
    Country = 140,
    SupBook = 430,
    ExternSheet = 23,
    Name = 24,
    NameComment = 2196,
    ExternName = 35,
    Xct = 89,
    Crn = 90,
    Sst = 252,
    ExtSst = 255,
    Palette = 146,
    Sort = 144,
    CodePage = 66,
    Header = 20,
    Footer = 21,
    HCenter = 131,
    VCenter = 132,
    LeftMargin = 38,
    RightMargin = 39,
    TopMargin = 40,
    BottomMargin = 41,
    Pls = 77,
    Setup = 161,
    HeaderFooter = 2204,
    FilePass = 47,
    Protect = 18,
    WindowProtect = 25,
    Password = 19,
    Prot4Rev = 431,
    Prot4RevPass = 444,
    ObjectProtect = 99,
    ScenarioProtect = 221,
    FeatHeader = 2151,
    Feat = 2152,
    FileSharing = 91,
    WriteAccess = 92,
    WriteProtect = 134,
    Index = 523,
    DefaultRowHeight = 549,
    ColumnWidth = 36,
    ColumnInfo = 125,
    StandardWidth = 153,
    DefaultColumnWidth = 85,
    Gcw = 171,
    DbCell = 215,
    Number = 515,
    /// <summary>
    /// LabelBiff2 (0x0004) and Label (0x0204) differ only in the 0x0200 bit, so they are separate
    /// members and separate switch cases.
    /// </summary>
    LabelBiff2 = 4,
    Label = 516,
    LabelSst = 253,
    RString = 214,
    Rk = 638,
    MulRk = 189,
    Blank = 513,
    MulBlank = 190,
    BoolErr = 517,
    Formula = 6,
    String = 519,
    SharedFormula = 1212,
    Array = 545,
    Table = 566,
    MergedCells = 229,
    Obj = 93,
    InterfaceHeader = 225,
    Mms = 193,
    InterfaceEnd = 226,
    Dsf = 353,
    TabId = 317,
    Backup = 64,
    HideObj = 141,
    Precision = 14,
    RefreshAll = 439,
    BookBool = 218,
    UsesElfs = 352,
    CalcCount = 12,
    CalcMode = 13,
    RefMode = 15,
    Delta = 16,
    Iteration = 17,
    SaveRecalc = 95,
    PrintHeaders = 42,
    PrintGridlines = 43,
    Guts = 128,
    WsBool = 129,
    GridSet = 130,
    Excel9File = 448,
    FnGroupCount = 156,
    DataValidation = 446,
    DataValidations = 434,
    MsoDrawingGroup = 235,
    MsoDrawing = 236,
    BackgroundImage = 233,
    Hyperlink = 440,
    HyperlinkTooltip = 2048,
    AutoFilterInfo = 157,
    PrintSize = 51,
    /// <summary>
    /// Most chart records are 0x10xx: ChartUnits 4097 is 0x1001, ChartFontBasis 4192 is 0x1060 and
    /// ChartNumberFormat 4174 is 0x104E. Five are not: ChartCategoryLabel 2134 (0x0856),
    /// ChartLayout12 2205 (0x089D), ChartMlFrt 2206 (0x089E), ChartTextPropsStream 2213 (0x08A5)
    /// and ChartLayout12A 2215 (0x08A7). A test of the high byte for 0x10 therefore misses them.
    /// </summary>
    ChartFontBasis = 4192,
    ChartUnits = 4097,
    Chart = 4098,
    ChartBegin = 4147,
    ChartPlotGrowth = 4196,
    ChartFrame = 4146,
    ChartLineFormat = 4103,
    ChartAreaFormat = 4106,
    ChartEnd = 4148,
    ChartSeries = 4099,
    ChartDataLink = 4177,
    ChartDataFormat = 4102,
    Chart3DBarShape = 4191,
    ChartSeriesToChartGroup = 4165,
    ChartSheetProperties = 4164,
    ChartDefaultText = 4132,
    ChartText = 4133,
    ChartPosition = 4175,
    ChartFontIndex = 4134,
    ChartAxesUsed = 4166,
    ChartAxisParent = 4161,
    ChartAxis = 4125,
    ChartCategoryRange = 4128,
    ChartAxisExtension = 4194,
    ChartCategoryLabel = 2134,
    ChartTick = 4126,
    ChartAxisLineFormat = 4129,
    ChartTextPropsStream = 2213,
    ChartMlFrt = 2206,
    ChartValueRange = 4127,
    ChartPlotArea = 4149,
    ChartFormat = 4116,
    ChartBar = 4119,
    ChartFormatLink = 4130,
    ChartLegend = 4117,
    ChartLayout12 = 2205,
    ChartLayout12A = 2215,
    ChartObjectLink = 4135,
    ChartSeriesIndex = 4197,
    ChartPieFormat = 4107,
    ChartMarkerFormat = 4105,
    ChartLine = 4120,
    ChartLines = 4124,
    ChartArea = 4122,
    ChartPie = 4121,
    ChartRadar = 4158,
    ChartGelFrame = 4198,
    ChartScatter = 4123,
    ChartSurface = 4159,
    Chart3D = 4154,
    ChartSeriesText = 4109,
    ChartSeriesFormat = 4189,
    ChartBarOfPie = 4193,
    ChartRadarArea = 4160,
    ChartDropBar = 4157,
    ChartSeriesList = 4118,
    CondFormat = 432,
    CondFormatRule = 433,
    Note = 28,
    UserSViewBegin = 426,
    UserSViewEnd = 427,
    VerticalPageBreaks = 26,
    HorizontalPageBreaks = 27,
    ForceFullCalculation = 2211,
    ChartNumberFormat = 4174
}

/// <summary>
/// The substream type field of a BOF record, which tells what kind of sheet or section the records
/// up to the matching EOF belong to. The values are not independent bits: 5 (0b101) and 6 (0b110)
/// share a bit, so a value must be compared whole, never tested with a mask. Worksheet 16 is 0x0010
/// and Workspace 256 is 0x0100.
/// </summary>
internal enum ChartFlags : ushort
{
    WorkbookGlobals = 5,
    VisualBasicModule = 6,
    Worksheet = 16,
    Chart = 32,
    MacroSheet = 64,
    Workspace = 256
}

/// <summary>
/// Border weights in Excel object-model numbering, so the type is signed: Medium is -4138, while
/// Hairline 1, Thin 2 and Thick 4 are small positives. Because Medium breaks the numeric order,
/// weights cannot be ranked with &lt; or &gt;.
/// </summary>
internal enum BorderWeight : short
{
    Hairline = 1,
    Medium = -4138,
    Thick = 4,
    Thin = 2
}

/// <summary>
/// Each member has the same number as the RecordSubKind member of the same name (Number is 515 in
/// both), so a cell record type can be cast across. The record types MulRk, MulBlank and RString
/// have no member here, and casting one of them gives an unnamed CellKind.
/// </summary>
internal enum CellKind : ushort
{
    Blank = 513,
    BoolErr = 517,
    Formula = 6,
    Number = 515,
    Label = 516,
    LabelSst = 253,
    Rk = 638
}

/// <summary>
/// Two Excel object-model constants kept as short. None (-4142) is the same number as
/// FillPattern.None and CellErrorsMode.NoComments. Automatic is -4105.
/// </summary>
internal static class ExcelConstants
{
    public const short Automatic = -4105;
    public const short None = -4142;
}

/// <summary>
/// The colour of a compound file directory entry in the red-black tree of its siblings.
/// </summary>
internal enum ColorKind : byte
{
    /// <summary>
    /// Red is 0 and Black is 1, as in the colour byte of a directory entry; any other byte value
    /// casts to an unnamed member.
    /// </summary>
    Red = 0,
    Black = 1
}

/// <summary>
/// Auto to Xml name file formats, and Zip to Unknown name detected stream kinds. Xls to Xml (1 to
/// 6) have the same numbers as in FileFormat, so a cast between the two enums keeps them.
/// FileFormat.Pdf is 7 and would cast to DocumentFormat.Zip, and Auto (0) has no FileFormat member.
/// </summary>
internal enum DocumentFormat : int
{
    Auto = 0,
    Xls = 1,
    Xlsx = 2,
    Csv = 3,
    Html = 4,
    Txt = 5,
    Xml = 6,
    // What CacheEvents.DetectFormat finds in a stream: a zip package, a compound file, a bare
    // BIFF stream, plain text or nothing it knows.
    Zip = 7,
    Compound = 8,
    Biff = 9,
    Text = 10,
    Unknown = 11
}

/// <summary>
/// Each member is a single bit, from 1 (bit 0) to 16384 (bit 14), so permissions combine with |.
/// For example, Objects | Scenarios | Sort is 1 + 2 + 2048 = 2051. Bit 15 (32768) has no member.
/// </summary>
[System.Flags]
internal enum ProtectionFlags : ushort
{
    Objects = 1,
    Scenarios = 2,
    FormatCells = 4,
    FormatColumns = 8,
    FormatRows = 16,
    InsertColumns = 32,
    InsertRows = 64,
    InsertHyperlinks = 128,
    DeleteColumns = 256,
    DeleteRows = 512,
    SelectLockedCells = 1024,
    Sort = 2048,
    AutoFilter = 4096,
    PivotTables = 8192,
    SelectUnlockedCells = 16384
}

/// <summary>
/// The reserved sector numbers of a compound file, the top four uint values 0xFFFFFFFC to
/// 0xFFFFFFFF. A chain walk stops at EndOfChain, and an allocation entry equal to any of them is
/// not the index of a data sector.
/// </summary>
internal enum SectorMarker : uint
{
    /// <summary>
    /// EndOfChain is 0xFFFFFFFE and FreeSector is 0xFFFFFFFF. The uint base type keeps these as
    /// large positive numbers; read as int, they would be -2 and -1.
    /// </summary>
    EndOfChain = 4294967294u,
    FreeSector = 4294967295u,
    FatSector = 4294967293u,
    DifSector = 4294967292u
}

/// <summary>
/// The members are text positions: Normal 0, Superscript 1 and Subscript 2.
/// IColumnLayout.FontCharSet and IFontInfo.CharSet both take this type.
/// </summary>
internal enum FontCharSet : ushort
{
    Normal = 0,
    Superscript = 1,
    Subscript = 2
}

/// <summary>
/// The kind of a cell's number format (ICellValue.BorderKind): the general format, a number,
/// currency, percent or date format, or a custom format that is none of these (Unsupported).
/// </summary>
internal enum BorderStyleKind : byte
{
    GeneralFormat = 0,
    Number = 1,
    Currency = 2,
    Percent = 3,
    Date = 4,
    /// <summary>
    /// Unsupported is 255, the largest byte and well above the named kinds 0 to 4. A test for a
    /// value below 5 therefore tells a known kind from Unsupported.
    /// </summary>
    Unsupported = 255
}

/// <summary>
/// The one-byte error codes BIFF stores for a cell error value, in hex 0x00, 0x07, 0x0F, 0x17,
/// 0x1D, 0x24 and 0x2A. Null is 0, yet it is a real error code, so a zero here does not mean "no
/// error".
/// </summary>
internal enum FormulaError : byte
{
    Null = 0,
    DivisionByZero = 7,
    Value = 15,
    Reference = 23,
    Name = 29,
    Number = 36,
    NotAvailable = 42
}

/// <summary>
/// Bits 0, 1, 3 and 4 of a byte: Bold | Italic is 3, and all four together are 1 + 2 + 8 + 16 = 27.
/// Bit 2 (value 4) and the bits above bit 4 have no member.
/// </summary>
[System.Flags]
internal enum FontOptionFlags : byte
{
    Bold = 1,
    Italic = 2,
    Strikeout = 8,
    Outline = 16
}

/// <summary>
/// The kind of a supporting-book record (Descriptor): another workbook, this workbook's own sheets,
/// add-in functions, or an OLE/DDE link. None (0) is a kind not yet known.
/// </summary>
internal enum CellKind2 : byte
{
    None = 0,
    /// <summary>
    /// The members after None are the single bits 1, 2, 4 and 8, although the enum is not marked
    /// [Flags].
    /// </summary>
    External = 1,
    Local = 2,
    AddIn = 4,
    OleLink = 8
}

/// <summary>
/// OptionsBase.Order takes this type; the default value 0 is DownThenOver.
/// </summary>
internal enum SheetOption : byte
{
    DownThenOver = 0,
    OverThenDown = 1
}

/// <summary>
/// OptionsBase.Orientation takes this type; the default value 0 is Portrait.
/// </summary>
internal enum PageOrientation : byte
{
    Portrait = 0,
    Landscape = 1
}

/// <summary>
/// The members are paper and envelope sizes, and OptionsBase.PaperSize takes this type. The numbers
/// run from 1 to 118, with 48 and 49 absent, plus User at 256. User lies above the byte range, so
/// the base type must be wider than a byte.
/// </summary>
internal enum ColorIndex : ushort
{
    Paper10x11 = 45,
    Paper10x14 = 16,
    Paper11x17 = 17,
    Paper12x11 = 90,
    Paper15x11 = 46,
    Paper9x11 = 44,
    A2 = 66,
    A3 = 8,
    A3Extra = 63,
    A3Rotated = 76,
    A3Transverse = 67,
    A3ExtraTransverse = 68,
    A4 = 9,
    A4Extra = 53,
    A4Plus = 60,
    A4Rotated = 77,
    A4Small = 10,
    A4Transverse = 55,
    A5 = 11,
    A5Extra = 64,
    A5Rotated = 78,
    A5Transverse = 61,
    A6 = 70,
    A6Rotated = 83,
    B4 = 12,
    IsoB4 = 42,
    B4Rotated = 79,
    B5 = 13,
    B5Extra = 65,
    B5Rotated = 80,
    B5Transverse = 62,
    B6 = 88,
    B6Rotated = 89,
    CSheet = 24,
    DSheet = 25,
    Envelope9 = 19,
    Envelope10 = 20,
    Envelope11 = 21,
    Envelope12 = 22,
    Envelope14 = 23,
    EnvelopeB4 = 33,
    EnvelopeB5 = 34,
    EnvelopeB6 = 35,
    EnvelopeC3 = 29,
    EnvelopeC4 = 30,
    EnvelopeC5 = 28,
    EnvelopeC6 = 31,
    EnvelopeC65 = 32,
    EnvelopeDL = 27,
    EnvelopeInvite = 47,
    EnvelopeItaly = 36,
    EnvelopeMonarch = 37,
    EnvelopePersonal = 38,
    ESheet = 26,
    Executive = 7,
    FanfoldLegalGerman = 41,
    FanfoldStdGerman = 40,
    FanfoldUS = 39,
    Folio = 14,
    JapaneseDoublePostcard = 69,
    JapaneseDoublePostcardRotated = 82,
    JapaneseEnvelopeChou3 = 73,
    JapaneseEnvelopeChou3Rotated = 86,
    JapaneseEnvelopeChou4 = 74,
    JapaneseEnvelopeChou4Rotated = 87,
    JapaneseEnvelopeKaku2 = 71,
    JapaneseEnvelopeKaku2Rotated = 84,
    JapaneseEnvelopeKaku3 = 72,
    JapaneseEnvelopeKaku3Rotated = 85,
    JapaneseEnvelopeYou4 = 91,
    JapaneseEnvelopeYou4Rotated = 92,
    JapanesePostcard = 43,
    JapanesePostcardRotated = 81,
    Ledger = 4,
    Legal = 5,
    LegalExtra = 51,
    Letter = 1,
    LetterExtra = 50,
    LetterExtraTransverse = 56,
    LetterPlus = 59,
    LetterRotated = 75,
    LetterSmall = 2,
    LetterTransverse = 54,
    Note = 18,
    /// <summary>
    /// Each Prc size has a rotated twin 13 above it: Prc16K 93 and Prc16KRotated 106, and
    /// PrcEnvelope10 105 and PrcEnvelope10Rotated 118.
    /// </summary>
    Prc16K = 93,
    Prc16KRotated = 106,
    Prc32K = 94,
    Prc32KRotated = 107,
    Prc32KBig = 95,
    Prc32KBigRotated = 108,
    PrcEnvelope1 = 96,
    PrcEnvelope1Rotated = 109,
    PrcEnvelope2 = 97,
    PrcEnvelope2Rotated = 110,
    PrcEnvelope3 = 98,
    PrcEnvelope3Rotated = 111,
    PrcEnvelope4 = 99,
    PrcEnvelope4Rotated = 112,
    PrcEnvelope5 = 100,
    PrcEnvelope5Rotated = 113,
    PrcEnvelope6 = 101,
    PrcEnvelope6Rotated = 114,
    PrcEnvelope7 = 102,
    PrcEnvelope7Rotated = 115,
    PrcEnvelope8 = 103,
    PrcEnvelope8Rotated = 116,
    PrcEnvelope9 = 104,
    PrcEnvelope9Rotated = 117,
    PrcEnvelope10 = 105,
    PrcEnvelope10Rotated = 118,
    Quarto = 15,
    Statement = 6,
    SuperA = 57,
    SuperB = 58,
    Tabloid = 3,
    TabloidExtra = 52,
    User = 256
}

/// <summary>
/// Fill patterns in Excel object-model numbering, mixing small positives such as Solid 1 and
/// Checker 9 with negatives such as Gray50 -4125. None is -4142, the same number as
/// ExcelConstants.None.
/// </summary>
internal enum FillPattern : short
{
    Checker = 9,
    CrissCross = 16,
    Down = -4121,
    Gray8 = 17,
    Gray25 = -4124,
    Gray50 = -4125,
    Gray75 = -4126,
    Gray16 = 18,
    Grid = 15,
    Horizontal = -4128,
    LightDown = 13,
    LightHorizontal = 11,
    LightUp = 14,
    LightVertical = 12,
    None = -4142,
    SemiGray75 = 10,
    Solid = 1,
    Up = -4162,
    Vertical = -4166
}

/// <summary>
/// OptionsBase.PrintErrors takes this type, with values 0 to 3; the default 0 is Displayed.
/// </summary>
internal enum LineStyle3 : byte
{
    Displayed = 0,
    Blank = 1,
    Dash = 2,
    NotAvailable = 3
}

/// <summary>
/// OptionsBase.PrintComments takes this type. NoComments is -4142 (ExcelConstants.None), and with
/// SheetEnd 1 and InPlace 16 there is no zero member, so a default CellErrorsMode is an unnamed
/// value.
/// </summary>
internal enum CellErrorsMode : short
{
    NoComments = -4142,
    SheetEnd = 1,
    InPlace = 16
}

/// <summary>
/// Text direction in bits 6 and 7 of a byte: Context 0, LeftToRight 64 and RightToLeft 128. The
/// value 192, with both bits set, has no member. CellFormatTarget.TextDirection takes this type.
/// </summary>
internal enum AlignmentFlags : byte
{
    Context = 0,
    LeftToRight = 64,
    RightToLeft = 128
}

/// <summary>
/// A sheet's visibility, the hsState of its BOUNDSHEET record.
/// </summary>
internal enum Justification : ushort
{
    Visible = 0,
    Hidden = 1,
    VeryHidden = 2
}

/// <summary>
/// Ascending is 0 and Descending 1 here, but 1 and 2 in RowReference. Converting between the two
/// enums therefore adds or subtracts 1; a plain cast would change the meaning.
/// </summary>
internal enum Collation : int
{
    Ascending = 0,
    Descending = 1
}

/// <summary>
/// A sort order (ascending 1, descending 2).
/// </summary>
internal enum RowReference : int
{
    Asc = 1,
    Desc = 2
}

/// <summary>
/// There is no zero member (PinYin 1, Stroke 2), so a default SortMethod is an unnamed value.
/// </summary>
internal enum SortMethod : int
{
    PinYin = 1,
    Stroke = 2
}

/// <summary>
/// The object type byte of a compound file directory entry, from 0 to 5. Empty 0 is an unused slot,
/// and Root 5 is the root entry.
/// </summary>
internal enum DirectoryEntryType : byte
{
    Empty = 0,
    Storage = 1,
    Stream = 2,
    LockBytes = 3,
    Property = 4,
    Root = 5
}

/// <summary>
/// The format argument of IDataSink's LoadStream, SaveAs, SaveAsFormat and ToBytes. There is no
/// zero member, so default(FileFormat) is unnamed, and Pdf 7 has no DocumentFormat counterpart.
/// </summary>
internal enum FileFormat : byte
{
    Xls = 1,
    Xlsx = 2,
    Csv = 3,
    Html = 4,
    Txt = 5,
    Xml = 6,
    Pdf = 7
}

/// <summary>
/// The kind of an XF record CellFormatRecord2 makes: a style XF or a cell XF (the default, 0, also
/// makes a cell XF).
/// </summary>
internal enum BiffVersion : byte
{
    /// <summary>
    /// The values are the single bits 1, 2 and 4.
    /// </summary>
    CellXf = 1,
    StyleXf = 2,
    OpenXml = 4
}

/// <summary>
/// Excel object-model cell-type numbers, signed because of negative members such as Formulas -4123.
/// Constants 2, Blanks 4, LastCell 11 and Visible 12 are positive.
/// </summary>
internal enum SpecialCellType : short
{
    AllFormatConditions = -4172,
    AllValidation = -4174,
    Blanks = 4,
    Comments = -4144,
    Constants = 2,
    Formulas = -4123,
    LastCell = 11,
    Visible = 12,
    SameFormatConditions = -4173,
    SameValidation = -4175
}

/// <summary>
/// The members are listed out of numeric order: Stop 1, Warning 2, Information 3. There is no zero
/// member.
/// </summary>
internal enum ErrorStyleKind : int
{
    Information = 3,
    Stop = 1,
    Warning = 2
}

/// <summary>
/// Data validation kinds numbered 0 to 7, with InputOnly as 0, the default value.
/// </summary>
internal enum EncodingKind : int
{
    Custom = 7,
    Date = 4,
    Decimal = 2,
    InputOnly = 0,
    List = 3,
    TextLength = 6,
    Time = 5,
    WholeNumber = 1
}

/// <summary>
/// Comparison operators numbered 1 to 8, in pairs: Between/NotBetween 1/2, Equal/NotEqual 3/4,
/// Greater/Less 5/6 and GreaterOrEqual/LessOrEqual 7/8. There is no zero member.
/// </summary>
internal enum ValueKind : int
{
    Between = 1,
    Equal = 3,
    Greater = 5,
    GreaterOrEqual = 7,
    Less = 6,
    LessOrEqual = 8,
    NotBetween = 2,
    NotEqual = 4
}

/// <summary>
/// The comparisons are numbered differently from ValueKind: Equal is 1 here but 3 there, and
/// Greater is 3 here but 5 there. The two enums cannot be cast into each other.
/// </summary>
internal enum Comparison2 : int
{
    None = 0,
    Equal = 1,
    NotEqual = 2,
    Greater = 3,
    GreaterOrEqual = 4,
    Less = 5,
    LessOrEqual = 6,
    BeginsWith = 7,
    DoesNotBeginWith = 8,
    EndsWith = 9,
    DoesNotEndWith = 10,
    Contains = 11,
    DoesNotContain = 12,
    Custom = 13,
    // The kinds of a conditional formatting rule (FilterSerializer) that are not a comparison.
    CellIs = 14,
    Expression = 15,
    ColorScale = 16,
    DataBar = 17,
    Top10 = 18,
    IconSet = 19,
    UniqueValues = 20,
    DuplicateValues = 21,
    ContainsBlanks = 22,
    NotContainsBlanks = 23
}

/// <summary>
/// The input method mode of a data validation (DataValidation.Style), the Excel IME mode numbers.
/// </summary>
internal enum StyleKind : int
{
    Alpha = 8,
    AlphaFull = 7,
    Off = 2,
    Hangul = 10,
    HangulFull = 9,
    Disable = 3,
    Hiragana = 4,
    Katakana = 5,
    KatakanaHalf = 6,
    NoControl = 0,
    On = 1
}

/// <summary>
/// Values 1, Formulas 2, Comments 4 and Formats 16. Bit 3 (value 8) has no member, and all four
/// together are 23.
/// </summary>
[System.Flags]
internal enum ClearContentFlags : int
{
    Formats = 16,
    Comments = 4,
    Values = 1,
    Formulas = 2
}

/// <summary>
/// The kind of value a cell holds, as ICellValue.DataType reports it. Empty is 0, so a default
/// value reads as Empty.
/// </summary>
internal enum CellSourceKind : int
{
    Empty = 0,
    Numeric = 1,
    String = 2,
    Boolean = 3,
    Error = 4
}

/// <summary>
/// A single cell. Value reads and writes the content as an untyped object, while the ValueAs
/// getters and the Get methods return typed views of it. ValueAsDateTime is the only typed member
/// with a setter. Merging is exposed three ways: as a flag, as the merged range and as the owning
/// cell.
/// </summary>
internal interface ICellValue
{
    object Value { get; set; }
    void Delete();
    string Text { get; }
    string Formula { get; set; }
    string ErrorText { get; }
    double ValueAsDouble { get; }
    int ValueAsInteger { get; }
    bool ValueAsBoolean { get; }
    string ValueAsString { get; }
    System.DateTime ValueAsDateTime { get; set; }
    bool IsEmpty { get; }
    CellSourceKind DataType { get; }
    bool HasFormula { get; }
    string NumberFormatString { get; set; }
    void ClearFormat();
    string Comment { get; set; }
    BorderStyleKind BorderKind { get; set; }
    CellAddress GetAddress();
    bool IsMerged { get; }
    CellRange MergedRange { get; }
    Cell MergeOwner { get; }
    System.DateTime GetDateTime();
    string GetString();
    int GetInteger();
    double GetDouble();
    string ToString();
}

/// <summary>
/// A cell position: a row and a column, each with its own flag for being absolute, all settable.
/// </summary>
internal interface ReferenceBase
{
    int Row { get; set; }
    bool RowAbsolute { get; set; }
    bool IsUnset();
    int Column { get; set; }
    bool ColumnAbsolute { get; set; }
}

/// <summary>
/// The four bounds of a rectangular range, each settable. Equals, GetHashCode and ToString are
/// declared on the interface itself.
/// </summary>
internal interface IRangeBounds
{
    bool Equals(object obj);
    int FirstRow { get; set; }
    int FirstColumn { get; set; }
    int GetHashCode();
    int LastRow { get; set; }
    int LastColumn { get; set; }
    string ToString();
}

/// <summary>
/// A column, with its width in pixels as a uint and its cells reached by index.
/// </summary>
internal interface IColumnFormat
{
    uint WidthInPixels { get; set; }
    /// <summary>
    /// IndexerName makes the indexer appear in metadata as a property named Item, the name that COM
    /// clients and other languages use.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    Cell this[int Index] { get; }
    void AutoFit();
    bool HasContent { get; }
    bool IsDefaultWidth { get; }
    string NumberFormat { get; set; }
    bool IsSelected { get; set; }
}

/// <summary>
/// Insert and Remove each have one overload with a count and one without. MoveColumns takes a
/// source index, a target index and a count.
/// </summary>
internal interface ColumnCollectionBase
{
    [System.Runtime.CompilerServices.IndexerName("Item")]
    SheetColumn this[int Index] { get; }
    void InsertColumns(int index, int count);
    void InsertColumns(int index);
    void RemoveColumns(int index, int count);
    void RemoveColumns(int index);
    void MoveColumns(int sourceIndex, int targetIndex, int count);
    int Count { get; }
    int LastDirtyIndex { get; }
}

/// <summary>
/// A defined name with its formula, comment, description and hidden flag, all settable; Index is
/// read-only.
/// </summary>
internal interface BiffRecord2
{
    string Name { get; set; }
    int Index { get; }
    string Formula { get; set; }
    string Comment { get; set; }
    string Description { get; set; }
    bool Hidden { get; set; }
}

/// <summary>
/// Names can be looked up by position or by name, and IndexOfName turns a name into a position. Add
/// takes a name and its formula and returns a BiffNameRecord, while RemoveAndReindex takes a
/// position.
/// </summary>
internal interface INameList
{
    BiffNameRecord Add(string name, string formula);
    int Count { get; }
    int IndexOfName(string name);
    void RemoveAndReindex(int index);
    [System.Runtime.CompilerServices.IndexerName("Item")]
    BiffNameRecord this[int index] { get; }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    BiffNameRecord this[string name] { get; }
}

/// <summary>
/// Extended document properties: counts, text fields, flags, DocumentParts as a string array and
/// HeadingPairs as a TaggedEntry array.
/// </summary>
internal interface ComExposedBase
{
    int ByteCount { get; set; }
    string Category { get; set; }
    int CharacterCount { get; set; }
    short CodePage { get; set; }
    string Company { get; set; }
    string Manager { get; set; }
    string ContentType { get; set; }
    string[] DocumentParts { get; set; }
    string ContentStatus { get; set; }
    TaggedEntry[] HeadingPairs { get; set; }
    int HiddenCount { get; set; }
    bool HyperlinksChanged { get; set; }
    string HyperlinkBase { get; set; }
    int LineCount { get; set; }
    bool LinksDirty { get; set; }
    string Language { get; set; }
    int MultimediaClipCount { get; set; }
    int NoteCount { get; set; }
    int ParagraphCount { get; set; }
    string PresentationFormat { get; set; }
    bool ScaleCrop { get; set; }
    bool SharedDocument { get; set; }
    int SlideCount { get; set; }
    int DocumentVersion { get; set; }
}

/// <summary>
/// Cell formatting: alignment, protection, indent and rotation, five borders each with a style and
/// a colour, two diagonal flags, and a fill. Each fill colour appears twice, once as a Color and
/// once as an int index.
/// </summary>
internal interface CellFormatTarget
{
    BorderFormat2 Borders { get; set; }
    bool WrapText { get; set; }
    bool ShrinkToFit { get; set; }
    Flavor Alignment { get; set; }
    VerticalAlignment VerticalAlignment { get; set; }
    bool Locked { get; set; }
    bool FormulaHidden { get; set; }
    byte Indent { get; set; }
    byte Rotation { get; set; }
    AlignmentFlags TextDirection { get; set; }
    Bytescout.Spreadsheet.Constants.LineStyle LeftBorderStyle { get; set; }
    Bytescout.Spreadsheet.Constants.LineStyle RightBorderStyle { get; set; }
    Bytescout.Spreadsheet.Constants.LineStyle TopBorderStyle { get; set; }
    Bytescout.Spreadsheet.Constants.LineStyle BottomBorderStyle { get; set; }
    Bytescout.Spreadsheet.Constants.LineStyle DiagonalBorderStyle { get; set; }
    System.Drawing.Color LeftBorderColor { get; set; }
    System.Drawing.Color RightBorderColor { get; set; }
    System.Drawing.Color TopBorderColor { get; set; }
    System.Drawing.Color BottomBorderColor { get; set; }
    System.Drawing.Color DiagonalBorderColor { get; set; }
    bool DiagonalUp { get; set; }
    bool DiagonalDown { get; set; }
    FillPattern FillPattern { get; set; }
    System.Drawing.Color FillPatternForeColor { get; set; }
    int FillPatternForeColorIndex { get; set; }
    System.Drawing.Color FillPatternBackColor { get; set; }
    int FillPatternBackColorIndex { get; set; }
}

/// <summary>
/// Font settings. SetFont takes the name, three style flags, the size and an RGB colour as three
/// ints; SetColor takes only the RGB ints.
/// </summary>
internal interface IColumnLayout
{
    System.Drawing.Font Font { get; set; }
    void SetFont(string name, bool bold, bool italic, bool underline, float size, int red, int green, int blue);
    System.Drawing.Color FontColor { get; set; }
    void SetColor(int red, int green, int blue);
    ushort FontColorIndex { get; set; }
    FontCharSet FontCharSet { get; set; }
    Bytescout.Spreadsheet.Constants.FontUnderlineStyle FontUnderline { get; set; }
}

/// <summary>
/// A hyperlink. Anchor is read-only; the address, sub-address, screen tip and display text are
/// settable.
/// </summary>
internal interface ReferenceBase2
{
    string Address { get; set; }
    CellRange2 Anchor { get; }
    string SubAddress { get; set; }
    string ScreenTip { get; set; }
    string TextToDisplay { get; set; }
}

/// <summary>
/// A hyperlink can be added either from its parts or as a ready CellReference, and removed by
/// index.
/// </summary>
internal interface IHyperlinkList
{
    void Add(CellRange2 Anchor, string Address, string SubAddress, string ScreenTip, string TextToDisplay);
    void Add(CellReference item);
    int Count { get; }
    void RemoveHyperlink(int index);
    [System.Runtime.CompilerServices.IndexerName("Item")]
    CellReference this[int index] { get; set; }
}

/// <summary>
/// Page setup. The margins are doubles, Scale is a short, and FitToPage works with FitToPagesWide
/// and FitToPagesTall. PaperSize, PrintComments and PrintErrors take ColorIndex, CellErrorsMode and
/// LineStyle3.
/// </summary>
internal interface OptionsBase
{
    bool CenterHorizontally { get; set; }
    double FooterMargin { get; set; }
    bool BlackAndWhite { get; set; }
    bool Draft { get; set; }
    ushort FirstPageNumber { get; set; }
    bool UseFirstPageNumber { get; set; }
    short Scale { get; set; }
    bool FitToPage { get; set; }
    ushort FitToPagesWide { get; set; }
    ushort FitToPagesTall { get; set; }
    double HeaderMargin { get; set; }
    double LeftMargin { get; set; }
    double RightMargin { get; set; }
    SheetOption Order { get; set; }
    PageOrientation Orientation { get; set; }
    ColorIndex PaperSize { get; set; }
    CellErrorsMode PrintComments { get; set; }
    LineStyle3 PrintErrors { get; set; }
    bool PrintGridlines { get; set; }
    bool PrintHeadings { get; set; }
    ushort PrintQuality { get; set; }
    ushort VerticalResolution { get; set; }
    double TopMargin { get; set; }
    double BottomMargin { get; set; }
    bool CenterVertically { get; set; }
    ushort Copies { get; set; }
}

/// <summary>
/// The value, format and font members of a cell, but set-only, together with read-only range bounds
/// and sizes. Through this interface a setting can be written to a whole range but not read back.
/// CopyTo accepts either a row and column or an address.
/// </summary>
internal interface CellFontTarget
{
    object Value { set; }
    string Formula { set; }
    string NumberFormatString { set; }
    int FirstRow { get; }
    int FirstColumn { get; }
    int RowsCount { get; }
    int ColumnsCount { get; }
    void CopyTo(int row, int column);
    void CopyTo(string address);
    bool IsMerged { get; }
    string Comment { set; }
    BorderStyleKind BorderKind { set; }
    void Clear();
    System.Drawing.Font Font { set; }
    System.Drawing.Color FontColor { set; }
    FontCharSet FontCharSet { set; }
    Bytescout.Spreadsheet.Constants.FontUnderlineStyle FontUnderline { set; }
    BorderFormat2 Borders { set; }
    bool WrapText { set; }
    bool ShrinkToFit { set; }
    Flavor Alignment { set; }
    VerticalAlignment VerticalAlignment { set; }
    bool Locked { set; }
    bool FormulaHidden { set; }
    byte Indent { set; }
    byte Rotation { set; }
    AlignmentFlags TextDirection { set; }
    Bytescout.Spreadsheet.Constants.LineStyle LeftBorderStyle { set; }
    Bytescout.Spreadsheet.Constants.LineStyle RightBorderStyle { set; }
    Bytescout.Spreadsheet.Constants.LineStyle TopBorderStyle { set; }
    Bytescout.Spreadsheet.Constants.LineStyle BottomBorderStyle { set; }
    Bytescout.Spreadsheet.Constants.LineStyle DiagonalBorderStyle { set; }
    System.Drawing.Color LeftBorderColor { set; }
    System.Drawing.Color RightBorderColor { set; }
    System.Drawing.Color TopBorderColor { set; }
    System.Drawing.Color BottomBorderColor { set; }
    System.Drawing.Color DiagonalBorderColor { set; }
    bool DiagonalUp { set; }
    bool DiagonalDown { set; }
    FillPattern FillPattern { set; }
    System.Drawing.Color FillPatternForeColor { set; }
    System.Drawing.Color FillPatternBackColor { set; }
}

/// <summary>
/// A row, with its height as a uint, hidden and collapsed flags, and cells reached by index.
/// FirstMarkedRow and LastMarkedRow are read-only.
/// </summary>
internal interface CellRangeBase
{
    uint Height { get; set; }
    bool Hidden { get; set; }
    bool Collapsed { get; set; }
    void AutoFitHeight();
    [System.Runtime.CompilerServices.IndexerName("Item")]
    Cell this[int Index] { get; }
    int FirstMarkedRow { get; }
    int LastMarkedRow { get; }
    bool IsEmpty { get; }
    bool HasCustomHeight { get; }
    void InsertRows(int index, int count);
    void RemoveRows(int index, int count);
    string NumberFormat { get; set; }
}

/// <summary>
/// For rows, the removing method is named DeleteRows, where the column collection uses
/// RemoveColumns. Both insert and delete have overloads with and without a count.
/// </summary>
internal interface RowCollectionBase
{
    [System.Runtime.CompilerServices.IndexerName("Item")]
    StyledRange this[int Index] { get; }
    void InsertRows(int index, int count);
    void InsertRows(int index);
    void DeleteRows(int index, int count);
    void DeleteRows(int index);
    void MoveRows(int sourceIndex, int targetIndex, int count);
    int Count { get; }
    int LastFormatRow { get; }
}

/// <summary>
/// Text output options: header, trimming, quoting and the separator string.
/// </summary>
internal interface TextOptionsBase
{
    bool IncludeHeader { get; set; }
    bool TrimValues { get; set; }
    bool QuoteValues { get; set; }
    string Separator { get; set; }
}

/// <summary>
/// Loading, saving, conversion and table import and export for a workbook. Most operations come as
/// overload chains that add a marker, delimiter, encoding, line ending, header flag or password.
/// </summary>
internal interface IDataSink
{
    void LoadFile(string fileName);
    void LoadFile(string fileName, string password);
    void LoadFile(string fileName, Marker marker);
    void LoadFile(string fileName, Marker marker, string password);
    void LoadFile(string fileName, string delimiter, System.Text.Encoding encoding);
    void LoadFile(string fileName, Marker marker, string delimiter, System.Text.Encoding encoding);
    void LoadFile(string fileName, Marker marker, string delimiter, System.Text.Encoding encoding, string password);
    void LoadStream(System.IO.Stream stream);
    void LoadStream(System.IO.Stream stream, Marker marker);
    void LoadStream(System.IO.Stream stream, Marker marker, string password);
    void LoadStream(System.IO.Stream stream, FileFormat format);
    void LoadStream(System.IO.Stream stream, FileFormat format, Marker marker);
    void LoadStream(System.IO.Stream stream, FileFormat format, string delimiter, System.Text.Encoding encoding);
    void LoadStream(System.IO.Stream stream, FileFormat format, Marker marker, string delimiter, System.Text.Encoding encoding);
    void LoadStream(System.IO.Stream stream, FileFormat format, Marker marker, string delimiter, System.Text.Encoding encoding, string password);
    void SaveSheet(string fileName, int sheetIndex);
    void SaveSheet(string fileName, int sheetIndex, System.Text.Encoding encoding);
    void Append(string fileName, int sheetIndex);
    void Append(string fileName, int sheetIndex, string delimiter);
    void Append(string fileName, int sheetIndex, string delimiter, string lineEnding);
    void Append(string fileName, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding);
    void Append(string fileName, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding, bool writeHeader);
    void Dispatch(string fileName, int sheetIndex);
    void Dispatch(string fileName, int sheetIndex, string delimiter);
    void Dispatch(string fileName, int sheetIndex, string delimiter, string lineEnding);
    void Dispatch(string fileName, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding);
    void Dispatch(string fileName, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding, bool writeHeader);
    void SaveCopy(string fileName);
    void SaveToFile(string fileName);
    void SaveToFile(string fileName, string password);
    void SaveByExtension(string fileName);
    void SaveAsFormat(string fileName, FileFormat format);
    void Save2(System.IO.Stream stream);
    void Export(System.IO.Stream stream);
    void Export(System.IO.Stream stream, string password);
    void WriteItem(System.IO.Stream stream, int sheetIndex);
    void WriteItem(System.IO.Stream stream, int sheetIndex, System.Text.Encoding encoding);
    void Write(System.IO.Stream stream, int sheetIndex);
    void Write(System.IO.Stream stream, int sheetIndex, string delimiter);
    void Write(System.IO.Stream stream, int sheetIndex, string delimiter, string lineEnding);
    void Write(System.IO.Stream stream, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding);
    void Write(System.IO.Stream stream, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding, bool writeHeader);
    void WriteRoot(System.IO.Stream stream);
    void WriteRoot(System.IO.Stream stream, int sheetIndex);
    void WriteFooter(System.IO.Stream stream, int sheetIndex);
    void WriteSheet(System.IO.Stream stream, int sheetIndex, string delimiter);
    void WriteSheet(System.IO.Stream stream, int sheetIndex, string delimiter, string lineEnding);
    void WriteSheet(System.IO.Stream stream, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding);
    void WriteSheet(System.IO.Stream stream, int sheetIndex, string delimiter, string lineEnding, System.Text.Encoding encoding, bool writeHeader);
    void Save3(System.IO.Stream stream);
    void SaveAs(System.IO.Stream stream, FileFormat format);
    string[] WriteSplitFiles(string fileName);
    string[] WriteSplitFiles(string fileName, bool overwrite);
    void Save(string fileName);
    void Save(string fileName, bool preserveFormat);
    void Save(string fileName, bool preserveFormat, string password);
    /// <summary>
    /// ComVisible(false) hides these Stream overloads from COM clients, who can still use the Save
    /// overloads that take a file name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    void Save(System.IO.Stream stream);
    [System.Runtime.InteropServices.ComVisible(false)]
    void Save(System.IO.Stream stream, bool preserveFormat);
    [System.Runtime.InteropServices.ComVisible(false)]
    void SaveToStream(System.IO.Stream stream, bool preserveFormat, string password);
    Workbook Workbook { get; set; }
    WorksheetCollection Worksheets { get; }
    Worksheet GetSheet(int index);
    TextOptions TextOptions { get; }
    SaveOptions SaveOptions { get; }
    string RegistrationName { set; }
    string RegistrationKey { set; }
    string Version { get; }
    LicenseDetails LicenseDetails { get; }
    byte[] ToBytes(FileFormat format);
    byte[] ToXlsBytes();
    byte[] ToXlsxBytes();
    byte[] ToCsvBytes();
    byte[] ToHtmlBytes();
    byte[] ToTextBytes();
    byte[] ToXmlBytes();
    byte[] GetSheetBytes(int sheetIndex);
    void ImportRows(System.Collections.IList rows);
    void ImportRows(System.Collections.IList rows, int sheetIndex);
    void ImportRows(System.Collections.IList rows, string sheetName);
    void AppendRows(System.Collections.IList rows);
    void AppendRows(System.Collections.IList rows, string sheetName);
    void AppendRows(System.Collections.IList rows, int sheetIndex);
    void ImportGrid(string[,] values);
    void ImportGrid(string[,] values, int sheetIndex);
    void ImportGrid(string[,] values, string sheetName);
    string[,] ExportGrid();
    string[,] ExportGrid(string sheetName);
    string[,] ExportGrid(int sheetIndex);
    void ImportTable(System.Data.DataTable table);
    void ImportTable(System.Data.DataTable table, string sheetName);
    void ImportTable(System.Data.DataTable table, int sheetIndex);
    System.Data.DataTable ExportTable();
    System.Data.DataTable ExportTable(int sheetIndex);
    System.Data.DataTable ExportTable(int sheetIndex, bool firstRowIsHeader);
    System.Data.DataTable ExportTable(string sheetName);
    System.Data.DataTable ExportTable(string sheetName, bool firstRowIsHeader);
    void ImportDataSet(System.Data.DataSet dataSet);
    void ImportDataSetWithHeaders(System.Data.DataSet dataSet);
    void ImportDataSetWithHeaders(System.Data.DataSet dataSet, bool writeHeaders);
    System.Data.DataSet ExportDataSet();
    void OpenFile(string fileName);
    string GetCellText(int index);
}

/// <summary>
/// A read-only font description, with its colour given as a Color.
/// </summary>
internal interface IFontInfo
{
    bool Bold { get; }
    byte Family { get; }
    bool Equals(object obj);
    FontCharSet CharSet { get; }
    System.Drawing.Font Font { get; }
    System.Drawing.Color Color { get; }
    string Name { get; }
    int GetHashCode();
    float Size { get; }
    bool Italic { get; }
    bool Strikeout { get; }
    Bytescout.Spreadsheet.Constants.FontUnderlineStyle Underline { get; }
}

/// <summary>
/// The three limits have getters only. Through this interface they change only by calling one of
/// the three Use...Limits methods.
/// </summary>
internal interface WriteOptionsBase
{
    uint MaxRowCount { get; }
    uint MaxColumnCount { get; }
    uint MaxCellTextLength { get; }
    void UseExcel2003Limits();
    void UseExcel2007Limits();
    void UseLegacyLimits();
    bool PreserveFormulas { get; set; }
    bool SaveFormulaValues { get; set; }
    bool CompressOutput { get; set; }
    bool WriteDocumentProperties { get; set; }
}

/// <summary>
/// Summary document properties. The times, including TotalEditingTime, are typed as DateTime.
/// </summary>
internal interface SummaryInformationBase
{
    string Author { get; set; }
    string Comments { get; set; }
    int CharacterCount { get; set; }
    short CodePage { get; set; }
    string ApplicationName { get; set; }
    System.DateTime CreatedTime { get; set; }
    System.DateTime LastPrintedTime { get; set; }
    string Keywords { get; set; }
    string LastAuthor { get; set; }
    System.DateTime LastSavedTime { get; set; }
    System.DateTime TotalEditingTime { get; set; }
    int PageCount { get; set; }
    string RevisionNumber { get; set; }
    int Security { get; set; }
    string Subject { get; set; }
    string Template { get; set; }
    string Title { get; set; }
    int WordCount { get; set; }
}

/// <summary>
/// Sheet view settings. TopRow and LeftColumn are ints, the two splits are doubles, and Zoom is a
/// uint.
/// </summary>
internal interface TrackItem
{
    Direction22 Direction { get; set; }
    bool UseDefaultGridlineColor { get; set; }
    System.Drawing.Color GridlineColor { get; set; }
    bool ShowFormulas { get; set; }
    bool ShowGridlines { get; set; }
    bool ShowHeadings { get; set; }
    bool ShowZeros { get; set; }
    bool RightToLeft { get; set; }
    bool Selected { get; set; }
    bool ShowOutline { get; set; }
    bool PageBreakPreview { get; set; }
    bool FreezePanes { get; set; }
    bool SplitPanes { get; set; }
    bool ShowRuler { get; set; }
    int TopRow { get; set; }
    double VerticalSplit { get; set; }
    int LeftColumn { get; set; }
    double HorizontalSplit { get; set; }
    uint Zoom { get; set; }
}

/// <summary>
/// A numbered number-format entry: Index and FormatString, both settable.
/// </summary>
internal interface RecordBase
{
    int Index { get; set; }
    string FormatString { get; set; }
}
