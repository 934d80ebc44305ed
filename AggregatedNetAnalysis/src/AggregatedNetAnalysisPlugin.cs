/*
 * Adds one entry to the host application's plugin menu and, when it is chosen, opens the analysis
 * dialog for the net that is current at that moment. Initialize must run first, because it stores
 * the descriptor that the click handler reads later. The handler stops early when no net is open;
 * otherwise it warns about capacity and priority and then shows the modal dialog.
 */
using System;
using PetriTool;
using System.Windows.Forms;
using PetriNetBase;

namespace AggregatedNetAnalysis
{
    [AddinAuthor("Example Research Group, Example Team")]
    [ToolVersion("1.5")]
    [IncludeInPublicRelease(true)]
    [MenuItemName("Aggregated analysis methods")]
    public class AggregatedNetAnalysisPlugin : IPDNPlugin
    {
        /// <summary>
        /// Set once in Initialize and read on every click, so each click sees whichever net the
        /// host reports as current at that time.
        /// </summary>
        private PDNAppDescriptor appDescriptor;

        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            this.appDescriptor = appDescriptor;

            appDescriptor.AddPluginMenuItem("NET ANALYSIS", AggregatedNetAnalysis);
        }

        private void AggregatedNetAnalysis(object sender, EventArgs e)
        {
            PetriNet pn = appDescriptor.CurrentPetriNet;
            // With no open net the user is told so, and no analysis form is built.
            if (pn == null)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Please open or create a Petri net first.",
                    "No active Petri net",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            var nettype = pn.GetNetType();

            // The warning only informs the user: the analysis form still opens once the message
            // box is closed.
            WarnIfUnsupportedFeaturesPresent(nettype);

            FormPNAnalysis analysisForm = new FormPNAnalysis(pn, appDescriptor);
            analysisForm.ShowDialog();
        }

        /// <summary>
        /// Shows a warning dialog if the net uses features
        /// that are not supported by any of the analysis tools.
        /// </summary>
        private void WarnIfUnsupportedFeaturesPresent(NetType nettype)
        {
            var unsupportedFeatures = new System.Collections.Generic.List<string>();

            if (nettype.HasCapacity)
                unsupportedFeatures.Add("places with limited capacity");

            if (nettype.HasPriority)
                unsupportedFeatures.Add("transitions with priority");

            // With both features present the list reads "places with limited capacity, transitions
            // with priority"; with neither, no message is shown.
            if (unsupportedFeatures.Count > 0)
            {
                string featureList = string.Join(", ", unsupportedFeatures);

                System.Windows.Forms.MessageBox.Show(
                    $"The current Petri net contains features that are not supported by the available analysis tools: " +
                    $"{featureList}. The analysis will not take these features into account.",
                    "Unsupported net features",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
    }
}
