/*
 * Builds the settings window: one tab per editor control plus a Close button, every control bound
 * to the same net. The constructor creates the controls, adds the tabs and then initializes the
 * controls in a fixed order. The sensitivity controls call back into this form, using
 * TransitionRatesControl to rewrite or re-evaluate rate functions and RefreshControl to have the
 * rates tab and the configurations tab reload after a change. Opening the rates tab re-evaluates
 * the rates with the net's active configuration.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using PetriNetBase.Reward;
using StochasticAnalysisComponent.Controls;

namespace StochasticAnalysisComponent.Windows
{
    /// <summary>
    /// Tabs for the net's state, event and complex rewards, the transition rates and the
    /// sensitivity parameters and configurations. Every tab edits the net in place.
    /// </summary>
    public class RewardAndSensitivitySettingsForm : Form
    {
        private readonly TabControl tabs;
        private readonly TabPage ratesPage;
        /// <summary>
        /// Kept in a field so RefreshControl can reach it.
        /// </summary>
        private readonly SensitivityConfigurationsControl sensitivityConfigurationsControl;

        public RewardAndSensitivitySettingsForm(PetriNet net)
        {
            var stateRewards = new RewardConfigurationsControl { Dock = DockStyle.Fill };
            var eventRewards = new EventRewardConfigurationControl { Dock = DockStyle.Fill };
            ComplexRewardConfigurationControl = new ComplexRewardConfigurationControl { Dock = DockStyle.Fill };
            TransitionRatesControl = new TransitionRatesControl { Dock = DockStyle.Fill };
            var sensitivityParameters = new SensitivityParametersControl { Dock = DockStyle.Fill };
            sensitivityConfigurationsControl = new SensitivityConfigurationsControl { Dock = DockStyle.Fill };

            tabs = new TabControl { Dock = DockStyle.Fill };
            AddPage("State Rewards", stateRewards);
            AddPage("Event Rewards", eventRewards);
            AddPage("Complex Rewards", ComplexRewardConfigurationControl);
            // The page is kept so the tab handler can recognise when the rates tab is opened.
            ratesPage = AddPage("Transition Rates", TransitionRatesControl);
            AddPage("Sensitivity Parameters", sensitivityParameters);
            AddPage("Sensitivity Configurations", sensitivityConfigurationsControl);
            tabs.SelectedIndexChanged += (s, e) =>
            {
                if (tabs.SelectedTab == ratesPage)
                {
                    // Runs on each visit, so the rates shown match whichever configuration is
                    // active when the tab is opened.
                    TransitionRatesControl.CurrentVariableConfigurationChanged(net.CurrentSensitivityConfiguration);
                }
            };

            // Also set as the CancelButton, so Escape closes the form with the same OK result.
            var btnClose = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 35 };
            buttons.Controls.Add(btnClose);

            Text = "Reward and Sensitivity Settings";
            ClientSize = new Size(900, 620);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = btnClose;
            // The fill-docked tabs are added before the bottom-docked panel, so the panel takes
            // its strip first and the tabs fill the rest.
            Controls.Add(tabs);
            Controls.Add(buttons);

            // The complex reward control is set up first: the reward controls report their
            // changes to it.
            ComplexRewardConfigurationControl.Initialize(net, this);
            // State and event rewards are passed together as RewardBase items; Union also drops
            // duplicates.
            ComplexRewardConfigurationControl.RefreshRewardConfigs(net.StateRewardConfigurationCollection.Union<RewardBase>(net.EventRewardConfigurationCollection));
            stateRewards.Initialize(this, net);
            stateRewards.Start();
            eventRewards.Initialize(this, net);
            eventRewards.Start();
            // Initialized before the sensitivity controls, which call into it once the user edits
            // parameters or configurations.
            TransitionRatesControl.Initialize(net.GetTransitions(), net.SensitivityNetParameterCollection);
            TransitionRatesControl.Start();
            sensitivityParameters.Initialize(net, this);
            sensitivityConfigurationsControl.Initialize(net, this);
        }

        public ComplexRewardConfigurationControl ComplexRewardConfigurationControl { get; private set; }

        public TransitionRatesControl TransitionRatesControl { get; private set; }

        private TabPage AddPage(string title, Control control)
        {
            var page = new TabPage(title);
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// Tells the tabs that depend on the sensitivity parameters or configurations to show them again.
        /// </summary>
        public void RefreshControl(ControlToUpdate control)
        {
            // Values other than these two are ignored.
            switch (control)
            {
                case ControlToUpdate.SensitivityVariables:
                    TransitionRatesControl.RefreshVariableList();
                    break;
                case ControlToUpdate.SensitivityConfigurations:
                    sensitivityConfigurationsControl.RefreshConfigurations();
                    break;
            }
        }
    }
}
