/*
 * Opens the rewards and sensitivities dialog for the current net and signals the net as changed
 * once the dialog closes.
 */
using PetriTool;
using StochasticAnalysisComponent.Windows;

namespace StochasticAnalysisComponent.MenuItem
{
    /// <summary>
    /// Opens the rewards and sensitivities configuration dialog.
    /// </summary>
    public class RewardAndSensitivitySettingsMenuItem
    {
        private readonly PDNAppDescriptor pdnAppDescriptor;

        public RewardAndSensitivitySettingsMenuItem(PDNAppDescriptor pdnAppDescriptor)
        {
            this.pdnAppDescriptor = pdnAppDescriptor;
        }

        public void Execute()
        {
            var net = pdnAppDescriptor.CurrentPetriNet;

            // Without a loaded net only an information message is shown.
            if (net == null)
            {
                System.Windows.Forms.MessageBox.Show("Please load a Petri net first!", "No Petri net",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            RewardAndSensitivitySettingsForm rewardEditorWindow = new RewardAndSensitivitySettingsForm(pdnAppDescriptor.CurrentPetriNet);
            rewardEditorWindow.ShowDialog(pdnAppDescriptor.CurrentFormChild());
            // Runs whatever the dialog result is, so a cancelled dialog also raises the change
            // signal.
            pdnAppDescriptor.CurrentFormChild().SignalPetriNetChanged();
        }
    }
}
