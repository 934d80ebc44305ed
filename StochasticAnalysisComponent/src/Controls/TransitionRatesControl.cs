/*
 * A Windows Forms control that lets the user give each Petri net transition an exponential
 * distribution whose rate is an arithmetic expression over sensitivity parameters. The rate text
 * is kept on the distribution as RateLinearCombination, and the numeric rate is evaluated from it
 * using the current parameter configuration, or the parameters' default values when none is set.
 * Callers must call Initialize before Start, because Start binds the list box to the transition
 * list that Initialize supplies. The hosting code keeps stored rate functions in step with
 * parameter edits through RefreshVariableList, RenameVariablesInRateFunctions,
 * DeleteVariableFromRateFunctions and CurrentVariableConfigurationChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using PDN.Analysis.PetriNet;

using PetriNetBase;
using PetriNetBase.Sensitivity;


using ZetaModelChecker.TemporalLogics.Arithmetic;
using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;
using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

namespace StochasticAnalysisComponent.Controls
{
    public class TransitionRatesControl : UserControl
    {

        /// <summary>
        /// Transitions shown in lbTransitions; a list box index is used directly as an index into
        /// this list.
        /// </summary>
        private List<Transition> collection;
        /// <summary>
        /// Sensitivity parameters. Their names fill the insert list and restrict the parser during
        /// checking, and their default values are used when no configuration is set.
        /// </summary>
        private SensitivityNetParameterCollection variables;

        /// <summary>
        /// Stays null until CurrentVariableConfigurationChanged is called; while null, EvaluateRate
        /// uses the parameters' default values.
        /// </summary>
        private SensitivityConfiguration currentVariablesConfiguration;

        /// <summary>
        /// Selected transition, or null. RefreshDetails disables the Set and Clear buttons while it
        /// is null, because their handlers dereference it.
        /// </summary>
        private Transition current;
        /// <summary>
        /// Maps each insert-list label to the text to insert and the caret placement after
        /// insertion; its keys are the items of cbFunctions.
        /// </summary>
        private Dictionary<string, FunctionInfo> functions;

        private IContainer components;
        private SplitContainer splitContainer1;
        private Label label1;
        private Button btnSetAll;
        private ListBox lbTransitions;
        private Label label2;
        private Label lblCurrentTransition;
        private Button btnCheck;
        private Button btnInsert;
        private ComboBox cbFunctions;
        private Label label5;
        private Label lblFunctionError;
        private TextBox tbRateFunction;
        private Label label3;
        private Button btnSet;
        private Label lblDistribution;
        private Label lblEvaluatedRate;
        private Label label4;
        private Button btnClear;
        private Button btnSetFunction;

        /// <summary>
        /// Only builds child controls. Initialize and then Start must run before the control is
        /// usable.
        /// </summary>
        public TransitionRatesControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes forms after initializing it's components, such as data sources.
        /// </summary>
        public void Start()
        {
            this.lbTransitions.DataSource = this.collection;
            this.lbTransitions.DisplayMember = "HierarchicalName";

            // RefreshComboBox binds cbFunctions to the parameters, and FillInsertComboBox then
            // rebinds the same box to the insert labels. btnInsert_Click depends on this order,
            // since it casts the selected item to string.
            this.RefreshComboBox();

            // Show details
            this.RefreshDetails();

            // Init insert dropbox
            this.FillInsertComboBox();
        }

        /// <summary>
        /// Sets parameters. Must be called before Start().
        /// </summary>
        /// <param name="transitions"></param>
        /// <param name="parameters"></param>
        public void Initialize(List<Transition> transitions, SensitivityNetParameterCollection parameters)
        {
            this.collection = transitions;
            this.variables = parameters;
        }

        /// <summary>
        /// Rebuilds the insert templates. A parameter name is inserted verbatim with the caret
        /// placed after it; a function is inserted with the caret placed inside its parentheses.
        /// Dictionary.Add throws ArgumentException if two labels are equal.
        /// </summary>
        private void FillInsertComboBox()
        {
            this.functions = new Dictionary<string, FunctionInfo>();
            foreach (string v in variables.Select((v) => v.Name))
            {
                this.functions.Add(v, new FunctionInfo {FunctionText = v, SelectionOffset = v.Length, SelectionLength = 0});
            }

            // Methods:
            this.functions.Add("Exponential: exp()", new FunctionInfo { FunctionText = "exp()", SelectionOffset = "exp(".Length, SelectionLength = 0 });
            this.functions.Add("10-based Logarithm: lg()", new FunctionInfo { FunctionText = "lg()", SelectionOffset = "lg(".Length, SelectionLength = 0 });
            this.functions.Add("2-based Logarithm: lb()", new FunctionInfo { FunctionText = "lb()", SelectionOffset = "lb(".Length, SelectionLength = 0 });
            this.functions.Add("Natural Logarithm: ln()", new FunctionInfo { FunctionText = "ln()", SelectionOffset = "ln(".Length, SelectionLength = 0 });
            // SelectionOffset 4 places the caret right after "log(", before the comma that
            // separates the two arguments.
            this.functions.Add("Logarithm: log(,)", new FunctionInfo { FunctionText = "log(,)", SelectionOffset = "log(".Length, SelectionLength = 0 });
            this.functions.Add("Sine: sin()", new FunctionInfo { FunctionText = "sin()", SelectionOffset = "sin(".Length, SelectionLength = 0 });
            this.functions.Add("Cosine: cos()", new FunctionInfo { FunctionText = "cos()", SelectionOffset = "cos(".Length, SelectionLength = 0 });

            // Clearing DataSource first drops the old binding before the fresh key list is
            // attached.
            this.cbFunctions.DataSource = null;
            this.cbFunctions.DataSource = new List<string>(this.functions.Keys);

            // Index 0 always exists, because the seven function entries are added whatever the
            // parameter list holds.
            this.cbFunctions.SelectedIndex = 0;
        }

        /// <summary>
        /// A transition with no distribution counts as non-exponential.
        /// </summary>
        private bool IsExponential(Transition t)
        {
            return t.Distrib != null && t.Distrib.Type == Distribution.DistributionType.Exponential;
        }

        /// <summary>
        /// Syncs the right-hand panel with current. With no selection, everything is cleared and
        /// disabled. For an exponential transition, its rate text is loaded and editing is enabled.
        /// Any other transition offers only "Set to exponential".
        /// </summary>
        private void RefreshDetails()
        {
            if (current == null)
            {
                this.lblCurrentTransition.Text = "Select a transition";
                this.lblDistribution.Text = "";
                this.btnSet.Enabled = false;
                this.btnClear.Enabled = false;
                this.tbRateFunction.Text = "";
                this.tbRateFunction.Enabled = false;
                this.btnCheck.Enabled = false;
                this.cbFunctions.Enabled = false;
                this.btnInsert.Enabled = false;
                this.lblEvaluatedRate.Text = "";
                return;
            }

            bool isExponential = this.IsExponential(current);

            this.lblCurrentTransition.Text = this.current.HierarchicalName;
            this.lblDistribution.Text = this.current.Distrib == null ? "None" : current.Distrib.Type.ToString();
            this.btnSet.Enabled = !isExponential;
            this.btnClear.Enabled = isExponential;

            this.tbRateFunction.Text = isExponential ? this.current.Distrib.RateLinearCombination : "";
            this.tbRateFunction.Enabled = isExponential;

            this.btnCheck.Enabled = isExponential;
            this.cbFunctions.Enabled = isExponential;
            this.btnInsert.Enabled = isExponential;

            // Uses invariant culture, so the rate always shows a dot as the decimal separator
            // whatever the user's locale.
            this.lblEvaluatedRate.Text = isExponential ? this.current.Distrib.GetParam(1).ToString(CultureInfo.InvariantCulture) : "";
        }

        private void RefreshComboBox()
        {
            this.cbFunctions.DataSource = null;
            this.cbFunctions.DataSource = variables;
            this.cbFunctions.DisplayMember = "Name";
        }

        /// <summary>
        /// Evaluates rate for selected variable set.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        private double EvaluateRate(string function)
        {
            // Exceptions from parsing or evaluation are not caught here; each caller catches them
            // and reports them in its own way.
            var vals = this.currentVariablesConfiguration == null ? this.variables.GetDefaultValues() : this.currentVariablesConfiguration.GetValues();

            Expression expr = ArithmeticParser.Parse(function);
            return EvaluateConstantExpressionsVisitor.ReduceExpressionToDouble(new Dictionary<string, int>(), vals, expr);
        }

        /// <summary>
        /// Recomputes every exponential transition that has non-blank rate text, replacing its
        /// Distrib with a new one that keeps the same text.
        /// </summary>
        private void ReevaluateTransitionRates()
        {
            foreach (var t in this.collection.Where((t) => t.Distrib != null && t.Distrib.Type == Distribution.DistributionType.Exponential && !String.IsNullOrWhiteSpace(t.Distrib.RateLinearCombination)))
            {
                string function = t.Distrib.RateLinearCombination;
                try
                {
                    double newRate = EvaluateRate(function);
                    // On a rate at or below zero, the method shows one message and returns. Later
                    // transitions keep their old rates, and RefreshDetails is skipped. For
                    // example, a function "k" with k set to 0 stops the loop at that transition.
                    if (newRate <= 0)
                    {
                        MessageBox.Show("Zero or negative rate for transition " + t.HierarchicalName, "Invalid rate", MessageBoxButtons.OK, MessageBoxIcon.Error); ;
                        return;
                    }

                    t.Distrib = new Distribution(Distribution.DistributionType.Exponential, EvaluateRate(function))
                    {
                        RateLinearCombination = function,
                    };
                }
                catch (Exception ex)
                {
                    var text = String.Format("Can't evaluate the rate function ({0}) for {1}\nDetails: {2}", function, t.HierarchicalName, ex.Message);
                    MessageBox.Show(text, "Rate function error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            RefreshDetails();
        }


        /// <summary>
        /// Call the method to notify the control on a change of the variable list.
        /// </summary>
        public void RefreshVariableList()
        {
            RefreshComboBox();
            FillInsertComboBox();
        } 


        /// <summary>
        /// Call the method to notify the control on variable rename.
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public void RenameVariablesInRateFunctions(string oldName, string newName)
        {
            foreach (var t in this.collection.Where((t) => t.Distrib != null && t.Distrib.Type == Distribution.DistributionType.Exponential && !String.IsNullOrWhiteSpace(t.Distrib.RateLinearCombination)))
            {
                try
                {
                    Expression expr = ArithmeticParser.Parse(t.Distrib.RateLinearCombination);
                    expr = RenameVariableVisitor.RenameVariable(expr, oldName, newName);

                    t.Distrib.RateLinearCombination = expr.ToString();
                }
                catch (Exception ex)
                {
                    // If the text fails to parse or rename, it stays unchanged and the user is
                    // told.
                    var text = String.Format("Can't rename variable '{0}' in rate function ({1}) for {2}\nDetails: {3}", oldName, t.Distrib.RateLinearCombination, t.HierarchicalName, ex.Message);
                    MessageBox.Show(text, "Rename variable error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            RefreshDetails();
            // Rebuilds the insert list so it offers the new name.
            FillInsertComboBox();
        }

        /// <summary>
        /// This logic has nothing to do with the TransitionRatesControl control itself.
        /// This is required to reevaluate all expressions when the tab get activated...
        /// </summary>
        /// <param name="newConfig"></param>
        public void CurrentVariableConfigurationChanged(SensitivityConfiguration newConfig)
        {
            this.currentVariablesConfiguration = newConfig;
            ReevaluateTransitionRates();
        }

        /// <summary>
        /// Replaces the deleted parameter with zero in every rate function, then re-evaluates all
        /// rates. For example, "a + k" with k deleted evaluates to a's value. A function that was
        /// only "k" now gives zero, which ReevaluateTransitionRates reports as an invalid rate.
        /// </summary>
        public void DeleteVariableFromRateFunctions(string variableName)
        {
            foreach (var t in this.collection.Where((t) => t.Distrib != null && t.Distrib.Type == Distribution.DistributionType.Exponential && !String.IsNullOrWhiteSpace(t.Distrib.RateLinearCombination)))
            {
                try
                {
                    Expression expr = ArithmeticParser.Parse(t.Distrib.RateLinearCombination);
                    expr = VariableToZeroVisitor.SetVariableToZero(expr, variableName);

                    t.Distrib.RateLinearCombination = expr.ToString();
                }
                catch (Exception ex)
                {
                    var text = String.Format("Can't set variable '{0}' to zero in rate function ({1}) for {2}\nDetails: {3}", variableName, t.Distrib.RateLinearCombination, t.HierarchicalName, ex.Message);
                    MessageBox.Show(text, "Delete variable error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            ReevaluateTransitionRates(); // Recalculate all rates
            RefreshComboBox();
            RefreshDetails();
            FillInsertComboBox();
        }
        // ####################################################################
        #region Control event handlers

        private void lbTransitions_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = this.lbTransitions.SelectedIndex;
            // A negative index means nothing is selected, so current becomes null.
            this.current = index < 0 ? null : this.collection[index];
            RefreshDetails();
        }

        private void btnSetAll_Click(object sender, EventArgs e)
        {
            // Only transitions that are not already exponential, including those with no
            // distribution, get rate 1 with the text "1". Existing exponential rate functions are
            // kept.
            foreach (Transition t in this.collection.Where(t => !IsExponential(t)))
            {
                t.Distrib = new Distribution(Distribution.DistributionType.Exponential, 1.0)
                {
                    RateLinearCombination = "1",
                };
            }
            RefreshDetails();
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // Replaces whatever distribution the selected transition had with an exponential
            // distribution of rate 1.
            this.current.Distrib = new Distribution(Distribution.DistributionType.Exponential, 1.0)
            {
                RateLinearCombination = "1",
            };
            RefreshDetails();
        }

        /// <summary>
        /// Validates tbRateFunction in two steps. It first parses with a variable builder given the
        /// parameter names, then evaluates the text through EvaluateRate. Any exception, or a
        /// result at or below zero, is shown in lblFunctionError, and the method returns false; on
        /// success it hides the label and returns true.
        /// </summary>
        private bool CheckRateExpression()
        {

            try
            {
                Expression parsed = ArithmeticParser.Parse(tbRateFunction.Text, ArithmeticParser.DefaultFunctionBuilders, new IVariableBuilder[] { new SimpleVariableBuilder("Sensitivity", variables.Select((p) => p.Name)) }, false);
                double evaluated = EvaluateRate(tbRateFunction.Text); // Check rate sign (+/-)
                if (evaluated <= 0)
                {
                    lblFunctionError.Visible = true;
                    lblFunctionError.Text = "Zero or negative rate!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                lblFunctionError.Visible = true;
                lblFunctionError.Text = ex.Message;
                return false;
            }
            lblFunctionError.Visible = false;
            return true;
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            CheckRateExpression();
        }

        /// <summary>
        /// Nothing changes unless the check passes. The new distribution stores the raw text typed
        /// by the user together with the rate evaluated from it.
        /// </summary>
        private void SetRateFunction()
        {
            if (!CheckRateExpression())
                return;

            // Set new rate
            this.current.Distrib = new Distribution(Distribution.DistributionType.Exponential, EvaluateRate(tbRateFunction.Text))
            {
                RateLinearCombination = tbRateFunction.Text,
            };

            RefreshDetails(); // Show new rate
        }

        private void tbRateFunction_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key applies the function; every other key is ignored.
            if (e.KeyCode != Keys.Return)
                return;

            SetRateFunction();
        }

        private void btnSetFunction_Click(object sender, EventArgs e)
        {
            SetRateFunction();
        }

        /// <summary>
        /// Inserts the selected template at the caret. The caret position is saved first because
        /// assigning Text resets the selection. For example, with "2*" and the caret at 2,
        /// inserting "exp()" gives "2*exp()" with the caret at 2+4=6, between the parentheses.
        /// </summary>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            FunctionInfo fi = this.functions[(string)cbFunctions.SelectedItem];
            int insertPos = this.tbRateFunction.SelectionStart;

            this.tbRateFunction.Text = this.tbRateFunction.Text.Insert(this.tbRateFunction.SelectionStart, fi.FunctionText);

            this.tbRateFunction.SelectionStart = insertPos + fi.SelectionOffset;
            this.tbRateFunction.SelectionLength = fi.SelectionLength;
            this.tbRateFunction.Focus();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // With no distribution, the transition shows as "None" and is skipped by the rename,
            // delete and re-evaluation loops.
            this.current.Distrib = null;
            RefreshDetails();
        }
        #endregion
        // No events anymore
        // ####################################################################

        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container, if one was created, before the base class
            // disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the transition list and "Set all" button sit on the left, and the
        /// rate editor sits on the right. This is also where every event handler in this class is
        /// attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.btnSetAll = new System.Windows.Forms.Button();
            this.lbTransitions = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSetFunction = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.lblEvaluatedRate = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnCheck = new System.Windows.Forms.Button();
            this.btnInsert = new System.Windows.Forms.Button();
            this.cbFunctions = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblFunctionError = new System.Windows.Forms.Label();
            this.tbRateFunction = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnSet = new System.Windows.Forms.Button();
            this.lblDistribution = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblCurrentTransition = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnSetAll);
            this.splitContainer1.Panel1.Controls.Add(this.lbTransitions);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(5);
            this.splitContainer1.Panel1MinSize = 150;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnSetFunction);
            this.splitContainer1.Panel2.Controls.Add(this.btnClear);
            this.splitContainer1.Panel2.Controls.Add(this.lblEvaluatedRate);
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.btnCheck);
            this.splitContainer1.Panel2.Controls.Add(this.btnInsert);
            this.splitContainer1.Panel2.Controls.Add(this.cbFunctions);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Panel2.Controls.Add(this.lblFunctionError);
            this.splitContainer1.Panel2.Controls.Add(this.tbRateFunction);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.btnSet);
            this.splitContainer1.Panel2.Controls.Add(this.lblDistribution);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.lblCurrentTransition);
            this.splitContainer1.Panel2MinSize = 250;
            this.splitContainer1.Size = new System.Drawing.Size(500, 300);
            this.splitContainer1.SplitterDistance = 200;
            this.splitContainer1.TabIndex = 0;
            // 
            // btnSetAll
            // 
            this.btnSetAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetAll.Location = new System.Drawing.Point(58, 269);
            this.btnSetAll.Name = "btnSetAll";
            this.btnSetAll.Size = new System.Drawing.Size(134, 23);
            this.btnSetAll.TabIndex = 2;
            this.btnSetAll.Text = "Set all to exponential";
            this.btnSetAll.UseVisualStyleBackColor = true;
            this.btnSetAll.Click += new System.EventHandler(this.btnSetAll_Click);
            // 
            // lbTransitions
            // 
            this.lbTransitions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTransitions.FormattingEnabled = true;
            this.lbTransitions.Location = new System.Drawing.Point(12, 26);
            this.lbTransitions.Name = "lbTransitions";
            this.lbTransitions.Size = new System.Drawing.Size(180, 238);
            this.lbTransitions.TabIndex = 1;
            this.lbTransitions.SelectedIndexChanged += new System.EventHandler(this.lbTransitions_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Transitions:";
            // 
            // btnSetFunction
            // 
            this.btnSetFunction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetFunction.Location = new System.Drawing.Point(246, 114);
            this.btnSetFunction.Name = "btnSetFunction";
            this.btnSetFunction.Size = new System.Drawing.Size(33, 23);
            this.btnSetFunction.TabIndex = 14;
            this.btnSetFunction.Text = "Set";
            this.btnSetFunction.UseVisualStyleBackColor = true;
            this.btnSetFunction.Click += new System.EventHandler(this.btnSetFunction_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(120, 53);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 13;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // lblEvaluatedRate
            // 
            this.lblEvaluatedRate.AutoSize = true;
            this.lblEvaluatedRate.Location = new System.Drawing.Point(91, 219);
            this.lblEvaluatedRate.Name = "lblEvaluatedRate";
            this.lblEvaluatedRate.Size = new System.Drawing.Size(30, 13);
            this.lblEvaluatedRate.TabIndex = 12;
            this.lblEvaluatedRate.Text = "Rate";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 219);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Evaluated rate:";
            // 
            // btnCheck
            // 
            this.btnCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCheck.Location = new System.Drawing.Point(191, 113);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(49, 23);
            this.btnCheck.TabIndex = 10;
            this.btnCheck.Text = "Check";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // btnInsert
            // 
            this.btnInsert.Location = new System.Drawing.Point(169, 180);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new System.Drawing.Size(75, 23);
            this.btnInsert.TabIndex = 9;
            this.btnInsert.Text = "Insert";
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // cbFunctions
            // 
            this.cbFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctions.FormattingEnabled = true;
            this.cbFunctions.Location = new System.Drawing.Point(6, 182);
            this.cbFunctions.Name = "cbFunctions";
            this.cbFunctions.Size = new System.Drawing.Size(157, 21);
            this.cbFunctions.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 166);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(89, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Insert expression:";
            // 
            // lblFunctionError
            // 
            this.lblFunctionError.AutoEllipsis = true;
            this.lblFunctionError.AutoSize = true;
            this.lblFunctionError.ForeColor = System.Drawing.Color.Red;
            this.lblFunctionError.Location = new System.Drawing.Point(6, 143);
            this.lblFunctionError.Name = "lblFunctionError";
            this.lblFunctionError.Size = new System.Drawing.Size(79, 13);
            this.lblFunctionError.TabIndex = 6;
            this.lblFunctionError.Text = "Invalid function";
            this.lblFunctionError.Visible = false;
            // 
            // tbRateFunction
            // 
            this.tbRateFunction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRateFunction.Location = new System.Drawing.Point(6, 116);
            this.tbRateFunction.Name = "tbRateFunction";
            this.tbRateFunction.Size = new System.Drawing.Size(179, 20);
            this.tbRateFunction.TabIndex = 5;
            this.tbRateFunction.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbRateFunction_KeyUp);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 99);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Rate function:";
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(6, 53);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(108, 23);
            this.btnSet.TabIndex = 3;
            this.btnSet.Text = "Set to exponential";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // lblDistribution
            // 
            this.lblDistribution.AutoSize = true;
            this.lblDistribution.Location = new System.Drawing.Point(71, 37);
            this.lblDistribution.Name = "lblDistribution";
            this.lblDistribution.Size = new System.Drawing.Size(59, 13);
            this.lblDistribution.TabIndex = 2;
            this.lblDistribution.Text = "Distribution";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Distribution:";
            // 
            // lblCurrentTransition
            // 
            this.lblCurrentTransition.AutoSize = true;
            this.lblCurrentTransition.Location = new System.Drawing.Point(3, 9);
            this.lblCurrentTransition.Name = "lblCurrentTransition";
            this.lblCurrentTransition.Size = new System.Drawing.Size(91, 13);
            this.lblCurrentTransition.TabIndex = 0;
            this.lblCurrentTransition.Text = "Select a transition";
            // 
            // TransitionRatesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "TransitionRatesControl";
            this.Size = new System.Drawing.Size(500, 300);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
