/*
 * Runs the MTFF analysis on the current net. It shows a configuration dialog, maps the net with
 * PetriNetMapper, and opens a RunnerForm on an MtffWorkflowFactory. The steps run in that order,
 * and each check can end the run early: no net loaded, the dialog not confirmed, or the mapping
 * failing.
 */
using System;
using PetriNetBase;
using PetriNetBase.Sensitivity;
using PDN.Analysis.Common.PetriNet;
using PDN.Analysis.SimpleWorkflowRunner.Mtff;
using PetriTool;
using StochasticAnalysisComponent.Elements;
using StochasticAnalysisComponent.Windows;


namespace StochasticAnalysisComponent.MenuItem
{
    public class MtffAnalysisMenuItem
    {
        private readonly PDNAppDescriptor descriptor;

        public MtffAnalysisMenuItem(PDNAppDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public void ExecuteWorkflow()
        {
            PetriNet net = descriptor.CurrentPetriNet;
            if (net == null)
            {
                System.Windows.Forms.MessageBox.Show("Please load a Petri net first!", "No Petri net", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            var configurationForm = new MtffConfigurationForm(net);
            var result = configurationForm.ShowDialog(descriptor.CurrentFormChild());
            // Any result other than OK stops here, but the net is still signalled as changed on
            // both paths.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                descriptor.CurrentFormChild().SignalPetriNetChanged();
                return;
            }

            descriptor.CurrentFormChild().SignalPetriNetChanged();

            IPetriNet m;
            // A mapping failure, such as a transition without an exponential distribution, is
            // shown as an error message and ends the run instead of propagating.
            try
            {
                m = PetriNetMapper.MapPetriNet(net);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Net Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // The factory receives both the mapped net and the editor net, along with the failure
            // modes and algorithm type read from the closed dialog.
            var factory = new MtffWorkflowFactory(m, net, configurationForm.FailureModes, configurationForm.AlgorithmType);
            var wf = new RunnerForm(factory);
            wf.ShowDialog(descriptor.CurrentFormChild());
        }
    }
}
