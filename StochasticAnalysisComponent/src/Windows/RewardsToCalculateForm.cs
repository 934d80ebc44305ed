/*
 * A dialog for choosing which rewards of a Petri net to compute. It moves rewards between an
 * available list and a selected list. For each selected state or event reward it records whether
 * instantaneous and/or accumulated values are wanted, and which sensitivity parameters apply. The
 * constructor parses every complex reward expression to learn which rewards it references, and
 * offers a complex reward only when all of those are offered too. The select and unselect handlers
 * change the two backing lists and `current`, then rebind both list boxes and refresh the settings
 * pane. OK splits the selection by type and flag into the public result properties; any other
 * close leaves them null with DialogResult Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using StochasticAnalysisComponent.Controls;
using ZetaModelChecker.TemporalLogics.Arithmetic;
using ZetaModelChecker.TemporalLogics.Arithmetic.FunctionExtensions;
using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;
using PetriNetBase;
using PetriNetBase.Reward;

namespace StochasticAnalysisComponent.Windows
{
    public partial class RewardsToCalculateForm : Form
    {
        /// <summary>
        /// Per-reward choices, stored in `settings` under the reward's configuration name;
        /// Variables holds the names of checked sensitivity parameters.
        /// </summary>
        private class RewardSettings
        {
            public RewardSettings()
            {
                Variables = new HashSet<string>();
            }

            public bool Instantaneous { get; set; }

            public bool Accumulated { get; set; }

            public HashSet<string> Variables { get; private set; }
        }

        private readonly PetriNet net;
        private readonly bool steadyState;

        private readonly List<RewardBase> availableRewards;
        private readonly List<RewardBase> selectedRewards;
        /// <summary>
        /// The reward whose settings are shown; the handlers only ever set it to null or to an
        /// element of selectedRewards.
        /// </summary>
        private RewardBase current;

        private readonly List<string> variables;
        /// <summary>
        /// An entry is created the first time a reward is selected and is kept after it is
        /// unselected, so reselecting it restores the earlier flags.
        /// </summary>
        private readonly Dictionary<string, RewardSettings> settings;
        /// <summary>
        /// Both maps take a complex reward name to the reward names its expression references; they
        /// are filled by FindDependencies and indexed by SelectAvailableComplexRewards.
        /// </summary>
        private Dictionary<string, List<string>> complexRewardInstDependencies;
        private Dictionary<string, List<string>> complexRewardAccDependencies;

        /// <summary>
        /// Set by the OK and Cancel handlers so that FormClosed does not overwrite the DialogResult
        /// they chose.
        /// </summary>
        private bool apiClose;

        public RewardsToCalculateForm(PetriNet net, bool explicitStateSpace, bool steadyState)
        {
            InitializeComponent();

            this.net = net;
            this.steadyState = steadyState;
            cbInst.Visible = !steadyState;
            cbAccumulated.Visible = !steadyState;

            // Must run before SelectAvailableComplexRewards, which looks up every complex reward
            // name in the dependency maps.
            FindDependencies(net.ComplexRewardConfigurationCollection,
                new HashSet<string>(net.StateRewardConfigurationCollection.Select(r => r.ConfigurationName).Union(net.EventRewardConfigurationCollection.Select(r => r.ConfigurationName))));

            // With an explicit state space, only state rewards without CTL-based rewards are
            // offered and event rewards are dropped; otherwise every state and event reward is
            // offered.
            var stateRewards = net.StateRewardConfigurationCollection.Where(r => (!explicitStateSpace || r.CtlBasedRewards.Count == 0)).OfType<RewardBase>().Union(
                net.EventRewardConfigurationCollection.Where(er => (!explicitStateSpace))).
                ToList();
            var complexRewards = SelectAvailableComplexRewards(stateRewards, net.ComplexRewardConfigurationCollection.OfType<RewardBase>().ToList());

            availableRewards = new List<RewardBase>(stateRewards);
            availableRewards.AddRange(complexRewards);

            selectedRewards = new List<RewardBase>(availableRewards.Count);

            variables = new List<string>(net.SensitivityNetParameterCollection.Select(p => p.Name));
            settings = new Dictionary<string, RewardSettings>();

            // Item i of the checked list is variables[i]; ItemCheck and UpdateDetails both rely on
            // this order.
            clbSensitivityVariables.DataSource = variables;

            RebindAvailableList(availableRewards.Count > 0 ? 0 : -1);
            RebindSelectedList();

            // `current` is still null here, so the pane shows the prompt and hides the settings.
            UpdateDetails();
        }

        public List<StateRewardConfiguration> InstantaneousStateRewards { get; private set; }

        public List<StateRewardConfiguration> AccumulatedStateRewards { get; private set; }

        public List<EventRewardConfiguration> AccumulatedEventRewards { get; private set; }

        public List<EventRewardConfiguration> InstantaneousEventRewards { get; private set; }

        public List<ComplexRewardConfiguration> ComplexRewards { get; private set; }

        public Dictionary<string, HashSet<string>> SensitivitiesForRewards { get; private set; }

        /// <summary>
        /// Registers every state and event reward name with the parser (valued 0) so that
        /// expressions referencing them parse. Collects referenced names per complex reward. A
        /// repeated complex reward name makes Dictionary.Add throw.
        /// </summary>
        private void FindDependencies(ComplexRewardConfigurationCollection complexRewards, HashSet<string> vars)
        {
            complexRewardInstDependencies = new Dictionary<string, List<string>>();
            complexRewardAccDependencies = new Dictionary<string, List<string>>();

            var standardFunctionBuilders = ArithmeticParser.DefaultFunctionBuilders;
            var standardFunctionBuildersWithRewards = new IFunctionBuilder[standardFunctionBuilders.Length + 1];

            standardFunctionBuilders.CopyTo(standardFunctionBuildersWithRewards, 0);
            standardFunctionBuildersWithRewards[standardFunctionBuilders.Length] = new PDN.Analysis.PetriNet.Rewards.RewardExpressionArithmeticExtensions(
                vars.ToDictionary(k => k, v => (double)0), vars.ToDictionary(k => k, v => (double)0), false);

            // Exposes the hierarchical names of non-visual places as the "Places" variable, so
            // expressions using places also parse.
            var additionalVars = new IVariableBuilder[]{
				new SimpleVariableBuilder ("Places", net.GetNonVisualPlaces ().Select (p => p.HierarchicalName))
			};

            foreach (var rcc in complexRewards)
            {
                var expr = ArithmeticParser.Parse (rcc.RewardExpression, standardFunctionBuildersWithRewards, additionalVars, false);
                var visitor = new GatherRewardReferencesVisitor ();

                expr.Accept (visitor);

                complexRewardInstDependencies.Add(rcc.ConfigurationName, new List<string>(visitor.InstantaneousReferences));
                complexRewardAccDependencies.Add(rcc.ConfigurationName, new List<string>(visitor.AccumulatedReferences));
            }
        }

        /// <summary>
        /// Keeps a complex reward only if each referenced name is among the offered state and event
        /// rewards. Example: if it references R1 instantaneously and R2 accumulated, and R2 was
        /// dropped for the explicit state space, it is not offered. References to other complex
        /// rewards also exclude it, since only state and event names are in the set.
        /// </summary>
        private List<RewardBase> SelectAvailableComplexRewards (List<RewardBase> stateRewards, List<RewardBase> complexRewards) {
            var result = new List<RewardBase> ();
            var stateRewardNames = new HashSet<string> (stateRewards.Select (r => r.ConfigurationName));

            foreach (var complexReward in complexRewards) {
                var available = true;

                // In steady state, any accumulated reference rules the complex reward out at once.
                if (steadyState && complexRewardAccDependencies [complexReward.ConfigurationName].Count > 0)
                    continue;

                foreach (var referencedReward in complexRewardAccDependencies[complexReward.ConfigurationName]) {
                    available &= stateRewardNames.Contains (referencedReward);
                }

                foreach (var referencedReward in complexRewardInstDependencies[complexReward.ConfigurationName]) {
                    available &= stateRewardNames.Contains (referencedReward);
                }

                if (available) {
                    result.Add (complexReward);
                }
            }

            return result;
        }


        /// <summary>
        /// Setting cbInst.Checked here can raise cbInst_CheckedChanged, which writes the same value
        /// back and calls this again. The second pass changes nothing, so no further events fire.
        /// </summary>
        private void UpdateDetails()
        {
            if (current == null) {
                lblCurrentName.Text = "Select a reward";
                panRewardSettings.Visible = false;
                return;
            }

            if (current is ComplexRewardConfiguration) {
                lblCurrentName.Text = "No additional settings for complex rewards";
                panRewardSettings.Visible = false;
                return;
            }

            var curSettings = settings[current.ConfigurationName];

            lblCurrentName.Text = current.ConfigurationName;

            panRewardSettings.Visible = true;
            cbInst.Checked = curSettings.Instantaneous;
            cbAccumulated.Checked = curSettings.Accumulated;

            // The sensitivity list is shown only in steady state and for an instantaneous reward.
            if (!curSettings.Instantaneous || !steadyState)
            {
                panSensitivitySettings.Visible = false;
                return;
            }

            panSensitivitySettings.Visible = true;

            for (var i = 0; i < variables.Count; i++)
            {
                // SetItemCheckState raises ItemCheck, which writes the same state back into
                // curSettings.Variables, so this loop leaves the set unchanged.
                clbSensitivityVariables.SetItemCheckState(i, (curSettings.Variables.Contains(variables[i])) ? CheckState.Checked : CheckState.Unchecked);
            }
        }

        /// <summary>
        /// An index of -1 clears the selection and disables the select button.
        /// </summary>
        private void RebindAvailableList(int index)
        {
            // A fresh copy forces a rebind: under Mono the same list instance keeps its old
            // position, out of range once the list shrank.
            lbAvailableRewards.DataSource = null;
            lbAvailableRewards.DataSource = availableRewards.ToList();
            lbAvailableRewards.DisplayMember = "ConfigurationName";
            lbAvailableRewards.SelectedIndex = index;
            btnSelectReward.Enabled = index >= 0;
        }

        private void RebindSelectedList()
        {
            // Keeps the current reward highlighted after rebinding; -1 if there is none.
            var index = (current == null) ? -1 : selectedRewards.IndexOf(current);

            lbSelectedRewards.DataSource = null;
            lbSelectedRewards.DataSource = selectedRewards.ToList();
            lbSelectedRewards.DisplayMember = "ConfigurationName";
            lbSelectedRewards.SelectedIndex = index;
            btnUnselectReward.Enabled = index >= 0;
        }

        private void btnSelectReward_Click(object sender, EventArgs e)
        {
            var index = lbAvailableRewards.SelectedIndex;
            // The highlight stays at the same position, or steps back one if the last item was
            // taken. Example: in [A,B,C], taking C at index 2 selects B at 1; taking A at 0 leaves
            // index 0, now B. Taking the only item gives -1.
            var indexForAvailable = (index == availableRewards.Count - 1) ? index - 1 : index;

            var item = (RewardBase)lbAvailableRewards.SelectedItem;

            availableRewards.Remove(item);
            selectedRewards.Add(item);
            current = item;

            if (!settings.ContainsKey(current.ConfigurationName))
            {
                // A first-time selection defaults to instantaneous only. In steady state the check
                // boxes are hidden, so this default is what OK uses.
                settings.Add(current.ConfigurationName, new RewardSettings {Instantaneous = true});
            }

            RebindAvailableList(indexForAvailable);
            RebindSelectedList();
            UpdateDetails();
        }

        private void btnUnselectReward_Click(object sender, EventArgs e)
        {
            var index = lbSelectedRewards.SelectedIndex;
            // Example: in selected [X,Y], removing Y at index 1 makes X current; removing the only
            // item leaves `current` null.
            var indexForSelected = (index == selectedRewards.Count - 1) ? index - 1 : index;

            var item = (RewardBase)lbSelectedRewards.SelectedItem;

            selectedRewards.Remove(item);
            // The returned reward goes to the end of the available list; that list keeps its
            // previous highlighted index.
            availableRewards.Add(item);
            current = (indexForSelected >= 0) ? selectedRewards[indexForSelected] : null;

            RebindAvailableList(lbAvailableRewards.SelectedIndex);
            RebindSelectedList();
            UpdateDetails();
        }

        private void lbAvailableRewards_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnSelectReward.Enabled = lbAvailableRewards.SelectedIndex >= 0;
        }

        private void lbSelectedRewards_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnUnselectReward.Enabled = lbSelectedRewards.SelectedIndex >= 0;
            // The list box is bound to a copy of selectedRewards in the same order, so its index
            // maps directly into selectedRewards.
            current = (lbSelectedRewards.SelectedIndex == -1) ? null : selectedRewards[lbSelectedRewards.SelectedIndex];

            UpdateDetails();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            apiClose = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// A close not made through OK or Cancel, such as the title bar, reports Cancel and leaves
        /// the result properties null.
        /// </summary>
        private void RewardsToCalculateForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (apiClose)
            {
                return;
            }

            DialogResult = DialogResult.Cancel;
        }

        private void clbSensitivityVariables_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // The sensitivity list is visible only while a state or event reward is current, so
            // `current` has a settings entry here.
            var curSettings = settings[current.ConfigurationName];

            if (e.NewValue == CheckState.Checked)
                curSettings.Variables.Add(variables[e.Index]);
            else if (e.NewValue == CheckState.Unchecked)
                curSettings.Variables.Remove(variables[e.Index]);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            apiClose = true;

            // Each list keeps the selection order and holds only rewards whose stored flag is set;
            // one reward can appear in both its instantaneous and accumulated lists.
            InstantaneousStateRewards = new List<StateRewardConfiguration>(selectedRewards.OfType<StateRewardConfiguration>().Where(src => settings[src.ConfigurationName].Instantaneous));
            AccumulatedStateRewards = new List<StateRewardConfiguration>(selectedRewards.OfType<StateRewardConfiguration>().Where(src => settings[src.ConfigurationName].Accumulated));
            InstantaneousEventRewards = new List<EventRewardConfiguration>(selectedRewards.OfType<EventRewardConfiguration>().Where(src => settings[src.ConfigurationName].Instantaneous));
            AccumulatedEventRewards = new List<EventRewardConfiguration>(selectedRewards.OfType<EventRewardConfiguration>().Where(src => settings[src.ConfigurationName].Accumulated));
            ComplexRewards = new List<ComplexRewardConfiguration>(selectedRewards.OfType<ComplexRewardConfiguration>());


            SensitivitiesForRewards = new Dictionary<string, HashSet<string>>();

            // Enumerates every settings entry with Instantaneous set, and adds each Variables set
            // itself rather than a copy.
            foreach (var s in settings.Where(s => s.Value.Instantaneous)) {
                SensitivitiesForRewards.Add (s.Key, s.Value.Variables);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void cbInst_CheckedChanged(object sender, EventArgs e)
        {
            var curSettings = settings[current.ConfigurationName];

            curSettings.Instantaneous = cbInst.Checked;
            // Re-run so that the sensitivity panel appears or hides with the new instantaneous
            // flag.
            UpdateDetails();
        }

        private void cbAccumulated_CheckedChanged(object sender, EventArgs e)
        {
            var curSettings = settings[current.ConfigurationName];

            curSettings.Accumulated = cbAccumulated.Checked;
        }
    }
}
