/*
 * Holds one defined name of a workbook. It decodes a stored name record's flag bits, level byte,
 * sheet index and formula into fields, lets callers edit them through properties, and rebuilds
 * binary records: type 0x0018 for the name and type 0x0894 for the name with its description.
 * Formula text is parsed into a token list against the owning workbook, which Formula,
 * ParseFormula and the reference methods all rely on. When the workbook has a recalculation
 * pending, RegisterReferences and RenumberReferences keep each referenced cell's NameReferences
 * list in step with this name's id. A small EventArgs class carrying an exception closes the file.
 */
using System;
using System.Globalization;

internal class BiffNameRecord : BiffRecord2
{
    private bool f_Function;
    private bool f_Hidden;
    private bool f_WorkbookParam;
    private bool f_OrderMacro;
    private bool f_fPublished;
    private bool f_Procedure;
    private bool f_BuiltIn;
    private bool f_CalcExpression;
    /// <summary>
    /// Function group taken from flag bits 6 to 11, so a decoded value lies in 0 to 63;
    /// BuildRecordBytes shifts it back left by 6.
    /// </summary>
    private byte f_Type;
    private string f_CustomMenu;
    private string f_HelpTopic;
    private string f_StatusBar;
    private string f_ToolTip;
    /// <summary>
    /// One-based sheet index, where 0 means no sheet and the reference methods then pass a null
    /// sheet. Index exposes it zero-based.
    /// </summary>
    private uint itab;
    private string name;
    /// <summary>
    /// Shortcut key byte, read from the record's level field and written back at offset 6.
    /// </summary>
    private byte f_Bits;
    private CloneableList f_Expression;
    private Workbook _workbook;
    /// <summary>
    /// Cells that ResetRangeList recalculates after the formula changes; when it is null there is
    /// nothing to recalculate.
    /// </summary>
    internal CellList rangeList;
    private string f_Description = string.Empty;
    /// <summary>
    /// Id under which cells list this name in NameReferences. It stays -1 until RenumberReferences
    /// assigns one.
    /// </summary>
    private int f_index = -1;
    /// <summary>
    /// Shared by all instances only as a lock object, so that ParseFormula calls never run
    /// concurrently.
    /// </summary>
    private static FormulaParser parserLock = new FormulaParser();

    /// <summary>
    /// Unpacks the flag word bit by bit. For example, flags 0x0061 give hidden (0x01), built-in
    /// (0x20) and f_Type = 0x40 &gt;&gt; 6 = 1.
    /// </summary>
    internal BiffNameRecord(DefinedNameRecord b, Workbook wkb)
    {
        ushort flags = b.Flags;
        f_Hidden = (flags & 0x0001) == 0x0001;
        f_Function = (flags & 0x0002) == 0x0002;
        f_OrderMacro = (flags & 0x0004) == 0x0004;
        f_Procedure = (flags & 0x0008) == 0x0008;
        f_CalcExpression = (flags & 0x0010) == 0x0010;
        f_BuiltIn = (flags & 0x0020) == 0x0020;
        f_Type = (byte)((flags & 0x0FC0) >> 6);
        f_WorkbookParam = (flags & 0x2000) == 0x2000;
        f_fPublished = (flags & 0x4000) == 0x4000;

        f_Bits = b.Level;
        itab = b.Index;
        name = b.Name;
        // Tokens are parsed only when formula bytes are present and their size is positive;
        // otherwise f_Expression stays null and Formula returns an empty string.
        if (b.Formula != null)
        {
            if (b.FormulaSize > 0)
            {
                f_Expression = FormulaParser.ParseInstructions(b.Formula, wkb, null);
            }
        }
        _workbook = wkb;
    }

    /// <summary>
    /// Assigning through Name rather than the field lets its setter decide f_BuiltIn.
    /// </summary>
    internal BiffNameRecord(string s)
    {
        Name = s;
    }

    internal BiffNameRecord(string s, Workbook wkb)
    {
        Name = s;
        _workbook = wkb;
    }

    internal BiffNameRecord(Workbook wkb)
    {
        _workbook = wkb;
    }

    /// <summary>
    /// Takes the description text from the record's Target; BuildExtendedBytes later writes it out.
    /// </summary>
    internal void LoadDescription(SheetNameRecord xcelB)
    {
        f_Description = xcelB.Target;
    }

    internal Workbook Workbook
    {
        set
        {
            _workbook = value;
        }
    }

    internal CloneableList FormulaTokens
    {
        get
        {
            return f_Expression;
        }
    }

    /// <summary>
    /// Unlike the Formula setter, this takes text without a leading '=' check and permits names the
    /// workbook does not yet hold; it leaves itab and rangeList untouched.
    /// </summary>
    internal void ParseFormula(string formula)
    {
        lock (parserLock)
        {
            f_Expression = FormulaParser.ParseAllowingNewNames(formula, _workbook);
        }
    }

