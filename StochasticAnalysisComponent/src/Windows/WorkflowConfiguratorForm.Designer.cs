namespace StochasticAnalysisComponent.Windows
{
    partial class WorkflowConfiguratorForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.currentConfigTable = new System.Windows.Forms.TableLayoutPanel();
            this.generatorOperationConfigurationLabel = new System.Windows.Forms.Label();
            this.generatorOperationConfigurationComboBox = new System.Windows.Forms.ComboBox();
            this.analysisOperationConfigurationLabel = new System.Windows.Forms.Label();
            this.analysisOperationConfigurationComboBox = new System.Windows.Forms.ComboBox();
            this.workflowTerminationLabel = new System.Windows.Forms.Label();
            this.workflowTerminationComboBox = new System.Windows.Forms.ComboBox();
            this.workflowTerminateSeparator = new System.Windows.Forms.Label();
            this.stateSpaceLabel = new System.Windows.Forms.Label();
            this.stateSpaceComboBox = new System.Windows.Forms.ComboBox();
            this.generatorMatrixLabel = new System.Windows.Forms.Label();
            this.generatorMatrixComboBox = new System.Windows.Forms.ComboBox();
            this.stateAndGeneratorSeparator = new System.Windows.Forms.Label();
            this.componentLabel = new System.Windows.Forms.Label();
            this.componentsComboBox = new System.Windows.Forms.ComboBox();
            this.kPlaceLabel = new System.Windows.Forms.Label();
            this.kPlaceNumeric = new System.Windows.Forms.NumericUpDown();
            this.componentSeparator = new System.Windows.Forms.Label();
            this.analysisTypeLabel = new System.Windows.Forms.Label();
            this.analysisTypeComboBox = new System.Windows.Forms.ComboBox();
            this.timeIntervalLabel = new System.Windows.Forms.Label();
            this.timeIntervalNumeric = new System.Windows.Forms.NumericUpDown();
            this.analysisSeparator = new System.Windows.Forms.Label();
            this.algorithmTypeLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.steadyStateTypeComboBox = new System.Windows.Forms.ComboBox();
            this.transientTypeComboBox = new System.Windows.Forms.ComboBox();
            this.toleranceLabel = new System.Windows.Forms.Label();
            this.toleranceErrorLabel = new System.Windows.Forms.Label();
            this.toleranceCheckBox = new System.Windows.Forms.CheckBox();
            this.toleranceTextBox = new System.Windows.Forms.TextBox();
            this.maxIterationsLabel = new System.Windows.Forms.Label();
            this.maxIterationsCheckBox = new System.Windows.Forms.CheckBox();
            this.maxIterationsNumeric = new System.Windows.Forms.NumericUpDown();
            this.algorithmSeparator = new System.Windows.Forms.Label();
            this.innerAlgorithmLabel = new System.Windows.Forms.Label();
            this.innerAlgorithmComboBox = new System.Windows.Forms.ComboBox();
            this.innerToleranceLabel = new System.Windows.Forms.Label();
            this.innerTolarenceErrorLabel = new System.Windows.Forms.Label();
            this.innerToleranceCheckBox = new System.Windows.Forms.CheckBox();
            this.innerToleranceTextBox = new System.Windows.Forms.TextBox();
            this.innerMaxIterationsLabel = new System.Windows.Forms.Label();
            this.innerMaxIterationsCheckBox = new System.Windows.Forms.CheckBox();
            this.innerMaxIterationsNumeric = new System.Windows.Forms.NumericUpDown();
            this.innerAlgorithmSeparator = new System.Windows.Forms.Label();
            this.configNameLabel = new System.Windows.Forms.Label();
            this.configNameTextBox = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.runButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.configNameErrorLabel = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.existingConfigsLabel = new System.Windows.Forms.Label();
            this.existingConfigsListBox = new System.Windows.Forms.ListBox();
            this.removeConfigButton = new System.Windows.Forms.Button();
            this.addConfigButton = new System.Windows.Forms.Button();
            this.shadowSpaceSizeLabel = new System.Windows.Forms.Label();
            this.minimizerDegreeLabel = new System.Windows.Forms.Label();
            this.innerShadowSpaceSizeLabel = new System.Windows.Forms.Label();
            this.innerMinimizerDegreeLabel = new System.Windows.Forms.Label();
            this.shadowSpaceSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.minimizerDegreeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.innerShadowSpaceSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.innerMinimizerDegreeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.currentConfigTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kPlaceNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeIntervalNumeric)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxIterationsNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.innerMaxIterationsNumeric)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shadowSpaceSizeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minimizerDegreeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.innerShadowSpaceSizeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.innerMinimizerDegreeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // currentConfigTable
            // 
            this.currentConfigTable.ColumnCount = 4;
            this.currentConfigTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.currentConfigTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.currentConfigTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.currentConfigTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.currentConfigTable.Controls.Add(this.innerMinimizerDegreeNumericUpDown, 3, 21);
            this.currentConfigTable.Controls.Add(this.innerShadowSpaceSizeNumericUpDown, 3, 20);
            this.currentConfigTable.Controls.Add(this.minimizerDegreeNumericUpDown, 3, 15);
            this.currentConfigTable.Controls.Add(this.shadowSpaceSizeNumericUpDown, 3, 14);
            this.currentConfigTable.Controls.Add(this.innerMinimizerDegreeLabel, 0, 21);
            this.currentConfigTable.Controls.Add(this.innerShadowSpaceSizeLabel, 0, 20);
            this.currentConfigTable.Controls.Add(this.minimizerDegreeLabel, 0, 15);
            this.currentConfigTable.Controls.Add(this.shadowSpaceSizeLabel, 0, 14);
            this.currentConfigTable.Controls.Add(this.generatorOperationConfigurationLabel, 0, 3);
            this.currentConfigTable.Controls.Add(this.generatorOperationConfigurationComboBox, 1, 3);
            this.currentConfigTable.Controls.Add(this.analysisOperationConfigurationLabel, 0, 9);
            this.currentConfigTable.Controls.Add(this.analysisOperationConfigurationComboBox, 1, 9);
            this.currentConfigTable.Controls.Add(this.workflowTerminationLabel, 0, 0);
            this.currentConfigTable.Controls.Add(this.workflowTerminationComboBox, 1, 0);
            this.currentConfigTable.Controls.Add(this.workflowTerminateSeparator, 0, 1);
            this.currentConfigTable.Controls.Add(this.stateSpaceLabel, 0, 2);
            this.currentConfigTable.Controls.Add(this.stateSpaceComboBox, 1, 2);
            this.currentConfigTable.Controls.Add(this.generatorMatrixLabel, 0, 4);
            this.currentConfigTable.Controls.Add(this.generatorMatrixComboBox, 1, 4);
            this.currentConfigTable.Controls.Add(this.stateAndGeneratorSeparator, 0, 5);
            this.currentConfigTable.Controls.Add(this.componentLabel, 0, 6);
            this.currentConfigTable.Controls.Add(this.componentsComboBox, 1, 6);
            this.currentConfigTable.Controls.Add(this.kPlaceLabel, 0, 7);
            this.currentConfigTable.Controls.Add(this.kPlaceNumeric, 3, 7);
            this.currentConfigTable.Controls.Add(this.componentSeparator, 0, 8);
            this.currentConfigTable.Controls.Add(this.analysisTypeLabel, 0, 10);
            this.currentConfigTable.Controls.Add(this.analysisTypeComboBox, 1, 10);
            this.currentConfigTable.Controls.Add(this.timeIntervalLabel, 0, 11);
            this.currentConfigTable.Controls.Add(this.timeIntervalNumeric, 3, 11);
            this.currentConfigTable.Controls.Add(this.analysisSeparator, 0, 12);
            this.currentConfigTable.Controls.Add(this.algorithmTypeLabel, 0, 13);
            this.currentConfigTable.Controls.Add(this.panel2, 1, 13);
            this.currentConfigTable.Controls.Add(this.toleranceLabel, 0, 16);
            this.currentConfigTable.Controls.Add(this.toleranceErrorLabel, 1, 16);
            this.currentConfigTable.Controls.Add(this.toleranceCheckBox, 2, 16);
            this.currentConfigTable.Controls.Add(this.toleranceTextBox, 3, 16);
            this.currentConfigTable.Controls.Add(this.maxIterationsLabel, 0, 17);
            this.currentConfigTable.Controls.Add(this.maxIterationsCheckBox, 2, 17);
            this.currentConfigTable.Controls.Add(this.maxIterationsNumeric, 3, 17);
            this.currentConfigTable.Controls.Add(this.algorithmSeparator, 0, 18);
            this.currentConfigTable.Controls.Add(this.innerAlgorithmLabel, 0, 19);
            this.currentConfigTable.Controls.Add(this.innerAlgorithmComboBox, 1, 19);
            this.currentConfigTable.Controls.Add(this.innerToleranceLabel, 0, 22);
            this.currentConfigTable.Controls.Add(this.innerTolarenceErrorLabel, 1, 22);
            this.currentConfigTable.Controls.Add(this.innerToleranceCheckBox, 2, 22);
            this.currentConfigTable.Controls.Add(this.innerToleranceTextBox, 3, 22);
            this.currentConfigTable.Controls.Add(this.innerMaxIterationsLabel, 0, 23);
            this.currentConfigTable.Controls.Add(this.innerMaxIterationsCheckBox, 2, 23);
            this.currentConfigTable.Controls.Add(this.innerMaxIterationsNumeric, 3, 23);
            this.currentConfigTable.Controls.Add(this.innerAlgorithmSeparator, 0, 24);
            this.currentConfigTable.Controls.Add(this.configNameLabel, 0, 25);
            this.currentConfigTable.Controls.Add(this.configNameTextBox, 2, 25);
            this.currentConfigTable.Controls.Add(this.panel1, 0, 26);
            this.currentConfigTable.Controls.Add(this.configNameErrorLabel, 1, 25);
            this.currentConfigTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.currentConfigTable.Location = new System.Drawing.Point(0, 0);
            this.currentConfigTable.Margin = new System.Windows.Forms.Padding(0);
            this.currentConfigTable.Name = "currentConfigTable";
            this.currentConfigTable.Padding = new System.Windows.Forms.Padding(5);
            this.currentConfigTable.RowCount = 27;
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.currentConfigTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.currentConfigTable.Size = new System.Drawing.Size(455, 561);
            this.currentConfigTable.TabIndex = 0;
            // 
            // generatorOperationConfigurationLabel
            // 
            this.generatorOperationConfigurationLabel.AutoSize = true;
            this.generatorOperationConfigurationLabel.Location = new System.Drawing.Point(10, 72);
            this.generatorOperationConfigurationLabel.Margin = new System.Windows.Forms.Padding(5);
            this.generatorOperationConfigurationLabel.Name = "generatorOperationConfigurationLabel";
            this.generatorOperationConfigurationLabel.Size = new System.Drawing.Size(168, 13);
            this.generatorOperationConfigurationLabel.TabIndex = 51;
            this.generatorOperationConfigurationLabel.Text = "Generator operation configuration:";
            // 
            // generatorOperationConfigurationComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.generatorOperationConfigurationComboBox, 3);
            this.generatorOperationConfigurationComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.generatorOperationConfigurationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.generatorOperationConfigurationComboBox.FormattingEnabled = true;
            this.generatorOperationConfigurationComboBox.Location = new System.Drawing.Point(186, 70);
            this.generatorOperationConfigurationComboBox.Name = "generatorOperationConfigurationComboBox";
            this.generatorOperationConfigurationComboBox.Size = new System.Drawing.Size(261, 21);
            this.generatorOperationConfigurationComboBox.TabIndex = 50;
            this.generatorOperationConfigurationComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // analysisOperationConfigurationLabel
            // 
            this.analysisOperationConfigurationLabel.AutoSize = true;
            this.analysisOperationConfigurationLabel.Location = new System.Drawing.Point(10, 195);
            this.analysisOperationConfigurationLabel.Margin = new System.Windows.Forms.Padding(5);
            this.analysisOperationConfigurationLabel.Name = "analysisOperationConfigurationLabel";
            this.analysisOperationConfigurationLabel.Size = new System.Drawing.Size(159, 13);
            this.analysisOperationConfigurationLabel.TabIndex = 49;
            this.analysisOperationConfigurationLabel.Text = "Analysis operation configuration:";
            // 
            // analysisOperationConfigurationComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.analysisOperationConfigurationComboBox, 3);
            this.analysisOperationConfigurationComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analysisOperationConfigurationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.analysisOperationConfigurationComboBox.FormattingEnabled = true;
            this.analysisOperationConfigurationComboBox.Location = new System.Drawing.Point(186, 193);
            this.analysisOperationConfigurationComboBox.Name = "analysisOperationConfigurationComboBox";
            this.analysisOperationConfigurationComboBox.Size = new System.Drawing.Size(261, 21);
            this.analysisOperationConfigurationComboBox.TabIndex = 48;
            this.analysisOperationConfigurationComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // workflowTerminationLabel
            // 
            this.workflowTerminationLabel.AutoSize = true;
            this.workflowTerminationLabel.Location = new System.Drawing.Point(10, 10);
            this.workflowTerminationLabel.Margin = new System.Windows.Forms.Padding(5);
            this.workflowTerminationLabel.Name = "workflowTerminationLabel";
            this.workflowTerminationLabel.Size = new System.Drawing.Size(126, 13);
            this.workflowTerminationLabel.TabIndex = 43;
            this.workflowTerminationLabel.Text = "Terminate workflow after:";
            // 
            // workflowTerminationComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.workflowTerminationComboBox, 3);
            this.workflowTerminationComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workflowTerminationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.workflowTerminationComboBox.FormattingEnabled = true;
            this.workflowTerminationComboBox.Location = new System.Drawing.Point(186, 8);
            this.workflowTerminationComboBox.Name = "workflowTerminationComboBox";
            this.workflowTerminationComboBox.Size = new System.Drawing.Size(261, 21);
            this.workflowTerminationComboBox.TabIndex = 44;
            this.workflowTerminationComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // workflowTerminateSeparator
            // 
            this.workflowTerminateSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.currentConfigTable.SetColumnSpan(this.workflowTerminateSeparator, 4);
            this.workflowTerminateSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workflowTerminateSeparator.Location = new System.Drawing.Point(8, 32);
            this.workflowTerminateSeparator.Margin = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.workflowTerminateSeparator.Name = "workflowTerminateSeparator";
            this.workflowTerminateSeparator.Size = new System.Drawing.Size(439, 3);
            this.workflowTerminateSeparator.TabIndex = 45;
            // 
            // stateSpaceLabel
            // 
            this.stateSpaceLabel.AutoSize = true;
            this.stateSpaceLabel.Location = new System.Drawing.Point(10, 45);
            this.stateSpaceLabel.Margin = new System.Windows.Forms.Padding(5);
            this.stateSpaceLabel.Name = "stateSpaceLabel";
            this.stateSpaceLabel.Size = new System.Drawing.Size(121, 13);
            this.stateSpaceLabel.TabIndex = 0;
            this.stateSpaceLabel.Text = "State space exploration:";
            // 
            // stateSpaceComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.stateSpaceComboBox, 3);
            this.stateSpaceComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stateSpaceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stateSpaceComboBox.FormattingEnabled = true;
            this.stateSpaceComboBox.Location = new System.Drawing.Point(186, 43);
            this.stateSpaceComboBox.Name = "stateSpaceComboBox";
            this.stateSpaceComboBox.Size = new System.Drawing.Size(261, 21);
            this.stateSpaceComboBox.TabIndex = 2;
            this.stateSpaceComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // generatorMatrixLabel
            // 
            this.generatorMatrixLabel.AutoSize = true;
            this.generatorMatrixLabel.Location = new System.Drawing.Point(10, 99);
            this.generatorMatrixLabel.Margin = new System.Windows.Forms.Padding(5);
            this.generatorMatrixLabel.Name = "generatorMatrixLabel";
            this.generatorMatrixLabel.Size = new System.Drawing.Size(125, 13);
            this.generatorMatrixLabel.TabIndex = 3;
            this.generatorMatrixLabel.Text = "Generator matrix storage:";
            // 
            // generatorMatrixComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.generatorMatrixComboBox, 3);
            this.generatorMatrixComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.generatorMatrixComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.generatorMatrixComboBox.FormattingEnabled = true;
            this.generatorMatrixComboBox.Location = new System.Drawing.Point(186, 97);
            this.generatorMatrixComboBox.Name = "generatorMatrixComboBox";
            this.generatorMatrixComboBox.Size = new System.Drawing.Size(261, 21);
            this.generatorMatrixComboBox.TabIndex = 4;
            this.generatorMatrixComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // stateAndGeneratorSeparator
            // 
            this.stateAndGeneratorSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.currentConfigTable.SetColumnSpan(this.stateAndGeneratorSeparator, 4);
            this.stateAndGeneratorSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stateAndGeneratorSeparator.Location = new System.Drawing.Point(8, 121);
            this.stateAndGeneratorSeparator.Margin = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.stateAndGeneratorSeparator.Name = "stateAndGeneratorSeparator";
            this.stateAndGeneratorSeparator.Size = new System.Drawing.Size(439, 3);
            this.stateAndGeneratorSeparator.TabIndex = 13;
            // 
            // componentLabel
            // 
            this.componentLabel.AutoSize = true;
            this.componentLabel.Location = new System.Drawing.Point(10, 134);
            this.componentLabel.Margin = new System.Windows.Forms.Padding(5);
            this.componentLabel.Name = "componentLabel";
            this.componentLabel.Size = new System.Drawing.Size(112, 13);
            this.componentLabel.TabIndex = 5;
            this.componentLabel.Text = "Components of model:";
            // 
            // componentsComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.componentsComboBox, 3);
            this.componentsComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.componentsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.componentsComboBox.FormattingEnabled = true;
            this.componentsComboBox.Location = new System.Drawing.Point(186, 132);
            this.componentsComboBox.Name = "componentsComboBox";
            this.componentsComboBox.Size = new System.Drawing.Size(261, 21);
            this.componentsComboBox.TabIndex = 6;
            this.componentsComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // kPlaceLabel
            // 
            this.kPlaceLabel.AutoSize = true;
            this.kPlaceLabel.Location = new System.Drawing.Point(10, 161);
            this.kPlaceLabel.Margin = new System.Windows.Forms.Padding(5);
            this.kPlaceLabel.Name = "kPlaceLabel";
            this.kPlaceLabel.Size = new System.Drawing.Size(116, 13);
            this.kPlaceLabel.TabIndex = 11;
            this.kPlaceLabel.Text = "Places per component:";
            // 
            // kPlaceNumeric
            // 
            this.kPlaceNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.kPlaceNumeric.Location = new System.Drawing.Point(332, 159);
            this.kPlaceNumeric.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.kPlaceNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.kPlaceNumeric.Name = "kPlaceNumeric";
            this.kPlaceNumeric.Size = new System.Drawing.Size(115, 20);
            this.kPlaceNumeric.TabIndex = 12;
            this.kPlaceNumeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.kPlaceNumeric.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // componentSeparator
            // 
            this.componentSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.currentConfigTable.SetColumnSpan(this.componentSeparator, 4);
            this.componentSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.componentSeparator.Location = new System.Drawing.Point(8, 182);
            this.componentSeparator.Margin = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.componentSeparator.Name = "componentSeparator";
            this.componentSeparator.Size = new System.Drawing.Size(439, 3);
            this.componentSeparator.TabIndex = 14;
            // 
            // analysisTypeLabel
            // 
            this.analysisTypeLabel.AutoSize = true;
            this.analysisTypeLabel.Location = new System.Drawing.Point(10, 222);
            this.analysisTypeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.analysisTypeLabel.Name = "analysisTypeLabel";
            this.analysisTypeLabel.Size = new System.Drawing.Size(71, 13);
            this.analysisTypeLabel.TabIndex = 7;
            this.analysisTypeLabel.Text = "Analysis type:";
            // 
            // analysisTypeComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.analysisTypeComboBox, 3);
            this.analysisTypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analysisTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.analysisTypeComboBox.FormattingEnabled = true;
            this.analysisTypeComboBox.Location = new System.Drawing.Point(186, 220);
            this.analysisTypeComboBox.Name = "analysisTypeComboBox";
            this.analysisTypeComboBox.Size = new System.Drawing.Size(261, 21);
            this.analysisTypeComboBox.TabIndex = 8;
            this.analysisTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // timeIntervalLabel
            // 
            this.timeIntervalLabel.AutoSize = true;
            this.timeIntervalLabel.Location = new System.Drawing.Point(10, 249);
            this.timeIntervalLabel.Margin = new System.Windows.Forms.Padding(5);
            this.timeIntervalLabel.Name = "timeIntervalLabel";
            this.timeIntervalLabel.Size = new System.Drawing.Size(70, 13);
            this.timeIntervalLabel.TabIndex = 9;
            this.timeIntervalLabel.Text = "Time interval:";
            // 
            // timeIntervalNumeric
            // 
            this.timeIntervalNumeric.DecimalPlaces = 5;
            this.timeIntervalNumeric.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeIntervalNumeric.Location = new System.Drawing.Point(332, 247);
            this.timeIntervalNumeric.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.timeIntervalNumeric.Name = "timeIntervalNumeric";
            this.timeIntervalNumeric.Size = new System.Drawing.Size(115, 20);
            this.timeIntervalNumeric.TabIndex = 10;
            this.timeIntervalNumeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.timeIntervalNumeric.ThousandsSeparator = true;
            this.timeIntervalNumeric.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.timeIntervalNumeric.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // analysisSeparator
            // 
            this.analysisSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.currentConfigTable.SetColumnSpan(this.analysisSeparator, 4);
            this.analysisSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analysisSeparator.Location = new System.Drawing.Point(8, 270);
            this.analysisSeparator.Margin = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.analysisSeparator.Name = "analysisSeparator";
            this.analysisSeparator.Size = new System.Drawing.Size(439, 3);
            this.analysisSeparator.TabIndex = 15;
            // 
            // algorithmTypeLabel
            // 
            this.algorithmTypeLabel.AutoSize = true;
            this.algorithmTypeLabel.Location = new System.Drawing.Point(10, 283);
            this.algorithmTypeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.algorithmTypeLabel.Name = "algorithmTypeLabel";
            this.algorithmTypeLabel.Size = new System.Drawing.Size(76, 13);
            this.algorithmTypeLabel.TabIndex = 16;
            this.algorithmTypeLabel.Text = "Algorithm type:";
            // 
            // panel2
            // 
            this.currentConfigTable.SetColumnSpan(this.panel2, 3);
            this.panel2.Controls.Add(this.steadyStateTypeComboBox);
            this.panel2.Controls.Add(this.transientTypeComboBox);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(186, 281);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(2);
            this.panel2.Size = new System.Drawing.Size(261, 25);
            this.panel2.TabIndex = 46;
            // 
            // steadyStateTypeComboBox
            // 
            this.steadyStateTypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.steadyStateTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.steadyStateTypeComboBox.FormattingEnabled = true;
            this.steadyStateTypeComboBox.Location = new System.Drawing.Point(2, 2);
            this.steadyStateTypeComboBox.Name = "steadyStateTypeComboBox";
            this.steadyStateTypeComboBox.Size = new System.Drawing.Size(257, 21);
            this.steadyStateTypeComboBox.TabIndex = 17;
            this.steadyStateTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // transientTypeComboBox
            // 
            this.transientTypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.transientTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.transientTypeComboBox.FormattingEnabled = true;
            this.transientTypeComboBox.Location = new System.Drawing.Point(2, 2);
            this.transientTypeComboBox.Name = "transientTypeComboBox";
            this.transientTypeComboBox.Size = new System.Drawing.Size(257, 21);
            this.transientTypeComboBox.TabIndex = 47;
            this.transientTypeComboBox.Visible = false;
            this.transientTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // toleranceLabel
            // 
            this.toleranceLabel.AutoSize = true;
            this.toleranceLabel.Location = new System.Drawing.Point(10, 366);
            this.toleranceLabel.Margin = new System.Windows.Forms.Padding(5);
            this.toleranceLabel.Name = "toleranceLabel";
            this.toleranceLabel.Size = new System.Drawing.Size(58, 13);
            this.toleranceLabel.TabIndex = 18;
            this.toleranceLabel.Text = "Tolerance:";
            // 
            // toleranceErrorLabel
            // 
            this.toleranceErrorLabel.AutoSize = true;
            this.toleranceErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.toleranceErrorLabel.Location = new System.Drawing.Point(188, 366);
            this.toleranceErrorLabel.Margin = new System.Windows.Forms.Padding(5);
            this.toleranceErrorLabel.Name = "toleranceErrorLabel";
            this.toleranceErrorLabel.Size = new System.Drawing.Size(88, 13);
            this.toleranceErrorLabel.TabIndex = 21;
            this.toleranceErrorLabel.Tag = "x";
            this.toleranceErrorLabel.Text = "Invalid tolerance!";
            this.toleranceErrorLabel.Visible = false;
            // 
            // toleranceCheckBox
            // 
            this.toleranceCheckBox.AutoSize = true;
            this.toleranceCheckBox.Checked = true;
            this.toleranceCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toleranceCheckBox.Location = new System.Drawing.Point(284, 364);
            this.toleranceCheckBox.Name = "toleranceCheckBox";
            this.toleranceCheckBox.Size = new System.Drawing.Size(42, 17);
            this.toleranceCheckBox.TabIndex = 19;
            this.toleranceCheckBox.Text = "Set";
            this.toleranceCheckBox.UseVisualStyleBackColor = true;
            this.toleranceCheckBox.CheckedChanged += new System.EventHandler(this.toleranceCheckBox_CheckedChanged);
            // 
            // toleranceTextBox
            // 
            this.toleranceTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toleranceTextBox.Location = new System.Drawing.Point(332, 364);
            this.toleranceTextBox.Name = "toleranceTextBox";
            this.toleranceTextBox.Size = new System.Drawing.Size(115, 20);
            this.toleranceTextBox.TabIndex = 20;
            this.toleranceTextBox.Text = "1E-10";
            this.toleranceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toleranceTextBox.TextChanged += new System.EventHandler(this.toleranceTextBox_TextChanged);
            // 
            // maxIterationsLabel
            // 
            this.maxIterationsLabel.AutoSize = true;
            this.maxIterationsLabel.Location = new System.Drawing.Point(10, 392);
            this.maxIterationsLabel.Margin = new System.Windows.Forms.Padding(5);
            this.maxIterationsLabel.Name = "maxIterationsLabel";
            this.maxIterationsLabel.Size = new System.Drawing.Size(99, 13);
            this.maxIterationsLabel.TabIndex = 22;
            this.maxIterationsLabel.Text = "Maximum iterations:";
            // 
            // maxIterationsCheckBox
            // 
            this.maxIterationsCheckBox.AutoSize = true;
            this.maxIterationsCheckBox.Location = new System.Drawing.Point(284, 390);
            this.maxIterationsCheckBox.Name = "maxIterationsCheckBox";
            this.maxIterationsCheckBox.Size = new System.Drawing.Size(42, 17);
            this.maxIterationsCheckBox.TabIndex = 23;
            this.maxIterationsCheckBox.Text = "Set";
            this.maxIterationsCheckBox.UseVisualStyleBackColor = true;
            this.maxIterationsCheckBox.CheckedChanged += new System.EventHandler(this.maxIterationsCheckBox_CheckedChanged);
            // 
            // maxIterationsNumeric
            // 
            this.maxIterationsNumeric.Dock = System.Windows.Forms.DockStyle.Fill;
            this.maxIterationsNumeric.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.maxIterationsNumeric.Location = new System.Drawing.Point(332, 390);
            this.maxIterationsNumeric.Maximum = new decimal(new int[] {
            -1,
            2147483647,
            0,
            0});
            this.maxIterationsNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.maxIterationsNumeric.Name = "maxIterationsNumeric";
            this.maxIterationsNumeric.Size = new System.Drawing.Size(115, 20);
            this.maxIterationsNumeric.TabIndex = 24;
            this.maxIterationsNumeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.maxIterationsNumeric.ThousandsSeparator = true;
            this.maxIterationsNumeric.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.maxIterationsNumeric.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // algorithmSeparator
            // 
            this.algorithmSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.currentConfigTable.SetColumnSpan(this.algorithmSeparator, 4);
            this.algorithmSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.algorithmSeparator.Location = new System.Drawing.Point(8, 413);
            this.algorithmSeparator.Margin = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.algorithmSeparator.Name = "algorithmSeparator";
            this.algorithmSeparator.Size = new System.Drawing.Size(439, 3);
            this.algorithmSeparator.TabIndex = 25;
            // 
            // innerAlgorithmLabel
            // 
            this.innerAlgorithmLabel.AutoSize = true;
            this.innerAlgorithmLabel.Location = new System.Drawing.Point(10, 426);
            this.innerAlgorithmLabel.Margin = new System.Windows.Forms.Padding(5);
            this.innerAlgorithmLabel.Name = "innerAlgorithmLabel";
            this.innerAlgorithmLabel.Size = new System.Drawing.Size(79, 13);
            this.innerAlgorithmLabel.TabIndex = 26;
            this.innerAlgorithmLabel.Text = "Inner algorithm:";
            // 
            // innerAlgorithmComboBox
            // 
            this.currentConfigTable.SetColumnSpan(this.innerAlgorithmComboBox, 3);
            this.innerAlgorithmComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerAlgorithmComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.innerAlgorithmComboBox.FormattingEnabled = true;
            this.innerAlgorithmComboBox.Location = new System.Drawing.Point(186, 424);
            this.innerAlgorithmComboBox.Name = "innerAlgorithmComboBox";
            this.innerAlgorithmComboBox.Size = new System.Drawing.Size(261, 21);
            this.innerAlgorithmComboBox.TabIndex = 27;
            this.innerAlgorithmComboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectedIndexChanged);
            // 
            // innerToleranceLabel
            // 
            this.innerToleranceLabel.AutoSize = true;
            this.innerToleranceLabel.Location = new System.Drawing.Point(10, 505);
            this.innerToleranceLabel.Margin = new System.Windows.Forms.Padding(5);
            this.innerToleranceLabel.Name = "innerToleranceLabel";
            this.innerToleranceLabel.Size = new System.Drawing.Size(58, 13);
            this.innerToleranceLabel.TabIndex = 28;
            this.innerToleranceLabel.Text = "Tolerance:";
            // 
            // innerTolarenceErrorLabel
            // 
            this.innerTolarenceErrorLabel.AutoSize = true;
            this.innerTolarenceErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.innerTolarenceErrorLabel.Location = new System.Drawing.Point(188, 505);
            this.innerTolarenceErrorLabel.Margin = new System.Windows.Forms.Padding(5);
            this.innerTolarenceErrorLabel.Name = "innerTolarenceErrorLabel";
            this.innerTolarenceErrorLabel.Size = new System.Drawing.Size(88, 13);
            this.innerTolarenceErrorLabel.TabIndex = 29;
            this.innerTolarenceErrorLabel.Tag = "x";
            this.innerTolarenceErrorLabel.Text = "Invalid tolerance!";
            this.innerTolarenceErrorLabel.Visible = false;
            // 
            // innerToleranceCheckBox
            // 
            this.innerToleranceCheckBox.AutoSize = true;
            this.innerToleranceCheckBox.Checked = true;
            this.innerToleranceCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.innerToleranceCheckBox.Location = new System.Drawing.Point(284, 503);
            this.innerToleranceCheckBox.Name = "innerToleranceCheckBox";
            this.innerToleranceCheckBox.Size = new System.Drawing.Size(42, 17);
            this.innerToleranceCheckBox.TabIndex = 30;
            this.innerToleranceCheckBox.Text = "Set";
            this.innerToleranceCheckBox.UseVisualStyleBackColor = true;
            this.innerToleranceCheckBox.CheckedChanged += new System.EventHandler(this.innerToleranceCheckBox_CheckedChanged);
            // 
            // innerToleranceTextBox
            // 
            this.innerToleranceTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerToleranceTextBox.Location = new System.Drawing.Point(332, 503);
            this.innerToleranceTextBox.Name = "innerToleranceTextBox";
            this.innerToleranceTextBox.Size = new System.Drawing.Size(115, 20);
            this.innerToleranceTextBox.TabIndex = 31;
            this.innerToleranceTextBox.Text = "1E-3";
            this.innerToleranceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.innerToleranceTextBox.TextChanged += new System.EventHandler(this.innerToleranceTextBox_TextChanged);
            // 
            // innerMaxIterationsLabel
            // 
            this.innerMaxIterationsLabel.AutoSize = true;
            this.innerMaxIterationsLabel.Location = new System.Drawing.Point(10, 531);
            this.innerMaxIterationsLabel.Margin = new System.Windows.Forms.Padding(5);
            this.innerMaxIterationsLabel.Name = "innerMaxIterationsLabel";
            this.innerMaxIterationsLabel.Size = new System.Drawing.Size(99, 13);
            this.innerMaxIterationsLabel.TabIndex = 32;
            this.innerMaxIterationsLabel.Text = "Maximum iterations:";
            // 
            // innerMaxIterationsCheckBox
            // 
            this.innerMaxIterationsCheckBox.AutoSize = true;
            this.innerMaxIterationsCheckBox.Checked = true;
            this.innerMaxIterationsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.innerMaxIterationsCheckBox.Location = new System.Drawing.Point(284, 529);
            this.innerMaxIterationsCheckBox.Name = "innerMaxIterationsCheckBox";
            this.innerMaxIterationsCheckBox.Size = new System.Drawing.Size(42, 17);
            this.innerMaxIterationsCheckBox.TabIndex = 33;
            this.innerMaxIterationsCheckBox.Text = "Set";
            this.innerMaxIterationsCheckBox.UseVisualStyleBackColor = true;
            this.innerMaxIterationsCheckBox.CheckedChanged += new System.EventHandler(this.innerMaxIterationsCheckBox_CheckedChanged);
            // 
            // innerMaxIterationsNumeric
            // 
            this.innerMaxIterationsNumeric.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerMaxIterationsNumeric.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.innerMaxIterationsNumeric.Location = new System.Drawing.Point(332, 529);
            this.innerMaxIterationsNumeric.Maximum = new decimal(new int[] {
            -1,
            2147483647,
            0,
            0});
            this.innerMaxIterationsNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.innerMaxIterationsNumeric.Name = "innerMaxIterationsNumeric";
            this.innerMaxIterationsNumeric.Size = new System.Drawing.Size(115, 20);
            this.innerMaxIterationsNumeric.TabIndex = 34;
            this.innerMaxIterationsNumeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.innerMaxIterationsNumeric.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.innerMaxIterationsNumeric.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // innerAlgorithmSeparator
            // 
            this.innerAlgorithmSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.currentConfigTable.SetColumnSpan(this.innerAlgorithmSeparator, 4);
            this.innerAlgorithmSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerAlgorithmSeparator.Location = new System.Drawing.Point(8, 552);
            this.innerAlgorithmSeparator.Margin = new System.Windows.Forms.Padding(3, 0, 3, 5);
            this.innerAlgorithmSeparator.Name = "innerAlgorithmSeparator";
            this.innerAlgorithmSeparator.Size = new System.Drawing.Size(439, 3);
            this.innerAlgorithmSeparator.TabIndex = 35;
            // 
            // configNameLabel
            // 
            this.configNameLabel.AutoSize = true;
            this.configNameLabel.Location = new System.Drawing.Point(10, 565);
            this.configNameLabel.Margin = new System.Windows.Forms.Padding(5);
            this.configNameLabel.Name = "configNameLabel";
            this.configNameLabel.Size = new System.Drawing.Size(148, 13);
            this.configNameLabel.TabIndex = 39;
            this.configNameLabel.Text = "Workflow configuration name:";
            // 
            // configNameTextBox
            // 
            this.currentConfigTable.SetColumnSpan(this.configNameTextBox, 2);
            this.configNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.configNameTextBox.Location = new System.Drawing.Point(284, 563);
            this.configNameTextBox.Name = "configNameTextBox";
            this.configNameTextBox.Size = new System.Drawing.Size(163, 20);
            this.configNameTextBox.TabIndex = 41;
            this.configNameTextBox.TextChanged += new System.EventHandler(this.configNameTextBox_TextChanged);
            // 
            // panel1
            // 
            this.currentConfigTable.SetColumnSpan(this.panel1, 4);
            this.panel1.Controls.Add(this.runButton);
            this.panel1.Controls.Add(this.saveButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(8, 589);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5);
            this.panel1.Size = new System.Drawing.Size(439, 1);
            this.panel1.TabIndex = 42;
            // 
            // runButton
            // 
            this.runButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.runButton.Location = new System.Drawing.Point(193, -30);
            this.runButton.Name = "runButton";
            this.runButton.Size = new System.Drawing.Size(75, 23);
            this.runButton.TabIndex = 2;
            this.runButton.Text = "Run";
            this.runButton.UseVisualStyleBackColor = true;
            this.runButton.Click += new System.EventHandler(this.runButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Location = new System.Drawing.Point(274, -30);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(355, -30);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // configNameErrorLabel
            // 
            this.configNameErrorLabel.AutoSize = true;
            this.configNameErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.configNameErrorLabel.Location = new System.Drawing.Point(188, 565);
            this.configNameErrorLabel.Margin = new System.Windows.Forms.Padding(5);
            this.configNameErrorLabel.Name = "configNameErrorLabel";
            this.configNameErrorLabel.Size = new System.Drawing.Size(69, 13);
            this.configNameErrorLabel.TabIndex = 47;
            this.configNameErrorLabel.Tag = "x";
            this.configNameErrorLabel.Text = "Name in use!";
            this.configNameErrorLabel.Visible = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel1MinSize = 200;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.currentConfigTable);
            this.splitContainer1.Panel2MinSize = 400;
            this.splitContainer1.Size = new System.Drawing.Size(734, 561);
            this.splitContainer1.SplitterDistance = 275;
            this.splitContainer1.TabIndex = 46;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.existingConfigsLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.existingConfigsListBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.removeConfigButton, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.addConfigButton, 1, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(5);
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(275, 561);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // existingConfigsLabel
            // 
            this.existingConfigsLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.existingConfigsLabel, 3);
            this.existingConfigsLabel.Location = new System.Drawing.Point(10, 10);
            this.existingConfigsLabel.Margin = new System.Windows.Forms.Padding(5);
            this.existingConfigsLabel.Name = "existingConfigsLabel";
            this.existingConfigsLabel.Size = new System.Drawing.Size(115, 13);
            this.existingConfigsLabel.TabIndex = 0;
            this.existingConfigsLabel.Text = "Existing configurations:";
            // 
            // existingConfigsListBox
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.existingConfigsListBox, 3);
            this.existingConfigsListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.existingConfigsListBox.FormattingEnabled = true;
            this.existingConfigsListBox.Location = new System.Drawing.Point(8, 31);
            this.existingConfigsListBox.Name = "existingConfigsListBox";
            this.existingConfigsListBox.Size = new System.Drawing.Size(259, 493);
            this.existingConfigsListBox.TabIndex = 1;
            this.existingConfigsListBox.SelectedIndexChanged += new System.EventHandler(this.existingConfigsListBox_SelectedIndexChanged);
            // 
            // removeConfigButton
            // 
            this.removeConfigButton.Location = new System.Drawing.Point(244, 530);
            this.removeConfigButton.Name = "removeConfigButton";
            this.removeConfigButton.Size = new System.Drawing.Size(23, 23);
            this.removeConfigButton.TabIndex = 3;
            this.removeConfigButton.Text = "-";
            this.removeConfigButton.UseVisualStyleBackColor = true;
            this.removeConfigButton.Click += new System.EventHandler(this.removeConfigButton_Click);
            // 
            // addConfigButton
            // 
            this.addConfigButton.Location = new System.Drawing.Point(215, 530);
            this.addConfigButton.Name = "addConfigButton";
            this.addConfigButton.Size = new System.Drawing.Size(23, 23);
            this.addConfigButton.TabIndex = 4;
            this.addConfigButton.Text = "+";
            this.addConfigButton.UseVisualStyleBackColor = true;
            this.addConfigButton.Click += new System.EventHandler(this.addConfigButton_Click);
            // 
            // shadowSpaceSizeLabel
            // 
            this.shadowSpaceSizeLabel.AutoSize = true;
            this.shadowSpaceSizeLabel.Location = new System.Drawing.Point(10, 314);
            this.shadowSpaceSizeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.shadowSpaceSizeLabel.Name = "shadowSpaceSizeLabel";
            this.shadowSpaceSizeLabel.Size = new System.Drawing.Size(116, 13);
            this.shadowSpaceSizeLabel.TabIndex = 52;
            this.shadowSpaceSizeLabel.Text = "Shadow space size (s):";
            // 
            // minimizerDegreeLabel
            // 
            this.minimizerDegreeLabel.AutoSize = true;
            this.minimizerDegreeLabel.Location = new System.Drawing.Point(10, 340);
            this.minimizerDegreeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.minimizerDegreeLabel.Name = "minimizerDegreeLabel";
            this.minimizerDegreeLabel.Size = new System.Drawing.Size(146, 13);
            this.minimizerDegreeLabel.TabIndex = 53;
            this.minimizerDegreeLabel.Text = "Mimizer polynomial degree (ℓ):";
            // 
            // innerShadowSpaceSizeLabel
            // 
            this.innerShadowSpaceSizeLabel.AutoSize = true;
            this.innerShadowSpaceSizeLabel.Location = new System.Drawing.Point(10, 453);
            this.innerShadowSpaceSizeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.innerShadowSpaceSizeLabel.Name = "innerShadowSpaceSizeLabel";
            this.innerShadowSpaceSizeLabel.Size = new System.Drawing.Size(116, 13);
            this.innerShadowSpaceSizeLabel.TabIndex = 54;
            this.innerShadowSpaceSizeLabel.Text = "Shadow space size (s):";
            // 
            // innerMinimizerDegreeLabel
            // 
            this.innerMinimizerDegreeLabel.AutoSize = true;
            this.innerMinimizerDegreeLabel.Location = new System.Drawing.Point(10, 479);
            this.innerMinimizerDegreeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.innerMinimizerDegreeLabel.Name = "innerMinimizerDegreeLabel";
            this.innerMinimizerDegreeLabel.Size = new System.Drawing.Size(146, 13);
            this.innerMinimizerDegreeLabel.TabIndex = 55;
            this.innerMinimizerDegreeLabel.Text = "Mimizer polynomial degree (ℓ):";
            // 
            // shadowSpaceSizeNumericUpDown
            // 
            this.shadowSpaceSizeNumericUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shadowSpaceSizeNumericUpDown.Location = new System.Drawing.Point(332, 312);
            this.shadowSpaceSizeNumericUpDown.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.shadowSpaceSizeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.shadowSpaceSizeNumericUpDown.Name = "shadowSpaceSizeNumericUpDown";
            this.shadowSpaceSizeNumericUpDown.Size = new System.Drawing.Size(115, 20);
            this.shadowSpaceSizeNumericUpDown.TabIndex = 56;
            this.shadowSpaceSizeNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.shadowSpaceSizeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.shadowSpaceSizeNumericUpDown.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // minimizerDegreeNumericUpDown
            // 
            this.minimizerDegreeNumericUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.minimizerDegreeNumericUpDown.Location = new System.Drawing.Point(332, 338);
            this.minimizerDegreeNumericUpDown.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.minimizerDegreeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.minimizerDegreeNumericUpDown.Name = "minimizerDegreeNumericUpDown";
            this.minimizerDegreeNumericUpDown.Size = new System.Drawing.Size(115, 20);
            this.minimizerDegreeNumericUpDown.TabIndex = 57;
            this.minimizerDegreeNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.minimizerDegreeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.minimizerDegreeNumericUpDown.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // innerShadowSpaceSizeNumericUpDown
            // 
            this.innerShadowSpaceSizeNumericUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerShadowSpaceSizeNumericUpDown.Location = new System.Drawing.Point(332, 451);
            this.innerShadowSpaceSizeNumericUpDown.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.innerShadowSpaceSizeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.innerShadowSpaceSizeNumericUpDown.Name = "innerShadowSpaceSizeNumericUpDown";
            this.innerShadowSpaceSizeNumericUpDown.Size = new System.Drawing.Size(115, 20);
            this.innerShadowSpaceSizeNumericUpDown.TabIndex = 58;
            this.innerShadowSpaceSizeNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.innerShadowSpaceSizeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.innerShadowSpaceSizeNumericUpDown.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // innerMinimizerDegreeNumericUpDown
            // 
            this.innerMinimizerDegreeNumericUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerMinimizerDegreeNumericUpDown.Location = new System.Drawing.Point(332, 477);
            this.innerMinimizerDegreeNumericUpDown.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.innerMinimizerDegreeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.innerMinimizerDegreeNumericUpDown.Name = "innerMinimizerDegreeNumericUpDown";
            this.innerMinimizerDegreeNumericUpDown.Size = new System.Drawing.Size(115, 20);
            this.innerMinimizerDegreeNumericUpDown.TabIndex = 59;
            this.innerMinimizerDegreeNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.innerMinimizerDegreeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.innerMinimizerDegreeNumericUpDown.ValueChanged += new System.EventHandler(this.Numeric_ValueChanged);
            // 
            // WorkflowConfiguratorForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(734, 561);
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(750, 600);
            this.Name = "WorkflowConfiguratorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Analysis Workflow Configuration";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WorkflowConfiguratorForm_FormClosed);
            this.currentConfigTable.ResumeLayout(false);
            this.currentConfigTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kPlaceNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeIntervalNumeric)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.maxIterationsNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.innerMaxIterationsNumeric)).EndInit();
            this.panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shadowSpaceSizeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minimizerDegreeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.innerShadowSpaceSizeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.innerMinimizerDegreeNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel currentConfigTable;
        private System.Windows.Forms.Label stateSpaceLabel;
        private System.Windows.Forms.ComboBox stateSpaceComboBox;
        private System.Windows.Forms.Label generatorMatrixLabel;
        private System.Windows.Forms.ComboBox generatorMatrixComboBox;
        private System.Windows.Forms.Label componentLabel;
        private System.Windows.Forms.ComboBox componentsComboBox;
        private System.Windows.Forms.Label analysisTypeLabel;
        private System.Windows.Forms.ComboBox analysisTypeComboBox;
        private System.Windows.Forms.Label timeIntervalLabel;
        private System.Windows.Forms.NumericUpDown timeIntervalNumeric;
        private System.Windows.Forms.Label analysisSeparator;
        private System.Windows.Forms.Label componentSeparator;
        private System.Windows.Forms.Label kPlaceLabel;
        private System.Windows.Forms.NumericUpDown kPlaceNumeric;
        private System.Windows.Forms.Label stateAndGeneratorSeparator;
        private System.Windows.Forms.Label algorithmTypeLabel;
        private System.Windows.Forms.ComboBox steadyStateTypeComboBox;
        private System.Windows.Forms.Label toleranceLabel;
        private System.Windows.Forms.CheckBox toleranceCheckBox;
        private System.Windows.Forms.TextBox toleranceTextBox;
        private System.Windows.Forms.Label toleranceErrorLabel;
        private System.Windows.Forms.Label maxIterationsLabel;
        private System.Windows.Forms.CheckBox maxIterationsCheckBox;
        private System.Windows.Forms.NumericUpDown maxIterationsNumeric;
        private System.Windows.Forms.Label algorithmSeparator;
        private System.Windows.Forms.Label innerAlgorithmLabel;
        private System.Windows.Forms.ComboBox innerAlgorithmComboBox;
        private System.Windows.Forms.Label innerToleranceLabel;
        private System.Windows.Forms.Label innerTolarenceErrorLabel;
        private System.Windows.Forms.CheckBox innerToleranceCheckBox;
        private System.Windows.Forms.TextBox innerToleranceTextBox;
        private System.Windows.Forms.Label innerMaxIterationsLabel;
        private System.Windows.Forms.CheckBox innerMaxIterationsCheckBox;
        private System.Windows.Forms.Label innerAlgorithmSeparator;
        private System.Windows.Forms.NumericUpDown innerMaxIterationsNumeric;
        private System.Windows.Forms.Label configNameLabel;
        private System.Windows.Forms.TextBox configNameTextBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button runButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label workflowTerminateSeparator;
        private System.Windows.Forms.Label workflowTerminationLabel;
        private System.Windows.Forms.ComboBox workflowTerminationComboBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label existingConfigsLabel;
        private System.Windows.Forms.ListBox existingConfigsListBox;
        private System.Windows.Forms.Button removeConfigButton;
        private System.Windows.Forms.Button addConfigButton;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ComboBox transientTypeComboBox;
        private System.Windows.Forms.Label configNameErrorLabel;
        private System.Windows.Forms.Label analysisOperationConfigurationLabel;
        private System.Windows.Forms.ComboBox analysisOperationConfigurationComboBox;
        private System.Windows.Forms.Label generatorOperationConfigurationLabel;
        private System.Windows.Forms.ComboBox generatorOperationConfigurationComboBox;
        private System.Windows.Forms.Label innerMinimizerDegreeLabel;
        private System.Windows.Forms.Label innerShadowSpaceSizeLabel;
        private System.Windows.Forms.Label minimizerDegreeLabel;
        private System.Windows.Forms.Label shadowSpaceSizeLabel;
        private System.Windows.Forms.NumericUpDown shadowSpaceSizeNumericUpDown;
        private System.Windows.Forms.NumericUpDown minimizerDegreeNumericUpDown;
        private System.Windows.Forms.NumericUpDown innerShadowSpaceSizeNumericUpDown;
        private System.Windows.Forms.NumericUpDown innerMinimizerDegreeNumericUpDown;
    }
}
