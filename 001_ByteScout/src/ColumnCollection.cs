/*
 * Stores a worksheet's column objects in a list that grows on demand and carries out column-wide
 * edits: inserting, removing, copying, and reordering columns by sorting on key cells. Each edit
 * walks the worksheet's rows (whose InsertRows, RemoveRows and SetCell calls act on the cells
 * inside one row), adjusts the column ranges in worksheet.Shapes, edits the column list, then
 * renumbers the indexes stored in columns and cells. List changes set needsRecalc and
 * worksheet.BoundsStale, and FirstDirtyIndex and LastDirtyIndex recompute lazily the span of
 * columns whose formatting or width differs from the defaults. Insert and remove check protection
 * first, then set ProtectionState to 0 so their own cell edits go through, and restore it at the
 * end.
 */
using System;
using Bytescout.Spreadsheet;

internal class ColumnCollection : ColumnCollectionBase
{
   /// <summary>
   /// Owning sheet, passed to every SheetColumn this collection creates.
   /// </summary>
   private Worksheet worksheet;
   /// <summary>
   /// Lowest and highest index of a column with non-default font, border or width, or -1 when there
   /// is none; these are only valid after RecalcBounds has run.
   /// </summary>
   protected int firstDirtyIndex = -1;
   protected int lastDirtyIndex = -1;
   /// <summary>
   /// Starts true so the first read of either dirty bound computes it.
   /// </summary>
   private bool needsRecalc = true;
   /// <summary>
   /// A column's position in this list is its column index.
   /// </summary>
   internal SheetColumnCollection columns = new SheetColumnCollection();

   internal ColumnCollection(Worksheet sheet)
   {
      this.worksheet = sheet;
   }

   /// <summary>
   /// Reading past the end pads the list with new columns so the index always exists; for example,
   /// with Count 3, Index 5 adds columns 3, 4 and 5. On every read the column's ColumnIndex is set
   /// back to its list position, because inserts and removals shift positions without touching
   /// ColumnIndex.
   /// </summary>
   public SheetColumn this[int Index]
   {
      get
      {
         if (Index >= this.columns.Count)
         {
            // add columns if there are missing
            while (Index > this.columns.Count - 1)
            {
               this.columns.Add(new SheetColumn(this.worksheet, this.columns.Count));
            }
            this.needsRecalc = true;
            this.worksheet.BoundsStale = true;
            // update column's index
            this.columns[Index].ColumnIndex = (ushort)Index;
            return this.columns[Index];
         }
         SheetColumn column = this.columns[Index];
         // update column's index
         if (column.ColumnIndex != (ushort)Index)
         {
            column.ColumnIndex = (ushort)Index;
         }
         // column already exists, return it
         return this.columns[Index];
      }
   }

   /// <summary>
   /// Pads the list with new columns up to index - 1, so the given column is then either appended
   /// or replaces the existing entry; for example, with Count 2 and index 4, columns 2 and 3 are
   /// created and the column is appended at 4. A replaced column is simply dropped from the list.
   /// </summary>
   internal void SetColumn(int index, SheetColumn column)
   {
      if (index >= this.columns.Count)
      {
         // add columns if there are missing
         while (index > this.columns.Count)
         {
            this.columns.Add(new SheetColumn(this.worksheet, this.columns.Count));
         }
      }

      if (index >= this.columns.Count)
      {
         this.columns.Add(column);
      }
      else
      {
         this.columns[index] = column;
      }
      this.columns[index].ColumnIndex = (ushort)index;
      this.needsRecalc = true;
      this.worksheet.BoundsStale = true;
   }

   /// <summary>
   /// When ProtectionState is 1, throws unless Permissions includes InsertColumns; the loop body
   /// throws on its first pass, so it acts as a single check.
   /// </summary>
   private void CheckInsertAllowed()
   {
      ushort state = this.worksheet.ProtectionState;
      if (state == 1)
      {
         while ((this.worksheet.Permissions & ProtectionFlags.InsertColumns) != ProtectionFlags.InsertColumns)
         {
            throw new SpreadsheetProtectionException(StringTable.Text06);
         }
      }
   }

