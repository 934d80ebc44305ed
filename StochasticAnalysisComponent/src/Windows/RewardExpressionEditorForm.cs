/*
 * Dialog for writing a reward expression, with a helper box that inserts standard functions and
 * the names of the net's places, transitions and sensitivity parameters into the text. Check and
 * OK both parse the text with ArithmeticParser, passing one variable builder per name group read
 * from the net at that moment. A parse error's message is shown, and OK then keeps the dialog
 * open. Expression returns the text as typed, so callers should use it only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using StochasticAnalysisComponent.Controls;
using ZetaModelChecker.TemporalLogics.Arithmetic;

namespace StochasticAnalysisComponent.Windows
{
    /// <summary>
    /// Edits a reward expression over the net's places, transitions and sensitivity parameters.
    /// The insert box offers the standard functions and every name; OK accepts only an expression
    /// that parses with those names.
    /// </summary>
    public class RewardExpressionEditorForm : Form
    {
        private readonly PetriNet net;
        private readonly TextBox tbExpression;
        private readonly ComboBox cbFunctions;
        private readonly Label lblError;
        /// <summary>
        /// Maps each entry of the insert box to the FunctionInfo that inserts it; filled once in
        /// the constructor.
        /// </summary>
        private readonly Dictionary<string, FunctionInfo> functions = new Dictionary<string, FunctionInfo>();

        public RewardExpressionEditorForm(PetriNet net, string expression)
        {
            this.net = net;

            ExpressionEditorUtil.AddStandardFunctions(functions);
            ExpressionEditorUtil.AddPlaces(functions, net);
            ExpressionEditorUtil.AddTransitions(functions, net);
            ExpressionEditorUtil.AddSensitivityParameters(functions, net);

            tbExpression = new TextBox { Text = expression, Location = new Point(12, 12), Width = 456 };
            // The box shows a copy of the keys taken here, so its entries stay fixed while the
            // dialog is open.
            cbFunctions = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 42), Width = 375, DataSource = functions.Keys.ToList() };
            var btnInsert = new Button { Text = "Insert", Location = new Point(393, 41) };
            lblError = new Label { ForeColor = Color.Red, Location = new Point(12, 72), Width = 456 };
            var btnCheck = new Button { Text = "Check", Location = new Point(12, 100) };
            var btnOK = new Button { Text = "OK", Location = new Point(312, 100) };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(393, 100) };
            // Inserts the selected entry into the expression box through its FunctionInfo.
            btnInsert.Click += (s, e) => functions[(string)cbFunctions.SelectedItem].Insert(tbExpression);
            btnCheck.Click += (s, e) => CheckExpression();
            btnOK.Click += (s, e) =>
            {
                if (CheckExpression())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };

            Text = "Reward Expression";
            ClientSize = new Size(480, 135);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { tbExpression, cbFunctions, btnInsert, lblError, btnCheck, btnOK, btnCancel });
        }

        public string Expression
        {
            get { return tbExpression.Text; }
        }

        /// <summary>
        /// Returns true when the text parses; any exception from the parser is caught and its
        /// message shown.
        /// </summary>
        private bool CheckExpression()
        {
            try
            {
                // The name lists are read from the net on every call, so names are checked against
                // the net as it is at that moment.
                ArithmeticParser.Parse(tbExpression.Text, ArithmeticParser.DefaultFunctionBuilders, new IVariableBuilder[]
                {
                    new SimpleVariableBuilder("Places", net.GetNonVisualPlaces().Select(p => p.HierarchicalName)),
                    new SimpleVariableBuilder("Transitions", net.GetTransitions().Select(t => t.HierarchicalName)),
                    new SimpleVariableBuilder("Sensitivity", net.SensitivityNetParameterCollection.Select(p => p.Name))
                }, false);
                lblError.Text = "";
                return true;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
                return false;
            }
        }
    }
}
