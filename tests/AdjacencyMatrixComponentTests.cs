/*
 * Opens the adjacency-matrix window on sample.pnml, reads its grid back as text, and checks it
 * before and after the Transpose button is clicked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AdjacencyMatrixComponent;
using PetriNetBase;
using Xunit;

namespace Tests
{
    public class AdjacencyMatrixComponentTests
    {
        private static string[][] Cells(DataGridView grid)
        {
            // Convert.ToString turns a null cell value into an empty string, so blank cells
            // compare as "" instead of throwing.
            return grid.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).ToArray();
        }

        [Fact]
        public void FormAdjacencyMatrix_SampleNetAndTransposed()
        {
            PetriNet pn = TestHost.Net("nets", "sample.pnml");
            using (FormAdjacencyMatrix f = new FormAdjacencyMatrix())
            {
                f.PetriNetToAnalyze = pn;
                f.Show();
                DataGridView grid = TestHost.Field<DataGridView>(f, "dgAdjacencyMatrix");
                Assert.Equal(new[] { new[] { " ", "t1" }, new[] { "p1", "-1" }, new[] { "p2", "1" } }, Cells(grid));

                TestHost.Field<Button>(f, "btnTranspose").PerformClick();
                // After transposing, transitions label the rows and places the columns, and the
                // entries stay the same.
                Assert.Equal(new[] { new[] { " ", "p1", "p2" }, new[] { "t1", "-1", "1" } }, Cells(grid));
                f.Close();
            }
        }
    }
}