   /// <summary>
   /// Same check as CheckInsertAllowed, for the DeleteColumns permission.
   /// </summary>
   private void CheckDeleteAllowed()
   {
      ushort state = this.worksheet.ProtectionState;
      if (state == 1)
      {
         while ((this.worksheet.Permissions & ProtectionFlags.DeleteColumns) != ProtectionFlags.DeleteColumns)
         {
            throw new SpreadsheetProtectionException(StringTable.Text06);
         }
      }
   }

   /// <summary>
   /// Inserts count empty columns before index. The permission check must come before
   /// ProtectionState is cleared, and the saved state is put back only at the end of the method.
   /// </summary>
   public void InsertColumns(int index, int count)
   {
      this.CheckInsertAllowed();
      ushort state = this.worksheet.ProtectionState;
      this.worksheet.ProtectionState = 0;
      // move cells
      for (int i = 0; i < this.worksheet.Rows.rows.Count; i++)
      {
         // A row whose cells end before index has nothing to shift, so it only needs cells up to
         // the end of the new block.
         if (this.worksheet.Rows[i].LastMarkedRow < index)
         {
            // create the missing cells
            for (int j = this.worksheet.Rows[i].LastMarkedRow + 1; j < index + count; j++)
            {
               Cell cell = this.worksheet.Rows[i][j];
            }
         }
         else
         {
            // Otherwise the row shifts its own cells from index by count.
            this.worksheet.Rows[i].InsertRows(index, count);
         }
         // apply formatting
         for (int j = index; j < index + count; j++)
         {
            // New cells take the row's font and border only where these differ from the workbook
            // defaults, Fonts[0] and CellFormats[0].
            if (this.worksheet.Rows[i].font != this.worksheet.Workbook.Fonts[0])
            {
               this.worksheet.Rows[i][j].fontFormat = this.worksheet.Rows[i].font;
            }
            if (this.worksheet.Rows[i].borderFormat != this.worksheet.Workbook.CellFormats[0])
            {
               this.worksheet.Rows[i][j].Borders = this.worksheet.Rows[i].borderFormat;
            }
         }
      }
      // move columns
      if (this.columns.Count <= index)
      {
         // Appends columns until the list passes index + count; for example, with Count 3, index 5
         // and count 2, five columns are added and Count becomes 8.
         for (int j = this.columns.Count; j <= index + count; j++)
         {
            this.columns.Add(new SheetColumn(this.worksheet, this.columns.Count));
         }
      }
      else
      {
         for (int j = 0; j < count; j++)
         {
            // Each insert at the same position pushes the previous one right, giving count new
            // columns starting at index.
            this.columns.Insert(index, new SheetColumn(this.worksheet, index));
         }
      }
      // move ranges
      for (int i = 0; i < this.worksheet.Shapes.Count; i++)
      {
         // Ranges that end before index are left alone. A range that starts at or after index
         // moves right, and one that spans index grows; for example, inserting 2 at 4 turns 2–6
         // into 2–8 and 5–6 into 7–8. Each range is read, adjusted and assigned back to Shapes[i].
         if (index <= this.worksheet.Shapes[i].LastColumn)
         {
            if (index <= this.worksheet.Shapes[i].FirstColumn)
            {
               CellRange3 range = this.worksheet.Shapes[i];
               range.FirstColumn += count;
               range.LastColumn += count;
               this.worksheet.Shapes[i] = range;
            }
            else
            {
               CellRange3 range = this.worksheet.Shapes[i];
               range.LastColumn += count;
               this.worksheet.Shapes[i] = range;
            }
         }
      }
      // update columns' index
      for (int j = index + count; j < this.columns.Count; j++)
      {
         // Columns after the inserted block have their Index raised by count.
         this.columns[j].Index += count;
      }
      // update cells' index to their place in the row (the row's InsertRows has shifted those it moved)
      for (int i = 0; i < this.worksheet.Rows.rows.Count; i++)
      {
         for (int j = index; j < this.worksheet.Rows[i].Cells.Count; j++)
         {
            this.worksheet.Rows[i].Cells[j].Column = j;
         }
      }
      this.needsRecalc = true;
      this.worksheet.BoundsStale = true;
      this.worksheet.ProtectionState = state;
   }

