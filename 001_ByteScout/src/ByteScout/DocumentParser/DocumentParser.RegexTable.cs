/*
 * Pulls repeating tables out of plain text with regular expressions. ParseTable finds blocks
 * bounded by a start match and the next end match. It can split each block into sections with
 * sub-item patterns, and it turns row-pattern matches into OrderedDictionary rows of
 * ResultTableCell values keyed by named groups. Intro values are copied into each row, later text
 * for a key already in the row is appended to its cell, and filters decide which rows and sub-item
 * values are kept. Rows of later blocks are added to the table already listed under tableName, and
 * scanning resumes after each end match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// DocumentParser ActiveX
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class DocumentParser : IDisposable
    {
        /// <summary>
        /// Returns the tables found in contents from startIndex onward. length acts as an absolute
        /// end offset, because every search covers startat up to length: startIndex 100 with length
        /// 500 searches offsets 100 to 499. The start, end, row, sub-item and intro expressions are
        /// prepared once through PrepareExpression with the constants and culture. The optional
        /// ones pass false as the regex flag when their template part is null. lineRanges is only
        /// passed on to FindColumnIndex for each stored cell.
        /// </summary>
        private List<ResultObject> ParseTable(
          TemplateTableProperties template,
          string tableName,
          string contents,
          int startIndex,
          int length,
          CultureInfo cultureInfo,
          int[] lineRanges,
          Dictionary<string, string> constants)
        {
            // start pattern
            string input = PrepareExpression(template.Start.Expression, template.Start.Regex, constants, cultureInfo, new LogHandler(this.Log));
            // end pattern
            string str = PrepareExpression(template.End.Expression, template.End.Regex, constants, cultureInfo, new LogHandler(this.Log));
            // row pattern
            string expression1 = PrepareExpression(template.Row.Expression, template.Row.Regex, constants, cultureInfo, new LogHandler(this.Log));
            // subitem start pattern
            string expression2 = PrepareExpression(template.SubItemStart?.Expression, template.SubItemStart?.Regex ?? false, constants, cultureInfo, new LogHandler(this.Log));
            // subitem end pattern
            string expression3 = PrepareExpression(template.SubItemEnd?.Expression, template.SubItemEnd?.Regex ?? false, constants, cultureInfo, new LogHandler(this.Log));
            // intro
            string expression4 = PrepareExpression(template.Introduction?.Expression, template.Introduction?.Regex ?? false, constants, cultureInfo, new LogHandler(this.Log));
            // start expression
            Regex regex1 = new Regex(input, RegexOptions.Multiline);
            // end expression
            Regex regex2 = new Regex(str, RegexOptions.Multiline);
            // Accumulated result; a block whose table name is already listed adds its rows to that
            // entry instead of adding a new one.
            List<ResultObject> resultObjectList = new List<ResultObject>();
            // Search cursor; after each block it moves past the end match, so blocks do not
            // overlap.
            int startat = startIndex;
            while (true)
            {
                // Fresh table for this block only; its rows are merged into the listed table at
                // the end of the iteration.
                ResultTable resultTable1 = new ResultTable(tableName);
                resultTable1.Rows = new List<OrderedDictionary>();
                // The start match only positions the block; its own text is left out because every
                // later search in the block begins at its end.
                Match match = regex1.Match(contents, startat, length - startat);
                if (!match.Success)
                    break;
                startat = match.Index + match.Length;
                // The end is searched only after the start match, so the block body lies between
                // the end of the start match and the beginning of the end match. A start with no
                // end after it stops the whole scan, not just this block.
                Match match1 = regex2.Match(contents, startat, length - startat);
                // stop when we can't find closing tag
                if (!match1.Success)
                    break;
                // Exclusive end of the block body; every section, intro, row and sub-item search
                // below is clipped to it.
                int index = match1.Index;
                // sub items
                List<int[]> intArrayList = new List<int[]>();
                // row item expressions
                string[] strArray = new string[5]
                {
                    PrepareExpression(template.Row.SubExpression1, template.Row.Regex, constants, cultureInfo, new LogHandler(this.Log)),
                    PrepareExpression(template.Row.SubExpression2, template.Row.Regex, constants, cultureInfo, new LogHandler(this.Log)),
                    PrepareExpression(template.Row.SubExpression3, template.Row.Regex, constants, cultureInfo, new LogHandler(this.Log)),
                    PrepareExpression(template.Row.SubExpression4, template.Row.Regex, constants, cultureInfo, new LogHandler(this.Log)),
                    PrepareExpression(template.Row.SubExpression5, template.Row.Regex, constants, cultureInfo, new LogHandler(this.Log))
                };
                // True when at least one of the five row sub-expressions is non-empty; it gates
                // the sub-item pass after rows are collected. That pass stops at the first empty
                // entry, so an expression placed after an empty slot is never applied.
                bool flag = !Array.TrueForAll<string>(strArray, new Predicate<string>(string.IsNullOrEmpty));
                // With a sub-item start pattern the block is split into sections, each parsed for
                // its own intro and rows; without one, the whole block is a single range handled
                // by the else branch below.
                if (expression2 != null)
                {
                    Regex regex3 = new Regex(expression2, RegexOptions.Multiline);
                    // With an end pattern, each section runs from the beginning of a sub-item
                    // start match to the end of the following sub-item end match, markers
                    // included: a start at 200 of length 5 and an end at 260 of length 4 give the
                    // section 200 to 264.
                    if (expression3 != null)
                    {
                        Regex regex4 = new Regex(expression3, RegexOptions.Multiline);
                        // limit search for rows to this range
                        int index1 = startat;
                        // Alternates start and end searches inside the block; the first missing
                        // start or end ends section collection, so a trailing start without an end
                        // adds no section.
                        while (true)
                        {
                            Match itemMatch1 = regex3.Match(contents, index1, index - index1);
                            if (itemMatch1.Success)
                            {
                                index1 = itemMatch1.Index + itemMatch1.Length;
                                Match itemMatch2 = regex4.Match(contents, index1, index - index1);
                                if (itemMatch2.Success)
                                {
                                    intArrayList.Add(new int[2]
                                    {
                                        itemMatch1.Index,
                                        itemMatch2.Index + itemMatch2.Length
                                    });
                                    // The next start is searched after this end match, keeping
                                    // sections disjoint.
                                    index1 = itemMatch2.Index + itemMatch2.Length;
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                    }
                    else
                    {
                        // limit search for rows to this range
                        Match itemMatch = regex3.Match(contents, startat, index - startat);
                        // Without an end pattern, consecutive start matches delimit sections, each
                        // running from the end of one start match to the beginning of the next,
                        // and the last closed by the block end. Starts at 200 and 300, both of
                        // length 5, in a block ending at 400 give 205 to 300 and 305 to 400. No
                        // start match means no sections.
                        if (itemMatch.Success)
                        {
                            int index1;
                            while (true)
                            {
                                index1 = itemMatch.Index + itemMatch.Length;
                                // For an empty match the next search begins one character later;
                                // searching again from the same position would return the same
                                // empty match and the loop would not advance. index1 still records
                                // the match end, so the section starts at the empty match's
                                // position.
                                int shift = itemMatch.Length == 0 ? 1 : 0;
                                itemMatch = regex3.Match(contents, index1 + shift, index - index1 - shift);
                                if (!itemMatch.Success)
                                    break;
                                intArrayList.Add(new int[2]
                                {
                                    index1,
                                    itemMatch.Index
                                });
                            }
                            // Closes the last section at the block end once no further start is
                            // found.
                            intArrayList.Add(new int[2]
                            {
                                index1,
                                index
                            });
                        }
                    }

                    // Each section gets its own intro values and row list; section rows are
                    // appended to the block table in section order.
                    if (intArrayList.Count > 0)
                    {
                        for (int index1 = 0; index1 < intArrayList.Count; ++index1)
                        {
                            int[] numArray = intArrayList[index1];
                            // The code pairs groupNames[i] with Groups[i] when naming cells.
                            Regex rowRegex = new Regex(expression1, RegexOptions.Multiline);
                            string[] groupNames = rowRegex.GetGroupNames();
                            List<OrderedDictionary> resultData = new List<OrderedDictionary>();
                            // Holds the start and end offsets of each kept row, parallel to
                            // resultData; the sub-item pass uses them to window the text after
                            // each row.
                            List<int[]> intArrayList1 = new List<int[]>();
                            // section start index
                            int num1 = numArray[0];
                            // intro dictionary (common row properties, like date, description)
                            Dictionary<string, ResultTableCell> resultTableCellDictionary = new Dictionary<string, ResultTableCell>();
                            // intro
                            if (expression4 != null)
                            {
                                // introduction, set common values
                                Regex regex4 = new Regex(expression4, RegexOptions.Multiline);
                                // Only the first intro match in the section is used; its named
                                // groups become the shared starting cells of every row in that
                                // section.
                                string[] groupNames1 = regex4.GetGroupNames();
                                // limit search for elements to this range
                                Match match2 = regex4.Match(contents, num1, numArray[1] - num1);
                                if (match2.Success)
                                {
                                    for (int index2 = 1; index2 < match2.Groups.Count; ++index2)
                                    {
                                        string name = groupNames1[index2];
                                        // Names made only of digits belong to numbered groups and
                                        // are skipped, so only named groups become columns; group
                                        // 0, the whole match, is skipped by starting at 1.
                                        if (!Array.TrueForAll<char>(name.ToCharArray(), new Predicate<char>(char.IsDigit)))
                                        {
                                            // find values
                                            TemplateTableColumnProperty tableColumnProperty = template.Columns?.Find(item => item.Name == name);
                                            // The value is converted with the DataType and date
                                            // formats of the column of the same name in
                                            // template.Columns, or with null settings when there
                                            // is none. The second argument comes from
                                            // FindColumnIndex over lineRanges at the group's
                                            // offset in contents.
                                            resultTableCellDictionary.Add(name, new ResultTableCell(this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, match2.Groups[index2].Value.Trim()), FindColumnIndex(lineRanges, match2.Groups[index2].Index)));
                                        }
                                    }
                                }
                            }

                            // Each row search starts where the previous row match ended, so rows
                            // are consecutive, non-overlapping matches within the section.
                            int num2 = num1;
                            while (true)
                            {
                                Match match2 = rowRegex.Match(contents, num2, numArray[1] - num2);
                                if (match2.Success)
                                {
                                    OrderedDictionary orderedDictionary = new OrderedDictionary();
                                    // flag1 records whether any filter evaluation asked to exclude
                                    // this row. boolList gathers one include result per evaluated
                                    // value and stays null when the template has no filters.
                                    bool flag1 = false;
                                    List<bool> boolList = template.Filters != null ? new List<bool>() : null;
                                    if (resultTableCellDictionary?.Count > 0)
                                    {
                                        // Intro cells are copied into new ResultTableCell objects
                                        // rather than shared, because appending below changes a
                                        // cell's Value in place and a shared cell would change in
                                        // every row of the section.
                                        foreach (KeyValuePair<string, ResultTableCell> keyValuePair in resultTableCellDictionary)
                                            orderedDictionary.Add(keyValuePair.Key, new ResultTableCell(keyValuePair.Value.Value, keyValuePair.Value.PageIndex));
                                    }

                                    ResultTableCell resultTableCell;
                                    for (int index2 = 1; index2 < match2.Groups.Count; ++index2)
                                    {
                                        string key = groupNames[index2];
                                        if (!Array.TrueForAll<char>(key.ToCharArray(), new Predicate<char>(char.IsDigit)))
                                        {
                                            TemplateTableColumnProperty tableColumnProperty = template.Columns?.Find(item => item.Name == key);
                                            // When the column names a CoalesceWith target and the
                                            // group took part in the match, the value is stored
                                            // under the target column and converted with the
                                            // target's settings, so alternative groups can feed
                                            // one column. A group that did not take part keeps its
                                            // own name, and its empty text is stored.
                                            if (!string.IsNullOrEmpty(tableColumnProperty?.CoalesceWith) && match2.Groups[index2].Success)
                                            {
                                                // assign coalesce value if needed
                                                key = tableColumnProperty.CoalesceWith;
                                                tableColumnProperty = template.Columns?.Find(item => item.Name == key);
                                            }
                                            // if property already exists and has value, append them
                                            if (!orderedDictionary.Contains(key))
                                            {
                                                // First text for this key in the row: trimmed,
                                                // filtered, converted and stored with its position.
                                                string input1 = match2.Groups[index2].Value.Trim();
                                                if (template.Filters != null)
                                                {
                                                    // filters a ... a1, a2, a3
                                                    // a = a1 || a2 || a3
                                                    this.EvaluateFilters(template.Filters, key, input1, constants, cultureInfo, new LogHandler(this.Log), out bool flag2, out bool flag3);
                                                    // One include result is recorded per evaluated
                                                    // value; at least one true result is needed to keep
                                                    // the row.
                                                    boolList.Add(flag2);
                                                    // A single exclude result rejects the whole row,
                                                    // whatever the include results are.
                                                    if (flag3)
                                                        flag1 = true;
                                                }
                                                orderedDictionary.Add(key, new ResultTableCell(this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input1), FindColumnIndex(lineRanges, match2.Groups[index2].Index)));
                                            }
                                            else
                                            {
                                                // The key is already present, either from an intro
                                                // group or from another group coalesced into it, and
                                                // the new text is appended to that cell in place.
                                                resultTableCell = (ResultTableCell)orderedDictionary[key];
                                                // The current value is turned back into text with
                                                // the culture, so an already converted value is
                                                // appended in string form and the combined text is
                                                // converted again.
                                                string str1 = Convert.ToString(resultTableCell.Value, cultureInfo)?.Trim();
                                                string input1 = match2.Groups[index2].Value.Trim();
                                                // The parts are joined with a line break unless the
                                                // existing text is empty, or it ends in a digit and
                                                // the new text starts with one. That rejoins a
                                                // number split across matches: 12 and 34 give 1234,
                                                // while Total and due give Total, a line break, then
                                                // due.
                                                string str2 = "\r\n";
                                                if (string.IsNullOrEmpty(str1))
                                                    str2 = "";
                                                else if (char.IsDigit(str1[str1.Length - 1]) && char.IsDigit(input1[0]))
                                                    str2 = "";
                                                string input2 = str1 + str2 + input1;
                                                if (template.Filters != null)
                                                {
                                                    // Filters see the combined text, not just the newly
                                                    // matched part.
                                                    this.EvaluateFilters(template.Filters, key, input2, constants, cultureInfo, new LogHandler(this.Log), out bool flag2, out bool flag3);
                                                    boolList.Add(flag2);
                                                    if (flag3)
                                                        flag1 = true;
                                                }
                                                resultTableCell.Value = this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input2);
                                            }
                                        }
                                    }
                                    // A row is kept when there are no filters, or when at least
                                    // one include result is true, and in both cases only if no
                                    // exclude was raised. With filters present but no named group
                                    // evaluated, boolList is empty and the row is dropped. Intro
                                    // values never pass through filters.
                                    if ((template.Filters == null || boolList.Exists(p => p)) && !flag1)
                                    {
                                        resultData.Add(orderedDictionary);
                                        // Only kept rows record their span, so the text of a
                                        // dropped row falls inside the sub-item window of the
                                        // preceding kept row.
                                        intArrayList1.Add(new int[2]
                                        {
                                            match2.Index,
                                            match2.Index + match2.Length
                                        });
                                    }
                                    num2 = match2.Index + match2.Length;
                                }
                                else
                                    break;
                            }

                            // if table has sub items process them
                            if (intArrayList1.Count > 0 & flag)
                            {
                                // A kept row's sub-item window runs from the end of its row match
                                // to the start of the next kept row, or to the section end for the
                                // last one. Rows at 100 to 120 and 180 to 200 in a section ending
                                // at 300 give windows 120 to 180 and 200 to 300.
                                // resultData[index2] and intArrayList1[index2] describe the same
                                // row.
                                for (int index2 = 0; index2 < intArrayList1.Count; ++index2)
                                {
                                    OrderedDictionary orderedDictionary = resultData[index2];
                                    // subitem end index
                                    int num3 = index2 < intArrayList1.Count - 1 ? intArrayList1[index2 + 1][0] : numArray[1];
                                    // Sub-expressions are applied in order, each rescanning the
                                    // whole window from the row end, and their values merge into
                                    // the same row dictionary.
                                    foreach (string expression5 in strArray)
                                    {
                                        if (string.IsNullOrEmpty(expression5))
                                            break;
                                        Regex regex5 = new Regex(expression5, RegexOptions.Multiline);
                                        string[] groupNames1 = regex5.GetGroupNames();
                                        // subitem min index
                                        num2 = intArrayList1[index2][1];
                                        while (true)
                                        {
                                            // Every match in the window either adds cells to the
                                            // row or extends existing ones.
                                            Match match3 = regex5.Match(contents, num2, num3 - num2);
                                            if (match3.Success)
                                            {
                                                for (int index3 = 1; index3 < match3.Groups.Count; ++index3)
                                                {
                                                    // Only groups that took part are used here, so an
                                                    // optional group that did not match adds no empty
                                                    // cell and appends nothing.
                                                    if (match3.Groups[index3].Success)
                                                    {
                                                        string key = groupNames1[index3];
                                                        if (!Array.TrueForAll<char>(key.ToCharArray(), new Predicate<char>(char.IsDigit)))
                                                        {
                                                            TemplateTableColumnProperty tableColumnProperty = template.Columns?.Find(item => item.Name == key);
                                                            // No Success check is needed for coalescing here,
                                                            // since the group already matched.
                                                            if (!string.IsNullOrEmpty(tableColumnProperty?.CoalesceWith))
                                                            {
                                                                // assign coalesce value if needed
                                                                key = tableColumnProperty.CoalesceWith;
                                                                tableColumnProperty = template.Columns?.Find(item => item.Name == key);
                                                            }
                                                            if (!orderedDictionary.Contains(key))
                                                            {
                                                                string input1 = match3.Groups[index3].Value.Trim();
                                                                // Without filters a sub-item value is always stored.
                                                                // With filters the value is dropped when it is not
                                                                // included or is excluded, but the row itself stays
                                                                // in the table.
                                                                bool flag1 = true;
                                                                bool flag2 = false;
                                                                if (template.Filters != null)
                                                                    this.EvaluateFilters(template.Filters, key, input1, constants, cultureInfo, new LogHandler(this.Log), out flag1, out flag2);
                                                                if (flag1 && !flag2)
                                                                    orderedDictionary.Add(key, new ResultTableCell(this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input1), FindColumnIndex(lineRanges, match3.Groups[index3].Index)));
                                                            }
                                                            else
                                                            {
                                                                // Appends to the existing cell with the same
                                                                // separator rule as row values; if filters reject
                                                                // the combined text, the cell keeps its previous
                                                                // value.
                                                                ResultTableCell resultTableCell = (ResultTableCell)orderedDictionary[key];
                                                                string str1 = Convert.ToString(resultTableCell.Value, cultureInfo)?.Trim();
                                                                string input1 = match3.Groups[index3].Value.Trim();
                                                                string str2 = "\r\n";
                                                                if (string.IsNullOrEmpty(str1))
                                                                    str2 = "";
                                                                else if (char.IsDigit(str1[str1.Length - 1]) && char.IsDigit(input1[0]))
                                                                    str2 = "";
                                                                string input2 = str1 + str2 + input1;
                                                                bool flag1 = true;
                                                                bool flag2 = false;
                                                                if (template.Filters != null)
                                                                    this.EvaluateFilters(template.Filters, key, input2, constants, cultureInfo, new LogHandler(this.Log), out flag1, out flag2);
                                                                if (flag1 && !flag2)
                                                                {
                                                                    resultTableCell.Value = this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input2);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // Continues the window scan after this match for the
                                                // same sub-expression.
                                                num2 = match3.Index + match3.Length;
                                            }
                                            else
                                                break;
                                        }
                                    }
                                }
                            }

                            // Section rows are added only after their sub-items have been merged
                            // into them.
                            resultTable1.Rows.AddRange(resultData);
                        }
                    }
                    else
                        this.Log("Template " + tableName + " doesn't have sub-item sections.");
                }
                else
                {
                    // Without sub-item patterns, the block from the end of the start match to
                    // index is one range. It goes through the same intro, row, filter and sub-item
                    // steps as the section branch, clipped to the block instead of a section.
                    resultTable1.Rows = new List<OrderedDictionary>();
                    Regex regex3 = new Regex(expression1, RegexOptions.Multiline);
                    string[] groupNames = regex3.GetGroupNames();
                    List<OrderedDictionary> resultData = new List<OrderedDictionary>();
                    List<int[]> intArrayList1 = new List<int[]>();
                    // intro dictionary (common row properties, like date, description)
                    Dictionary<string, ResultTableCell> resultTableCellDictionary = new Dictionary<string, ResultTableCell>();
                    // intro
                    if (expression4 != null)
                    {
                        // introduction, set common values
                        Regex regex4 = new Regex(expression4, RegexOptions.Multiline);
                        string[] groupNames1 = regex4.GetGroupNames();
                        // limit search for elements to this range
                        Match match2 = regex4.Match(contents, startat, index - startat);
                        if (match2.Success)
                        {
                            for (int index1 = 1; index1 < match2.Groups.Count; ++index1)
                            {
                                string name = groupNames1[index1];
                                if (!Array.TrueForAll<char>(name.ToCharArray(), new Predicate<char>(char.IsDigit)))
                                {
                                    // find values
                                    TemplateTableColumnProperty tableColumnProperty = template.Columns?.Find(item => item.Name == name);
                                    resultTableCellDictionary.Add(name, new ResultTableCell(this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, match2.Groups[index1].Value.Trim()), FindColumnIndex(lineRanges, match2.Groups[index1].Index)));
                                }
                            }
                        }
                    }
                    // Row cursor for the block; each search resumes at the end of the previous row
                    // match.
                    int num = startat;
                    while (true)
                    {
                        Match match2 = regex3.Match(contents, num, index - num);
                        if (match2.Success)
                        {
                            OrderedDictionary orderedDictionary = new OrderedDictionary();
                            bool flag1 = false;
                            // Same bookkeeping as the section branch: exclude flag for the row and
                            // include results per evaluated value.
                            List<bool> boolList = template.Filters != null ? new List<bool>() : null;
                            if (resultTableCellDictionary?.Count > 0)
                            {
                                // New cell objects per row, so in-place appends to one row leave
                                // the intro values of other rows unchanged.
                                foreach (KeyValuePair<string, ResultTableCell> keyValuePair in resultTableCellDictionary)
                                    orderedDictionary.Add(keyValuePair.Key, new ResultTableCell(keyValuePair.Value.Value, keyValuePair.Value.PageIndex));
                            }
                            for (int index1 = 1; index1 < match2.Groups.Count; ++index1)
                            {
                                string name = groupNames[index1];
                                if (!Array.TrueForAll<char>(name.ToCharArray(), new Predicate<char>(char.IsDigit)))
                                {
                                    TemplateTableColumnProperty tableColumnProperty = template.Columns?.Find(item => item.Name == name);
                                    // As above, a group is redirected to its CoalesceWith column
                                    // only when it took part in the match.
                                    if (!string.IsNullOrEmpty(tableColumnProperty?.CoalesceWith) && match2.Groups[index1].Success)
                                    {
                                        // assign coalesce value if needed
                                        name = tableColumnProperty.CoalesceWith;
                                        tableColumnProperty = template.Columns?.Find(item => item.Name == name);
                                    }
                                    // if property already exists and has value, append them
                                    if (!orderedDictionary.Contains(name))
                                    {
                                        string input1 = match2.Groups[index1].Value.Trim();
                                        if (template.Filters != null)
                                        {
                                            this.EvaluateFilters(template.Filters, name, input1, constants, cultureInfo, new LogHandler(this.Log), out bool flag2, out bool flag3);
                                            boolList.Add(flag2);
                                            if (flag3)
                                                flag1 = true;
                                        }
                                        orderedDictionary.Add(name, new ResultTableCell(this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input1), FindColumnIndex(lineRanges, match2.Groups[index1].Index)));
                                    }
                                    else
                                    {
                                        // Key already filled by an intro or coalesced group; the
                                        // new text is appended to that cell in place.
                                        ResultTableCell resultTableCell = (ResultTableCell)orderedDictionary[name];
                                        string str1 = Convert.ToString(resultTableCell.Value, cultureInfo)?.Trim();
                                        string input1 = match2.Groups[index1].Value.Trim();
                                        string str2 = "\r\n";
                                        if (string.IsNullOrEmpty(str1))
                                            str2 = "";
                                        else if (char.IsDigit(str1[str1.Length - 1]) && char.IsDigit(input1[0]))
                                            str2 = "";
                                        // Separator rule as in the section branch: none after
                                        // empty text or between two digits, otherwise a line
                                        // break.
                                        string input2 = str1 + str2 + input1;
                                        if (template.Filters != null)
                                        {
                                            this.EvaluateFilters(template.Filters, name, input2, constants, cultureInfo, new LogHandler(this.Log), out bool flag2, out bool flag3);
                                            boolList.Add(flag2);
                                            if (flag3)
                                                flag1 = true;
                                        }
                                        resultTableCell.Value = this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input2);
                                    }
                                }
                            }
                            // Same keep rule: no filters or some include result true, and no
                            // exclude for any value of the row.
                            if ((template.Filters == null || boolList.Exists(p => p)) && !flag1)
                            {
                                resultData.Add(orderedDictionary);
                                intArrayList1.Add(new int[2]
                                {
                                    match2.Index,
                                    match2.Index + match2.Length
                                });
                            }
                            num = match2.Index + match2.Length;
                        }
                        else
                            break;
                    }

                    if (intArrayList1.Count > 0 & flag)
                    {
                        for (int index1 = 0; index1 < intArrayList1.Count; ++index1)
                        {
                            OrderedDictionary orderedDictionary = resultData[index1];
                            // subitem end index
                            int num2 = index1 < intArrayList1.Count - 1 ? intArrayList1[index1 + 1][0] : index;
                            foreach (string expression5 in strArray)
                            {
                                if (string.IsNullOrEmpty(expression5))
                                    break;
                                Regex regex4 = new Regex(expression5, RegexOptions.Multiline);
                                string[] groupNames1 = regex4.GetGroupNames();
                                // subitem min index
                                num = intArrayList1[index1][1];
                                while (true)
                                {
                                    // Rescans the window from the row end for each sub-expression,
                                    // merging every match into the row.
                                    Match match2 = regex4.Match(contents, num, num2 - num);
                                    if (match2.Success)
                                    {
                                        for (int index2 = 1; index2 < match2.Groups.Count; ++index2)
                                        {
                                            if (match2.Groups[index2].Success)
                                            {
                                                string name = groupNames1[index2];
                                                if (!Array.TrueForAll<char>(name.ToCharArray(), new Predicate<char>(char.IsDigit)))
                                                {
                                                    TemplateTableColumnProperty tableColumnProperty = template.Columns?.Find(item => item.Name == name);
                                                    if (!string.IsNullOrEmpty(tableColumnProperty?.CoalesceWith))
                                                    {
                                                        // assign coalesce value if needed
                                                        name = tableColumnProperty.CoalesceWith;
                                                        tableColumnProperty = template.Columns?.Find(item => item.Name == name);
                                                    }
                                                    if (!orderedDictionary.Contains(name))
                                                    {
                                                        string input1 = match2.Groups[index2].Value.Trim();
                                                        bool flag1 = true;
                                                        bool flag2 = false;
                                                        if (template.Filters != null)
                                                            this.EvaluateFilters(template.Filters, name, input1, constants, cultureInfo, new LogHandler(this.Log), out flag1, out flag2);
                                                        // A rejected sub-item value is skipped while the row
                                                        // stays.
                                                        if (flag1 && !flag2)
                                                            orderedDictionary.Add(name, new ResultTableCell(this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input1), FindColumnIndex(lineRanges, match2.Groups[index2].Index)));
                                                    }
                                                    else
                                                    {
                                                        ResultTableCell resultTableCell = (ResultTableCell)orderedDictionary[name];
                                                        string str1 = Convert.ToString(resultTableCell.Value, cultureInfo)?.Trim();
                                                        string input1 = match2.Groups[index2].Value.Trim();
                                                        string str2 = "\r\n";
                                                        if (string.IsNullOrEmpty(str1))
                                                            str2 = "";
                                                        else if (char.IsDigit(str1[str1.Length - 1]) && char.IsDigit(input1[0]))
                                                            str2 = "";
                                                        string input2 = str1 + str2 + input1;
                                                        bool flag1 = true;
                                                        bool flag2 = false;
                                                        if (template.Filters != null)
                                                            this.EvaluateFilters(template.Filters, name, input2, constants, cultureInfo, new LogHandler(this.Log), out flag1, out flag2);
                                                        if (flag1 && !flag2)
                                                        {
                                                            resultTableCell.Value = this.ConvertValue(cultureInfo, tableColumnProperty?.DataType, tableColumnProperty?.DateFormat, tableColumnProperty?.OutputDateFormat, input2);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        num = match2.Index + match2.Length;
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                    }

                    // Rows are added after the sub-item pass has completed them.
                    resultTable1.Rows.AddRange(resultData);
                }
                // The check runs per block, so a block without rows is logged even when earlier
                // blocks filled the table.
                if (resultTable1.Rows.Count == 0)
                    this.Log("Template " + tableName + " doesn't have rows.");
                // Looks for a table already listed under this name; a later block's rows are
                // appended to it, giving the caller one combined table.
                ResultTable resultTable3 = (ResultTable)resultObjectList.Find(item => item.Name == tableName);
                if (resultTable3 != null)
                    resultTable3.Rows.AddRange(resultTable1.Rows);
                else
                    resultObjectList.Add(resultTable1);
                // The next block's start must lie beyond this end match.
                startat = match1.Index + match1.Length;
            }
            // The list is empty when no start match is followed by an end match.
            return resultObjectList;
        }
    }
}