    /// <summary>
    /// Converts between the zero-based index and the one-based itab; for example, setting 2 stores
    /// 3, and itab 0 reads as -1.
    /// </summary>
    internal int Index
    {
        get
        {
            return (int)itab - 1;
        }
        set
        {
            itab = (uint)(value + 1);
        }
    }

    internal bool IsBuiltIn
    {
        get
        {
            return f_BuiltIn;
        }
    }

    internal string CustomMenuText
    {
        get
        {
            return f_CustomMenu;
        }
        set
        {
            f_CustomMenu = value;
        }
    }

    internal string HelpTopic
    {
        get
        {
            return f_HelpTopic;
        }
        set
        {
            f_HelpTopic = value;
        }
    }

    internal bool IsHidden
    {
        get
        {
            return f_Hidden;
        }
        set
        {
            f_Hidden = value;
        }
    }

    internal string StatusBarText
    {
        get
        {
            return f_StatusBar;
        }
        set
        {
            f_StatusBar = value;
        }
    }

    internal bool IsFunction
    {
        get
        {
            return f_Function;
        }
        set
        {
            f_Function = value;
        }
    }

    internal uint FunctionGroup
    {
        get
        {
            return f_Type;
        }
        set
        {
            f_Type = (byte)value;
        }
    }

    internal bool IsWorkbookParam
    {
        get
        {
            return f_WorkbookParam;
        }
        set
        {
            f_WorkbookParam = value;
        }
    }

    internal byte ShortcutKey
    {
        get
        {
            return f_Bits;
        }
    }

