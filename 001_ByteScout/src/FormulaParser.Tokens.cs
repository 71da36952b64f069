/*
 * Turns spreadsheet reference text into formula tokens and their bytes, and turns a token byte
 * stream back into reference text. The reference parsers split text such as "[Book]Sheet!A1" into
 * book, sheet and cell parts. They find the book in workbook.FunctionNames by number or by
 * RawText, then find or append an entry in workbook.ExternalSheets keyed by book and sheet
 * indexes, and the token stores that entry's index. Parsing therefore changes the workbook: it may
 * create ExternalSheets and add entries to it. TokensToFormula walks a length-prefixed byte array
 * one token at a time and appends text for reference tokens, looking up sheet names by each
 * token's stored index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

internal partial class FormulaParser
{
  /// <summary>
  /// Builds a token for a range on a sheet of another book. The reference part must contain '[',
  /// otherwise a SpreadsheetReferenceException is thrown. Trace for "'[Book]Sheet'": sheetName is
  /// "Sheet'" and loses its apostrophe, while bookPart is "'[Book", which loses '[' and then the
  /// apostrophe, leaving "Book". Only the first apostrophe of each part is removed.
  /// </summary>
  internal static Token3 ParseAreaToken(string reference, string range, Workbook workbook)
  {
    if (reference.IndexOf('[') <= -1)
      throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(string.Format("P4H$N3B6M2Q0$T#K3L4I3U6$V#H2$J3H3$Q6G#$Q6G#$X#6R$Q3Q3$0T#I6$R$P", reference));
    string sheetName = reference.Substring(reference.IndexOf(']') + 1);
    if (sheetName.IndexOf('\'') > -1)
      sheetName = sheetName.Remove(sheetName.IndexOf('\''), 1);
    string bookPart = reference.Substring(0, reference.IndexOf(']'));
    string bookName = bookPart.Remove(bookPart.IndexOf('['), 1);
    if (bookName.IndexOf('\'') > -1)
      bookName = bookName.Remove(bookName.IndexOf('\''), 1);
    int bookIndex;
    // A numeric book part is used as the index as it stands. Otherwise int.Parse throws, and the
    // catch searches FunctionNames from the last entry down for an equal RawText. If nothing
    // matches, or the number is negative, bookIndex ends at -1 or below and the check below
    // throws.
    try
    {
      bookIndex = int.Parse(bookName);
    }
    catch
    {
      bookIndex = workbook.FunctionNames.Count - 1;
      while (bookIndex > -1)
      {
        if (bookName != workbook.FunctionNames[bookIndex].RawText)
          --bookIndex;
        else
          break;
      }
    }
    if (bookIndex <= -1)
      throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(string.Format("P4H$N3B6M2Q0$T#K3L4I3U6$V#H2$J3H3$Q6G#$Q6G#$X#6R$Q3Q3$0T#I6$C#8$$", reference));
    // Both sheet indexes start at ushort.MaxValue (65535). A sheet name not found among the book's
    // entries keeps that value, and the value goes into the lookup entry unchanged.
    ushort firstSheet = ushort.MaxValue;
    ushort lastSheet = ushort.MaxValue;
    int entryIndex = -1;
    // For a span such as "Sheet1:Sheet3" the loop has no break, so if a name occurs twice the last
    // matching index wins. A single sheet name takes the first match.
    if (sheetName.IndexOf(':') > -1)
    {
      string firstSheetName = sheetName.Substring(0, sheetName.IndexOf(':'));
      string lastSheetName = sheetName.Substring(sheetName.IndexOf(':') + 1);
      for (ushort index = 0; index < workbook.FunctionNames[bookIndex].EntryCount; ++index)
      {
        if (firstSheetName == workbook.FunctionNames[bookIndex].GetStringAt(index))
          firstSheet = index;
        if (lastSheetName == workbook.FunctionNames[bookIndex].GetStringAt(index))
          lastSheet = index;
      }
    }
    else
    {
      for (ushort index = 0; index < workbook.FunctionNames[bookIndex].EntryCount; ++index)
      {
        if (sheetName == workbook.FunctionNames[bookIndex].GetStringAt(index))
        {
          firstSheet = index;
          lastSheet = index;
          break;
        }
      }
    }
    // ExternalSheets is created on first use. An existing entry with the same book, first sheet
    // and last sheet is reused, so repeated references to the same sheets share one index.
    if (workbook.ExternalSheets == null)
      workbook.ExternalSheets = new LookupTableRecord();
    for (ushort index = 0; index < workbook.ExternalSheets.EntryCount; ++index)
    {
      if (workbook.ExternalSheets.GetFirstValue(index) == bookIndex && workbook.ExternalSheets.GetSecondValue(index) == firstSheet && workbook.ExternalSheets.GetThirdValue(index) == lastSheet)
      {
        entryIndex = index;
        break;
      }
    }
    // After InsertEntry the code takes EntryCount - 1 as the new entry's index. For example, with
    // 3 entries present the new one gets index 3.
    if (entryIndex <= -1)
    {
      workbook.ExternalSheets.InsertEntry((ushort) bookIndex, firstSheet, lastSheet);
      return new AreaReferenceToken((ushort)(workbook.ExternalSheets.EntryCount - 1), CellRange3.ParseRange(range));
    }
    return new AreaReferenceToken((ushort)entryIndex, CellRange3.ParseRange(range));
  }

  /// <summary>
  /// Resolves a name defined in another book. The book is found only by RawText, with no numeric
  /// form, searching from the last FunctionNames entry down. Each call appends the name to that
  /// book as a new TextRecord, even if the same name was added before.
  /// </summary>
  internal static Token3 ParseExternalNameToken(string bookName, string name, Workbook workbook)
  {
    int index = workbook.FunctionNames.Count - 1;
    while (index > -1 && bookName != workbook.FunctionNames[index].RawText)
      --index;
    if (index <= -1)
      throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(string.Format("P4H$N3B6M2Q0$T#K3L4I3U6$V#H2$J3H3$Q6G#$Q6G#$X#6R$Q3Q3$0T#I6$C#$$ 9", bookName));
    workbook.FunctionNames[index].AddEntry(new TextRecord(name, new byte[2]{ 28, 23 }, 0));
    if (workbook.ExternalSheets == null)
      workbook.ExternalSheets = new LookupTableRecord();
    // Name entries carry 65534 in both sheet slots, which keeps them apart from the entries the
    // sheet parsers make for sheets they found. One such entry per book is reused across calls.
    int entryIndex = -1;
    for (ushort entry = 0; entry < workbook.ExternalSheets.EntryCount; ++entry)
    {
      if (workbook.ExternalSheets.GetFirstValue(entry) == index && workbook.ExternalSheets.GetSecondValue(entry) == 65534 && workbook.ExternalSheets.GetThirdValue(entry) == 65534)
      {
        entryIndex = entry;
        break;
      }
    }
    if (entryIndex > -1)
      return new LabelRecord2((ushort)entryIndex);
    workbook.ExternalSheets.InsertEntry((ushort) index, 65534, 65534);
    return new LabelRecord2((ushort)(workbook.ExternalSheets.EntryCount - 1));
  }

  /// <summary>
  /// Resolves book and sheet exactly as ParseAreaToken does, including its exceptions and the reuse
  /// of ExternalSheets entries. Only the result differs: a MultiRangeEntry built from one A1 cell
  /// address. A change to the resolution rules has to be made in both methods.
  /// </summary>
  internal static Token3 ParseCellToken(string reference, string cell, Workbook workbook)
  {
    if (reference.IndexOf('[') <= -1)
      throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(string.Format("P4H$N3B6M2Q0$T#K3L4I3U6$V#H2$J3H3$Q6G#$Q6G#$X#6R$Q3Q3$0T#I6$R$P", reference));
    string sheetName = reference.Substring(reference.IndexOf(']') + 1);
    if (sheetName.IndexOf('\'') > -1)
      sheetName = sheetName.Remove(sheetName.IndexOf('\''), 1);
    string bookPart = reference.Substring(0, reference.IndexOf(']'));
    string bookName = bookPart.Remove(bookPart.IndexOf('['), 1);
    if (bookName.IndexOf('\'') > -1)
      bookName = bookName.Remove(bookName.IndexOf('\''), 1);
    int bookIndex;
    try
    {
      bookIndex = int.Parse(bookName);
    }
    catch
    {
      bookIndex = workbook.FunctionNames.Count - 1;
      while (bookIndex > -1)
      {
        if (bookName != workbook.FunctionNames[bookIndex].RawText)
          --bookIndex;
        else
          break;
      }
    }
    if (bookIndex <= -1)
      throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(string.Format("P4H$N3B6M2Q0$T#K3L4I3U6$V#H2$J3H3$Q6G#$Q6G#$X#6R$Q3Q3$0T#I6$C#8$$", reference));
    ushort firstSheet = ushort.MaxValue;
    ushort lastSheet = ushort.MaxValue;
    int entryIndex = -1;
    if (sheetName.IndexOf(':') > -1)
    {
      string firstSheetName = sheetName.Substring(0, sheetName.IndexOf(':'));
      string lastSheetName = sheetName.Substring(sheetName.IndexOf(':') + 1);
      for (ushort index = 0; index < workbook.FunctionNames[bookIndex].EntryCount; ++index)
      {
        if (firstSheetName == workbook.FunctionNames[bookIndex].GetStringAt(index))
          firstSheet = index;
        if (lastSheetName == workbook.FunctionNames[bookIndex].GetStringAt(index))
          lastSheet = index;
      }
    }
    else
    {
      for (ushort index = 0; index < workbook.FunctionNames[bookIndex].EntryCount; ++index)
      {
        if (sheetName == workbook.FunctionNames[bookIndex].GetStringAt(index))
        {
          firstSheet = index;
          lastSheet = index;
          break;
        }
      }
    }
    if (workbook.ExternalSheets == null)
      workbook.ExternalSheets = new LookupTableRecord();
    for (ushort index = 0; index < workbook.ExternalSheets.EntryCount; ++index)
    {
      if (workbook.ExternalSheets.GetFirstValue(index) == bookIndex && workbook.ExternalSheets.GetSecondValue(index) == firstSheet && workbook.ExternalSheets.GetThirdValue(index) == lastSheet)
      {
        entryIndex = index;
        break;
      }
    }
    if (entryIndex <= -1)
    {
      workbook.ExternalSheets.InsertEntry((ushort) bookIndex, firstSheet, lastSheet);
      return new MultiRangeEntry((ushort)(workbook.ExternalSheets.EntryCount - 1), CellAddress.ParseA1(cell));
    }
    return new MultiRangeEntry((ushort)entryIndex, CellAddress.ParseA1(cell));
  }

  /// <summary>
  /// Chooses the token kind from the text. "Sheet1!A1" gives a cell token; "[1]S1:S3!A1" and
  /// "[1]S1!A1:B2" give area tokens; "A1:B2" gives an AreaToken with no sheet; and "A1" gives a
  /// RangeEntry. A leading '=' is dropped first, and an empty string throws
  /// IndexOutOfRangeException at reference[0].
  /// </summary>
  internal static byte[] ParseReferenceToBytes(string reference, Workbook workbook)
  {
    if (reference[0] == '=')
      reference = reference.Substring(1);
    if (reference.IndexOf('!') > -1)
    {
      // The split uses the last '!', so any earlier '!' stays in the sheet part.
      string sheetPart = reference.Substring(0, reference.LastIndexOf('!'));
      string cellPart = reference.Substring(reference.LastIndexOf('!') + 1);
      int colonIndex = sheetPart.IndexOf(':');
      // && binds tighter than ||. A colon in the sheet part counts only when it lies after the
      // first '['; when there is no '[', IndexOf gives -1 and any colon qualifies. A colon
      // anywhere in the cell part always makes the reference an area.
      if (colonIndex > -1 && colonIndex > sheetPart.IndexOf('[') || cellPart.IndexOf(':') > -1)
        return ParseAreaToken(sheetPart, cellPart, workbook).ToBytes();
      return ParseCellToken(sheetPart, cellPart, workbook).ToBytes();
    }
    if (reference.IndexOf(':') > -1)
      return new AreaToken(CellRange3.ParseRange(reference)).ToBytes();
    return new RangeEntry(CellAddress.ParseA1(reference)).ToBytes();
  }

  /// <summary>
  /// The first two bytes, read by BitConverter.ToUInt16, hold the length of the token data that
  /// follows. For example, a length of 7 means tokens are read from offset 2 up to offset 9.
  /// </summary>
  public static string TokensToFormula(byte[] data, StringList sheetNames)
  {
    StringBuilder stringBuilder = new StringBuilder();
    ushort offset = 2;
    ushort end = (ushort) (BitConverter.ToUInt16(data, 0) + offset);
    while (offset < end)
    {
      Token3 token = Token3.ParseToken(data, offset);
      // Only tokens whose ExtensionInfo is 3 or 4 produce text. Every other token, and any kind
      // not listed in the switch, adds nothing but still advances offset by its Length.
      int extension = (int) token.ExtensionInfo;
      if (extension == 3 || extension == 4)
      {
        // Each group of three kinds, 32 apart, is cast to one token type. Sheet-qualified tokens
        // print the name found in sheetNames at their stored index, inside single quotes, followed
        // by the token's own text. The pieces are joined with no separator.
        switch ((int) token.RecordKind)
        {
          case 36:
          case 68:
          case 100:
            RangeEntry rangeEntry = (RangeEntry) token;
            stringBuilder.Append(rangeEntry.ToString());
            break;
          case 37:
          case 69:
          case 101:
            AreaToken areaToken = (AreaToken) token;
            stringBuilder.Append(areaToken);
            break;
          case 58:
          case 90:
          case 122:
            MultiRangeEntry multiRangeEntry = (MultiRangeEntry) token;
            stringBuilder.Append("'");
            stringBuilder.Append(sheetNames[multiRangeEntry.Identifier]);
            stringBuilder.Append("'");
            stringBuilder.Append(multiRangeEntry.ToString());
            break;
          case 59:
          case 91:
          case 123:
            AreaReferenceToken areaReferenceToken = (AreaReferenceToken) token;
            stringBuilder.Append("'");
            stringBuilder.Append(sheetNames[areaReferenceToken.ExternalSheetIndex]);
            stringBuilder.Append("'");
            stringBuilder.Append(areaReferenceToken.ToString());
            break;
        }
      }
      offset += token.Length;
    }
    return stringBuilder.ToString();
  }

  /// <summary>
  /// Runs once, before FormulaParser is first used. The two arrays hold the same characters in the
  /// same order, except that FormulaDelimiters also contains ':'.
  /// </summary>
  static FormulaParser()
  {
    FormulaParser.IsEnabled = false;
    FormulaParser.FormulaDelimiters = new char[15]
    {
      '+',
      '-',
      '%',
      '*',
      '/',
      '^',
      '&',
      '<',
      '=',
      '>',
      ' ',
      ':',
      ';',
      '(',
      ')'
    };
    FormulaParser.DelimiterChars = new char[14]
    {
      '+',
      '-',
      '%',
      '*',
      '/',
      '^',
      '&',
      '<',
      '=',
      '>',
      ' ',
      ';',
      '(',
      ')'
    };
  }

  /// <summary>
  /// Values run from 0 to 12 in declaration order. Invalid is 0, which is also the default of an
  /// unset field.
  /// </summary>
  private enum OperandKind
  {
    Invalid,
    Number,
    Integer,
    String,
    Boolean,
    Error,
    Array,
    Cell,
    Area,
    Reference,
    SheetReference,
    SheetArea,
    Function,
  }

  /// <summary>
  /// Values run from 0 to 7 in declaration order, with Start as 0.
  /// </summary>
  internal enum TokenClass
  {
    Start,
    ColumnLetters,
    LeadingDollar,
    RowDollar,
    Row,
    Column,
    Class6,
    Class7,
  }
}