   public void InsertColumns(int index)
   {
      this.InsertColumns(index, 1);
   }

   /// <summary>
   /// Removes the inclusive column span first..last. Rows whose cells end before first are
   /// untouched, and rows ending inside the span lose only first..LastMarkedRow.
   /// </summary>
   public void RemoveColumns(int first, int last)
   {
      this.CheckDeleteAllowed();
      ushort state = this.worksheet.ProtectionState;
      this.worksheet.ProtectionState = 0;
      // cut cells
      for (int i = 0; i < this.worksheet.Rows.rows.Count; i++)
      {
         if (last <= this.worksheet.Rows[i].LastMarkedRow)
         {
            this.worksheet.Rows[i].RemoveRows(first, last);
         }
         else if (first <= this.worksheet.Rows[i].LastMarkedRow)
         {
            // if from position we clean cells (that is less than total count of columns) is to the end of cells range,
            //   we just clean those cells till the end of cells
            this.worksheet.Rows[i].RemoveRows(first, this.worksheet.Rows[i].LastMarkedRow);
         }
      }
      // cut ranges
      for (int i = this.worksheet.Shapes.Count - 1; i >= 0; i--)
      {
         if (first <= this.worksheet.Shapes[i].LastColumn)
         {
            // A range entirely after the removed span moves left by its width; for example,
            // removing 3–4 turns 6–8 into 4–6.
            if (last < this.worksheet.Shapes[i].FirstColumn)
            {
               CellRange3 range = this.worksheet.Shapes[i];
               range.FirstColumn -= (last - first + 1);
               range.LastColumn -= (last - first + 1);
               this.worksheet.Shapes[i] = range;
            }
            else if (first > this.worksheet.Shapes[i].FirstColumn)
            {
               CellRange3 range = this.worksheet.Shapes[i];
               if (last > range.LastColumn)
               {
                  range.LastColumn -= (range.LastColumn - first + 1);
               }
               else
               {
                  range.LastColumn -= (last - first + 1);
               }
               this.worksheet.Shapes[i] = range;
            }
            else
            {
               // The range starts inside the removed span. If it extends past last, it now starts
               // at first and shrinks by the span's width (removing 3–5 turns 4–9 into 3–6);
               // otherwise it is wholly covered and is deleted.
               CellRange3 range = this.worksheet.Shapes[i];
               if (last < range.LastColumn)
               {
                  range.FirstColumn = first;
                  range.LastColumn -= (last - first + 1);
                  this.worksheet.Shapes[i] = range;
               }
               else
               {
                  this.worksheet.Shapes.RemoveAt(i);
               }
            }
         }
      }
      // cut columns
      for (int i = Math.Min(last, this.columns.Count - 1); i >= first; i--)
      {
         this.columns.RemoveAt(i);
      }
      // update columns' index
      int shift;
      // The shift is the full span width, applied to every column now at first or later.
      shift = last - first + 1;

      for (int i = first; i < this.columns.Count; i++)
      {
         this.columns[i].Index -= shift;
      }

      // update cells' index to their place in the row (the row's RemoveRows has shifted those it moved)
      for (int i = 0; i < this.worksheet.Rows.rows.Count; i++)
      {
         for (int k = first; k < this.worksheet.Rows[i].Cells.Count; k++)
         {
            this.worksheet.Rows[i].Cells[k].Column = k;
         }
      }
      this.needsRecalc = true;
      this.worksheet.BoundsStale = true;
      this.worksheet.ProtectionState = state;
   }

