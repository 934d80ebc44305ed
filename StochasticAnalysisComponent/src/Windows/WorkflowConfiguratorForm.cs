/*
 * Implements a dialog for editing a list of analysis workflow configurations and choosing one to
 * run. The form edits a deep-cloned working list (Configurations) and keeps the last committed
 * list in originalConfigurations. Saving commits the whole working list and clones it again;
 * cancelling or running hands the committed list back. The editor table is driven by two methods:
 * AssembleConfiguration reads the controls into a configuration, and SetConfigTable writes a
 * configuration back while hiding the rows that configuration does not use. Because writing to the
 * controls raises their change events, the updating flag suppresses those events during every
 * programmatic refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PDN.Analysis.SimpleWorkflowRunner;
using PetriNetBase;

namespace StochasticAnalysisComponent.Windows
{
    public partial class WorkflowConfiguratorForm : Form
    {
        /// <summary>
        /// Only used to cap the places-per-component spinner at the net's count of non-visual
        /// places.
        /// </summary>
        private readonly PetriNet net;
        /// <summary>
        /// The working copy edited by the dialog, and the list the caller reads after it closes.
        /// Cancel and Run both reset it to the last committed list, so unsaved additions, removals
        /// and edits are dropped.
        /// </summary>
        public List<AnalysisConfiguration> Configurations { get; private set; }
        /// <summary>
        /// The configuration chosen by Run, or null after Cancel. When Run uses unsaved editor
        /// contents, its SettingsName is null.
        /// </summary>
        public AnalysisConfiguration SelectedConfiguration { get; private set; }
        /// <summary>
        /// When false, the Run button always reads "Run", whatever the workflow termination.
        /// </summary>
        private readonly bool hasReward;

        /// <summary>
        /// The caller's list is never modified. Only deep clones of its entries are edited, and a
        /// commit replaces originalConfigurations with the form's own list.
        /// </summary>
        public WorkflowConfiguratorForm(PetriNet net, List<AnalysisConfiguration> configurations, bool hasReward)
        {
            InitializeComponent();
            this.net = net;
            originalConfigurations = configurations;
            this.hasReward = hasReward;
            // Sets the Run button text before any configuration is loaded. SetConfigTable later
            // recomputes it from the loaded configuration's termination.
            HasNext = hasReward;
            removeConfigButton.Enabled = false;
            // Must run before any row is hidden. It records which controls belong to each table
            // row, and HideTableRows and RestoreTableRows depend on that map.
            InitializeRowStructure();
            CloneConfigList();
            InitializeConfigTable();
            // Selects the first entry, or nothing for an empty list. With -1 the editor table is
            // hidden.
            SetConfigList(Configurations.Count > 0 ? 0 : -1);
            // Loads the selected entry directly. This fills the editor even if the SelectedIndex
            // assignment in SetConfigList raised no selection event.
            if (existingConfigsListBox.SelectedIndex > -1)
            {
                currentConfigTable.Visible = true;
                runButton.Enabled = true;
                removeConfigButton.Enabled = true;
                currentConfig = Configurations[existingConfigsListBox.SelectedIndex];
                SetConfigTable(currentConfig);
            }
            // For a freshly loaded entry the editor matches the stored configuration, so Save
            // normally starts disabled.
            SetSaveState();
        }

        /// <summary>
        /// Indexed by table row. Each slot lists the untagged controls that sit in that row of
        /// currentConfigTable.
        /// </summary>
        private List<Control>[] elementsInRows;

        /// <summary>
        /// Collapses each listed row to zero height and hides its controls. Controls with a Tag
        /// (the error labels) were never recorded, so their visibility is left to the validation
        /// handlers.
        /// </summary>
        private void HideTableRows(params Row[] rows)
        {
            foreach (Row row in rows)
            {
                // A row style alone does not hide docked controls; both the height and the control
                // visibility have to change.
                currentConfigTable.RowStyles[(int)row].Height = 0;
                currentConfigTable.RowStyles[(int)row].SizeType = SizeType.Absolute;
                foreach (Control c in elementsInRows[(int)row])
                {
                    c.Visible = false;
                }
            }
        }

        /// <summary>
        /// Reverses HideTableRows. Setting AutoSize lets the row take the height of its controls
        /// again, so no stored height is needed.
        /// </summary>
        private void RestoreTableRows(params Row[] rows)
        {
            foreach (Row row in rows)
            {
                // Making a row's controls visible also re-shows controls that SetConfigTable hides
                // on its own, such as the tolerance check box. That is why SetConfigTable restores
                // rows first and hides afterwards.
                currentConfigTable.RowStyles[(int)row].SizeType = SizeType.AutoSize;
                foreach (Control c in elementsInRows[(int)row])
                {
                    c.Visible = true;
                }
            }
        }

        /// <summary>
        /// Any visible error label blocks Save and Run: an invalid outer or inner tolerance, or a
        /// name already used by another entry.
        /// </summary>
        private bool HasError { get { return toleranceErrorLabel.Visible || innerTolarenceErrorLabel.Visible || configNameErrorLabel.Visible;} }

        private bool hasNext;

        /// <summary>
        /// Write-only. The value only counts when the form was created with hasReward; for example,
        /// HasNext = true with hasReward false still yields "Run".
        /// </summary>
        private bool HasNext
        {
            set
            {
                hasNext = hasReward && value;
                runButton.Text = hasNext ? "Next" : "Run";
            }
        }

        /// <summary>
        /// Set by Cancel and Run before they call Close, so the FormClosed handler does not run the
        /// cancel path a second time.
        /// </summary>
        private bool apiClose;
        /// <summary>
        /// Re-entrancy guard. While true, every change handler returns at once, so control values
        /// written by code are not read back as user edits.
        /// </summary>
        private bool updating;
        /// <summary>
        /// The stored entry in Configurations that the editor shows. It is null when nothing is
        /// selected. Comparing it with AssembleConfiguration() tells whether the editor holds
        /// unsaved changes.
        /// </summary>
        private AnalysisConfiguration currentConfig;
        /// <summary>
        /// The last committed list. Initially it is the caller's list; after each save it is the
        /// form's own list, which is then cloned again into Configurations.
        /// </summary>
        private List<AnalysisConfiguration> originalConfigurations;

        /// <summary>
        /// Each value is the row index of that group of controls in currentConfigTable, starting at
        /// 3. Rows 0 to 2 (termination, separator, state space) and rows 25 and 26 (name and
        /// buttons) are never hidden. Changing the table's row layout requires renumbering this
        /// enum.
        /// </summary>
        private enum Row
        {
            GeneratorOperationConfigurationRow = 3,
            GeneratorRow,
            StateSpaceSeparatorRow,
            ComponentsRow,
            KPlaceRow,
            ComponentSeparatorRow,
            AnalysisOperationConfigurationRow,
            AnalysisTypeRow,
            TimeIntervalRow,
            AnalysisTypeSeparatorRow,
            AlgorithmTypeRow,
            ShadowSpaceSizeRow,
            MinimizerDegreeRow,
            ToleranceRow,
            MaxIterationsRow,
            AlgorithmTypeSeparatorRow,
            InnerAlgorithmRow,
            InnerShadowSpaceSizeRow,
            InnerMinimizerDegreeRow,
            InnerToleranceRow,
            InnerMaxIterationsRow,
            InnerSeparatorRow,
        }

        private void InitializeRowStructure()
        {
            elementsInRows = new List<Control>[currentConfigTable.RowStyles.Count];
            for (int i = 0; i < elementsInRows.GetLength(0); i++)
            {
                elementsInRows[i] = new List<Control>(4);
            }
            // OfType<Control> turns the non-generic control collection into a sequence LINQ can
            // use. Only direct children of the table are examined, so the two algorithm combo
            // boxes inside panel2 follow the panel.
            foreach (Control control in currentConfigTable.Controls.OfType<Control>())
            {
                // The error labels carry a Tag in the layout code, which keeps them out of the row
                // map.
                if (control.Tag == null)
                {
                    int row = currentConfigTable.GetRow(control);
                    if (row >= 0 && row < elementsInRows.GetLength(0))
                    {
                        elementsInRows[row].Add(control);
                    }
                }
            }
        }

        /// <summary>
        /// index -1 clears the selection.
        /// </summary>
        private void SetConfigList(int index = -1)
        {
            // A plain List raises no change events, so a fresh copy is bound each time (Mono keeps
            // the old position for the same list, out of range once it shrank). updating keeps the
            // selection changes caused by rebinding out of existingConfigsListBox_SelectedIndexChanged.
            // The final SelectedIndex assignment runs with updating cleared, so the handler loads the
            // chosen entry.
            updating = true;
            existingConfigsListBox.DataSource = null;
            existingConfigsListBox.DataSource = Configurations.ToList();
            existingConfigsListBox.DisplayMember = "SettingsName";
            updating = false;
            existingConfigsListBox.SelectedIndex = index;
            if (existingConfigsListBox.SelectedIndex == -1)
            {
                currentConfigTable.Visible = false;
            }
        }

        /// <summary>
        /// Maps the text shown in each combo box to its enum value. The keys become the combo
        /// items. SetConfigTable finds the key by value with Single, so an enum value must appear
        /// at most once in a mapping; a stored value missing from the mapping makes Single throw.
        /// </summary>
        private readonly Dictionary<string, WorkflowTermination> workflowTerminationMapping = new Dictionary<string, WorkflowTermination>
        {
            {"State space exploration", WorkflowTermination.STATE_SPACE_EXPLORATION},
            {"Generator matrix composition", WorkflowTermination.MATRIX_GENERATION},
            {"Stochastic analysis", WorkflowTermination.MATRIX_ANALYSIS},
            {"Run whole workflow", WorkflowTermination.ALL},
        };

        private readonly Dictionary<string, StateSpaceType> stateSpaceTypeMapping = new Dictionary<string, StateSpaceType>
        {
            {"Explicit", StateSpaceType.EXPLICIT},
            {"Symbolic", StateSpaceType.SYMBOLIC},
        };

        private readonly Dictionary<string, PartitionType> componentTypeMapping = new Dictionary<string, PartitionType>
        {
            {"One coarse transition as a component", PartitionType.ONE_TRANSITION},
            {"K places as a component", PartitionType.K_PLACE},
        };

        private readonly Dictionary<string, GeneratorType> generatorTypeMapping = new Dictionary<string, GeneratorType>
        {
            {"Dense", GeneratorType.DENSE_GENERATOR},
            {"Sparse", GeneratorType.SPARSE_GENERATOR},
            {"Block Kronecker Decomposition", GeneratorType.BLOCK_KRONECKER},
        };

        private readonly Dictionary<string, AnalysisType> analysisTypeMapping = new Dictionary<string, AnalysisType>
        {
            {"Steady state", AnalysisType.STEADY_STATE},
            {"Transient", AnalysisType.TRANSIENT},
        };

        private readonly Dictionary<string, AlgorithmType> steadyAlgorithmTypeMapping = new Dictionary<string, AlgorithmType>
        {
            {"Bi-CGSTAB", AlgorithmType.BICGSTAB},
            {"Gauss-Seidel", AlgorithmType.GAUSS_SEIDEL},
            {"Jacobi", AlgorithmType.JACOBI},
            {"Power iteration", AlgorithmType.POWER},
            {"LU decomposition", AlgorithmType.LU_DECOMPOSITION},
            {"Group Gauss-Seidel", AlgorithmType.GSGSA},
            {"Group Jacobi", AlgorithmType.JGSA},
        };

        /// <summary>
        /// Lists the methods allowed inside a group algorithm or TR-BDF2. The group methods
        /// themselves are absent, so they cannot be nested.
        /// </summary>
        private readonly Dictionary<string, AlgorithmType> innerAlgorithmTypeMapping = new Dictionary<string, AlgorithmType>
        {
            {"Bi-CGSTAB", AlgorithmType.BICGSTAB},
            {"Gauss-Seidel", AlgorithmType.GAUSS_SEIDEL},
            {"Jacobi", AlgorithmType.JACOBI},
            {"Power iteration", AlgorithmType.POWER},
            {"LU decomposition", AlgorithmType.LU_DECOMPOSITION},
        };

        /// <summary>
        /// Used only when the analysis type is Transient. Its combo box shares panel2 with the
        /// steady-state combo box, and SetConfigTable shows just one of the two.
        /// </summary>
        private readonly Dictionary<string, AlgorithmType> transientAlgorithmTypeMapping = new Dictionary<string, AlgorithmType>
        {
            {"Uniformization", AlgorithmType.UNIFORMIZATION},
            {"TR-BDF2", AlgorithmType.TRBDF2},
        };

        private readonly Dictionary<string, OperationConfigurationType> operationConfigurationTypeMapping = new Dictionary<string, OperationConfigurationType>
        {
            {"Parallel", OperationConfigurationType.PARALLEL},
            {"Sequential", OperationConfigurationType.SEQUENTIAL},
        };

        /// <summary>
        /// Binding a data source selects the first item and raises SelectedIndexChanged. The
        /// updating flag keeps those events from rebuilding the table before any configuration is
        /// loaded.
        /// </summary>
        private void InitializeConfigTable()
        {
            updating = true;
            workflowTerminationComboBox.DataSource = workflowTerminationMapping.Keys.ToList();
            stateSpaceComboBox.DataSource = stateSpaceTypeMapping.Keys.ToList();
            generatorOperationConfigurationComboBox.DataSource = operationConfigurationTypeMapping.Keys.ToList();
            generatorMatrixComboBox.DataSource = generatorTypeMapping.Keys.ToList();
            componentsComboBox.DataSource = componentTypeMapping.Keys.ToList();
            // A K-place partition can hold at most as many places as the net has non-visual
            // places.
            kPlaceNumeric.Maximum = net.GetNonVisualPlaces().Count;
            analysisOperationConfigurationComboBox.DataSource = operationConfigurationTypeMapping.Keys.ToList();
            analysisTypeComboBox.DataSource = analysisTypeMapping.Keys.ToList();
            steadyStateTypeComboBox.DataSource = steadyAlgorithmTypeMapping.Keys.ToList();
            transientTypeComboBox.DataSource = transientAlgorithmTypeMapping.Keys.ToList();
            innerAlgorithmComboBox.DataSource = innerAlgorithmTypeMapping.Keys.ToList();
            updating = false;
        }

        /// <summary>
        /// Builds the entry added by the "+" button: a full symbolic, sparse, parallel steady-state
        /// Bi-CGSTAB run with tolerance 1e-10. All other optional fields stay unset.
        /// </summary>
        private AnalysisConfiguration GetDefaultConfiguration()
        {
            var config = new AnalysisConfiguration
            {
                WorkflowTermination = WorkflowTermination.ALL,
                StateSpaceType = StateSpaceType.SYMBOLIC,
                GeneratorOperationConfigurationType = OperationConfigurationType.PARALLEL,
                GeneratorType = GeneratorType.SPARSE_GENERATOR,
                PartitionType = PartitionType.ONE_TRANSITION,
                AnalysisOperationConfigurationType = OperationConfigurationType.PARALLEL,
                AnalysisType = AnalysisType.STEADY_STATE,
                AlgorithmType = AlgorithmType.BICGSTAB,
                Tolerance = 1e-10,
            };
            string settingsName = "New Configuration";
            // Appends the first free counter. For example, if "New Configuration" and "New
            // Configuration1" exist, i = 1 gives a taken name, and i = 2 yields "New
            // Configuration2".
            for (int i = 1; Configurations.Any(c => c.SettingsName == settingsName); i++)
            {
                settingsName = "New Configuration" + i;
            }
            config.SettingsName = settingsName;
            return config;
        }

        /// <summary>
        /// Re-renders the editor after a combo box change. It reads the controls into a
        /// configuration and writes it back, so row visibility follows the new choice. Values that
        /// the new choice no longer uses are dropped; for example, an unchecked tolerance text is
        /// reset to 1E-10.
        /// </summary>
        private void UpdateConfigTable()
        {
            if (updating)
            {
                return;
            }
            updating = true;
            SetConfigTable(AssembleConfiguration());
            updating = false;
        }

        /// <summary>
        /// Writes a configuration into the editor and chooses which rows are visible. Layout is
        /// suspended for the whole update, and every exit path, including the exception cases,
        /// resumes it.
        /// </summary>
        private void SetConfigTable(AnalysisConfiguration config)
        {
            currentConfigTable.SuspendLayout();

            configNameTextBox.Text = config.SettingsName;
            // Starts from a fully expanded table, so each configuration hides exactly the rows it
            // does not use, whatever the previous configuration showed.
            RestoreTableRows(
                Row.GeneratorOperationConfigurationRow,
                Row.GeneratorRow,
                Row.ComponentsRow,
                Row.KPlaceRow,
                Row.ComponentSeparatorRow,

                Row.AnalysisOperationConfigurationRow,
                Row.AnalysisTypeRow,
                Row.TimeIntervalRow,
                Row.AnalysisTypeSeparatorRow,
                Row.AlgorithmTypeRow,
                Row.ShadowSpaceSizeRow,
                Row.MinimizerDegreeRow,
                Row.ToleranceRow,
                Row.MaxIterationsRow,
                Row.AlgorithmTypeSeparatorRow,
                Row.InnerAlgorithmRow,
                Row.InnerShadowSpaceSizeRow,
                Row.InnerMinimizerDegreeRow,
                Row.InnerToleranceRow,
                Row.InnerMaxIterationsRow,
                Row.InnerSeparatorRow);

            workflowTerminationComboBox.SelectedItem = workflowTerminationMapping
                .Single(wt => wt.Value == config.WorkflowTermination).Key;
            stateSpaceComboBox.SelectedItem = stateSpaceTypeMapping.Single(sp => sp.Value == config.StateSpaceType).Key;
            // The component rows depend on the state space. Explicit exploration hides them.
            // Symbolic exploration shows them, and also shows the K-place row only for a K-place
            // partition.
            if (config.StateSpaceType == StateSpaceType.EXPLICIT)
            {
                HideTableRows(
                    Row.ComponentsRow,
                    Row.KPlaceRow,
                    Row.ComponentSeparatorRow);
            }
            else
            {
                RestoreTableRows(Row.ComponentsRow, Row.ComponentSeparatorRow);
                HideTableRows(Row.KPlaceRow);
                componentsComboBox.SelectedItem = componentTypeMapping.Single(c => c.Value == config.PartitionType).Key;
                if (config.PartitionType == PartitionType.K_PLACE)
                {
                    RestoreTableRows(Row.KPlaceRow);
                    // The value must lie between the spinner's Minimum and the Maximum set from
                    // the net, because NumericUpDown rejects values outside that range.
                    kPlaceNumeric.Value = config.KPartitionSize ?? 1;
                }
            }
            // Each termination stage cuts off everything after it. Stopping after state space
            // exploration hides every generator and analysis row and leaves no "Next" step.
            if (config.WorkflowTermination == WorkflowTermination.STATE_SPACE_EXPLORATION)
            {
                HasNext = false;
                HideTableRows(
                    Row.GeneratorOperationConfigurationRow,
                    Row.GeneratorRow,

                    Row.AnalysisOperationConfigurationRow,
                    Row.AnalysisTypeRow,
                    Row.TimeIntervalRow,
                    Row.AnalysisTypeSeparatorRow,
                    Row.AlgorithmTypeRow,
                    Row.ShadowSpaceSizeRow,
                    Row.MinimizerDegreeRow,
                    Row.ToleranceRow,
                    Row.MaxIterationsRow,
                    Row.AlgorithmTypeSeparatorRow,
                    Row.InnerAlgorithmRow,
                    Row.InnerShadowSpaceSizeRow,
                    Row.InnerMinimizerDegreeRow,
                    Row.InnerToleranceRow,
                    Row.InnerMaxIterationsRow,
                    Row.InnerSeparatorRow);
                currentConfigTable.ResumeLayout(true);
                return;
            }

            generatorOperationConfigurationComboBox.SelectedItem = operationConfigurationTypeMapping
                .Single(g => g.Value == config.GeneratorOperationConfigurationType).Key;
            generatorMatrixComboBox.SelectedItem = generatorTypeMapping.Single(g => g.Value == config.GeneratorType).Key;
            // Block Kronecker storage needs a partition even with explicit exploration, so the
            // component rows come back here. Other storage types keep them only for symbolic
            // exploration.
            if (config.GeneratorType == GeneratorType.BLOCK_KRONECKER)
            {
                RestoreTableRows(Row.ComponentsRow, Row.ComponentSeparatorRow);
                componentsComboBox.SelectedItem = componentTypeMapping.Single(c => c.Value == config.PartitionType).Key;
                if (config.PartitionType == PartitionType.K_PLACE)
                {
                    RestoreTableRows(Row.KPlaceRow);
                    kPlaceNumeric.Value = config.KPartitionSize ?? 1;
                }
            }
            else if (config.StateSpaceType != StateSpaceType.SYMBOLIC)
            {
                HideTableRows(
                    Row.ComponentsRow,
                    Row.KPlaceRow,
                    Row.ComponentSeparatorRow);
            }
            // Stopping after matrix generation keeps the generator rows and hides all analysis
            // rows.
            if (config.WorkflowTermination == WorkflowTermination.MATRIX_GENERATION)
            {
                HasNext = false;
                HideTableRows(
                    Row.AnalysisOperationConfigurationRow,
                    Row.AnalysisTypeRow,
                    Row.TimeIntervalRow,
                    Row.AnalysisTypeSeparatorRow,
                    Row.AlgorithmTypeRow,
                    Row.ShadowSpaceSizeRow,
                    Row.MinimizerDegreeRow,
                    Row.ToleranceRow,
                    Row.MaxIterationsRow,
                    Row.AlgorithmTypeSeparatorRow,
                    Row.InnerAlgorithmRow,
                    Row.InnerShadowSpaceSizeRow,
                    Row.InnerMinimizerDegreeRow,
                    Row.InnerToleranceRow,
                    Row.InnerMaxIterationsRow,
                    Row.InnerSeparatorRow);
                currentConfigTable.ResumeLayout(true);
                return;
            }

            analysisOperationConfigurationComboBox.SelectedItem = operationConfigurationTypeMapping
                .Single(a => a.Value == config.AnalysisOperationConfigurationType).Key;
            analysisTypeComboBox.SelectedItem = analysisTypeMapping.Single(a => a.Value == config.AnalysisType).Key;
            // The two algorithm combo boxes overlap in panel2; the analysis type decides which one
            // is visible. Steady-state analysis has no time interval.
            if (config.AnalysisType == AnalysisType.STEADY_STATE)
            {
                HideTableRows(new[]
                {
                    Row.TimeIntervalRow, 
                });
                steadyStateTypeComboBox.Visible = true;
                transientTypeComboBox.Visible = false;
                steadyStateTypeComboBox.SelectedItem = steadyAlgorithmTypeMapping.Single(sa => sa.Value == config.AlgorithmType).Key;
                switch (config.AlgorithmType)
                {
                    case AlgorithmType.BICGSTAB:
                    case AlgorithmType.GAUSS_SEIDEL:
                    case AlgorithmType.JACOBI:
                    case AlgorithmType.POWER:
                    case AlgorithmType.GSGSA:
                    case AlgorithmType.JGSA:
                    case AlgorithmType.NPVIAROT:
                    case AlgorithmType.NPVIAROT2:
                        toleranceCheckBox.Visible = true;
                        // The check box records whether a tolerance is stored. When none is
                        // stored, the text still shows 1E-10, so ticking the box later gives a
                        // valid value.
                        toleranceCheckBox.Checked = config.Tolerance.HasValue;
                        toleranceTextBox.Text = config.Tolerance.HasValue ? config.Tolerance.Value.ToString("G", CultureInfo.InvariantCulture) : "1E-10";
                        maxIterationsCheckBox.Checked = config.MaxIterations.HasValue;
                        maxIterationsNumeric.Value = (config.MaxIterations ?? 1000);
                        if (config.AlgorithmType == AlgorithmType.NPVIAROT || config.AlgorithmType == AlgorithmType.NPVIAROT2)
                        {
                            shadowSpaceSizeNumericUpDown.Value = config.ShadowSpaceSize ?? 1;
                            minimizerDegreeNumericUpDown.Value = config.MinimizerDegree ?? 1;
                        }
                        else
                        {
                            HideTableRows(new[]
                            {
                                Row.ShadowSpaceSizeRow,
                                Row.MinimizerDegreeRow,
                            });
                        }
                        // Only the group algorithms GSGSA and JGSA show the inner-algorithm block;
                        // every other iterative method hides it.
                        if (config.AlgorithmType == AlgorithmType.GSGSA || config.AlgorithmType == AlgorithmType.JGSA)
                        {
                            SetInnerAlgorithmConfigTable(config);
                        }
                        else
                        {
                            HideInnerAlgorithmConfigTable();
                        }
                        break;
                    // A direct solver uses no tolerance, iteration limit or inner solver, so all
                    // of those rows are hidden.
                    case AlgorithmType.LU_DECOMPOSITION:
                        HideTableRows(
                            Row.ToleranceRow,
                            Row.ShadowSpaceSizeRow,
                            Row.MinimizerDegreeRow,
                            Row.MaxIterationsRow,
                            Row.InnerAlgorithmRow,
                            Row.InnerShadowSpaceSizeRow,
                            Row.InnerMinimizerDegreeRow,
                            Row.InnerToleranceRow,
                            Row.InnerMaxIterationsRow,
                            Row.InnerSeparatorRow);
                        break;
                    // Layout is resumed before throwing so the table is not left suspended.
                    default:
                        currentConfigTable.ResumeLayout(true);
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            { // transient
                // For transient analysis the tolerance check box is hidden, because
                // AssembleConfiguration always reads a tolerance for transient algorithms. TR-BDF2
                // also shows the inner-algorithm block; uniformization does not.
                steadyStateTypeComboBox.Visible = false;
                transientTypeComboBox.Visible = true;
                transientTypeComboBox.SelectedItem = transientAlgorithmTypeMapping.Single(sa => sa.Value == config.AlgorithmType).Key;
                timeIntervalNumeric.Value = (decimal)(config.TransientTime ?? 10);
                toleranceCheckBox.Visible = false;
                toleranceTextBox.Text = config.Tolerance.HasValue ? config.Tolerance.Value.ToString("G", CultureInfo.InvariantCulture) : "1E-10";
                HideTableRows(
                    Row.ShadowSpaceSizeRow,
                    Row.MinimizerDegreeRow);
                switch (config.AlgorithmType)
                {
                    case AlgorithmType.TRBDF2:
                        SetInnerAlgorithmConfigTable(config);
                        break;
                    case AlgorithmType.UNIFORMIZATION:
                        HideInnerAlgorithmConfigTable();
                        break;
                    default:
                        currentConfigTable.ResumeLayout(true);
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Only a configuration that runs the whole workflow offers "Next", and only when the
            // form has a reward (see HasNext).
            HasNext = config.WorkflowTermination == WorkflowTermination.ALL;
            currentConfigTable.ResumeLayout(true);
        }

        private void HideInnerAlgorithmConfigTable()
        {
            HideTableRows(
                Row.InnerAlgorithmRow,
                Row.InnerToleranceRow,
                Row.InnerMaxIterationsRow,
                Row.InnerShadowSpaceSizeRow,
                Row.InnerMinimizerDegreeRow,
                Row.InnerSeparatorRow);
        }

        /// <summary>
        /// Fills the inner-algorithm block, assuming the inner rows were restored earlier. It hides
        /// the shadow-space and degree rows unless the inner method uses them, and hides tolerance
        /// and iterations for LU. The defaults shown for unset values are 1E-3 and 10.
        /// </summary>
        private void SetInnerAlgorithmConfigTable(AnalysisConfiguration config)
        {
            innerAlgorithmComboBox.SelectedItem = innerAlgorithmTypeMapping.Single(ia => ia.Value == config.InnerAlgorithmType).Key;
            if (config.InnerAlgorithmType == AlgorithmType.NPVIAROT || 
                config.InnerAlgorithmType == AlgorithmType.NPVIAROT2)
            {
                innerShadowSpaceSizeNumericUpDown.Value = config.InnerShadowSpaceSize ?? 1;
                innerMinimizerDegreeNumericUpDown.Value = config.InnerMinimizerDegree ?? 1;
            }
            else
            {
                HideTableRows(
                    Row.InnerShadowSpaceSizeRow,
                    Row.InnerMinimizerDegreeRow);
            }
            if (config.InnerAlgorithmType == AlgorithmType.LU_DECOMPOSITION)
            {
                HideTableRows(
                    Row.InnerToleranceRow,
                    Row.InnerMaxIterationsRow);
            }
            else
            {
                innerToleranceCheckBox.Checked = config.InnerTolerance.HasValue;
                innerToleranceTextBox.Text = config.InnerTolerance.HasValue ? 
                    config.InnerTolerance.Value.ToString("G", CultureInfo.InvariantCulture) : "1E-3";
                innerMaxIterationsCheckBox.Checked = config.InnerMaxIterations.HasValue;
                innerMaxIterationsNumeric.Value = config.InnerMaxIterations ?? 10;
            }
        }

        /// <summary>
        /// Reads the editor controls into a new configuration. Stages are read in workflow order,
        /// and reading stops at the chosen termination stage. Fields of hidden rows are left unset,
        /// which lets SetSaveState compare the result with the stored entry.
        /// </summary>
        private AnalysisConfiguration AssembleConfiguration()
        {
            var config = new AnalysisConfiguration
            {
                SettingsName = configNameTextBox.Text,
                WorkflowTermination = workflowTerminationMapping[(string)workflowTerminationComboBox.SelectedItem],
                StateSpaceType = stateSpaceTypeMapping[(string)stateSpaceComboBox.SelectedItem],
            };
            // With symbolic exploration the partition is read even when the workflow stops after
            // state space exploration.
            if (config.StateSpaceType == StateSpaceType.SYMBOLIC)
            {
                config.PartitionType = componentTypeMapping[(string)componentsComboBox.SelectedItem];
                if (config.PartitionType == PartitionType.K_PLACE)
                {
                    config.KPartitionSize = (int)kPlaceNumeric.Value;
                }
            }
            if (config.WorkflowTermination == WorkflowTermination.STATE_SPACE_EXPLORATION)
            {
                return config;
            }

            config.GeneratorOperationConfigurationType = operationConfigurationTypeMapping[
                (string)generatorOperationConfigurationComboBox.SelectedItem];
            config.GeneratorType = generatorTypeMapping[(string)generatorMatrixComboBox.SelectedItem];
            // The partition is read here only for explicit exploration, because symbolic
            // exploration already read it above.
            if (config.GeneratorType == GeneratorType.BLOCK_KRONECKER && config.StateSpaceType != StateSpaceType.SYMBOLIC)
            {
                config.PartitionType = componentTypeMapping[(string)componentsComboBox.SelectedItem];
                if (config.PartitionType == PartitionType.K_PLACE)
                {
                    config.KPartitionSize = (int)kPlaceNumeric.Value;
                }
            }
            if (config.WorkflowTermination == WorkflowTermination.MATRIX_GENERATION)
            {
                return config;
            }

            config.AnalysisOperationConfigurationType = operationConfigurationTypeMapping[
                (string)analysisOperationConfigurationComboBox.SelectedItem];
            config.AnalysisType = analysisTypeMapping[(string)analysisTypeComboBox.SelectedItem];
            // Only transient analysis stores a time, converted from the spinner's decimal to
            // double.
            if (config.AnalysisType == AnalysisType.TRANSIENT)
            {
                config.TransientTime = (double)timeIntervalNumeric.Value;
            }
            if (config.AnalysisType == AnalysisType.STEADY_STATE)
            {
                config.AlgorithmType = steadyAlgorithmTypeMapping[(string)steadyStateTypeComboBox.SelectedItem];
                switch (config.AlgorithmType)
                {
                    case AlgorithmType.BICGSTAB:
                    case AlgorithmType.GAUSS_SEIDEL:
                    case AlgorithmType.JACOBI:
                    case AlgorithmType.POWER:
                    case AlgorithmType.NPVIAROT:
                    case AlgorithmType.NPVIAROT2:
                    case AlgorithmType.GSGSA:
                    case AlgorithmType.JGSA:
                        // The text is parsed with the invariant culture, so "1E-10" gives 1e-10 in
                        // any locale. It is read only when the Set box is ticked; otherwise
                        // Tolerance stays null.
                        if (toleranceCheckBox.Checked)
                        {
                            config.Tolerance = double.Parse(toleranceTextBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture);
                        }
                        if (config.AlgorithmType == AlgorithmType.NPVIAROT || config.AlgorithmType == AlgorithmType.NPVIAROT2)
                        {
                            config.ShadowSpaceSize = (int)shadowSpaceSizeNumericUpDown.Value;
                            config.MinimizerDegree = (int)minimizerDegreeNumericUpDown.Value;
                        }
                        // Group algorithms store their inner settings and do not store the outer
                        // iteration limit. Other iterative methods store that limit only when its
                        // box is ticked.
                        if (config.AlgorithmType == AlgorithmType.GSGSA || config.AlgorithmType == AlgorithmType.JGSA)
                        {
                            AssembleInnerAlgorithmConfiguration(config);
                        }
                        else if (maxIterationsCheckBox.Checked)
                        {
                            config.MaxIterations = (long)maxIterationsNumeric.Value;
                        }
                        break;
                    case AlgorithmType.LU_DECOMPOSITION:
                        //nothing to do
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            { // transient
                config.AlgorithmType = transientAlgorithmTypeMapping[(string)transientTypeComboBox.SelectedItem];
                switch (config.AlgorithmType)
                {
                    case AlgorithmType.TRBDF2:
                        // Transient algorithms always store the tolerance, whatever the hidden
                        // check box holds.
                        config.Tolerance = double.Parse(toleranceTextBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture);
                        AssembleInnerAlgorithmConfiguration(config);
                        break;
                    case AlgorithmType.UNIFORMIZATION:
                        config.Tolerance = double.Parse(toleranceTextBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return config;
        }

        

        /// <summary>
        /// Fills the inner-solver fields from the inner rows. The inner method chooses which of
        /// them are read, and LU reads none.
        /// </summary>
        private void AssembleInnerAlgorithmConfiguration(AnalysisConfiguration config)
        {
            config.InnerAlgorithmType = innerAlgorithmTypeMapping[(string) innerAlgorithmComboBox.SelectedItem];
            switch (config.InnerAlgorithmType)
            {
                case AlgorithmType.NPVIAROT:
                case AlgorithmType.NPVIAROT2:
                    config.InnerShadowSpaceSize = (int)innerShadowSpaceSizeNumericUpDown.Value;
                    config.InnerMinimizerDegree = (int)innerMinimizerDegreeNumericUpDown.Value;
                    // The NPVIAROT variants also need the tolerance and iteration settings, so
                    // they continue into the Bi-CGSTAB case after storing their extra fields.
                    goto case AlgorithmType.BICGSTAB;
                case AlgorithmType.BICGSTAB:
                case AlgorithmType.GAUSS_SEIDEL:
                case AlgorithmType.JACOBI:
                case AlgorithmType.POWER:
                    if (innerToleranceCheckBox.Checked)
                    {
                        config.InnerTolerance = double.Parse(innerToleranceTextBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture);
                    }
                    if (innerMaxIterationsCheckBox.Checked)
                    {
                        config.InnerMaxIterations = (long)innerMaxIterationsNumeric.Value;
                    }
                    break;
                case AlgorithmType.LU_DECOMPOSITION:
                    //nothing to do
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rebuilds Configurations as a new list of cloned entries, so editing the working list
        /// leaves originalConfigurations and its entries unchanged.
        /// </summary>
        private void CloneConfigList()
        {
            Configurations = new List<AnalysisConfiguration>(originalConfigurations.Count);
            foreach (AnalysisConfiguration config in originalConfigurations)
            {
                Configurations.Add((AnalysisConfiguration)config.Clone());
            }
        }

        
        /// <summary>
        /// Save is enabled only when no error label is visible, an entry is selected, and the
        /// editor differs from that entry by Equals.
        /// </summary>
        private void SetSaveState()
        {
            saveButton.Enabled = !HasError && currentConfig != null && !currentConfig.Equals(AssembleConfiguration());
        }

        /// <summary>
        /// Any combo box change can change which rows apply, so the whole table is rebuilt before
        /// the save state is checked.
        /// </summary>
        private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            UpdateConfigTable();
            SetSaveState();
        }

        /// <summary>
        /// The Set boxes for tolerance and maximum iterations cannot both be cleared.
        /// </summary>
        private void toleranceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            // For example, with iterations unticked, unticking tolerance ticks iterations again.
            // Setting Checked raises the other box's handler, which finds one box ticked and only
            // refreshes the save state.
            if (!toleranceCheckBox.Checked && !maxIterationsCheckBox.Checked)
            {
                maxIterationsCheckBox.Checked = true;
            }
            SetSaveState();
        }

        private void maxIterationsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            if (!toleranceCheckBox.Checked && !maxIterationsCheckBox.Checked)
            {
                toleranceCheckBox.Checked = true;
            }
            SetSaveState();
        }

        private void innerToleranceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            if (!innerToleranceCheckBox.Checked && !innerMaxIterationsCheckBox.Checked)
            {
                innerMaxIterationsCheckBox.Checked = true;
            }
            SetSaveState();
        }

        private void innerMaxIterationsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            if (!innerToleranceCheckBox.Checked && !innerMaxIterationsCheckBox.Checked)
            {
                innerToleranceCheckBox.Checked = true;
            }
            SetSaveState();
        }

        /// <summary>
        /// A tolerance is valid when it parses with the invariant culture and lies strictly between
        /// 0 and 1. For example, "1E-10" is valid, while "0", "1" and "abc" are not. Parse failures
        /// and out-of-range values both end in the catch block.
        /// </summary>
        private void toleranceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                var tolerance = double.Parse(toleranceTextBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture);
                if (tolerance <= 0 || tolerance >= 1)
                {
                    throw new Exception();
                }
                toleranceErrorLabel.Visible = false;
            }
            catch
            {
                toleranceErrorLabel.Visible = true;
            }
            runButton.Enabled = !HasError;
            SetSaveState();
        }

        private void innerToleranceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                var tolerance = double.Parse(innerToleranceTextBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture);
                if (tolerance <= 0 || tolerance >= 1)
                {
                    throw new Exception();
                }
                innerTolarenceErrorLabel.Visible = false;
            }
            catch
            {
                innerTolarenceErrorLabel.Visible = true;
            }
            runButton.Enabled = !HasError;
            SetSaveState();
        }

        /// <summary>
        /// Flags a name that another entry already uses; the current entry's own name does not
        /// count.
        /// </summary>
        private void configNameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            // The position of the edited entry, skipped in the comparison below.
            int i = Configurations.IndexOf(currentConfig);
            for (int j = 0; j < Configurations.Count; j++)
            {
                if (j != i && configNameTextBox.Text == Configurations[j].SettingsName)
                {
                    configNameErrorLabel.Visible = true;
                    // With the error label visible, HasError is true, so both buttons are disabled
                    // without comparing configurations.
                    saveButton.Enabled = runButton.Enabled = !HasError;
                    return;
                }
            }
            configNameErrorLabel.Visible = false;
            runButton.Enabled = !HasError;
            SetSaveState();
        }

        /// <summary>
        /// Commits the working list, including additions and removals, without saving the edited
        /// entry. When Save is enabled, the user is asked first, because the reload through
        /// SetConfigList discards the editor's pending changes.
        /// </summary>
        private void saveListButton_Click(object sender, EventArgs e)
        {
            if (saveButton.Enabled)
            {
                var caption = "Unsaved configuration";
                var text = "Saving the configuration list will discard the unsaved changes of the currently edited configuration.\nWould you like to continue?";
                if (MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return;
                }
            }
            int index = existingConfigsListBox.SelectedIndex;
            originalConfigurations = Configurations;
            CloneConfigList();
            SetConfigList(index);
            SetSaveState();
        }

        /// <summary>
        /// Writes the editor into the selected entry and commits the whole working list.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            int i = existingConfigsListBox.SelectedIndex;
            AnalysisConfiguration newConfig = AssembleConfiguration();
            // The entry is replaced with a new object in place, which keeps its list position and
            // display order.
            Configurations.RemoveAt(i);
            Configurations.Insert(i, newConfig);
            // The committed list becomes the form's list, and Configurations is recloned from it
            // so later edits do not reach the committed entries.
            originalConfigurations = Configurations;
            CloneConfigList();
            // currentConfig must point into the new clone before the list is rebound. The
            // selection handler then finds it at index i and does not treat the reload as leaving
            // an edited entry.
            currentConfig = Configurations[i];
            SetConfigList(i);
            SetSaveState();
        }

        private void existingConfigsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            // The prompt appears only when leaving a different entry while the editor differs from
            // the stored configuration. Answering No reselects the old index under updating, so
            // the editor keeps the unsaved changes.
            if (currentConfig != null && existingConfigsListBox.SelectedIndex != Configurations.IndexOf(currentConfig) && !currentConfig.Equals(AssembleConfiguration()))
            {
                const string caption = "Unsaved configuration";
                const string text = "Are you sure you want to discard the changes of the current configuration?";
                var result = MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                {
                    updating = true;
                    existingConfigsListBox.SelectedIndex = Configurations.IndexOf(currentConfig);
                    updating = false;
                    return;
                }
            }
            // No selection: the editor is hidden and the buttons that need an entry are disabled.
            if (existingConfigsListBox.SelectedIndex == -1)
            {
                currentConfigTable.Visible = false;
                currentConfig = null;
                runButton.Enabled = false;
                removeConfigButton.Enabled = false;
                SetSaveState();
                return;
            }
            currentConfigTable.Visible = true;
            currentConfig = Configurations[existingConfigsListBox.SelectedIndex];
            // The entry is loaded under updating, so the control assignments in SetConfigTable do
            // not call back into UpdateConfigTable.
            updating = true;
            SetConfigTable(currentConfig);
            updating = false;
            SetSaveState();
            runButton.Enabled = !HasError;
            removeConfigButton.Enabled = true;
        }

        /// <summary>
        /// Adds a default entry to the working list only; it is committed on the next save.
        /// </summary>
        private void addConfigButton_Click(object sender, EventArgs e)
        {
            var config = GetDefaultConfiguration();
            Configurations.Add(config);
            int index = existingConfigsListBox.SelectedIndex;
            // With no entry selected, the new entry becomes the edited one and is selected.
            // Otherwise the current selection is kept.
            if (currentConfig == null)
            {
                currentConfig = config;
                index = Configurations.IndexOf(currentConfig);
            }
            SetConfigList(index);
            SetSaveState();
        }

        /// <summary>
        /// Removes the selected entry from the working list only; the removal is committed on the
        /// next save.
        /// </summary>
        private void removeConfigButton_Click(object sender, EventArgs e)
        {
            int index = existingConfigsListBox.SelectedIndex;
            // The entry after the removed one moves up to the same index; removing the last entry
            // selects the one before it. For example, with three entries, removing index 2 selects
            // 1, and removing the only entry gives -1 and hides the editor.
            int newIndex = index == Configurations.Count - 1 ? index - 1 : index;
            Configurations.RemoveAt(index);
            // currentConfig is updated before the list is rebound, so the selection handler does
            // not compare the editor against the removed entry and prompt.
            currentConfig = newIndex < 0 ? null : Configurations[newIndex];
            SetConfigList(newIndex);
            SetSaveState();
            removeConfigButton.Enabled = newIndex > -1;
        }

        /// <summary>
        /// Drops all uncommitted edits and closes with DialogResult.Cancel and no selected
        /// configuration.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Configurations = originalConfigurations;
            SelectedConfiguration = null;
            DialogResult = DialogResult.Cancel;
            apiClose = true;
            Close();
        }

        /// <summary>
        /// Runs the edited entry. If Save is disabled, the stored entry is used as is.
        /// </summary>
        private void runButton_Click(object sender, EventArgs e)
        {
            AnalysisConfiguration config = currentConfig;
            if (saveButton.Enabled)
            {
                const string caption = "Unsaved configuration";
                const string text = "Would you like to save the configuration before running it?";
                if (MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                    DialogResult.Yes)
                {
                    saveButton_Click(sender, e);
                    config = currentConfig;
                }
                else
                {
                    // Declining the save runs the editor contents without changing the list. The
                    // null name marks a configuration that is not part of the list.
                    config = AssembleConfiguration();
                    config.SettingsName = null;
                }
            }
            // Whatever was chosen, only committed changes reach the caller through Configurations.
            Configurations = originalConfigurations;
            SelectedConfiguration = config;
            apiClose = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closing the window any other way counts as Cancel. apiClose stops the Close call inside
        /// cancelButton_Click from repeating this path.
        /// </summary>
        private void WorkflowConfiguratorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (apiClose)
            {
                return;
            }
            cancelButton_Click(null, null);
        }

        /// <summary>
        /// Numeric values do not change which rows are visible, so only the save state is
        /// refreshed.
        /// </summary>
        private void Numeric_ValueChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            SetSaveState();
        }

    }
}
