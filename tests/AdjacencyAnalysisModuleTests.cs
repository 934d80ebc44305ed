using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AdjacencyAnalysisModule;
using PetriNetBase;
using Xunit;

namespace Tests
{
    public class AdjacencyAnalysisModuleTests
    {
        /// <summary>The analysis as the host's menu creates it (headless: the window is not shown).</summary>
        private static AdjacencyAnalysis Analysis(PetriNet pn)
        {
            AdjacencyAnalysis aa = new AdjacencyAnalysis();
            aa.Analyze(pn, null, false);
            return aa;
        }

        /// <summary>Runs one analysis function like its button does and returns the text of its InfoForm.</summary>
        private static string Run(Func<InfoForm, bool> function)
        {
            InfoForm info = new InfoForm();
            Assert.True(function(info));
            info.Show();
            string text = info.Controls.OfType<TextBox>().Single().Text;
            info.Close();
            return text;
        }

        [Fact]
        public void MartinezSilvaP_CycleGivesOneWeightedInvariantAndHighlightsIt()
        {
            PetriNet pn = TestHost.Net("testdata", "formal", "cycle.pnml");
            AdjacencyAnalysis aa = Analysis(pn);
            using (Form owner = new Form())
            {
                IntPtr handle = owner.Handle; // Invoke needs the handle
                string text = Run(info => aa.MartinezSilvaP(info, null, owner));
                Assert.Contains("(places=2, transitions=2)", text);
                Assert.EndsWith("{1 × p1, 1 × p2}" + Environment.NewLine, text);

                ListBox list = owner.OwnedForms.OfType<ShowInvariants>().Single().Controls.OfType<ListBox>().Single();
                list.SelectedIndex = 0;
                Assert.True(pn.Elements.OfType<Place>().All(p => p.Highlighted));
                Assert.False(pn.Elements.OfType<Transition>().Any(t => t.Highlighted));
            }
        }

        [Fact]
        public void MartinezSilvaT_CycleGivesBothTransitions()
        {
            AdjacencyAnalysis aa = Analysis(TestHost.Net("testdata", "formal", "cycle.pnml"));
            using (Form owner = new Form())
            {
                IntPtr handle = owner.Handle; // Invoke needs the handle
                string text = Run(info => aa.MartinezSilvaT(info, null, owner));
                // listed once, right after the blank line that follows the header
                Assert.EndsWith(Environment.NewLine + Environment.NewLine + "{t1, t2}" + Environment.NewLine, text);
                Assert.Equal(1, owner.OwnedForms.OfType<ShowInvariants>().Single().Controls.OfType<ListBox>().Single().Items.Count);
            }
        }

        [Fact]
        public void SaveMMLAdjacencyMatrix_CycleRowsPerTransition()
        {
            AdjacencyAnalysis aa = Analysis(TestHost.Net("testdata", "formal", "cycle.pnml"));
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(aa.SaveMMLAdjacencyMatrix(file));
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("mml", "http://www.w3.org/1998/Math/MathML");
                string[] rows = doc.SelectNodes("//mml:mtr", ns).Cast<XmlNode>()
                    .Select(tr => string.Join(",", tr.SelectNodes("mml:mtd/mml:mn", ns).Cast<XmlNode>().Select(n => n.InnerText))).ToArray();
                Assert.Equal(new[] { "-1,1", "1,-1" }, rows);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Builder rules: arcs between the same pair are summed, inhibitor arcs left out, and arcs of
        /// a reference place in a subnet count for its parent place.
        /// </summary>
        [Fact]
        public void AdjacencyMatrix_SumsArcsSkipsInhibitorsResolvesReferences()
        {
            AdjacencyAnalysis aa = Analysis(TestHost.Net("testdata", "adjacency", "rules.pnml"));
            AdjacencyMatrix<short, ShortCalculator> am = aa.AdjacencyMatrix;
            Assert.Equal(new[] { "p1", "p2" }, aa.PlaceIDdict.Values.Select(p => p.Name));
            Assert.Equal(new[] { "t1", "t2" }, aa.TransitionIDdict.Values.Select(t => t.Name));
            Assert.Equal(new short[] { -1, 0 }, am.GetRow(0));
            Assert.Equal(new short[] { -3, 0 }, am.GetRow(1));
        }

        /// <summary>
        /// Gauss elimination: the rank and the recorded row combinations (Cayir-Ucer basis), and a
        /// zero pivot with a fractional item below it that must be swapped up, not skipped.
        /// </summary>
        [Fact]
        public void MakeUpperTriangularForm_RankAndBasis()
        {
            AdjacencyAnalysis aa = Analysis(TestHost.Net("testdata", "formal", "cycle.pnml"));
            string text = Run(info => aa.CayirUcerTInvariantMethod(info, null));
            Assert.Contains("A mátrix rangja: 1", text);
            Assert.EndsWith("{t1, t2}" + Environment.NewLine, text);

            double[][] a = { new[] { 2.0, 1, 0 }, new[] { 2.0, 1, 1 }, new[] { 1.0, 0, 0 } };
            RareMatrix<double, DoubleCalculator> m = new RareMatrix<double, DoubleCalculator>(3, 3);
            RareMatrix<double, DoubleCalculator> id = new RareMatrix<double, DoubleCalculator>(3, 3);
            for (int r = 0; r < 3; r++)
            {
                id.AddItem(r, r, 1);
                for (int c = 0; c < 3; c++)
                    m.AddItem(c, r, a[r][c]);
            }
            Assert.Equal(3, m.MakeUpperTriangularForm(id, null));
            for (int r = 0; r < 3; r++)
            {
                Assert.NotEqual(0.0, m.GetItem(r, r));
                for (int c = 0; c < 3; c++)
                {
                    // each row of the result is the recorded combination of the original rows
                    double sum = Enumerable.Range(0, 3).Sum(k => id.GetItem(k, r) * a[k][c]);
                    Assert.Equal(m.GetItem(c, r), sum, 9);
                    if (c < r) Assert.Equal(0.0, m.GetItem(c, r));
                }
            }
        }
    }
}