   public void RemoveColumns(int index)
   {
      this.RemoveColumns(index, index);
   }

   /// <summary>
   /// Copies columns first..last and their cells so they start at target. When target &gt; first it
   /// copies from the end backwards, otherwise from the start, so an overlapping source is read
   /// before it is overwritten; for example, first 2, last 4, target 3 copies 4→5, 3→4, then 2→3.
   /// Source positions outside the destination keep their columns and cells.
   /// </summary>
   public void MoveColumns(int first, int last, int target)
   {
      int offset;
      offset = target - first;
      for (int i = target > first ? last - first : 0; i >= 0 && i <= last - first; i += target > first ? -1 : 1)
      {
         int destination = target + i;
         // Reading through the indexer pads the list if the source column does not exist yet.
         SheetColumn column = this[first + i].Clone(this.worksheet); // get a clone of the column
         this.SetColumn(destination, column);
         for (int j = this.worksheet.FirstRow; j <= this.worksheet.LastRow; j++)
         {
            // Only rows whose cell span contains the source column have a cell to copy.
            if (this.worksheet.Rows[j].FirstMarkedRow <= (first + i) &&
                this.worksheet.Rows[j].LastMarkedRow >= (first + i))
            {
               this.worksheet.Rows[j].SetCell(target + i, this.worksheet[j, first + i].Clone(this.worksheet));
               // A copied formula gets the source's tokens shifted by offset columns and 0 rows,
               // for example by +1 when copying from 2 to 3. The clone's old tokens and the new
               // ones are then passed to UpdateDependencies.
               if (this.worksheet[j, target + i].FormulaTokens != null && this.worksheet[j, target + i].FormulaTokens.Size > 0)
               {
                  CloneableList tokens = this.worksheet[j, target + i].FormulaTokens;
                  this.worksheet[j, target + i].FormulaTokens = FormulaParser.ShiftTokenRefs(this.worksheet[j, first + i].FormulaTokens, 0, offset);
                  this.worksheet[j, target + i].UpdateDependencies(tokens, this.worksheet[j, target + i].FormulaTokens);
               }
            }
         }
      }
      // needsRecalc was already set by SetColumn.
      this.worksheet.BoundsStale = true;
   }

   /// <summary>
   /// Marks a column dirty when its font differs from DefaultFont, its border from CellFormats[0],
   /// or widthRaw from characterLimit, and records the lowest and highest dirty positions; for
   /// example, if only columns 2 and 7 are dirty the bounds become 2 and 7. Both bounds stay -1
   /// when no column is dirty.
   /// </summary>
   private void RecalcBounds()
   {
      this.lastDirtyIndex = -1;
      this.firstDirtyIndex = -1;
      for (int i = 0; i < this.columns.Count; i++)
      {
         if ((this.columns[i].fontFormat != this.worksheet.Workbook.DefaultFont) ||
             (this.columns[i].borderFormat != this.worksheet.Workbook.CellFormats[0]) ||
             (this.columns[i].widthRaw != this.worksheet.characterLimit))
         {
            if ((this.firstDirtyIndex > i) || (this.firstDirtyIndex == -1))
            {
               this.firstDirtyIndex = i;
            }
            if (this.lastDirtyIndex < i)
            {
               this.lastDirtyIndex = i;
            }
         }
      }
      this.needsRecalc = false;
   }

   public int Count
   {
      get
      {
         return this.columns.Count;
      }
   }

   public int FirstDirtyIndex
   {
      get
      {
         if (needsRecalc)
         {
            RecalcBounds();
         }
         return firstDirtyIndex;
      }
   }

   public int LastDirtyIndex
   {
      get
      {
         if (needsRecalc)
         {
            RecalcBounds();
         }
         return lastDirtyIndex;
      }
   }

