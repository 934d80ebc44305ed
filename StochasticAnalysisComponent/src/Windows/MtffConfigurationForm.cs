/*
 * Lets the user edit the Petri net's list of fault configurations. Each configuration is a named
 * set of CTL fault-mode expressions. On Run, the form exposes the selected configuration's
 * expressions and a numerical solver choice to its caller. Alongside the collection it keeps
 * faultDefinitions, which maps each configuration name to row objects that hold the controls for
 * each fault, linked to the faults by Guid. Every edit changes both the model and that dictionary,
 * then calls RebindList and UpdateDetails to redraw the list and the detail pane. Closing the
 * window any other way than Run or Cancel goes through the cancel path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MDDAnalysisComponent;
using PDN.Analysis.SimpleWorkflowRunner;
using PetriNetBase;
using PetriNetBase.Mtff;

namespace StochasticAnalysisComponent.Windows
{
    public class MtffConfigurationForm : Form
    {
        /// <summary>
        /// Set just before Close() in the Run and Cancel handlers so the FormClosed handler knows
        /// the results were already set and does not rerun the cancel path.
        /// </summary>
        private bool apiClose;
        private readonly PetriNet net;
        /// <summary>
        /// The object returned by the net's property; adds, removals and renames below are made on
        /// it in place.
        /// </summary>
        private readonly MtffFaultConfigurationCollection collection;
        /// <summary>
        /// The configuration shown in the detail pane, or null when nothing is selected; the add,
        /// remove, edit and rename handlers dereference it without checks and rely on their buttons
        /// being disabled when it is null.
        /// </summary>
        private MtffFaultConfiguration current;
        /// <summary>
        /// Controls for one fault mode: a read-only expression box plus edit and remove buttons,
        /// each tagged with this row so the shared click handlers can find the row from the sender.
        /// </summary>
        private class FaultDefinitionRow
        {
            /// <summary>
            /// Static, so it is shared by every row ever created; each new control takes the next
            /// value, giving tab indexes that rise from 1000 in creation order.
            /// </summary>
            private static int tabCount = 1000;
            private readonly EventHandler ctlEditHandler;
            private readonly EventHandler removeHandler;

            /// <summary>
            /// The handlers are kept so CleanUp can detach exactly the delegates that were
            /// attached.
            /// </summary>
            public FaultDefinitionRow(Guid guid, EventHandler ctlEditHandler, EventHandler removeHandler, string ctlText = "")
            {
                this.ctlEditHandler = ctlEditHandler;
                this.removeHandler = removeHandler;
                Guid = guid;
                CtlTextBox = GetTextBox(ctlText);
                CtlEditButton = GetEditButton();
                RemoveButton = GetRemoveButton();
            }

            private Button GetRemoveButton()
            {
                var removeButton = new Button()
                {
                    Size = new System.Drawing.Size(23, 23),
                    TabIndex = tabCount++,
                    Text = "-",
                    UseVisualStyleBackColor = true,
                    
                    Tag = this
                };
                removeButton.Click += removeHandler;
                return removeButton;
            }

            private Button GetEditButton()
            {
                var editButton = new Button()
                {
                    Size = new System.Drawing.Size(25, 23),
                    TabIndex = tabCount++,
                    Text = "...",
                    UseVisualStyleBackColor = true,
                    
                    Tag = this
                };
                editButton.Click += ctlEditHandler;
                return editButton;
            }

            private TextBox GetTextBox(string text)
            {
                return new TextBox()
                {
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    ReadOnly = true,
                    TabIndex = tabCount++,
                    Text = text,
                    Tag = this
                };

            }

            /// <summary>
            /// Links this row to the MtffFault with the same Guid in the configuration's FaultModes
            /// list.
            /// </summary>
            public Guid Guid { get; private set; }
            public TextBox CtlTextBox { get; private set; }
            public Button CtlEditButton { get; private set; }
            public Button RemoveButton { get; private set; }

            /// <summary>
            /// Called before a row is discarded, so its buttons no longer reference the form's
            /// handlers.
            /// </summary>
            public void CleanUp()
            {
                CtlEditButton.Click -= ctlEditHandler;
                RemoveButton.Click -= removeHandler;
            }

            /// <summary>
            /// Rows compare by Guid, which is what List.Remove in CtlRemoveHandler relies on.
            /// </summary>
            protected bool Equals(FaultDefinitionRow other)
            {
                return Guid.Equals(other.Guid);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != this.GetType()) return false;
                return Equals((FaultDefinitionRow) obj);
            }

            public override int GetHashCode()
            {
                return Guid.GetHashCode();
            }
        }

        /// <summary>
        /// Keyed by ConfigurationName, so names must be unique (Dictionary.Add throws otherwise)
        /// and a rename must move the entry to the new key.
        /// </summary>
        private Dictionary<string, List<FaultDefinitionRow>> faultDefinitions;
        /// <summary>
        /// True while RebindList resets the list box, so the selection and text handlers ignore the
        /// events this raises.
        /// </summary>
        private bool binding;
        private bool generating;

        public MtffConfigurationForm(PetriNet net)
        {
            this.net = net;
            InitializeComponent();
            // Reserves space on the right of the fault table equal to the system vertical
            // scroll-bar width.
            var vscrollWidth = SystemInformation.VerticalScrollBarWidth;
            tlpFaultModes.Padding = new Padding(0, 0, vscrollWidth, 0);
            collection = net.MtffFailureConfigurationCollection;
            // Preselects the first configuration, or none when the collection is empty.
            current = collection.Count > 0 ? collection[0] : null;
            faultDefinitions = new Dictionary<string, List<FaultDefinitionRow>>();
        }

        public IList<string> FailureModes { get; private set; }
        public AlgorithmType AlgorithmType { get; private set; }

        /// <summary>
        /// Only reachable when current is non-null, because UpdateDetails disables Run otherwise.
        /// Each combo entry maps to a Gpu solver member; an unmatched selection falls back to the
        /// non-Gpu BiCgStab.
        /// </summary>
        private void runButton_Click(object sender, EventArgs e)
        {
            // May be empty; the form's own label says an empty list means only absorbing states
            // are used.
            FailureModes = current.FaultModes.Select(fm => fm.CtlExpression).ToList();
            switch ((string) algorithmComboBox.SelectedItem)
            {
                case "BiCGSTAB":
                    AlgorithmType = AlgorithmType.BiCgStabGpu;
                    break;
                case "Gauss-Seidel":
                    AlgorithmType = AlgorithmType.GaussSeidelGpu;
                    break;
                case "LU decomposition":
                    AlgorithmType = AlgorithmType.DirectLuGpu;
                    break;
                default:
                    AlgorithmType = AlgorithmType.BiCgStab;
                    break;
            }
            apiClose = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Resets both outputs so a caller that checks FailureModes sees null after a cancel.
        /// </summary>
        private void cancelButtom_Click(object sender, EventArgs e)
        {
            FailureModes = null;
            AlgorithmType = AlgorithmType.BiCgStab;
            DialogResult = DialogResult.Cancel;
            apiClose = true;
            Close();
        }

        /// <summary>
        /// Reached without apiClose when the window is closed from its title bar; routing through
        /// the cancel handler gives the caller the same outputs as pressing Cancel.
        /// </summary>
        private void MtffConfigurationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (apiClose)
            {
                return;
            }

            cancelButtom_Click(null, null);
        }

        /// <summary>
        /// Rows must exist before UpdateDetails runs, because it looks up faultDefinitions by the
        /// current configuration's name.
        /// </summary>
        private void MtffConfigurationForm_Load(object sender, EventArgs e)
        {
            algorithmComboBox.SelectedIndex = 0;
            CreateExistingConfigParts();
            RebindList();
            UpdateDetails();
        }

        /// <summary>
        /// The index is captured before the DataSource is cleared, because clearing changes the
        /// list box's selection.
        /// </summary>
        private void RebindList()
        {
            binding = true;
            var selectedIndex = current == null ? -1 : collection.IndexOf(current);
            // A fresh copy makes the list re-read the collection, so added, removed or renamed
            // entries show up; under Mono the same collection keeps its old, out-of-range position.
            lbConfigurations.DataSource = null;
            lbConfigurations.DataSource = collection.ToList();
            lbConfigurations.DisplayMember = "ConfigurationName";
            // Restores the earlier selection; -1 leaves nothing selected.
            lbConfigurations.SelectedIndex = selectedIndex;
            binding = false;
        }

        /// <summary>
        /// Rebuilds the table from scratch on every call. Controls.Clear only detaches the rows'
        /// controls; the same row objects are added again, so any text they hold survives.
        /// </summary>
        private void UpdateDetails()
        {
            generating = true;
            tlpFaultModes.SuspendLayout();
            tlpFaultModes.RowStyles.Clear();
            tlpFaultModes.RowCount = 0;
            tlpFaultModes.Controls.Clear();
            tlpFaultModes.ResumeLayout(true);

            // With no selection, every editing control is disabled and the table stays empty.
            if (current == null)
            {
                lblCurrentConfigName.Text = "Select a configuration";
                tbConfigName.Text = "";
                tbConfigName.Enabled = false;
                btnRename.Enabled = false;
                btnRun.Enabled = false;
                lblNameError.Visible = false;
                btnAddFaultMode.Enabled = false;
                generating = false;
                return;
            }

            lblCurrentConfigName.Text = current.ConfigurationName;
            // Setting the text raises TextChanged, and its CheckName call enables or disables
            // Rename and shows or hides the in-use label.
            tbConfigName.Text = current.ConfigurationName;
            tbConfigName.Enabled = true;
            btnRun.Enabled = true;
            btnAddFaultMode.Enabled = true;
            tlpFaultModes.SuspendLayout();
            // Throws if the dictionary lacks current's name, so every path that adds or renames a
            // configuration must update faultDefinitions first.
            var definitions = faultDefinitions[current.ConfigurationName];
            for (int i = 0; i < definitions.Count; i++)
            {
                tlpFaultModes.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                tlpFaultModes.Controls.Add(definitions[i].CtlTextBox, 0, i);
                tlpFaultModes.Controls.Add(definitions[i].CtlEditButton, 1, i);
                tlpFaultModes.Controls.Add(definitions[i].RemoveButton, 2, i);
            }

            // An empty label fills the extra last row. For example, with 2 definitions the faults
            // take rows 0 and 1 and the label takes row 2.
            tlpFaultModes.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlpFaultModes.Controls.Add(new Label() {Text = ""}, 0, definitions.Count);
            tlpFaultModes.ResumeLayout(true);
            generating = false;
        }

        /// <summary>
        /// Throws on two configurations with the same name, because Dictionary.Add rejects
        /// duplicate keys.
        /// </summary>
        private void CreateExistingConfigParts()
        {
            foreach (var mtffFaultConfiguration in collection)
            {
                faultDefinitions.Add(mtffFaultConfiguration.ConfigurationName, new List<FaultDefinitionRow>());
                var rows = faultDefinitions[mtffFaultConfiguration.ConfigurationName];
                rows.AddRange(
                    mtffFaultConfiguration.FaultModes.Select(
                        fault => new FaultDefinitionRow(fault.Guid, CtlEditHandler, CtlRemoveHandler, fault.CtlExpression)));
            }
        }

        private void btnAddConfig_Click(object sender, EventArgs e)
        {
            // Picks the lowest free numbered name: if FaultConfiguration1 and FaultConfiguration2
            // exist, the loop tests 1, then 2, and settles on FaultConfiguration3.
            var baseName = "FaultConfiguration1";
            var index = 2;
            while (collection.Any(c => c.ConfigurationName == baseName))
            {
                baseName = "FaultConfiguration" + (index++);
            }
            current = new MtffFaultConfiguration(baseName);
            collection.Add(current);
            faultDefinitions.Add(baseName, new List<FaultDefinitionRow>());
            RebindList();
            UpdateDetails();
        }

        private void btnRemoveConfig_Click(object sender, EventArgs e)
        {
            if (current == null)
            {
                return;
            }
            var currentIndex = collection.IndexOf(current);
            // Computed before RemoveAt changes Count. The next item slides into the same index,
            // except when the last item is removed. For example, removing index 2 of 3 selects
            // index 1, and removing the only item gives -1, which means no selection.
            var newIndex = currentIndex == (collection.Count - 1) ? currentIndex - 1 : currentIndex;
            collection.RemoveAt(currentIndex);
            // Detaches and drops the rows under current's name before current is reassigned, since
            // the key comes from it.
            foreach (var faultDefinitionRow in faultDefinitions[current.ConfigurationName])
            {
                faultDefinitionRow.CleanUp();
            }
            faultDefinitions.Remove(current.ConfigurationName);
            current = newIndex < 0 ? null : collection[newIndex];
            RebindList();
            UpdateDetails();
        }

        /// <summary>
        /// Adds a fault only when the expression dialog returns OK; the same Guid goes into the
        /// model fault and its new row, which keeps them paired.
        /// </summary>
        private void btnAddFaultMode_Click(object sender, EventArgs e)
        {
            var ctlForm = new FormCTLExpression() {PetriNet = net, StartPosition = FormStartPosition.CenterParent};
            var result = ctlForm.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }
            var definitions = faultDefinitions[current.ConfigurationName];
            var newFaultMode = new MtffFault {CtlExpression = ctlForm.Expression};
            current.FaultModes.Add(newFaultMode);
            definitions.Add(new FaultDefinitionRow(newFaultMode.Guid, CtlEditHandler, CtlRemoveHandler, ctlForm.Expression));
            UpdateDetails();
        }

        private void CtlRemoveHandler(object sender, EventArgs eventArgs)
        {
            var faultRow = (FaultDefinitionRow)((Button)sender).Tag;
            faultRow.CleanUp();
            faultDefinitions[current.ConfigurationName].Remove(faultRow);
            // Single throws unless exactly one fault in the model has the row's Guid.
            current.FaultModes.Remove(current.FaultModes.Single(r => r.Guid == faultRow.Guid));
            UpdateDetails();
        }

        /// <summary>
        /// Updates the shown text box and the model fault in place; no redraw is needed, since the
        /// same text box stays in the table.
        /// </summary>
        private void CtlEditHandler(object sender, EventArgs eventArgs)
        {
            var faultRow = (FaultDefinitionRow) ((Button) sender).Tag;
            var ctlForm = new FormCTLExpression()
            {
                PetriNet = net,
                Expression = faultRow.CtlTextBox.Text,
                StartPosition = FormStartPosition.CenterParent
            };
            var result = ctlForm.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }

            faultRow.CtlTextBox.Text = ctlForm.Expression;
            current.FaultModes.Single(r => r.Guid == faultRow.Guid).CtlExpression = ctlForm.Expression;
        }

        private void lbConfigurations_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips selection changes raised by RebindList, which would otherwise overwrite
            // current mid-rebind.
            if (binding)
            {
                return;
            }
            var newIndex = lbConfigurations.SelectedIndex;
            current = newIndex == -1 ? null : collection[newIndex];
            // The remove-configuration button is only ever enabled or disabled here.
            btnRemoveConfig.Enabled = current != null;
            UpdateDetails();
        }

        /// <summary>
        /// Returns true when no configuration other than current already has the name, so current
        /// keeping its own name passes; it also toggles Rename and the in-use label to match.
        /// </summary>
        private bool CheckName(string name)
        {
            var inUse = !collection.Any(
                fault => !fault.Equals(current) && fault.ConfigurationName == name);
            lblNameError.Visible = !inUse;
            btnRename.Enabled = inUse;
            return inUse;
        }

        private void tbConfigName_TextChanged(object sender, EventArgs e)
        {
            if (binding)
            {
                return;
            }
            CheckName(tbConfigName.Text);
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            if (!CheckName(tbConfigName.Text))
            {
                return;
            }
            var prevName = current.ConfigurationName;
            if (prevName == tbConfigName.Text)
            {
                return;
            }

            // The dictionary entry is moved to the new key before ConfigurationName changes,
            // because it is keyed by the old name. For example, renaming "A" to "B" moves A's rows
            // under "B" and then renames the model object.
            var rows = faultDefinitions[prevName];
            faultDefinitions.Remove(prevName);
            faultDefinitions.Add(tbConfigName.Text, rows);
            current.ConfigurationName = tbConfigName.Text;

            RebindList();
            UpdateDetails();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the dialog; the three template controls placed in row 0 of the fault table are
        /// removed by the first UpdateDetails call during Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButtom = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.algorithmComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.btnRemoveConfig = new System.Windows.Forms.Button();
            this.btnAddConfig = new System.Windows.Forms.Button();
            this.lbConfigurations = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tlpFaultModes = new System.Windows.Forms.TableLayoutPanel();
            this.templateCtl = new System.Windows.Forms.TextBox();
            this.templateEditFault = new System.Windows.Forms.Button();
            this.templateRemoveFault = new System.Windows.Forms.Button();
            this.btnAddFaultMode = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.btnRename = new System.Windows.Forms.Button();
            this.lblNameError = new System.Windows.Forms.Label();
            this.tbConfigName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lblCurrentConfigName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tlpFaultModes.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButtom
            // 
            this.cancelButtom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButtom.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButtom.Location = new System.Drawing.Point(497, 326);
            this.cancelButtom.Name = "cancelButtom";
            this.cancelButtom.Size = new System.Drawing.Size(75, 23);
            this.cancelButtom.TabIndex = 1;
            this.cancelButtom.Text = "Cancel";
            this.cancelButtom.UseVisualStyleBackColor = true;
            this.cancelButtom.Click += new System.EventHandler(this.cancelButtom_Click);
            // 
            // btnRun
            // 
            this.btnRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRun.Location = new System.Drawing.Point(416, 326);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(75, 23);
            this.btnRun.TabIndex = 2;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.runButton_Click);
            // 
            // algorithmComboBox
            // 
            this.algorithmComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.algorithmComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.algorithmComboBox.FormattingEnabled = true;
            this.algorithmComboBox.Items.AddRange(new object[] {
            "BiCGSTAB",
            "Gauss-Seidel",
            "LU decomposition"});
            this.algorithmComboBox.Location = new System.Drawing.Point(106, 328);
            this.algorithmComboBox.Name = "algorithmComboBox";
            this.algorithmComboBox.Size = new System.Drawing.Size(121, 21);
            this.algorithmComboBox.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 331);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Numerical solver:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(15, 321);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(560, 2);
            this.label2.TabIndex = 6;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(15, 13);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnRemoveConfig);
            this.splitContainer1.Panel1.Controls.Add(this.btnAddConfig);
            this.splitContainer1.Panel1.Controls.Add(this.lbConfigurations);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tlpFaultModes);
            this.splitContainer1.Panel2.Controls.Add(this.btnAddFaultMode);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Panel2.Controls.Add(this.btnRename);
            this.splitContainer1.Panel2.Controls.Add(this.lblNameError);
            this.splitContainer1.Panel2.Controls.Add(this.tbConfigName);
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.lblCurrentConfigName);
            this.splitContainer1.Size = new System.Drawing.Size(557, 305);
            this.splitContainer1.SplitterDistance = 185;
            this.splitContainer1.TabIndex = 7;
            // 
            // btnRemoveConfig
            // 
            this.btnRemoveConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveConfig.Location = new System.Drawing.Point(159, 50);
            this.btnRemoveConfig.Name = "btnRemoveConfig";
            this.btnRemoveConfig.Size = new System.Drawing.Size(23, 23);
            this.btnRemoveConfig.TabIndex = 3;
            this.btnRemoveConfig.Text = "-";
            this.btnRemoveConfig.UseVisualStyleBackColor = true;
            this.btnRemoveConfig.Click += new System.EventHandler(this.btnRemoveConfig_Click);
            // 
            // btnAddConfig
            // 
            this.btnAddConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddConfig.Location = new System.Drawing.Point(159, 21);
            this.btnAddConfig.Name = "btnAddConfig";
            this.btnAddConfig.Size = new System.Drawing.Size(23, 23);
            this.btnAddConfig.TabIndex = 2;
            this.btnAddConfig.Text = "+";
            this.btnAddConfig.UseVisualStyleBackColor = true;
            this.btnAddConfig.Click += new System.EventHandler(this.btnAddConfig_Click);
            // 
            // lbConfigurations
            // 
            this.lbConfigurations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbConfigurations.FormattingEnabled = true;
            this.lbConfigurations.Location = new System.Drawing.Point(7, 21);
            this.lbConfigurations.Name = "lbConfigurations";
            this.lbConfigurations.Size = new System.Drawing.Size(146, 264);
            this.lbConfigurations.TabIndex = 1;
            this.lbConfigurations.SelectedIndexChanged += new System.EventHandler(this.lbConfigurations_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(115, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Existing configurations:";
            // 
            // tlpFaultModes
            // 
            this.tlpFaultModes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpFaultModes.ColumnCount = 3;
            this.tlpFaultModes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpFaultModes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpFaultModes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpFaultModes.Controls.Add(this.templateCtl, 0, 0);
            this.tlpFaultModes.Controls.Add(this.templateEditFault, 1, 0);
            this.tlpFaultModes.Controls.Add(this.templateRemoveFault, 2, 0);
            this.tlpFaultModes.Location = new System.Drawing.Point(6, 101);
            this.tlpFaultModes.Name = "tlpFaultModes";
            this.tlpFaultModes.RowCount = 2;
            this.tlpFaultModes.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFaultModes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpFaultModes.Size = new System.Drawing.Size(359, 190);
            this.tlpFaultModes.TabIndex = 7;
            // 
            // templateCtl
            // 
            this.templateCtl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.templateCtl.Location = new System.Drawing.Point(3, 3);
            this.templateCtl.Name = "templateCtl";
            this.templateCtl.ReadOnly = true;
            this.templateCtl.Size = new System.Drawing.Size(266, 20);
            this.templateCtl.TabIndex = 0;
            // 
            // templateEditFault
            // 
            this.templateEditFault.Location = new System.Drawing.Point(275, 3);
            this.templateEditFault.Name = "templateEditFault";
            this.templateEditFault.Size = new System.Drawing.Size(25, 23);
            this.templateEditFault.TabIndex = 1;
            this.templateEditFault.Text = "...";
            this.templateEditFault.UseVisualStyleBackColor = true;
            // 
            // templateRemoveFault
            // 
            this.templateRemoveFault.Location = new System.Drawing.Point(306, 3);
            this.templateRemoveFault.Margin = new System.Windows.Forms.Padding(3, 3, 30, 3);
            this.templateRemoveFault.Name = "templateRemoveFault";
            this.templateRemoveFault.Size = new System.Drawing.Size(23, 23);
            this.templateRemoveFault.TabIndex = 2;
            this.templateRemoveFault.Text = "-";
            this.templateRemoveFault.UseVisualStyleBackColor = true;
            // 
            // btnAddFaultMode
            // 
            this.btnAddFaultMode.Location = new System.Drawing.Point(3, 71);
            this.btnAddFaultMode.Name = "btnAddFaultMode";
            this.btnAddFaultMode.Size = new System.Drawing.Size(107, 23);
            this.btnAddFaultMode.TabIndex = 6;
            this.btnAddFaultMode.Text = "Add fault mode";
            this.btnAddFaultMode.UseVisualStyleBackColor = true;
            this.btnAddFaultMode.Click += new System.EventHandler(this.btnAddFaultMode_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 55);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(267, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Fault modes (leave empty to use only absorbing states):";
            // 
            // btnRename
            // 
            this.btnRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRename.Location = new System.Drawing.Point(245, 21);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(75, 23);
            this.btnRename.TabIndex = 4;
            this.btnRename.Text = "Rename";
            this.btnRename.UseVisualStyleBackColor = true;
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // lblNameError
            // 
            this.lblNameError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNameError.AutoSize = true;
            this.lblNameError.ForeColor = System.Drawing.Color.Red;
            this.lblNameError.Location = new System.Drawing.Point(326, 26);
            this.lblNameError.Name = "lblNameError";
            this.lblNameError.Size = new System.Drawing.Size(39, 13);
            this.lblNameError.TabIndex = 3;
            this.lblNameError.Text = "In use!";
            this.lblNameError.Visible = false;
            // 
            // tbConfigName
            // 
            this.tbConfigName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbConfigName.Location = new System.Drawing.Point(110, 23);
            this.tbConfigName.Name = "tbConfigName";
            this.tbConfigName.Size = new System.Drawing.Size(129, 20);
            this.tbConfigName.TabIndex = 2;
            this.tbConfigName.TextChanged += new System.EventHandler(this.tbConfigName_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 26);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(101, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Configuration name:";
            // 
            // lblCurrentConfigName
            // 
            this.lblCurrentConfigName.AutoSize = true;
            this.lblCurrentConfigName.Location = new System.Drawing.Point(3, 4);
            this.lblCurrentConfigName.Name = "lblCurrentConfigName";
            this.lblCurrentConfigName.Size = new System.Drawing.Size(110, 13);
            this.lblCurrentConfigName.TabIndex = 0;
            this.lblCurrentConfigName.Text = "Select a configuration";
            // 
            // MtffConfigurationForm
            // 
            this.AcceptButton = this.btnRun;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButtom;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.algorithmComboBox);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.cancelButtom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "MtffConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mean Time to First Failure Calculation";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MtffConfigurationForm_FormClosed);
            this.Load += new System.EventHandler(this.MtffConfigurationForm_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tlpFaultModes.ResumeLayout(false);
            this.tlpFaultModes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cancelButtom;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.ComboBox algorithmComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnRemoveConfig;
        private System.Windows.Forms.Button btnAddConfig;
        private System.Windows.Forms.ListBox lbConfigurations;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TableLayoutPanel tlpFaultModes;
        private System.Windows.Forms.Button btnAddFaultMode;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnRename;
        private System.Windows.Forms.Label lblNameError;
        private System.Windows.Forms.TextBox tbConfigName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblCurrentConfigName;
        /// <summary>
        /// No handlers are attached to these template controls; they only fill the table in the
        /// designer layout until UpdateDetails clears it.
        /// </summary>
        private System.Windows.Forms.TextBox templateCtl;
        private System.Windows.Forms.Button templateEditFault;
        private System.Windows.Forms.Button templateRemoveFault;
    }
}
