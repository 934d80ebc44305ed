/*
 * Stores a matrix sparsely as an array of per-row sorted lists that map column index to value, and
 * reads absent entries back as the default value. A calculator type supplies IsZero, which decides
 * which entries ChangeRow and AddRow keep. The row array has spare slots beyond the logical row
 * count, so AddRow can append in place and only grows the array, in steps of ten, when it is full.
 * Rows can be swapped, deleted or replaced by reference. Clone and CloneDouble copy the entries,
 * optionally transposed, into a new matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AdjacencyAnalysisModule
{
    public partial class RareMatrix<ValueType,ValueCalculator>
        where ValueType:IConvertible
        where ValueCalculator:ICalculator<ValueType>,new()
    {
        /// <summary>
        /// Upper bound on both dimensions, checked once in the constructor.
        /// </summary>
        private const int MAX = 100000;
        private int NCOL;
        private int NROW;
        /// <summary>
        /// Allocated length of rows; slots past the logical row count are null until AddRow fills
        /// them.
        /// </summary>
        private int ARRAYSIZE;

        public int Columns
        {
            get { return NCOL; }
        }

        public int Rows
        {
            get { return NROW; }
        }

        /// <summary>
        /// One sorted list per row, keyed by column index; a null slot means the row has no stored
        /// entries.
        /// </summary>
        private SortedList<int, ValueType>[] rows;
        private ValueCalculator calculator;

        public RareMatrix(int numberOfColumns, int numberOfRows)
        {
            // When ValueCalculator is a struct, its default is non-null and is used as is; for a
            // class, the default is null, so a fresh instance is created.
            calculator = default(ValueCalculator) != null ? default(ValueCalculator) : new ValueCalculator();
            NCOL = numberOfColumns;
            NROW = numberOfRows;
            if(NCOL> MAX || NROW>MAX)
                throw new ArgumentOutOfRangeException();
            // Ten spare slots let the first ten AddRow calls append without reallocating.
            ARRAYSIZE = NROW + 10;
            rows = new SortedList<int, ValueType>[ARRAYSIZE];
        }


        /// <summary>
        /// Creates the row list on its first write, then inserts or replaces the entry; zero values
        /// are stored too, unlike in ChangeRow and AddRow.
        /// </summary>
        public void OverwriteItem(int columnID, int rowID, ValueType value)
        {
            if (columnID > NCOL || rowID > NROW)
                throw new ArgumentOutOfRangeException();
            SortedList<int, ValueType> rowsorted = rows[rowID];
            if (rowsorted == null)
            {
                
                rows[rowID] = rowsorted= new SortedList<int, ValueType>();
            }

            if (rowsorted.ContainsKey(columnID))
            {
                rowsorted[columnID] = value;
            }
            else
            {
                rowsorted.Add(columnID, value);
            }
        }

        /// <summary>
        /// Missing entries and unreadable positions both come back as default(ValueType), so
        /// callers cannot tell them apart; use SafeGetItem when that matters.
        /// </summary>
        public ValueType GetItem(int columnID, int rowID)
        {
            ValueType value;
            var result = SafeGetItem(columnID, rowID, out value);
            if (result) return value;
            return default(ValueType);
        }

        /// <summary>
        /// Returns true only when the row list exists and holds the column; any exception while
        /// indexing, such as a row index past the array, yields false with value left at its
        /// default.
        /// </summary>
        public bool SafeGetItem(int columnID, int rowID, out ValueType value)
        {
            value = default(ValueType);
            try
            {
                SortedList<int, ValueType> rowsorted = rows[rowID];
                if (rowsorted == null)
                    return false;
                if (!rowsorted.ContainsKey(columnID))
                    return false;
                else
                {
                    value = rowsorted[columnID];
                    return true;
                }
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Expands the sparse row into a dense array of length Columns and fills unset positions
        /// with the default value.
        /// </summary>
        public ValueType[] GetRow(int rowID)
        {
            ValueType[] row = new ValueType[NCOL];
            for (int i = 0; i < NCOL; i++)
                row[i] = default(ValueType);
            if (rows[rowID] != null)
            {
                foreach (var vr in rows[rowID])
                {
                    row[vr.Key] = vr.Value;
                }
            }
            return row;
        }

        /// <summary>
        /// Looks up the column in each row list in turn, so the cost grows with the row count
        /// rather than with the column's stored entries.
        /// </summary>
        public ValueType[] GetColumn(int columnID)
        {
            ValueType[] column = new ValueType[NROW];
            for (int i = 0; i < NROW; i++)
            {
                if (rows[i] != null && rows[i].ContainsKey(columnID))
                    column[i] = rows[i][columnID];
                else
                    column[i] = default(ValueType);
            }
            return column;
        }

        /// <summary>
        /// Shifts the row references above rowID down one slot and lowers the logical count while
        /// the array length stays the same; for example, deleting row 1 of 4 moves rows 2 and 3
        /// into slots 1 and 2.
        /// </summary>
        public void DeleteRow(int rowID)
        {
            for (int i = rowID; i < NROW - 1; i++)
                rows[i] = rows[i + 1];
            NROW--;
        }

        /// <summary>
        /// Replaces the whole row with a fresh list that holds only the values the calculator does
        /// not treat as zero; the array length must equal Columns.
        /// </summary>
        public void ChangeRow(int rowID, ValueType[] newrow)
        {
            if (newrow.Length != Columns)
                throw new ArgumentOutOfRangeException();
            rows[rowID] = new SortedList<int, ValueType>();
            for (int i = 0; i < Columns; i++)
            {
                if (!calculator.IsZero(newrow[i]))
                    rows[rowID].Add(i, newrow[i]);
            }
        }

        /// <summary>
        /// Add row to the end of row sequence
        /// </summary>
        /// <param name="newrow">row to add</param>
        /// <returns>row index of the added row</returns>
        public int AddRow(ValueType[] newrow)
        {
            if (newrow.Length != Columns)
                throw new ArgumentOutOfRangeException();

            // When the array is full, the references are copied into one that is ten slots longer.
            // For example, a matrix built with 5 rows starts with ARRAYSIZE 15, and the eleventh
            // append sees Rows 15 and grows the array to 25.
            if (Rows >= ARRAYSIZE)
            {
                var rows_temp = new SortedList<int, ValueType>[ARRAYSIZE + 10];
                for (int i = 0; i < Rows; i++)
                    rows_temp[i] = rows[i];
                rows = rows_temp;
                ARRAYSIZE = ARRAYSIZE + 10;
            }

            // Rows still holds the old count here, so the new row lands in the first free slot
            // before NROW is incremented.
            rows[Rows] = new SortedList<int, ValueType>();
            for (int i = 0; i < Columns; i++)
            {
                if (!calculator.IsZero(newrow[i]))
                    rows[Rows].Add(i, newrow[i]);
            }

            NROW++;
            return Rows - 1;
        }

        public RareMatrix<double, DoubleCalculator> CloneDouble(bool transposed)
        {
            RareMatrix<double, DoubleCalculator> matr;
            if (!transposed)
            {
                matr = new RareMatrix<double,DoubleCalculator>(Columns, Rows);
                for (int r = 0; r < Rows; r++)
                {
                    if (rows[r] != null)
                    {
                        foreach (var vr in rows[r])
                        {
                            matr.AddItem(vr.Key, r, vr.Value.ToDouble(null));
                        }
                    }
                }
            }
            else
            {
                matr = new RareMatrix<double,DoubleCalculator>(Rows, Columns);
                for (int r = 0; r < Rows; r++)
                {
                    if (rows[r] != null)
                    {
                        foreach (var vr in rows[r])
                        {
                            matr.AddItem(r, vr.Key, vr.Value.ToDouble(null));
                        }
                    }
                }

            }
            return matr;
        }
        /// <summary>
        /// Performs the same copy as CloneDouble but keeps the value and calculator types
        /// unchanged.
        /// </summary>
        public RareMatrix<ValueType, ValueCalculator> Clone(bool transposed)
        {
            RareMatrix<ValueType, ValueCalculator> matr;
            if (!transposed)
            {
                matr = new RareMatrix<ValueType,ValueCalculator>(Columns, Rows);
                for (int r = 0; r < Rows; r++)
                {
                    if (rows[r] != null)
                    {
                        foreach (var vr in rows[r])
                        {
                            matr.AddItem(vr.Key, r, vr.Value);
                        }
                    }
                }
            }
            else
            {
                matr = new RareMatrix<ValueType,ValueCalculator>(Rows, Columns);
                for (int r = 0; r < Rows; r++)
                {
                    if (rows[r] != null)
                    {
                        foreach (var vr in rows[r])
                        {
                            matr.AddItem(r, vr.Key, vr.Value);
                        }
                    }
                }

            }
            return matr;
        }

        public void WriteDiag()
        {
            for (int i = 0; i < Rows; i++)
            {
                var array = GetRow(i);
                for (int j = 0; j < array.Length; j++)
                {
                }
            }
        }

        /// <summary>
        /// Renders each row densely, with each value right-aligned to width two and followed by a
        /// space, one line per row.
        /// </summary>
        public string WriteMatrix()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < Rows; i++)
            {
                var array = GetRow(i);
                for (int j = 0; j < array.Length; j++)
                {
                    sb.Append(String.Format("{0,2} ", array[j]));
                }

                sb.AppendLine(); 
            }
            return sb.ToString();
        }

        /// <summary>
        /// Scans only the rows strictly below rowID in the given column; returns true when none of
        /// them is non-zero, which includes the case where rowID is the last row.
        /// </summary>
        private bool AllElementsZeroBelow(int columnID, int rowID)
        {
            for (int i = rowID+1; i < Rows; i++)
                if (!calculator.IsZero(GetItem(columnID, i)))
                    return false;
            return true;
        }
        /// <summary>
        /// Returns the first row index below rowID whose entry in the column is non-zero, or -1
        /// when there is none.
        /// </summary>
        private int FindNonZeroItemInColumnBelow(int columnID, int rowID)
        {
            for (int i = rowID + 1; i < Rows; i++)
                if (!calculator.IsZero(GetItem(columnID,i)))
                    return i;
            return -1;
        }

        /// <summary>
        /// Swaps the row list references, so no entries are copied.
        /// </summary>
        private void SwitchRows(int rowID1, int rowID2)
        {
            var row1 = rows[rowID1];
            var row2 = rows[rowID2];
            rows[rowID1] = row2;
            rows[rowID2] = row1;
        }


    }
}
