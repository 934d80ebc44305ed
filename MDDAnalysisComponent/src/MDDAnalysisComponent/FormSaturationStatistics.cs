/*
 * Shows process-wide counters read from the static members of the three node classes, plus this
 * process's managed heap size, peak working set and processor time. The constructor builds the
 * controls and fills the list once. The Refresh button reruns the same fill, which clears the rows
 * first, so each refresh replaces the rows instead of appending to them.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Window with the counters the saturation runs of this process left behind: node
    /// constructions per diagram kind, node pool sizes and memory use. "Refresh" reads them again.
    /// </summary>
    public class FormSaturationStatistics : Form
    {
        private ListView lvStatistics;

        /// <summary>
        /// Opens a modeless window tied to the owner, so it stays above the owner without blocking
        /// it; each call creates a new window, so several can be open at once.
        /// </summary>
        public static void ShowNewForm(IWin32Window owner)
        {
            new FormSaturationStatistics().Show(owner);
        }

        public FormSaturationStatistics()
        {
            lvStatistics = new ListView();
            lvStatistics.View = View.Details;
            lvStatistics.FullRowSelect = true;
            lvStatistics.Columns.Add("Statistic", 220);
            lvStatistics.Columns.Add("Value", 140);
            lvStatistics.Location = new Point(12, 12);
            lvStatistics.Size = new Size(376, 190);
            lvStatistics.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            Button btnRefresh = new Button();
            btnRefresh.Text = "Refresh";
            btnRefresh.Location = new Point(232, 210);
            btnRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnRefresh.Click += (s, e) => FillStatistics();
            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Location = new Point(313, 210);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Click += (s, e) => Close();

            this.Text = "Saturation statistics";
            this.ClientSize = new Size(400, 245);
            this.StartPosition = FormStartPosition.CenterParent;
            this.CancelButton = btnClose;
            this.Controls.AddRange(new Control[] { lvStatistics, btnRefresh, btnClose });
            // Runs last because it writes into lvStatistics, which must already exist; the values
            // stay a snapshot from construction until Refresh is pressed.
            FillStatistics();
        }

        private void FillStatistics()
        {
            // A new Process object on each fill, so the working set and processor time are read
            // fresh on every refresh rather than taken from an earlier snapshot.
            Process process = Process.GetCurrentProcess();
            lvStatistics.Items.Clear();
            AddRow("MDD nodes constructed", MDDNode.CtorCount);
            AddRow("EDD nodes constructed", EDDNode.CtorCount);
            AddRow("MDD2K nodes constructed", MDD2KNode.CtorCount);
            AddRow("MDD node pool limit", MDDNode.StackMaxSize);
            AddRow("EDD node pool limit", EDDNode.StackMaxSize);
            // Passing false reads the heap size without forcing a collection. The integer division
            // truncates: 5,500,000 bytes / 1,048,576 gives 5.
            AddRow("Managed memory (MB)", GC.GetTotalMemory(false) / (1024 * 1024));
            AddRow("Peak working set (MB)", process.PeakWorkingSet64 / (1024 * 1024));
            AddRow("Total processor time", process.TotalProcessorTime);
        }

        private void AddRow(string name, object value)
        {
            lvStatistics.Items.Add(new ListViewItem(new string[] { name, value.ToString() }));
        }
    }
}
