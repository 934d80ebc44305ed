/*
 * Settings page for complex rewards. The list box mirrors the net's
 * ComplexRewardConfigurationCollection by index, and the fields on the right edit the selected
 * entry. Initialize must run before any handler, since they all use collection.
 * RefreshRewardConfigs supplies the state and event reward names, which feed both the insert menu
 * and the parser used by Apply and by the rewrites. Renaming or removing a reward parses,
 * transforms and reprints every stored expression.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using PetriNetBase.Reward;
using StochasticAnalysisComponent.Windows;
using ZetaModelChecker.TemporalLogics.Arithmetic;
using ZetaModelChecker.TemporalLogics.Arithmetic.FunctionExtensions;
using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;
using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

namespace StochasticAnalysisComponent.Controls
{
    /// <summary>
    /// Edits the net's complex rewards: a name and an arithmetic expression over inst(R) and acc(R)
    /// of the state and event rewards R. The reward controls keep the offered names current
    /// through RefreshRewardConfigs and rewrite the stored expressions when a reward is removed or
    /// renamed.
    /// </summary>
    public class ComplexRewardConfigurationControl : UserControl, ISettingsControl
    {
        private PetriNet net;
        private ComplexRewardConfigurationCollection collection;
        /// <summary>
        /// Names of the current state and event rewards; a complex reward may not take one of them
        /// as its name.
        /// </summary>
        private List<string> rewardNames = new List<string>();
        /// <summary>
        /// Maps each insert-menu caption to the text and caret placement that Insert applies to
        /// tbExpression; the caption in cbInsert is the key.
        /// </summary>
        private readonly Dictionary<string, FunctionInfo> functions = new Dictionary<string, FunctionInfo>();

        private readonly ListBox lbRewards;
        private readonly TextBox tbName;
        private readonly TextBox tbExpression;
        private readonly ComboBox cbInsert;
        private readonly Label lblError;
        private readonly Button btnRemove;
        private readonly Button btnSetName;
        private readonly Button btnInsert;
        private readonly Button btnApply;

        public ComplexRewardConfigurationControl()
        {
            lbRewards = new ListBox { Location = new Point(8, 8), Size = new Size(200, 300), IntegralHeight = false };
            var btnAdd = new Button { Name = "btnAddComplexReward", Text = "Add", Location = new Point(8, 315) };
            btnRemove = new Button { Name = "btnRemoveComplexReward", Text = "Remove", Location = new Point(90, 315) };
            tbName = new TextBox { Name = "tbComplexRewardName", Location = new Point(300, 8), Width = 260 };
            btnSetName = new Button { Name = "btnSetComplexRewardName", Text = "Set Name", Location = new Point(570, 7) };
            tbExpression = new TextBox { Name = "tbComplexRewardExpression", Location = new Point(300, 40), Width = 345 };
            cbInsert = new ComboBox { Name = "cbComplexRewardInsert", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(300, 72), Width = 260 };
            btnInsert = new Button { Name = "btnInsertComplexReward", Text = "Insert", Location = new Point(570, 71) };
            btnApply = new Button { Name = "btnApplyComplexReward", Text = "Apply", Location = new Point(570, 103) };
            lblError = new Label { ForeColor = Color.Red, Location = new Point(218, 140), Size = new Size(430, 40) };

            lbRewards.SelectedIndexChanged += (s, e) => ShowCurrent();
            btnAdd.Click += btnAdd_Click;
            btnRemove.Click += btnRemove_Click;
            btnSetName.Click += btnSetName_Click;
            btnInsert.Click += (s, e) => functions[(string)cbInsert.SelectedItem].Insert(tbExpression);
            btnApply.Click += btnApply_Click;

            Controls.Add(new Label { Text = "Name:", Location = new Point(218, 11), AutoSize = true });
            Controls.Add(new Label { Text = "Expression:", Location = new Point(218, 43), AutoSize = true });
            Controls.Add(new Label { Text = "Insert:", Location = new Point(218, 75), AutoSize = true });
            Controls.AddRange(new Control[] { lbRewards, btnAdd, btnRemove, tbName, btnSetName, tbExpression, cbInsert, btnInsert, btnApply, lblError });
        }

        private ComplexRewardConfiguration Current
        {
            // The list box holds only names, so its index is the only link to the collection
            // entry; -1 gives null.
            get { return lbRewards.SelectedIndex < 0 ? null : collection[lbRewards.SelectedIndex]; }
        }

        public void Initialize(PetriNet net, RewardAndSensitivitySettingsForm mainForm)
        {
            this.net = net;
            collection = net.ComplexRewardConfigurationCollection;
            // Selects the first entry, or nothing for an empty collection, and refreshes the
            // fields.
            RebindList(collection.Count > 0 ? 0 : -1);
        }

        /// <summary>
        /// Offers inst(R) and acc(R) for each of the given state and event rewards.
        /// </summary>
        public void RefreshRewardConfigs(IEnumerable<RewardBase> rewards)
        {
            rewardNames = rewards.Select(r => r.ConfigurationName).ToList();
            functions.Clear();
            foreach (var name in rewardNames)
            {
                // Both captions contain the reward name, so a name given twice makes
                // Dictionary.Add throw ArgumentException on the repeated caption.
                functions.Add("Instantaneous: inst(" + name + ")", new FunctionInfo { FunctionText = "inst(" + name + ")", SelectionOffset = name.Length + 6, SelectionLength = 0 });
                functions.Add("Accumulated: acc(" + name + ")", new FunctionInfo { FunctionText = "acc(" + name + ")", SelectionOffset = name.Length + 5, SelectionLength = 0 });
            }
            // The standard functions follow the reward entries, and the combo is bound to a fresh
            // key list on each call.
            ExpressionEditorUtil.AddStandardFunctions(functions);
            cbInsert.DataSource = functions.Keys.ToList();
        }

        /// <summary>
        /// Replaces inst(R) and acc(R) of the removed reward R by 0 in every complex reward.
        /// </summary>
        public void RemoveRewardConfigFromExpressions(string rewardName)
        {
            RewriteExpressions(expr => RemoveRewardFunctionsVisitor.RemoveRewardFunctions(expr, rewardName));
        }

        /// <summary>
        /// Replaces oldName with newName in every stored expression through RenameVariableVisitor.
        /// </summary>
        public void RenameConfigurationInRewads(string oldName, string newName)
        {
            RewriteExpressions(expr => RenameVariableVisitor.RenameVariable(expr, oldName, newName));
        }

        /// <summary>
        /// Any name parses here, so expressions still naming a removed reward can be rewritten.
        /// An expression that does not parse is left as it is.
        /// </summary>
        private void RewriteExpressions(Func<Expression, Expression> rewrite)
        {
            // Blank expressions are skipped, since there is nothing to parse.
            foreach (var reward in collection.Where(r => !String.IsNullOrWhiteSpace(r.RewardExpression)))
            {
                try
                {
                    // The stored text becomes the rewritten tree's ToString output.
                    reward.RewardExpression = rewrite(ArithmeticParser.Parse(reward.RewardExpression, FunctionBuilders(), new IVariableBuilder[0], true)).ToString();
                }
                catch (FormatException)
                {
                }
            }
            // Refreshes the fields so the open entry shows its rewritten text; this also clears
            // lblError.
            ShowCurrent();
        }

        private IFunctionBuilder[] FunctionBuilders()
        {
            // Distinct keeps ToDictionary from throwing on a repeated name. The same dictionary,
            // with every value 0.0, goes twice to the reward extension, which is appended to the
            // parser's default function builders.
            var zeros = rewardNames.Distinct().ToDictionary(n => n, n => 0.0);
            return ArithmeticParser.DefaultFunctionBuilders.Concat(new IFunctionBuilder[] { new PDN.Analysis.PetriNet.Rewards.RewardExpressionArithmeticExtensions(zeros, zeros, false) }).ToArray();
        }

        private void RebindList(int index)
        {
            // Resetting DataSource to null drops the old binding before the new name list is
            // bound. SelectedIndex is set afterwards because binding changes the selection.
            lbRewards.DataSource = null;
            lbRewards.DataSource = collection.Select(r => r.ConfigurationName).ToList();
            lbRewards.SelectedIndex = index;
            ShowCurrent();
        }

        private void ShowCurrent()
        {
            var current = Current;
            tbName.Text = current == null ? "" : current.ConfigurationName;
            tbExpression.Text = current == null ? "" : current.RewardExpression;
            lblError.Text = "";
            // Every editing control is disabled while nothing is selected, so the handlers that
            // use Current cannot run without an entry.
            foreach (Control c in new Control[] { tbName, tbExpression, btnRemove, btnSetName, btnInsert, btnApply })
            {
                c.Enabled = current != null;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string name = "ComplexReward1";
            // Counts up to the first name used neither by a complex reward nor by a state or event
            // reward. For example, with ComplexReward1 and ComplexReward2 taken, the loop ends on
            // ComplexReward3.
            for (int i = 2; collection.Any(c => c.ConfigurationName == name) || rewardNames.Contains(name); i++)
            {
                name = "ComplexReward" + i;
            }
            // A new entry starts with the expression "0" and becomes the selected one.
            collection.Add(new ComplexRewardConfiguration(name) { RewardExpression = "0" });
            RebindList(collection.Count - 1);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            int index = lbRewards.SelectedIndex;
            collection.RemoveAt(index);
            // Keeps the same position, or moves to the new last entry; an emptied collection gives
            // -1.
            RebindList(Math.Min(index, collection.Count - 1));
        }

        private void btnSetName_Click(object sender, EventArgs e)
        {
            string name = tbName.Text.Trim();
            // A name must be non-empty after trimming, unused by the other complex rewards and
            // distinct from every state or event reward name.
            if (name == "" || collection.Any(c => c != Current && c.ConfigurationName == name) || rewardNames.Contains(name))
            {
                lblError.Text = "The name is empty or already taken!";
                return;
            }
            Current.ConfigurationName = name;
            // Rebinding shows the new name and keeps the same entry selected.
            RebindList(lbRewards.SelectedIndex);
        }

        /// <summary>
        /// Stores the expression once it parses with the known rewards and the places.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // Places are offered as variables under "Places" by their hierarchical names. The
                // rewrite parse, which gets no variable builders, does not offer them.
                var places = new SimpleVariableBuilder("Places", net.GetNonVisualPlaces().Select(p => p.HierarchicalName));
                // The parsed tree's ToString is stored, and ShowCurrent puts it back into the box.
                // On a parse failure nothing is stored and the exception message appears in
                // lblError.
                Current.RewardExpression = ArithmeticParser.Parse(tbExpression.Text, FunctionBuilders(), new IVariableBuilder[] { places }, false).ToString();
                ShowCurrent();
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }
    }
}
