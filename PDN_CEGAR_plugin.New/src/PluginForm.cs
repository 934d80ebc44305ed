using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;

using lpsolve_constr_types = lpsolve55.lpsolve.lpsolve_constr_types;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// The window of the CEGAR reachability analysis on the editor's current net: initial and
    /// target marking per place, exact target (reachability) or place predicates (coverability),
    /// optional conditions on transition firing counts. Run starts the search on a worker thread,
    /// Stop ends it; the log and the verdict with the firing sequence are shown below.
    /// </summary>
    public class PluginForm : Form, ICaller
    {
#if BFS
        private const string Strategy = "BFS";
#else
        private const string Strategy = "DFS";
#endif
        private static readonly string[] Relations = { "=", ">=", "<=" };
        private static readonly string[] ConditionRelations = { "", "=", ">=", "<=" };

        private PetriNetMatrix netMatrix;
        private Reachability reachability;

        private Label lblNet;
        private DataGridView dgPlaces;
        private DataGridView dgTransitions;
        private RadioButton rbReachability;
        private RadioButton rbCoverability;
        private Button btnRun;
        private Button btnStop;
        private RichTextBox txtLog;
        private TextBox txtResult;

        public PluginForm(PDNAppDescriptor appDescriptor)
        {
            InitializeComponent();
            PetriNet pn = appDescriptor.CurrentPetriNet;
            if (pn == null)
            {
                lblNet.Text = "Please open a net first!";
                btnRun.Enabled = false;
                return;
            }
            if (pn.GetNetType().HasColouredNode)
            {
                lblNet.Text = "This add-in only works with uncoloured Petri Nets.";
                btnRun.Enabled = false;
                return;
            }
            netMatrix = new PetriNetMatrix(pn);
            lblNet.Text = string.Format("Net: {0} ({1} places, {2} transitions)", pn.Name, netMatrix.PlaceCount, netMatrix.TransitionCount);
            for (int p = 0; p < netMatrix.PlaceCount; p++)
            {
                dgPlaces.Rows.Add(netMatrix.PlaceNames[p], netMatrix.InitialMarking[p].ToString(), netMatrix.InitialMarking[p].ToString(), "=");
            }
            for (int t = 0; t < netMatrix.TransitionCount; t++)
            {
                dgTransitions.Rows.Add(netMatrix.TransitionNames[t], "", "");
            }
        }

        private void InitializeComponent()
        {
            lblNet = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(4, 0, 0, 0) };

            dgPlaces = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            dgPlaces.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Place", ReadOnly = true });
            dgPlaces.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Initial" });
            dgPlaces.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Target" });
            DataGridViewComboBoxColumn placeRelation = new DataGridViewComboBoxColumn { HeaderText = "Relation", ReadOnly = true };
            placeRelation.Items.AddRange(Relations);
            dgPlaces.Columns.Add(placeRelation);
            GroupBox gbPlaces = new GroupBox { Text = "Places (coverability: an empty target leaves the place free)", Dock = DockStyle.Fill };
            gbPlaces.Controls.Add(dgPlaces);

            rbReachability = new RadioButton { Text = "Reachability", Checked = true, Location = new Point(10, 18), AutoSize = true };
            rbCoverability = new RadioButton { Text = "Coverability", Location = new Point(130, 18), AutoSize = true };
            rbCoverability.CheckedChanged += (s, e) => dgPlaces.Columns[3].ReadOnly = !rbCoverability.Checked;
            GroupBox gbProblem = new GroupBox { Text = "Problem", Dock = DockStyle.Top, Height = 46 };
            gbProblem.Controls.Add(rbReachability);
            gbProblem.Controls.Add(rbCoverability);

            dgTransitions = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            dgTransitions.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Transition", ReadOnly = true });
            DataGridViewComboBoxColumn conditionRelation = new DataGridViewComboBoxColumn { HeaderText = "Relation" };
            conditionRelation.Items.AddRange(ConditionRelations);
            dgTransitions.Columns.Add(conditionRelation);
            dgTransitions.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Firings" });
            GroupBox gbTransitions = new GroupBox { Text = "Transition conditions", Dock = DockStyle.Fill };
            gbTransitions.Controls.Add(dgTransitions);

            Panel right = new Panel { Dock = DockStyle.Right, Width = 300 };
            right.Controls.Add(gbTransitions);
            right.Controls.Add(gbProblem);

            Panel top = new Panel { Dock = DockStyle.Fill };
            top.Controls.Add(gbPlaces);
            top.Controls.Add(right);

            txtLog = new RichTextBox { ReadOnly = true, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9), Dock = DockStyle.Fill };
            GroupBox gbLog = new GroupBox { Text = "Log", Dock = DockStyle.Fill };
            gbLog.Controls.Add(txtLog);

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(top);
            split.Panel2.Controls.Add(gbLog);

            btnRun = new Button { Text = "Run", Location = new Point(8, 8), Size = new Size(80, 26) };
            btnRun.Click += btnRun_Click;
            btnStop = new Button { Text = "Stop", Location = new Point(96, 8), Size = new Size(80, 26), Enabled = false };
            btnStop.Click += btnStop_Click;
            Panel buttons = new Panel { Dock = DockStyle.Left, Width = 184 };
            buttons.Controls.Add(btnRun);
            buttons.Controls.Add(btnStop);
            txtResult = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill };
            Panel bottom = new Panel { Dock = DockStyle.Bottom, Height = 58, Padding = new Padding(0, 4, 4, 4) };
            bottom.Controls.Add(txtResult);
            bottom.Controls.Add(buttons);

            Controls.Add(split);
            Controls.Add(bottom);
            Controls.Add(lblNet);
            Text = "CEGAR-based Reachability (" + Strategy + " strategy)";
            ClientSize = new Size(760, 600);
            split.SplitterDistance = 330;
            FormClosing += (s, e) => { if (reachability != null) reachability.Stop(); };
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            ReachabilityParams reachParams;
            dgPlaces.EndEdit();
            dgTransitions.EndEdit();
            try
            {
                reachParams = ReadParams();
            }
            catch (FormatException ex)
            {
                MessageBox.Show(ex.Message, "CEGAR reachability", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            txtLog.Clear();
            txtResult.Text = "Running...";
            btnRun.Enabled = false;
            btnStop.Enabled = true;
            reachability = new Reachability(netMatrix, this, reachParams);
            Reachability run = reachability;
            Thread worker = new Thread(() =>
            {
                try
                {
                    run.IsReachable();
                }
                catch (Exception ex)
                {
                    WriteToConsole(ex.ToString() + Environment.NewLine);
                    OnUiThread(() => ShowFinished("Error: " + ex.Message));
                }
            });
            worker.IsBackground = true;
            worker.Start();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            if (reachability != null)
                reachability.Stop();
        }

        /// <summary>
        /// The problem from the grids. Empty target cells count as 0 for reachability and are left
        /// out for coverability; empty transition conditions are left out.
        /// </summary>
        private ReachabilityParams ReadParams()
        {
            Vector m0 = new Vector(netMatrix.PlaceCount);
            Vector target = new Vector(netMatrix.PlaceCount);
            var predicates = new List<Predicate>();
            for (int p = 0; p < netMatrix.PlaceCount; p++)
            {
                DataGridViewCellCollection cells = dgPlaces.Rows[p].Cells;
                m0[p] = ReadInt(cells[1].Value, "initial marking of " + netMatrix.PlaceNames[p], false);
                string text = Convert.ToString(cells[2].Value).Trim();
                if (rbReachability.Checked)
                {
                    target[p] = ReadInt(text, "target of " + netMatrix.PlaceNames[p], true);
                }
                else if (text.Length > 0)
                {
                    int[] arr = new int[netMatrix.PlaceCount];
                    arr[p] = 1;
                    predicates.Add(new Predicate(arr, ReadRelation(cells[3].Value), ReadInt(text, "target of " + netMatrix.PlaceNames[p], false), netMatrix.PlaceNames));
                }
            }
            var conditions = new List<PredicateConstraint>();
            for (int t = 0; t < netMatrix.TransitionCount; t++)
            {
                DataGridViewCellCollection cells = dgTransitions.Rows[t].Cells;
                if (Convert.ToString(cells[1].Value).Length == 0)
                    continue;
                int[] arr = new int[netMatrix.TransitionCount];
                arr[t] = 1;
                conditions.Add(new PredicateConstraint(arr, ReadRelation(cells[1].Value), ReadInt(cells[2].Value, "firings of " + netMatrix.TransitionNames[t], false), netMatrix.TransitionNames));
            }
            if (rbReachability.Checked)
                return new ReachabilityParams(m0, target, conditions, null);
            return new ReachabilityParams(m0, predicates, conditions, null);
        }

        private static int ReadInt(object value, string what, bool emptyIsZero)
        {
            string text = Convert.ToString(value).Trim();
            int n;
            if (text.Length == 0 && emptyIsZero)
                return 0;
            if (!int.TryParse(text, out n) || n < 0)
                throw new FormatException("The " + what + " must be a whole number of at least 0.");
            return n;
        }

        private static lpsolve_constr_types ReadRelation(object value)
        {
            switch (Convert.ToString(value))
            {
                case ">=":
                    return lpsolve_constr_types.GE;
                case "<=":
                    return lpsolve_constr_types.LE;
                default:
                    return lpsolve_constr_types.EQ;
            }
        }

        public void WriteToConsole(string text)
        {
            OnUiThread(() => txtLog.AppendText(text.Replace("\r\n", "\n")));
        }

        public void ReachabilityFinishedCallback(ReachabilityResult result)
        {
            string text;
            switch (result.Result)
            {
                case ReachabilityResult.ResultType.Reachable:
                    var names = new List<string>();
                    for (int i = 0; i < result.FiringSequence.Length; i++)
                    {
                        names.Add(netMatrix.TransitionNames[result.FiringSequence[i]]);
                    }
                    text = "REACHABLE. Firing sequence: " + (names.Count == 0 ? "(empty)" : string.Join(" ", names))
                        + Environment.NewLine + "Final marking: " + result.FinalMarking;
                    break;
                case ReachabilityResult.ResultType.NotReachable:
                    text = "NOT REACHABLE";
                    break;
                case ReachabilityResult.ResultType.FilteredSolutions:
                    text = "CANNOT BE DECIDED: some partial solutions were filtered by T-invariants";
                    break;
                case ReachabilityResult.ResultType.PossibleBadGuess:
                    text = "CANNOT BE DECIDED: bad guesses could occur";
                    break;
                default:
                    text = "Stopped";
                    break;
            }
            OnUiThread(() => ShowFinished(text));
        }

        private void ShowFinished(string text)
        {
            txtResult.Text = text;
            btnRun.Enabled = true;
            btnStop.Enabled = false;
        }

        private void OnUiThread(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // the window was closed meanwhile
            }
        }
    }
}