   /// <summary>
   /// Each column is cloned for the target sheet. The dirty bounds are not copied; the new
   /// collection starts with needsRecalc true.
   /// </summary>
   internal ColumnCollection Clone(Worksheet sheet)
   {
      ColumnCollection copy = new ColumnCollection(sheet);
      for (int i = 0; i < this.columns.Count; i++)
      {
         copy.columns.Add(this.columns[i].Clone(sheet));
      }
      return copy;
   }

   /// <summary>
   /// Sorts columns firstColumn..lastColumn by their cells in keyRow. It sorts the key cells, then
   /// works through the sorted order, swapping each one's column into place across every affected
   /// row.
   /// </summary>
   internal void MoveCellRange(int keyRow, RowReference reference, Collation collation, bool ascending, int firstRow, int firstColumn, int lastRow, int lastColumn)
   {
      CellList cells = new CellList();
      for (int j = firstColumn; j <= lastColumn; j++)
      {
         cells.Add(this.worksheet.Rows[keyRow][j]);
      }

      SortComparer comparer = new SortComparer(reference, collation, ascending);
      cells.Sort(comparer);

      int startRow = firstRow;
      int endRow = lastRow;
      bool moveColumns = false;
      // These three row pairs are treated as the whole sheet. In that case all rows are swapped,
      // and the column objects are swapped as well when the list reaches firstColumn, after
      // padding it to lastColumn.
      if ((firstRow == -1 && lastRow == -1) ||
          (firstRow == -1 && lastRow == 1048576) ||
          (firstRow == 1048576 && lastRow == 1048576))
      {
         // the whole worksheet is affected
         startRow = 0;
         endRow = this.worksheet.Rows.rows.Count - 1;
         if (this.columns.Count >= firstColumn)
         {
            moveColumns = true; // columns have to be moved too
            while (this.columns.Count <= lastColumn)
            {
               this.columns.Add(new SheetColumn(this.worksheet, this.columns.Count));
            }
         }
      }

      for (int j = 0; j < cells.Count; j++)
      {
         // Cells keep their old Column values until the final pass, so Column marks each cell's
         // starting position during the swaps. For example, with key values C, A, B in columns
         // 3–5, the first step swaps columns 3 and 4 and the second swaps 4 and 5, giving A, B, C.
         int cellIndex = cells[j].Column;
         if (cellIndex == (firstColumn + j))
         {
            continue; // column is already in place
         }
         int source;
         // Scans the key row from firstColumn for the cell whose Column equals the one wanted;
         // that position currently holds the column to move.
         for ( // find the column holding the cell
            source = firstColumn
            ; cellIndex != this.worksheet.Rows[keyRow][source].Column
            ; source++)
         {
         }

         for ( // swap the cells in every row
            int row = startRow
            ; row <= endRow
            ; row++)
         {
            // The cell at the target position is held in a temporary so that the two SetCell calls
            // swap the pair.
            Cell cell = this.worksheet.Rows[row][firstColumn + j];
            this.worksheet.Rows[row].SetCell(firstColumn + j, this.worksheet.Rows[row][source]);
            this.worksheet.Rows[row].SetCell(source, cell);
         }

         if (moveColumns)
         {
            // SetColumn also rewrites ColumnIndex and flags the bounds as stale.
            SheetColumn column = this[firstColumn + j];
            this.SetColumn(firstColumn + j, this[source]);
            this.SetColumn(source, column);
         }
      }

      // after we've sorted - update columns' index
      for (int k = firstColumn; k <= lastColumn; k++)
      {
         if (moveColumns)
         {
            this[k].ColumnIndex = (ushort)k;
         }
         for (int row = startRow; row <= endRow; row++)
         {
            this.worksheet.Rows[row][k].Column = k;
         }
      }
   }

