/*
 * A dialog that runs a random-firing simulation over a whole Petri net hierarchy and reports how
 * often each transition fired and each place's average token count. The Run handler rebuilds the
 * shared maps ht, avgTokenDict and avgTokenInTimeDict, then calls FillTransitionHash and
 * FillPlaceDict to seed them. It then repeatedly fires a random enabled transition and folds the
 * new token counts into both averages. Afterwards it writes the maps into the two grids and, when
 * asked to, copies the token counts back from a snapshot clone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PetriNetBase;
using System.Collections;

namespace LargeScaleStatisticsComponent
{
    /// <summary>
    /// A dialog showing large scale statistics
    /// </summary>
    public class FormRunLargeScale : Form
    {
        /// <summary>
        /// Maps each transition to its boxed int firing count; it is recreated on every run, and
        /// FillTransitionHash needs it to be non-null.
        /// </summary>
        private Hashtable ht;
        /// <summary>
        /// Copied into the firings box on Load, so the setter only takes effect if called before
        /// the form loads; the box accepts 1 to 10,000,000.
        /// </summary>
        private int defaultLargeScaleIterationCount = 10000;

        /// <summary>
        /// Root petri net to run simulation on
        /// </summary>
        public PetriNet PetriNetToRun
        {
            get { return pn; }
            // Stores the root of whatever net is given, so the whole hierarchy is simulated even
            // when a subnet is passed.
            set { pn = value.GetRootNet(); }
        }

        /// <summary>
        /// Default number of iterations 
        /// </summary>
        public int DefaultLargeScaleIterationCount
        {
            set { defaultLargeScaleIterationCount = value; }
        }

        /// <summary>
        /// Step-weighted mean token count per non-reference place; each place counts as one sample
        /// per step.
        /// </summary>
        private Dictionary<Place, double> avgTokenDict;
        /// <summary>
        /// Mean token count weighted by elapsed logic time, per non-reference place.
        /// </summary>
        private Dictionary<Place, double> avgTokenInTimeDict;
        private PetriNet pn;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label lbProgressCaption;
        private System.Windows.Forms.ProgressBar pgProgress;
        private System.Windows.Forms.DataGridView dgTransitionResult;
        private System.Windows.Forms.GroupBox gbSettings;
        private System.Windows.Forms.CheckBox cbKeepEndingState;
        private System.Windows.Forms.RadioButton rdFromInitialState;
        private System.Windows.Forms.RadioButton rbFromCurrentState;
        private System.Windows.Forms.NumericUpDown nudNumberOfFirings;
        private System.Windows.Forms.Label lbNumberOfFiringsCaption;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.DataGridViewTextBoxColumn TransitionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FiringsColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PercentageColumn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private GroupBox gbTransitions;
        private FlowLayoutPanel flowLayoutPanel1;
        private GroupBox gbPlaces;
        private DataGridView dgPlaceResult;
        private DataGridViewTextBoxColumn PlaceColumn;
        private DataGridViewTextBoxColumn AvgTokenColumn;
        private DataGridViewTextBoxColumn AvgTokenInTime;
        private Label lbCounter;
        private Random random = new Random();
        /// <summary>
        /// Snapshot taken before a run; token counts are restored from it by node Id when the
        /// ending state is not kept.
        /// </summary>
        private PetriNet PetriNetOrig = new PetriNet();

        private CheckBox cbHierarchicalNames;

        /// <summary>
        /// Default constructor
        /// </summary>
        public FormRunLargeScale()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the transition hash with a zero firing count for each transition
        /// </summary>
        /// <param name="pn">Petri net to get transitions from</param>
        public void FillTransitionHash(PetriNet pn)
        {
            // A failure such as a duplicate transition key is shown in a message box, and the
            // transitions after it stay uncounted.
            try
            {
                List<PetriNetBase.Transition> listOfTransitions = pn.GetTransitions();
                foreach (PetriNetBase.Transition trans in listOfTransitions)
                {
                    ht.Add(trans, 0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Fills the place dictionaries with the current token counts
        /// </summary>
        /// <param name="pn">Petri net to get places from</param>
        public void FillPlaceDict(PetriNet pn)
        {
            foreach (PetriNetBase.Element el in pn.Elements)
            {
                // Reference places get no entry; their samples are redirected to their
                // ReferenceParent during the run.
                if ((el is Place) && !(el is ReferencePlace))
                {
                    // The current count is the first sample, so before the step loop each average
                    // equals the starting marking.
                    avgTokenDict.Add(el as Place, (el as Place).TokenCount);
                    avgTokenInTimeDict.Add(el as Place, (el as Place).TokenCount);
                }
            }
            foreach (PetriNet subnet in pn.Subnets)
            {
                // Recurses through the subnets so that places at every level of the hierarchy are
                // collected.
                FillPlaceDict(subnet);
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            btnRun.Enabled = false;
            bool KeepState = false;
            DateTime startTime = DateTime.Now;
            if (!cbKeepEndingState.Checked)
            {
                // KeepState here means the pre-run tokens will be restored afterwards; it is set
                // when the keep-ending-state box is cleared.
                KeepState = true;
                // The clone is taken before any reset, so a restore returns to the marking the
                // user had before the run, not the initial one.
                PetriNetOrig = (PetriNet)pn.Clone();
            }
            dgTransitionResult.Rows.Clear();
            dgPlaceResult.Rows.Clear();
            ht = new Hashtable();
            avgTokenDict = new Dictionary<Place, double>();
            avgTokenInTimeDict = new Dictionary<Place, double>();
            FillTransitionHash(pn);
            if (rdFromInitialState.Checked)
                pn.ResetNet();
            // Filled after the optional reset so the first sample reflects the marking the
            // simulation actually starts from.
            FillPlaceDict(pn);
            List<Place> allPlaces = new List<Place>(avgTokenDict.Keys);
            this.Cursor = Cursors.WaitCursor;
            pgProgress.Minimum = 0;
            // The bar advances once every 17 iterations, so its maximum is the firing count
            // divided by 17; for example, 10000 firings give 588.
            pgProgress.Maximum = (int)nudNumberOfFirings.Value/17;
            pgProgress.Step = 1;
            double prevLogicTime = pn.LogicTime;
            double beginningLogicTime = pn.LogicTime;

            // Refreshed after every firing, because a firing changes which transitions are
            // enabled.
            List<TransitionNode> enabledTransitions = pn.GetEnabledTransitions();

            int i = 0;

            // Main simulation
            for (i = 0; i < nudNumberOfFirings.Value; i++)
            {
                if (enabledTransitions.Count == 0)
                {
                    string title = "Deadlock";
                    string message = "Deadlock occured, finishing large scale run.";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(message, title, buttons);
                    // Leaves i at the number of completed steps, which later becomes the divisor
                    // for the percentages.
                    break;
                }

                // Run single step with some random enabled transition
                int randomIndex = random.Next(enabledTransitions.Count);
                PetriNet containingNet = enabledTransitions[randomIndex].ContainingNet;
                if (containingNet.FireTransition(enabledTransitions[randomIndex], false))
                {
                    // Only a firing reported as successful is counted.
                    ht[enabledTransitions[randomIndex]] = (int)ht[enabledTransitions[randomIndex]] + 1;
                }

                // Makes sure each place is sampled once per step, even when several edges or both
                // edge lists reach it.
                List<Place> processedPlaces = new List<Place>();
                foreach (Edge ed in enabledTransitions[randomIndex].InputEdges)
                {

                    Place plc = ed.Source as Place;
                    if (!processedPlaces.Contains(plc))
                    {
                        processedPlaces.Add(plc);
                        // We also want to count the reference places
                        if (plc is ReferencePlace)
                        {
                            plc = (plc as ReferencePlace).ReferenceParent as Place;
                            // Both the reference place and its parent are marked as processed, so
                            // the parent is not sampled again in the later loops.
                            processedPlaces.Add(plc);
                        }
                        // The stored mean covers i+1 samples, and the new one makes i+2; e.g. at
                        // i=0, with a mean of 2 and 4 tokens now, (2*1+4)/2 = 3.
                        avgTokenDict[plc] = (avgTokenDict[plc] * (i + 1) + plc.TokenCount) / (i + 2);
                        // Old mean weighted by the earlier span plus the current count over the
                        // latest interval; e.g. begin 0, prev 2, now 5, mean 1, count 3 gives
                        // (2+9)/5 = 2.2. It is skipped until logic time advances.
                        if ((pn.LogicTime - beginningLogicTime) > 0)
                            avgTokenInTimeDict[plc] = (avgTokenInTimeDict[plc] * (prevLogicTime - beginningLogicTime) + plc.TokenCount * (pn.LogicTime - prevLogicTime)) / (pn.LogicTime - beginningLogicTime);
                    }
                }
                foreach (Edge ed in enabledTransitions[randomIndex].OutputEdges)
                {

                    Place plc = ed.Target as Place;

                    if (!processedPlaces.Contains(plc))
                    {
                        processedPlaces.Add(plc);
                        // We also want to count the reference places
                        if (plc is ReferencePlace)
                        {
                            plc = (plc as ReferencePlace).ReferenceParent as Place;
                            processedPlaces.Add(plc);
                        }
                        avgTokenDict[plc] = (avgTokenDict[plc] * (i + 1) + plc.TokenCount) / (i + 2);
                        if ((pn.LogicTime - beginningLogicTime) > 0)
                            avgTokenInTimeDict[plc] = (avgTokenInTimeDict[plc] * (prevLogicTime - beginningLogicTime) + plc.TokenCount * (pn.LogicTime - prevLogicTime)) / (pn.LogicTime - beginningLogicTime);
                    }
                }

                // Places this firing did not touch keep their token count and are sampled too.
                foreach (Place plc in allPlaces)
                {
                    // Untouched places still take a sample each step, so every place keeps the
                    // same i+2 sample count.
                    if (!processedPlaces.Contains(plc))
                    {
                        avgTokenDict[plc] = (avgTokenDict[plc] * (i + 1) + plc.TokenCount) / (i + 2);
                        if ((pn.LogicTime - beginningLogicTime) > 0)
                            avgTokenInTimeDict[plc] = (avgTokenInTimeDict[plc] * (prevLogicTime - beginningLogicTime) + plc.TokenCount * (pn.LogicTime - prevLogicTime)) / (pn.LogicTime - beginningLogicTime);
                    }
                }

                // Updated only after every place is sampled, so the next step measures its own
                // interval.
                prevLogicTime = pn.LogicTime;

                enabledTransitions = pn.GetEnabledTransitions();
                if (i % 17 == 0)
                {
                    pgProgress.PerformStep();
                    lbCounter.Text = i.ToString();
                    // Keeps the dialog responsive; Run is disabled at the start so it cannot be
                    // started again while events are pumped.
                    Application.DoEvents();
                }
            }
            pgProgress.Value = 0;
            this.Cursor = Cursors.Default;
            foreach (PetriNetBase.Transition trans in ht.Keys)
            {
                object[] objectArray = new object[3];
                objectArray[0] = this.cbHierarchicalNames.Checked ? trans.HierarchicalName : trans.Name;
                objectArray[1] = ht[trans];
                // Guards against dividing by zero when a deadlock happens before the first step;
                // e.g. 250 firings out of 1000 steps show "25.00 %".
                if (i > 0)
                {
                    float percentage = ((int)ht[trans] / (float)i) * 100;
                    string formattedPercentage = String.Format("{0:f2}", percentage) + " %";
                    objectArray[2] = formattedPercentage;
                } 
                dgTransitionResult.Rows.Add(objectArray);
            }

            foreach (Place plc in avgTokenDict.Keys)
            {
                object[] objectArray = new object[3];
                objectArray[0] = this.cbHierarchicalNames.Checked ? plc.HierarchicalName : plc.Name;
                objectArray[1] = avgTokenDict[plc];
                // Without any logic time the time-weighted column shows "---" instead of a number.
                if (pn.LogicTime > 0)
                {
                    objectArray[2] = String.Format("{0:f2}", avgTokenInTimeDict[plc]);
                }
                else
                {
                    objectArray[2] = "---";
                }
                dgPlaceResult.Rows.Add(objectArray);
            }
            if (KeepState)
            {
                // Places are matched to the snapshot by Id; every non-reference place of the
                // hierarchy is restored, and reference places share their parent's tokens.
                foreach (Element el in allPlaces)
                {
                    if (el is Place)
                    {
                        Place netplc = (el as Place);
                        Node n = null;
                        // Looks up the matching place in the snapshot by Id; reference places
                        // share their parent's tokens, so they need no restore of their own.
                        PetriNetOrig.GetNodeById(netplc.Id, out n);
                        Place orgnetplc = n as Place;
                        netplc.TokenCount = orgnetplc.TokenCount;
                    }
                }
                // Logic time is reset as well as the tokens.
                pn.ResetLogicTime();
            }
            // The counter then shows the run's wall-clock duration, for example "1.234 s".
            lbCounter.Text = (DateTime.Now - startTime).TotalSeconds.ToString("0.000 s");
            btnRun.Enabled = true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void dgResult_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Selects the whole row whenever a row of the transition grid is entered.
            dgTransitionResult.Rows[e.RowIndex].Selected = true;
        }

        private void FormRunLargeScale_Load(object sender, EventArgs e)
        {
            // Applies the count set through DefaultLargeScaleIterationCount.
            nudNumberOfFirings.Value = defaultLargeScaleIterationCount;
            lbCounter.Text = "";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container before the base form disposes itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the settings group spans both table columns, the transition and place
        /// grids sit side by side, then come the progress row and OK. It also wires the Run, OK,
        /// RowEnter and Load handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbProgressCaption = new System.Windows.Forms.Label();
            this.pgProgress = new System.Windows.Forms.ProgressBar();
            this.dgTransitionResult = new System.Windows.Forms.DataGridView();
            this.TransitionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FiringsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PercentageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.cbKeepEndingState = new System.Windows.Forms.CheckBox();
            this.rdFromInitialState = new System.Windows.Forms.RadioButton();
            this.rbFromCurrentState = new System.Windows.Forms.RadioButton();
            this.nudNumberOfFirings = new System.Windows.Forms.NumericUpDown();
            this.lbNumberOfFiringsCaption = new System.Windows.Forms.Label();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gbTransitions = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lbCounter = new System.Windows.Forms.Label();
            this.gbPlaces = new System.Windows.Forms.GroupBox();
            this.dgPlaceResult = new System.Windows.Forms.DataGridView();
            this.PlaceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvgTokenColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvgTokenInTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cbHierarchicalNames = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgTransitionResult)).BeginInit();
            this.gbSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfFirings)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.gbTransitions.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.gbPlaces.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgPlaceResult)).BeginInit();
            this.SuspendLayout();
            // 
            // lbProgressCaption
            // 
            this.lbProgressCaption.AutoSize = true;
            this.lbProgressCaption.Location = new System.Drawing.Point(3, 0);
            this.lbProgressCaption.Name = "lbProgressCaption";
            this.lbProgressCaption.Size = new System.Drawing.Size(51, 13);
            this.lbProgressCaption.TabIndex = 9;
            this.lbProgressCaption.Text = "Progress:";
            // 
            // pgProgress
            // 
            this.pgProgress.Location = new System.Drawing.Point(60, 3);
            this.pgProgress.Name = "pgProgress";
            this.pgProgress.Size = new System.Drawing.Size(383, 23);
            this.pgProgress.TabIndex = 8;
            // 
            // dgTransitionResult
            // 
            this.dgTransitionResult.AllowUserToAddRows = false;
            this.dgTransitionResult.AllowUserToDeleteRows = false;
            this.dgTransitionResult.AllowUserToResizeRows = false;
            this.dgTransitionResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgTransitionResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TransitionColumn,
            this.FiringsColumn,
            this.PercentageColumn});
            this.dgTransitionResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgTransitionResult.Location = new System.Drawing.Point(3, 16);
            this.dgTransitionResult.MultiSelect = false;
            this.dgTransitionResult.Name = "dgTransitionResult";
            this.dgTransitionResult.ReadOnly = true;
            this.dgTransitionResult.RowHeadersVisible = false;
            this.dgTransitionResult.Size = new System.Drawing.Size(323, 136);
            this.dgTransitionResult.TabIndex = 0;
            this.dgTransitionResult.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgResult_RowEnter);
            // 
            // TransitionColumn
            // 
            this.TransitionColumn.HeaderText = "Transition";
            this.TransitionColumn.Name = "TransitionColumn";
            this.TransitionColumn.ReadOnly = true;
            this.TransitionColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.TransitionColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TransitionColumn.Width = 120;
            // 
            // FiringsColumn
            // 
            this.FiringsColumn.HeaderText = "Firings";
            this.FiringsColumn.Name = "FiringsColumn";
            this.FiringsColumn.ReadOnly = true;
            this.FiringsColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.FiringsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.FiringsColumn.Width = 65;
            // 
            // PercentageColumn
            // 
            this.PercentageColumn.HeaderText = "Percentage";
            this.PercentageColumn.Name = "PercentageColumn";
            this.PercentageColumn.ReadOnly = true;
            this.PercentageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.PercentageColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.PercentageColumn.Width = 65;
            // 
            // gbSettings
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.gbSettings, 2);
            this.gbSettings.Controls.Add(this.cbHierarchicalNames);
            this.gbSettings.Controls.Add(this.cbKeepEndingState);
            this.gbSettings.Controls.Add(this.rdFromInitialState);
            this.gbSettings.Controls.Add(this.rbFromCurrentState);
            this.gbSettings.Controls.Add(this.nudNumberOfFirings);
            this.gbSettings.Controls.Add(this.lbNumberOfFiringsCaption);
            this.gbSettings.Location = new System.Drawing.Point(3, 3);
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.Size = new System.Drawing.Size(655, 57);
            this.gbSettings.TabIndex = 6;
            this.gbSettings.TabStop = false;
            this.gbSettings.Text = "Settings";
            // 
            // cbKeepEndingState
            // 
            this.cbKeepEndingState.AutoSize = true;
            this.cbKeepEndingState.Location = new System.Drawing.Point(409, 9);
            this.cbKeepEndingState.Name = "cbKeepEndingState";
            this.cbKeepEndingState.Size = new System.Drawing.Size(112, 17);
            this.cbKeepEndingState.TabIndex = 4;
            this.cbKeepEndingState.Text = "Keep ending state";
            this.cbKeepEndingState.UseVisualStyleBackColor = true;
            // 
            // rdFromInitialState
            // 
            this.rdFromInitialState.AutoSize = true;
            this.rdFromInitialState.Location = new System.Drawing.Point(213, 33);
            this.rdFromInitialState.Name = "rdFromInitialState";
            this.rdFromInitialState.Size = new System.Drawing.Size(120, 17);
            this.rdFromInitialState.TabIndex = 3;
            this.rdFromInitialState.Text = "Run from initial state";
            this.rdFromInitialState.UseVisualStyleBackColor = true;
            // 
            // rbFromCurrentState
            // 
            this.rbFromCurrentState.AutoSize = true;
            this.rbFromCurrentState.Checked = true;
            this.rbFromCurrentState.Location = new System.Drawing.Point(213, 9);
            this.rbFromCurrentState.Name = "rbFromCurrentState";
            this.rbFromCurrentState.Size = new System.Drawing.Size(130, 17);
            this.rbFromCurrentState.TabIndex = 2;
            this.rbFromCurrentState.TabStop = true;
            this.rbFromCurrentState.Text = "Run from current state";
            this.rbFromCurrentState.UseVisualStyleBackColor = true;
            // 
            // nudNumberOfFirings
            // 
            this.nudNumberOfFirings.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudNumberOfFirings.Location = new System.Drawing.Point(101, 20);
            this.nudNumberOfFirings.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nudNumberOfFirings.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumberOfFirings.Name = "nudNumberOfFirings";
            this.nudNumberOfFirings.Size = new System.Drawing.Size(79, 20);
            this.nudNumberOfFirings.TabIndex = 0;
            this.nudNumberOfFirings.ThousandsSeparator = true;
            this.nudNumberOfFirings.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // lbNumberOfFiringsCaption
            // 
            this.lbNumberOfFiringsCaption.AutoSize = true;
            this.lbNumberOfFiringsCaption.Location = new System.Drawing.Point(6, 22);
            this.lbNumberOfFiringsCaption.Name = "lbNumberOfFiringsCaption";
            this.lbNumberOfFiringsCaption.Size = new System.Drawing.Size(89, 13);
            this.lbNumberOfFiringsCaption.TabIndex = 1;
            this.lbNumberOfFiringsCaption.Text = "Number of firings:";
            // 
            // btnRun
            // 
            this.btnRun.Location = new System.Drawing.Point(527, 3);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(127, 23);
            this.btnRun.TabIndex = 2;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(338, 263);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.gbTransitions, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.gbSettings, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.gbPlaces, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 63F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(670, 289);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // gbTransitions
            // 
            this.gbTransitions.Controls.Add(this.dgTransitionResult);
            this.gbTransitions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbTransitions.Location = new System.Drawing.Point(3, 66);
            this.gbTransitions.Name = "gbTransitions";
            this.gbTransitions.Size = new System.Drawing.Size(329, 155);
            this.gbTransitions.TabIndex = 0;
            this.gbTransitions.TabStop = false;
            this.gbTransitions.Text = "Transitions";
            // 
            // flowLayoutPanel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.lbProgressCaption);
            this.flowLayoutPanel1.Controls.Add(this.pgProgress);
            this.flowLayoutPanel1.Controls.Add(this.lbCounter);
            this.flowLayoutPanel1.Controls.Add(this.btnRun);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 227);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(664, 30);
            this.flowLayoutPanel1.TabIndex = 7;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // lbCounter
            // 
            this.lbCounter.Location = new System.Drawing.Point(449, 0);
            this.lbCounter.Name = "lbCounter";
            this.lbCounter.Size = new System.Drawing.Size(72, 26);
            this.lbCounter.TabIndex = 10;
            this.lbCounter.Text = "0000";
            this.lbCounter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbPlaces
            // 
            this.gbPlaces.Controls.Add(this.dgPlaceResult);
            this.gbPlaces.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbPlaces.Location = new System.Drawing.Point(338, 66);
            this.gbPlaces.Name = "gbPlaces";
            this.gbPlaces.Size = new System.Drawing.Size(329, 155);
            this.gbPlaces.TabIndex = 8;
            this.gbPlaces.TabStop = false;
            this.gbPlaces.Text = "Places";
            // 
            // dgPlaceResult
            // 
            this.dgPlaceResult.AllowUserToAddRows = false;
            this.dgPlaceResult.AllowUserToDeleteRows = false;
            this.dgPlaceResult.AllowUserToResizeRows = false;
            this.dgPlaceResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPlaceResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PlaceColumn,
            this.AvgTokenColumn,
            this.AvgTokenInTime});
            this.dgPlaceResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgPlaceResult.Location = new System.Drawing.Point(3, 16);
            this.dgPlaceResult.MultiSelect = false;
            this.dgPlaceResult.Name = "dgPlaceResult";
            this.dgPlaceResult.ReadOnly = true;
            this.dgPlaceResult.RowHeadersVisible = false;
            this.dgPlaceResult.Size = new System.Drawing.Size(323, 136);
            this.dgPlaceResult.TabIndex = 0;
            // 
            // PlaceColumn
            // 
            this.PlaceColumn.HeaderText = "Place";
            this.PlaceColumn.Name = "PlaceColumn";
            this.PlaceColumn.ReadOnly = true;
            // 
            // AvgTokenColumn
            // 
            this.AvgTokenColumn.HeaderText = "Avg token";
            this.AvgTokenColumn.Name = "AvgTokenColumn";
            this.AvgTokenColumn.ReadOnly = true;
            // 
            // AvgTokenInTime
            // 
            this.AvgTokenInTime.HeaderText = "Avg token in time";
            this.AvgTokenInTime.Name = "AvgTokenInTime";
            this.AvgTokenInTime.ReadOnly = true;
            // 
            // cbHierarchicalNames
            // 
            this.cbHierarchicalNames.AutoSize = true;
            this.cbHierarchicalNames.Location = new System.Drawing.Point(409, 34);
            this.cbHierarchicalNames.Name = "cbHierarchicalNames";
            this.cbHierarchicalNames.Size = new System.Drawing.Size(144, 17);
            this.cbHierarchicalNames.TabIndex = 5;
            this.cbHierarchicalNames.Text = "Show hierarchical names";
            this.cbHierarchicalNames.UseVisualStyleBackColor = true;
            // 
            // FormRunLargeScale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(670, 289);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRunLargeScale";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Large scale statistics";
            this.Load += new System.EventHandler(this.FormRunLargeScale_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgTransitionResult)).EndInit();
            this.gbSettings.ResumeLayout(false);
            this.gbSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfFirings)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.gbTransitions.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.gbPlaces.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgPlaceResult)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
