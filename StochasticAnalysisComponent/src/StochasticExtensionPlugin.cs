/*
 * Hooks three stochastic-analysis menu entries into the host application when it initializes the
 * plugin. Each entry's handler forwards a click to a menu item object that is built once from the
 * same app descriptor and reused on every click.
 */
using System;
using PetriNetBase;
using PetriTool;
using StochasticAnalysisComponent.MenuItem;

namespace StochasticAnalysisComponent {

    [ToolVersion("1.3")]
    [AddinAuthor("Jane Doe & John Roe")]
    public class StochasticExtensionPlugin : IPDNPlugin {

        private PDNAppDescriptor descriptor;
        private RewardAndSensitivitySettingsMenuItem rewardAndSensitivitySettingsMenuItem;
        private StochasticAnalysisMenuItem stochasticAnalysisMenuItem;
        private MtffAnalysisMenuItem mtffAnalysisMenuItem;

        public void Initialize(PDNAppDescriptor appDescriptor) {
            this.descriptor = appDescriptor;
            // The menu item objects are created before the handlers are registered, so the lambdas
            // never see a null field.
            this.rewardAndSensitivitySettingsMenuItem = new RewardAndSensitivitySettingsMenuItem(this.descriptor);
            this.stochasticAnalysisMenuItem = new StochasticAnalysisMenuItem(this.descriptor);
            this.mtffAnalysisMenuItem = new MtffAnalysisMenuItem(this.descriptor);

            // Only the settings entry calls Execute; the other two entries run ExecuteWorkflow.
            this.descriptor.AddPluginMenuItem("Stochastic Analysis\\Reward and Sensitivity Settings", (s, args) => {
                this.rewardAndSensitivitySettingsMenuItem.Execute();
            });
            this.descriptor.AddPluginMenuItem("Stochastic Analysis\\Stochastic Analysis", (s, args) => {
                this.stochasticAnalysisMenuItem.ExecuteWorkflow();
            });
            this.descriptor.AddPluginMenuItem("Stochastic Analysis\\Mean Time to First Failure", delegate (Object s, EventArgs args) {
                this.mtffAnalysisMenuItem.ExecuteWorkflow();
            });
        }
    }
}
