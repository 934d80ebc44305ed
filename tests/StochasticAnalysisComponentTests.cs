/*
 * Drives the stochastic analysis plug-in as a user would, on the failure/repair net: settings
 * forms that add rewards and parameters, workflow and MTFF runs whose logs are checked for
 * computed values, the configurator's discard prompt, the mapper's rejection of non-exponential
 * timing, and complex reward expressions. Form handlers are invoked by name through TestHost, and
 * dialogs raised during a run are answered by a timer from RunnerLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using PetriNetBase;
using PetriNetBase.Reward;
using PetriNetBase.Sensitivity;
using PetriTool;
using StochasticAnalysisComponent.Controls;
using StochasticAnalysisComponent.Elements;
using StochasticAnalysisComponent.MenuItem;
using StochasticAnalysisComponent.Windows;
using Xunit;

namespace Tests
{
    /// <summary>On the failure/repair net repair.pnml: up --fail (0.5)--> down --repair (2)--> up.</summary>
    public class StochasticAnalysisComponentTests
    {
        /// <summary>
        /// Runs the menu item while a timer plays the user's part in its dialogs (step) and starts the runner;
        /// gives the runner's log once it says DONE.
        /// </summary>
        private static string RunnerLog(Action run, Action<Form> step)
        {
            // Stays null if the runner never reports DONE.
            string log = null;
            TestHost.WithDialogsClosed(run, f =>
            {
                // Every open form is passed to step on each tick, so step must ignore forms it
                // does not handle.
                step(f);
                var runner = f as RunnerForm;
                var text = runner == null ? null : runner.Controls.OfType<TextBox>().Single().Text;
                // An empty log box means the run has not begun, so the tick starts it.
                if (runner != null && text == "") runner.Start();
                // Once the log contains DONE it is kept and the runner window closed.
                if (text != null && text.Contains("DONE")) { log = text; runner.Close(); }
            });
            return log;
        }

        private static T Find<T>(Control parent) where T : Control
        {
            // Searches the direct children first, then each child's subtree in order, returning
            // the first control of type T or null.
            return parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        [Fact]
        public void Settings_RewardAndParameterKeptByPnmlWriter()
        {
            PetriNet net = TestHost.Net("nets", "repair.pnml");
            var form = new RewardAndSensitivitySettingsForm(net);
            // The add buttons create a reward configuration and a parameter with their default
            // names, StateRewardConfiguration1 and p1, as checked below.
            TestHost.Click(Find<RewardConfigurationsControl>(form), "btnAddReward_Click");
            TestHost.Click(Find<SensitivityParametersControl>(form), "btnAdd_Click");

            string file = Path.GetTempFileName();
            // net.WritePNML is wrapped in pnml and net elements here, giving PnmlReader a whole
            // document.
            using (XmlWriter writer = XmlWriter.Create(file))
            {
                writer.WriteStartElement("pnml");
                writer.WriteStartElement("net");
                writer.WriteAttributeString("id", "repair");
                net.WritePNML(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            PetriNet back = PnmlReader.Read(file);
            File.Delete(file);
            Assert.Equal("StateRewardConfiguration1", back.StateRewardConfigurationCollection.Single().ConfigurationName);
            Assert.Equal("p1", back.SensitivityNetParameterCollection.Single().Name);
        }

        [Fact]
        public void SteadyState_SelectedPlaceRewardIsLogged()
        {
            using (FormMain main = new FormMain())
            {
                // Opens repair.pnml in the main window and builds the descriptor the plug-in
                // receives.
                PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath("nets", "repair.pnml"));
                var reward = new StateRewardConfiguration("R");
                reward.PlaceRateRewards.Add(new SimpleReward { ElementId = "up", ElementName = "repair.up", ScaleFactor = 1 });
                descriptor.CurrentPetriNet.StateRewardConfigurationCollection.Add(reward);
                TestHost.InTempDirectory(dir =>
                {
                    // The run happens in a temporary current directory, with an empty add-in
                    // folder made first.
                    Directory.CreateDirectory("add-in");
                    // A new (steady state) configuration is run; the only reward is selected with "--->", then OK.
                    string log = RunnerLog(new StochasticAnalysisMenuItem(descriptor).ExecuteWorkflow, f =>
                    {
                        if (f is WorkflowConfiguratorForm) { TestHost.Click(f, "addConfigButton_Click"); TestHost.Click(f, "runButton_Click"); }
                        if (f is RewardsToCalculateForm) { TestHost.Click(f, "btnSelectReward_Click"); TestHost.Click(f, "btnOk_Click"); }
                    });
                    // P(up) = mu / (lambda + mu) = 2 / 2.5
                    Assert.Contains("Reward inst(R): 0.8", log);
                });
            }
        }

        [Fact]
        public void Configurator_NoToDiscardPromptKeepsEdits()
        {
            // The configurator starts with no configurations; two are added before the name is
            // edited.
            var form = new WorkflowConfiguratorForm(TestHost.Net("nets", "repair.pnml"), new List<PDN.Analysis.SimpleWorkflowRunner.AnalysisConfiguration>(), false);
            TestHost.Click(form, "addConfigButton_Click");
            TestHost.Click(form, "addConfigButton_Click");
            var name = TestHost.Field<TextBox>(form, "configNameTextBox");
            var list = TestHost.Field<ListBox>(form, "existingConfigsListBox");
            name.Text = "Edited";
            // Another entry is chosen and the discard prompt is answered with No.
            TestHost.WithDialogsClosed(() => list.SelectedIndex = 1, f => f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "No")?.PerformClick());
            // Answering No keeps the first entry selected and the edited name unchanged.
            Assert.Equal(0, list.SelectedIndex);
            Assert.Equal("Edited", name.Text);
        }

        [Fact]
        public void Mapper_NonExponentialTransitionRejected()
        {
            // sample.pnml's transition timing is not exponential, so mapping it throws with this
            // exact message.
            var ex = Assert.Throws<NotSupportedException>(() => PetriNetMapper.MapPetriNet(TestHost.Net("nets", "sample.pnml")));
            Assert.Equal("Only exponentially distributed transition firing rates are supported.", ex.Message);
        }

        [Fact]
        public void ComplexReward_RemovedRewardBecomesZero()
        {
            PetriNet net = TestHost.Net("nets", "repair.pnml");
            net.ComplexRewardConfigurationCollection.Add(new ComplexRewardConfiguration("C") { RewardExpression = "inst(R) * 2 + acc(E)" });
            var control = new RewardAndSensitivitySettingsForm(net).ComplexRewardConfigurationControl;
            // Each inst(R) is replaced by 0, while other terms such as acc(E) stay.
            control.RemoveRewardConfigFromExpressions("R");
            Assert.Equal("0 * 2 + acc(E)", net.ComplexRewardConfigurationCollection[0].RewardExpression);
        }

        [Fact]
        public void Mtff_FollowsParameterDefaultChangedWithApply()
        {
            using (FormMain main = new FormMain())
            {
                PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath("nets", "repair.pnml"));
                PetriNet net = descriptor.CurrentPetriNet;
                net.SensitivityNetParameterCollection.Add(new SensitivityNetParameter { Name = "lambda", DefaultValue = 0.5 });
                // The fail transition's rate becomes the parameter lambda, whose default 0.5 is
                // then changed to 2 through the settings form.
                net.GetTransitions().Single(t => t.Id == "fail").Distrib.RateLinearCombination = "lambda";
                var failure = new PetriNetBase.Mtff.MtffFaultConfiguration("F");
                failure.FaultModes.Add(new PetriNetBase.Mtff.MtffFault { CtlExpression = "down > 0" });
                net.MtffFailureConfigurationCollection.Add(failure);

                var parameters = Find<SensitivityParametersControl>(new RewardAndSensitivitySettingsForm(net));
                // The new default is typed into the text box and takes effect through the Apply
                // handler.
                parameters.Controls.Find("tbParameterDefault", false)[0].Text = "2";
                TestHost.Click(parameters, "btnApply_Click");

                // The MTFF menu item as the user runs it: Run in the configuration form, then Start.
                string log = RunnerLog(new MtffAnalysisMenuItem(descriptor).ExecuteWorkflow, f => { if (f is MtffConfigurationForm) TestHost.Click(f, "runButton_Click"); });
                // 1 / lambda with the applied lambda = 2
                Assert.Contains("Mean time to first failure: 0.5", log);
            }
        }

        [Fact]
        public void ComplexReward_NewRewardParsesForAnalysis()
        {
            PetriNet net = TestHost.Net("nets", "repair.pnml");
            // A complex reward added with its default expression must still parse when rewards are
            // chosen for analysis.
            TestHost.Click(new RewardAndSensitivitySettingsForm(net).ComplexRewardConfigurationControl, "btnAdd_Click");
            // The reward selection of Stochastic Analysis parses every complex reward.
            Assert.Null(Record.Exception(() => new RewardsToCalculateForm(net, true, true)));
        }
    }
}
