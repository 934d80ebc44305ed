/*
 * Builds a dialog that gathers several analysis tools for one Petri net and enables them according
 * to the net's type. The constructor takes the net and the host descriptor, fills in the title,
 * and disables buttons for coloured nets or nets with inhibitor arcs. It creates the stochastic
 * menu items only for uncoloured nets. Each click handler passes the descriptor, and in some cases
 * the net, to a separate analysis component: MDD-based checks share one helper, CEGAR tools open
 * as modeless windows, and net properties open modally.
 */
using System;
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;
using MDDAnalysisComponent;
using FormalMethodsAnalysisComponent;
using AdjacencyAnalysisModule;
using PDN_CEGAR_plugin;

namespace AggregatedNetAnalysis
{
    public partial class FormPNAnalysis : Form
    {
        PetriNet pn;
        PDNAppDescriptor appDescriptor;
        /// <summary>
        /// These three are created only for nets without coloured nodes. For coloured nets they
        /// stay null while their buttons are disabled, so the user cannot reach their click
        /// handlers.
        /// </summary>
        StochasticAnalysisComponent.MenuItem.RewardAndSensitivitySettingsMenuItem rewardAndSensitivitySettingsMenuItem;
        StochasticAnalysisComponent.MenuItem.StochasticAnalysisMenuItem stochasticAnalysisMenuItem;
        StochasticAnalysisComponent.MenuItem.MtffAnalysisMenuItem mtffAnalysisMenuItem;

        public FormPNAnalysis(PetriNet pn, PDNAppDescriptor appDescriptor)
        {
            this.pn = pn;
            this.appDescriptor = appDescriptor;

            // This must come before the title is edited, because the label exists only after
            // InitializeComponent has run.
            InitializeComponent();
            // The designer text is a format string, so a net named Mutex gives "Analysis of Net
            // Mutex", and a coloured net then gets " (CPN)" appended.
            lblTitle.Text = String.Format(lblTitle.Text, pn.Name);

            var nettype = pn.GetNetType();

            if (nettype.HasColouredNode)
            {
                btnShowGeneralProperties.Enabled = false;
                btnInvariantAnalysis.Enabled = false;
                btnRewardSensitivitySettings.Enabled = false;
                btnStochasticAnalysis.Enabled = false;
                btnMTFF.Enabled = false;
                lblTitle.Text += " (CPN)";
            }
            else
            {
                rewardAndSensitivitySettingsMenuItem = new StochasticAnalysisComponent.MenuItem.RewardAndSensitivitySettingsMenuItem(appDescriptor);
                stochasticAnalysisMenuItem = new StochasticAnalysisComponent.MenuItem.StochasticAnalysisMenuItem(appDescriptor);
                mtffAnalysisMenuItem = new StochasticAnalysisComponent.MenuItem.MtffAnalysisMenuItem(appDescriptor);
            }
            
            // This is checked separately from colouring, so a net with an inhibitor arc loses the
            // general-properties button whether or not it is coloured.
            if (nettype.HasInhibitorArc)
            {
                btnShowGeneralProperties.Enabled = false;
            }
        }

        private void btnShowGeneralProperties_Click(object sender, EventArgs e)
        {
            FormalMethodsAnalysis analyser = new FormalMethodsAnalysis(appDescriptor);
            FormNetProperties frmNetProperties = new FormNetProperties(pn, appDescriptor, analyser);
            frmNetProperties.ShowDialog();
        }

        /// <summary>
        /// Shared by the three CTL buttons and the LTL button, which differ only in the GUI
        /// function they pass; the analysis is given the descriptor rather than the net.
        /// </summary>
        private void RunMDDAnalysis(MDDAnalysis.GUIFunctions function)
        {
            if (pn != null)
            {
                MDDAnalysis mdd = new MDDAnalysis();
                mdd.RemoteGUIRun(appDescriptor, function);
            }
        }

        private void btnUnboundedSaturationCtlMDD2K_Click(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.MDDSSAnalysisWithMDD2K);
        }

        private void btnBoundedSaturationCtlMDD2K_Click(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.BoundedSSAnalysisWithMDD2K);
        }

        private void btnCompactingBoundedSaturationCtlMDD2K_Click(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.CompactingBounded);
        }

        private void btnHybMcLTL_Click(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.LTLSaturation);
        }

        private void btnInvariantAnalysis_Click(object sender, EventArgs e)
        {
            AdjacencyAnalysis aa = new AdjacencyAnalysis();
            aa.Analyze(pn, this);
        }

        private void btnCegarReachBfs_Click(object sender, EventArgs e)
        {
            // Show rather than ShowDialog, so the CEGAR window stays open alongside this dialog.
            PDN_CEGAR_plugin.Bfs.PluginForm pform = new PDN_CEGAR_plugin.Bfs.PluginForm(appDescriptor);
            pform.Show();
        }

        private void btnCegarReachNew_Click(object sender, EventArgs e)
        {
            PDN_CEGAR_plugin.New.PluginForm pform = new PDN_CEGAR_plugin.New.PluginForm(appDescriptor);
            pform.Show();
        }

        private void FormPNAnalysis_Load(object sender, EventArgs e)
        {

        }

        private void btnRewardSensitivitySettings_Click(object sender, EventArgs e)
        {
            rewardAndSensitivitySettingsMenuItem.Execute();
        }

        private void btnStochasticAnalysis_Click(object sender, EventArgs e)
        {
            stochasticAnalysisMenuItem.ExecuteWorkflow();
        }

        private void btnMTFF_Click(object sender, EventArgs e)
        {
            mtffAnalysisMenuItem.ExecuteWorkflow();
        }
    }
}