   /// <summary>
   /// Same column sort as MoveCellRange, but with up to three key rows; a key row of -1 is unused.
   /// </summary>
   internal void MoveRowCells(int keyRow1, RowReference reference1, Collation collation1, int keyRow2, RowReference reference2, Collation collation2, int keyRow3, RowReference reference3, Collation collation3, bool ascending, int firstRow, int firstColumn, int lastRow, int lastColumn)
   {
      RowCollection keys = new RowCollection(this.worksheet);
      // One StyledRange per sorted column: SheetRow holds the column's starting index and Cells
      // holds its key cells, in key order.
      keys.Add(lastColumn - firstColumn + 1);
      for (int j = firstColumn; j <= lastColumn; j++)
      {
         StyledRange key = keys[j - firstColumn];
         key.SheetRow = j;
         if (keyRow1 > -1)
         {
            key.Cells.Add(this.worksheet.Rows[keyRow1][j]);
         }
         if (keyRow2 > -1)
         {
            key.Cells.Add(this.worksheet.Rows[keyRow2][j]);
         }
         if (keyRow3 > -1)
         {
            key.Cells.Add(this.worksheet.Rows[keyRow3][j]);
         }
      }
      // Each key that is present takes the next cell position and the rest are -1; for example,
      // with only keyRow1 set, order is 0, -1, -1.
      IndexList order = new IndexList();
      if (keyRow1 > -1)
      {
         order.Add(order.Count);
      }
      if (keyRow2 > -1)
      {
         order.Add(order.Count);
      }
      if (keyRow3 > -1)
      {
         order.Add(order.Count);
      }
      while (order.Count < 3)
      {
         // unused sort keys
         order.Add(-1);
      }
      // sort
      RowComparer comparer = new RowComparer(order[0], reference1, collation1, order[1], reference2, collation2, order[2], reference3, collation3, ascending);
      keys.rows.SortRange(0, keys.rows.Count, comparer);

      int startRow = firstRow;
      int endRow = lastRow;
      bool moveColumns = false;
      if ((firstRow == -1 && lastRow == -1) ||
          (firstRow == -1 && lastRow == 1048576) ||
          (firstRow == 1048576 && lastRow == 1048576))
      {
         // the whole worksheet is affected
         startRow = 0;
         endRow = this.worksheet.Rows.rows.Count - 1;
         if (columns.Count >= firstColumn)
         {
            moveColumns = true; // columns have to be moved too
            while (columns.Count <= lastColumn)
            {
               this.columns.Add(new SheetColumn(this.worksheet, this.columns.Count));
            }
         }
      }
      for (int k = 0; k < keys.rows.Count; k++)
      {
         // SheetRow is the column's starting index. The search below reads keyRow1's cells, using
         // their Column values as position tags just as MoveCellRange does.
         int cellIndex = keys[k].SheetRow;
         if (cellIndex == firstColumn + k)
         {
            continue; // column is already in place
         }
         int source;
         for ( // find the column holding the cell
            source = firstColumn
            ; cellIndex != this.worksheet.Rows[keyRow1][source].Column
            ; source++)
         {
         }

         for ( // swap the cells in every row
            int row = startRow
            ; row <= endRow
            ; row++)
         {
            Cell cell = this.worksheet.Rows[row][firstColumn + k];
            this.worksheet.Rows[row].SetCell(firstColumn + k, this.worksheet.Rows[row][source]);
            this.worksheet.Rows[row].SetCell(source, cell);
         }
         if (moveColumns)
         {
            SheetColumn column = this[firstColumn + k];
            this.SetColumn(firstColumn + k, this[source]);
            this.SetColumn(source, column);
         }
      }

      // after we've sorted - update columns' index
      for (int k = firstColumn; k <= lastColumn; k++)
      {
         if (moveColumns)
         {
            this[k].ColumnIndex = (ushort)k;
         }
         for (int row = startRow; row <= endRow; row++)
         {
            this.worksheet.Rows[row][k].Column = k;
         }
      }
   }
}
