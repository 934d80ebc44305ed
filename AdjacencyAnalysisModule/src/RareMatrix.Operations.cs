using System.Collections.Generic;
using System.Linq;

namespace AdjacencyAnalysisModule
{
    public partial class RareMatrix<ValueType, ValueCalculator>
    {
        /// <summary>
        /// Adds value to the cell: a missing cell is inserted, an existing one gets the sum.
        /// </summary>
        public void AddItem(int columnID, int rowID, ValueType value)
        {
            ValueType old;
            OverwriteItem(columnID, rowID, SafeGetItem(columnID, rowID, out old) ? calculator.Add(old, value) : value);
        }

        /// <summary>
        /// Multiplies every stored item of the row with value.
        /// </summary>
        public void MultiplyRow(int rowID, ValueType value)
        {
            SortedList<int, ValueType> rowsorted = rows[rowID];
            if (rowsorted == null)
                return;
            foreach (int columnID in rowsorted.Keys.ToList())
            {
                rowsorted[columnID] = calculator.Multiple(rowsorted[columnID], value);
            }
        }

        /// <summary>
        /// Gauss elimination to row echelon form. Every row operation is done on the "also" matrix
        /// too, so it records how the rows were combined.
        /// </summary>
        /// <returns>The rank of the matrix, or -1 when the messenger cancelled the run.</returns>
        public int MakeUpperTriangularForm(RareMatrix<ValueType, ValueCalculator> also, AnalysisTaskMessenger messenger)
        {
            // r is the row of the next pivot; at the end it equals the number of nonzero rows.
            int r = 0;
            for (int c = 0; c < Columns && r < Rows; c++)
            {
                if (messenger != null)
                {
                    if (!messenger.Check((int)(c * 100.0 / Columns))) return -1;
                }

                ValueType pivot = GetItem(c, r);
                if (calculator.IsZero(pivot))
                {
                    // Nothing to eliminate in this column: the pivot row stays for the next one.
                    if (AllElementsZeroBelow(c, r))
                        continue;
                    int nonzero = FindNonZeroItemInColumnBelow(c, r);
                    SwitchRows(r, nonzero);
                    also.SwitchRows(r, nonzero);
                    pivot = GetItem(c, r);
                }

                for (int i = r + 1; i < Rows; i++)
                {
                    ValueType a = GetItem(c, i);
                    if (calculator.IsZero(a))
                        continue;
                    // sor_i += (-a/pivot) * sor_r
                    ValueType factor = calculator.Negate(calculator.Multiple(a, calculator.Reciprocal(pivot)));
                    AddMultipleOfRow(i, r, factor);
                    also.AddMultipleOfRow(i, r, factor);
                    // The eliminated item is zero by definition; rounding must not leave a residue.
                    rows[i].Remove(c);
                }
                r++;
            }
            return r;
        }

        /// <summary>
        /// row[targetRowID] += factor * row[sourceRowID]
        /// </summary>
        private void AddMultipleOfRow(int targetRowID, int sourceRowID, ValueType factor)
        {
            SortedList<int, ValueType> source = rows[sourceRowID];
            if (source == null)
                return;
            foreach (var vr in source.ToList())
            {
                AddItem(vr.Key, targetRowID, calculator.Multiple(factor, vr.Value));
            }
        }
    }
}