    /// <summary>
    /// Null or empty input keeps the current key.
    /// </summary>
    internal void ParseShortcutKey(string value)
    {
        if (value == null || value.Length <= 0)
        {
            return;
        }
        // A longer value with a specific two-character prefix and '_' at position 6 carries the
        // key as two hex digits at positions 4 and 5.
        if (value.Length > 6 && value.Substring(0, 2) == ResourceStrings.DecodeString("", 58261) && value[6] == '_')
        {
            f_Bits = byte.Parse(value.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return;
        }
        // Otherwise the first character's code is kept as the key, cast to a byte; for example,
        // "K" gives 75.
        f_Bits = (byte)value[0];
    }

    internal string ToolTipText
    {
        get
        {
            return f_ToolTip;
        }
        set
        {
            f_ToolTip = value;
        }
    }

    internal bool IsMacro
    {
        get
        {
            return f_OrderMacro;
        }
        set
        {
            f_OrderMacro = value;
        }
    }

    internal bool IsProcedure
    {
        get
        {
            return f_Procedure;
        }
        set
        {
            f_Procedure = value;
        }
    }

    internal bool IsPublished
    {
        get
        {
            return f_fPublished;
        }
        set
        {
            f_fPublished = value;
        }
    }

    public int NameId
    {
        get
        {
            return f_index;
        }
    }

    /// <summary>
    /// When a recalculation is pending, every cell reached by this name's formula has the old id
    /// replaced by newId in its NameReferences list. The sheet is resolved from itab so that
    /// relative references are read against it.
    /// </summary>
    internal void RenumberReferences(int newId)
    {
        if (_workbook.RecalcPending)
        {
            Worksheet sheet = null;
            if (itab > 0)
            {
                sheet = _workbook.Sheets[(int)itab - 1];
            }
            if (f_Expression != null)
            {
                CellList cells;
                IndexList indexes;
                ObjectList objects;
                SheetColumnCollection collection;
                // A clone of the token list is passed rather than f_Expression itself.
                FormulaParser.ExtractReferences(f_Expression.Clone(), _workbook, sheet, out cells, out indexes, out objects, out collection);
                for (int h = 0; h < cells.Count; h++)
                {
                    if (cells[h].NameReferences == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < cells[h].NameReferences.Count; i++)
                    {
                        if (cells[h].NameReferences[i] == f_index)
                        {
                            cells[h].NameReferences[i] = newId;
                        }
                    }
                }
            }
        }
        // The id is updated even when no recalculation is pending and the cell lists are left
        // untouched.
        f_index = newId;
    }

    /// <summary>
    /// The setter marks the name built-in only when it parses, case-sensitively, as a BuiltInNames
    /// member. Enum.Parse signals a non-matching or null name with an ArgumentException (or
    /// ArgumentNullException), which clears the flag; any other exception is rethrown.
    /// </summary>
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
            try
            {
                Bytescout.Spreadsheet.Constants.BuiltInNames builtins = (Bytescout.Spreadsheet.Constants.BuiltInNames)Enum.Parse(typeof(Bytescout.Spreadsheet.Constants.BuiltInNames),
                    name, false);
                f_BuiltIn = true;
            }
            catch (ArgumentNullException)
            {
                f_BuiltIn = false;
            }
            catch (ArgumentException)
            {
                f_BuiltIn = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Text longer than six characters that starts with a fixed six-character prefix is marked
    /// built-in, and the prefix is stripped. Any other text becomes the name as it stands. Both
    /// paths write the field directly, bypassing the Name setter's enum check.
    /// </summary>
    internal void ParseBuiltInPrefix(string value)
    {
        int nmlen = value.Length;
        const int prefix_len = 6;
        if (nmlen <= prefix_len || !(value.Substring(0, prefix_len) == ResourceStrings.DecodeString("", 62446)))
        {
            name = value;
            return;
        }
        f_BuiltIn = true;
        name = value.Substring(prefix_len);
    }

    public string Description
    {
        get
        {
            return f_Description;
        }
        set
        {
            f_Description = value;
        }
    }

    public string Formula
    {
        get
        {
            if (f_Expression == null)
            {
                return "";
            }
            // Tokens are always formatted relative to the first sheet.
            return FormulaParser.FormatInstructions(f_Expression, _workbook.Sheets[0]);
        }
        set
        {
            // Text must begin with '=' and contain more than that character; the remainder is
            // parsed.
            if (value[0] != '=' || value.Length <= 1)
            {
                throw new Exception(StringTable.Text16);
            }
            f_Expression = FormulaParser.ParseTokens(value.Substring(1), _workbook);
            // The sheet index is recomputed from the parsed tokens, replacing whatever itab held
            // before.
            itab = FormulaParser.FindUniqueRowOffset(f_Expression, _workbook);
            // With automatic recalculation on, the cells in rangeList are recalculated at once.
            if (_workbook.AutoRecalculate)
            {
                ResetRangeList();
            }
        }
    }

    public string Comment
    {
        get
        {
            return Description;
        }
        set
        {
            Description = value;
        }
    }

    public bool Hidden
    {
        get
        {
            return IsHidden;
        }
        set
        {
            IsHidden = value;
        }
    }

    /// <summary>
    /// Explicit interface member returning the zero-based Index.
    /// </summary>
    int BiffRecord2.Index
    {
        get
        {
            return Index;
        }
    }

    public string FormulaText
    {
        get
        {
            return Formula;
        }
        set
        {
            Formula = value;
        }
    }

    /// <summary>
    /// Moves this name's id from the cells of the old formula bytes to the cells of the new ones.
    /// It does nothing unless the workbook has a recalculation pending, and it uses the current
    /// NameId, so calling it before RenumberReferences records -1.
    /// </summary>
    internal void RegisterReferences(byte[] oldFormula, byte[] newFormula)
    {
        if (!_workbook.RecalcPending)
        {
            return;
        }
        Worksheet sheet = null;
        if (itab > 0)
        {
            sheet = _workbook.Sheets[(int)itab - 1];
        }
        CellList cells;
        IndexList indexes;
        ObjectList objects;
        SheetColumnCollection collection;
        // A null oldFormula means there is nothing to unregister, as for a new name.
        if (oldFormula != null)
        {
            FormulaParser.ExtractReferencesFromBytes(oldFormula, _workbook, sheet, out cells, out indexes, out objects, out collection);
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i].NameReferences != null)
                {
                    cells[i].NameReferences.Remove(NameId);
                }
            }
        }
        FormulaParser.ExtractReferencesFromBytes(newFormula, _workbook, sheet, out cells, out indexes, out objects, out collection);
        for (int k = 0; k < cells.Count; k++)
        {
            if (cells[k].NameReferences == null)
            {
                cells[k].NameReferences = new IndexList();
            }
            // The check keeps the id listed at most once per cell, even when the same cell is
            // registered again.
            if (cells[k].NameReferences.IndexOf(NameId) < 0)
            {
                cells[k].NameReferences.Add(NameId);
            }
        }
    }

    /// <summary>
    /// Calls Calculate on each listed cell in order.
    /// </summary>
    internal void ResetRangeList()
    {
        if (rangeList == null)
        {
            return;
        }
        for (int i = 0; i < rangeList.Count; i++)
        {
            rangeList[i].Calculate();
        }
    }

    public bool IsVisible
    {
        get
        {
            return !f_Hidden;
        }
        set
        {
            f_Hidden = !value;
        }
    }

    /// <summary>
    /// Builds the name record with a 4-byte header (type 0x0018, then body length), the flag word
    /// at offset 4, the key byte at 6, the name length at 7, the formula size at 8, the sheet index
    /// at 12 and the name from offset 18. The formula tokens follow the name.
    /// </summary>
    internal byte[] BuildRecordBytes()
    {
        byte[] nameBytes;
        if (f_BuiltIn)
        {
            // A built-in name is stored as two bytes: a zero followed by its BuiltInNames code.
            Bytescout.Spreadsheet.Constants.BuiltInNames builtin = (Bytescout.Spreadsheet.Constants.BuiltInNames)Enum.Parse(typeof(Bytescout.Spreadsheet.Constants.BuiltInNames), name, false);
            nameBytes = new byte[] { 0, (byte)builtin };
        }
        else
        {
            nameBytes = StringCodec.EncodeFlaggedString(name);
        }

        byte[] formulaBytes = null;
        byte[] record;
        if (f_Expression != null && f_Expression.Size > 0)
        {
            formulaBytes = FormulaParser.SerializeTokens(f_Expression);
            // The serialized tokens begin with a 2-byte size that goes into the fixed part, so
            // only the remaining bytes add to the length. For example, a 2-byte built-in name with
            // 9 token bytes gives 18 + 2 + 7 = 27 bytes.
            record = new byte[18 + nameBytes.Length + (formulaBytes.Length - 2)];
        }
        else
        {
            record = new byte[18 + nameBytes.Length];
        }
        BitConverter.GetBytes((ushort)0x0018).CopyTo(record, 0);
        // The length field excludes the 4-byte header; the 27-byte example stores 23.
        BitConverter.GetBytes((ushort)(record.Length - 4)).CopyTo(record, 2);

        ushort flags = 0;
        if (f_Hidden)
        {
            flags |= 0x0001;
        }
        if (f_Function)
        {
            flags |= 0x0002;
        }
        if (f_OrderMacro)
        {
            flags |= 0x0004;
        }
        if (f_Procedure)
        {
            flags |= 0x0008;
        }
        if (f_CalcExpression)
        {
            flags |= 0x0010;
        }
        if (f_BuiltIn)
        {
            flags |= 0x0020;
        }
        // Puts the function group back into bits 6 to 11, reversing the shift made in the
        // constructor.
        flags |= (ushort)(f_Type << 6);
        if (f_WorkbookParam)
        {
            flags |= 0x2000;
        }
        if (f_fPublished)
        {
            flags |= 0x4000;
        }
        BitConverter.GetBytes(flags).CopyTo(record, 4);
        BitConverter.GetBytes(f_Bits).CopyTo(record, 6);
        if (f_BuiltIn)
        {
            BitConverter.GetBytes((short)1).CopyTo(record, 7);
        }
        else
        {
            BitConverter.GetBytes((byte)name.Length).CopyTo(record, 7);
        }
        // Copies only the token block's 2-byte size prefix; with no formula the size field is
        // zero.
        if (formulaBytes != null && formulaBytes.Length != 0)
        {
            Array.Copy(formulaBytes, 0, record, 8, 2);
        }
        else
        {
            BitConverter.GetBytes((ushort)0).CopyTo(record, 8);
        }
        // Only built-in names write their sheet index; for other names these bytes are zero.
        if (f_BuiltIn)
        {
            BitConverter.GetBytes((ushort)itab).CopyTo(record, 12);
        }
        else
        {
            BitConverter.GetBytes((ushort)0).CopyTo(record, 12);
        }
        Array.Copy(nameBytes, 0, record, 18, nameBytes.Length);
        if (formulaBytes != null && formulaBytes.Length != 0)
        {
            Array.Copy(formulaBytes, 2, record, 18 + nameBytes.Length, formulaBytes.Length - 2);
        }
        return record;
    }

    /// <summary>
    /// Builds a record of type 0x0894 holding the name and the description. The name and
    /// description lengths are written as single bytes at offsets 16 and 18, and both encoded
    /// strings follow from offset 20, one after the other.
    /// </summary>
    internal byte[] BuildExtendedBytes()
    {
        byte[] nameBytes = StringCodec.EncodeFlaggedString(name);
        byte[] descriptionBytes = StringCodec.EncodeFlaggedString(f_Description);
        byte[] record = new byte[20 + nameBytes.Length + descriptionBytes.Length];
        BitConverter.GetBytes((ushort)0x0894).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)(record.Length - 4)).CopyTo(record, 2);
        // The record type is repeated as the first field of the body.
        BitConverter.GetBytes((ushort)0x0894).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
        BitConverter.GetBytes((byte)name.Length).CopyTo(record, 16);
        BitConverter.GetBytes((byte)f_Description.Length).CopyTo(record, 18);
        Array.Copy(nameBytes, 0, record, 20, nameBytes.Length);
        Array.Copy(descriptionBytes, 0, record, 20 + nameBytes.Length, descriptionBytes.Length);
        return record;
    }
}

/// <summary>
/// Event data that carries the exception passed to the constructor, exposed read-only.
/// </summary>
internal class ExceptionEventArgs : EventArgs
{
    System.Exception m_source;
    public ExceptionEventArgs(System.Exception e)
    {
        m_source = e;
    }

    public System.Exception Exception
    {
        get
        {
            return m_source;
        }
    }
}
