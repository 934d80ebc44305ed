/*
 * Edits the event reward configurations of a Petri net. It lists them, adds, removes and renames
 * them, and edits each one's source and target CTL conditions and its function through modal
 * dialogs. Initialize must run before Start, because Start binds the list and fills the editors
 * from the collection and selection that Initialize sets. The field current is the selection that
 * every handler reads and changes. Each add, remove or rename is passed to the complex reward
 * control on the main settings form so its expressions keep matching the configuration names.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using StochasticAnalysisComponent.Windows;
using PetriNetBase.Reward;
using PetriNetBase;
using MDDAnalysisComponent;

namespace StochasticAnalysisComponent.Controls
{
    public partial class EventRewardConfigurationControl : UserControl
    {
        private RewardAndSensitivitySettingsForm mainSettings;
        private EventRewardConfigurationCollection collection;
        /// <summary>
        /// The configuration shown in the editors, or null when none is selected.
        /// </summary>
        private EventRewardConfiguration current;
        private PetriNet net;
        /// <summary>
        /// True while RebindList resets the list's data source, so handlers that test it ignore the
        /// selection changes that rebinding fires.
        /// </summary>
        bool binding = false;

        public EventRewardConfigurationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks the first configuration as current, or null when the collection is empty.
        /// </summary>
        public void Initialize(RewardAndSensitivitySettingsForm mainForm, PetriNet petriNet)
        {
            net = petriNet;
            mainSettings = mainForm;
            collection = petriNet.EventRewardConfigurationCollection;
            current = collection.Count > 0 ? collection[0] : null;
        }

        public void Start()
        {
            RebindList();
            UpdateCurrent();
        }

        /// <summary>
        /// With no selection it clears the editors and disables the name box and every edit button,
        /// so the editing handlers are not reached without a configuration.
        /// </summary>
        void UpdateCurrent()
        {
            if (current == null)
            {
                lblConfigName.Text = "Select a configuration";
                tbConfigName.Text = "";
                tbConfigName.Enabled = false;
                tbCtlSource.Text = "";
                tbCtlTarget.Text = "";
                tbEventExpr.Text = "";
                btnSetName.Enabled = false;
                btnEditCtlSource.Enabled = false;
                btnEditCtlTarget.Enabled = false;
                btnEditEventExpr.Enabled = false;
                btnRemoveReward.Enabled = false;               
                return;
            }

            tbConfigName.Enabled = true;
            lblConfigName.Text = current.ConfigurationName;
            tbConfigName.Text = current.ConfigurationName;
            tbCtlSource.Text = current.CtlSource;
            tbCtlTarget.Text = current.CtlTarget;
            tbEventExpr.Text = current.Function;
            btnSetName.Enabled = true;
            btnEditCtlSource.Enabled = true;
            btnEditCtlTarget.Enabled = true;
            btnEditEventExpr.Enabled = true;
            btnRemoveReward.Enabled = true;
        }

        private void RebindList()
        {
            binding = true;
            // The index is read before the data source is cleared; -1 leaves the list with nothing
            // selected.
            int index = current == null ? -1 : collection.IndexOf(current);
            // Binding a fresh copy makes the list reload, so added, removed or renamed items show;
            // under Mono the same collection keeps its old position, out of range once it shrank.
            lbRewardConfigurations.DataSource = null;
            // The list holds a copy in collection order, so list indices match collection indices.
            lbRewardConfigurations.DataSource = collection.ToList();
            lbRewardConfigurations.DisplayMember = "ConfigurationName";
            lbRewardConfigurations.SelectedIndex = index;
            btnRemoveReward.Enabled = index >= 0;
            binding = false;
        }

        private bool CheckName(string name)
        {            
            // Current is excluded, so its own unchanged name still passes; a name used by a state
            // reward configuration fails as well.
            bool check = collection.Count(r => !r.Equals(current) && r.ConfigurationName == name) == 0;
            check &= net.StateRewardConfigurationCollection.Count(r => r.ConfigurationName == name) == 0;

            // A taken name shows the error label and disables Rename.
            lblConfigNameError.Visible = !check;
            btnSetName.Enabled = check;

            return check;
        }

        private void btnAddReward_Click(object sender, EventArgs e)
        {
            // Tries EventRewardConfiguration1, then 2, 3 and so on until neither collection uses
            // the name; if 1 and 2 exist, the loop ends at 3 with count at 4.
            string name = "EventRewardConfiguration1";
            int count = 2;
            while (collection.Any(c => c.ConfigurationName == name) || net.StateRewardConfigurationCollection.Any(c => c.ConfigurationName == name))
            {
                name = "EventRewardConfiguration" + count++;
            }

            // A new configuration starts with both CTL conditions false and a function of 0.
            current = new EventRewardConfiguration(name)
            {
                CtlSource = "false",
                CtlTarget = "false",
                Function = "0"
            };

            // Every transition of the net starts out selected.
            current.SelectedTransitionIds.UnionWith(net.GetTransitions().Select(t => t.Id));

            collection.Add(current);

            // Refresh the expression controls
            mainSettings.ComplexRewardConfigurationControl.RefreshRewardConfigs(
                collection.Union<RewardBase>(net.StateRewardConfigurationCollection));

            // Current is already in the collection, so rebinding shows it selected.
            RebindList();
            UpdateCurrent();
        }

        private void btnRemoveReward_Click(object sender, EventArgs e)
        {
            int oldIdx = collection.IndexOf(current);
            // Selection moves to the item that takes the removed one's place, or to the previous
            // one when the last item is removed; with 3 items, removing index 2 selects index 1,
            // and removing the only item leaves current null.
            int newIdx = oldIdx == collection.Count - 1 ? oldIdx - 1 : oldIdx;
            collection.RemoveAt(oldIdx);
            // Kept so its name can be removed from expressions after current has moved on.
            var toDelete = current;
            current = newIdx >= 0 ? collection[newIdx] : null;

            // Refresh the expression controls
            mainSettings.ComplexRewardConfigurationControl.RefreshRewardConfigs(
                collection.Union<RewardBase>(net.StateRewardConfigurationCollection));

            // Delete the configuration from expressions
            mainSettings.ComplexRewardConfigurationControl.RemoveRewardConfigFromExpressions(toDelete.ConfigurationName);

            RebindList();
            UpdateCurrent();
        }

        private void lbRewardConfigurations_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (binding)
            {
                return;
            }
            int index = lbRewardConfigurations.SelectedIndex;
            // Because the list is bound to a copy in collection order, its index maps straight to
            // the collection.
            current = index == -1 ? null : collection[index];
            btnRemoveReward.Enabled = current != null;
            UpdateCurrent();
        }

        private void tbConfigName_TextChanged(object sender, EventArgs e)
        {
            if (binding)
            {
                return;
            }
            // Only validates; the name is applied by Rename.
            CheckName(tbConfigName.Text);
        }

        private void btnSetName_Click(object sender, EventArgs e)
        {
            // Returns without changes when the name is taken or unchanged.
            if (!CheckName(tbConfigName.Text))
            {
                return;
            }
            // The old name is captured before it is overwritten so references to it can be
            // renamed.
            string old = current.ConfigurationName;
            if (old == tbConfigName.Text)
            {
                return;
            }
            current.ConfigurationName = tbConfigName.Text;

            mainSettings.ComplexRewardConfigurationControl.RenameConfigurationInRewads(old, current.ConfigurationName);

            // Refresh the expression controls
            mainSettings.ComplexRewardConfigurationControl.RefreshRewardConfigs(
                collection.Union<RewardBase>(net.StateRewardConfigurationCollection));            

            RebindList();
        }

        private void btnEditCtlSource_Click(object sender, EventArgs e)
        {
            if (current == null)
            {
                return;
            }

            // The dialog opens on the current source condition, or an empty string if it is null;
            // the result is stored only on OK.
            FormCTLExpression form = new FormCTLExpression
            {
                Text = "Source CTL Expression",
                PetriNet = net,
                Expression = current.CtlSource ?? "",
                StartPosition = FormStartPosition.CenterParent
            };

            var result = form.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }
            current.CtlSource = form.Expression;
            tbCtlSource.Text = form.Expression;
        }

        private void btnEditCtlTarget_Click(object sender, EventArgs e)
        {
            if (current == null)
            {
                return;
            }

            // Same flow as the source dialog, applied to the target condition.
            FormCTLExpression form = new FormCTLExpression
            {
                Text = "Target CTL Expression",
                PetriNet = net,
                Expression = current.CtlTarget ?? "",
                StartPosition = FormStartPosition.CenterParent
            };

            var result = form.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }
            current.CtlTarget = form.Expression;
            tbCtlTarget.Text = form.Expression;
        }

        private void btnEditEventExpr_Click(object sender, EventArgs e)
        {
            if (current == null)
            {
                return;
            }

            // Cancelling leaves the function and the text box unchanged.
            RewardExpressionEditorForm form = new RewardExpressionEditorForm(net, current.Function)
            {
                Text = "Function Expression"
            };
            var result = form.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }
            tbEventExpr.Text = form.Expression;
            current.Function = form.Expression;
        }
    }
}
