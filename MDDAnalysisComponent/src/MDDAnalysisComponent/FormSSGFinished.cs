/*
 * Shows the outcome of a state space generation as a two-column name/value list. The list starts
 * with the reachable state count, and callers add more rows through AddStatisticRow. The two
 * public constructors accept either diagram type and reduce it to an optional count for the
 * private constructor that builds the form. The groups object is kept untyped and used only when
 * it implements IGroups, which decides whether the save button is enabled and supplies the rows of
 * the CSV export.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Result window of a state space generation: the number of reachable states of the diagram,
    /// then the rows the caller adds. When the groups are given, "Save group data" writes the
    /// local state counts of every level as CSV.
    /// </summary>
    public class FormSSGFinished : Form
    {
        private object groups;
        private ListView lvStatistics;
        private Button btnSaveGroupData;

        /// <summary>
        /// A missing diagram, or one with no root, yields a null count, which is shown as "-" in
        /// the first row.
        /// </summary>
        public FormSSGFinished(object groups, MDD stateSpace)
            : this(groups, stateSpace == null || stateSpace.Root == null ? (long?)null : stateSpace.Root.SolutionCount)
        {
        }

        public FormSSGFinished(object groups, EDD stateSpace)
            : this(groups, stateSpace == null || stateSpace.Root == null ? (long?)null : stateSpace.Root.SolutionCount)
        {
        }

        private FormSSGFinished(object groups, long? stateCount)
        {
            this.groups = groups;

            lvStatistics = new ListView();
            lvStatistics.View = View.Details;
            lvStatistics.FullRowSelect = true;
            lvStatistics.Columns.Add("", 220);
            lvStatistics.Columns.Add("", 220);
            // Both column headers are empty and hidden, so the list reads as plain name/value
            // pairs.
            lvStatistics.HeaderStyle = ColumnHeaderStyle.None;
            lvStatistics.Location = new Point(12, 12);
            lvStatistics.Size = new Size(456, 200);
            lvStatistics.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            btnSaveGroupData = new Button();
            btnSaveGroupData.Text = "Save group data...";
            btnSaveGroupData.AutoSize = true;
            btnSaveGroupData.Location = new Point(12, 220);
            btnSaveGroupData.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnSaveGroupData.Enabled = groups is IGroups;
            btnSaveGroupData.Click += btnSaveGroupData_Click;
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(393, 220);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.Text = "State space generation finished";
            this.ClientSize = new Size(480, 255);
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            // Escape also closes the window through the OK button, since the window has nothing to
            // cancel.
            this.CancelButton = btnOK;
            this.Controls.AddRange(new Control[] { lvStatistics, btnSaveGroupData, btnOK });

            AddStatisticRow("Reachable states:", stateCount.HasValue ? stateCount.Value.ToString() : "-");
        }

        public void AddStatisticRow(string name, string value)
        {
            lvStatistics.Items.Add(new ListViewItem(new string[] { name, value }));
        }

        public bool SaveGroupDataButtonsEnabled
        {
            get { return btnSaveGroupData.Enabled; }
            // Enabling takes effect only when groups implements IGroups, so the cast in the click
            // handler succeeds whenever the button can be clicked.
            set { btnSaveGroupData.Enabled = value && groups is IGroups; }
        }

        private void btnSaveGroupData_Click(object sender, EventArgs e)
        {
            IGroups iGroups = (IGroups)groups;
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.DefaultExt = ".csv";
                sfd.Filter = "CSV (*.csv)|*.csv";
                if (sfd.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // StreamWriter replaces any existing file of that name.
                using (StreamWriter sw = new StreamWriter(sfd.FileName))
                {
                    // Fields are separated by semicolons. Each row holds the group index, its
                    // local state count and the number of its globally reachable local states, for
                    // example 3;12;5.
                    sw.WriteLine("Group;Local states;Globally reachable local states");
                    for (int i = 0; i < iGroups.GroupCount; i++)
                    {
                        IGroup group = iGroups.GetAbstractGroup(i);
                        // Groups returned as null are skipped, so their index is missing from the
                        // file while later rows keep their own index.
                        if (group == null)
                        {
                            continue;
                        }
                        sw.WriteLine("{0};{1};{2}", i, group.StatesCount, group.GloballyReachableStates.Count);
                    }
                }
            }
        }
    }
}
