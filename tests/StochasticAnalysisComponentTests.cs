using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using PDN.Analysis.SimpleWorkflowRunner;
using PDN.Analysis.SimpleWorkflowRunner.Mtff;
using PetriNetBase;
using PetriNetBase.Reward;
using PetriNetBase.Sensitivity;
using PetriTool;
using StochasticAnalysisComponent;
using StochasticAnalysisComponent.Controls;
using StochasticAnalysisComponent.Elements;
using StochasticAnalysisComponent.MenuItem;
using StochasticAnalysisComponent.Windows;
using Xunit;

namespace Tests
{
    public class StochasticAnalysisComponentTests
    {
        // Failure/repair net: up --fail (0.5)--> down --repair (2)--> up.
        private static PetriNet Repair()
        {
            return TestHost.Net("nets", "repair.pnml");
        }

        /// <summary>Runs a workflow as RunnerForm does and reads the number logged after the label.</summary>
        private static double Run(IWorkflowFactory factory, string label)
        {
            var log = new TextBox();
            factory.Run(new FormsProgressReporter(log, new ProgressBar(), factory.Name), CancellationToken.None);
            var match = Regex.Match(log.Text, Regex.Escape(label) + ": (\\S+)");
            Assert.True(match.Success, log.Text);
            return double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        private static double SteadyState(PetriNet net, Dictionary<string, HashSet<string>> sensitivities, string label)
        {
            var configuration = new AnalysisConfiguration { WorkflowTermination = WorkflowTermination.ALL, AnalysisType = AnalysisType.STEADY_STATE, AlgorithmType = AlgorithmType.BICGSTAB, Tolerance = 1e-12 };
            return Run(new AnalysisWorkflowFactory(net, configuration, StochasticAnalysisMenuItem.MapStateRewards(net.StateRewardConfigurationCollection),
                new List<PDN.Analysis.PetriNet.Rewards.StateBasedRewardConfiguration>(), new List<PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration>(),
                new List<PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration>(), new List<PDN.Analysis.PetriNet.Rewards.RewardBasedRewardConfiguration>(),
                sensitivities, false, null), label);
        }

        private static T Find<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        private static void Click(object control, string handler)
        {
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void Settings_RewardAndParameterKeptByPnmlWriter()
        {
            PetriNet net = Repair();
            var form = new RewardAndSensitivitySettingsForm(net);
            Click(Find<RewardConfigurationsControl>(form), "btnAddReward_Click");
            Click(Find<SensitivityParametersControl>(form), "btnAdd_Click");

            string file = Path.GetTempFileName();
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
        public void SteadyState_PlaceReward()
        {
            PetriNet net = Repair();
            var reward = new StateRewardConfiguration("R");
            reward.PlaceRateRewards.Add(new SimpleReward { ElementId = "up", ElementName = "repair.up", ScaleFactor = 1 });
            net.StateRewardConfigurationCollection.Add(reward);
            // P(up) = mu / (lambda + mu) = 2 / 2.5
            Assert.Equal(0.8, SteadyState(net, new Dictionary<string, HashSet<string>>(), "Reward inst(R)"), 9);
        }

        [Fact]
        public void SteadyState_CtlRewardSensitivityToRateParameter()
        {
            PetriNet net = Repair();
            net.SensitivityNetParameterCollection.Add(new SensitivityNetParameter { Name = "lambda", DefaultValue = 0.5 });
            net.GetTransitions().Single(t => t.Id == "fail").Distrib.RateLinearCombination = "lambda";
            var reward = new StateRewardConfiguration("R");
            reward.CtlBasedRewards.Add(new CtlReward { CtlExpression = "down > 0", RewardExpression = "3 * repair.down" });
            net.StateRewardConfigurationCollection.Add(reward);
            var sensitivities = new Dictionary<string, HashSet<string>> { { "R", new HashSet<string> { "lambda" } } };
            Assert.Equal(0.6, SteadyState(net, sensitivities, "Reward inst(R)"), 9);
            // d/dlambda 3 lambda / (lambda + mu) = 3 mu / (lambda + mu)^2
            Assert.Equal(0.96, SteadyState(net, sensitivities, "Sensitivity of inst(R) to lambda"), 5);
        }

        [Fact]
        public void Mtff_FailureRepairNet_OneOverLambda()
        {
            PetriNet net = Repair();
            var factory = new MtffWorkflowFactory(PetriNetMapper.MapPetriNet(net), net, new List<string> { "down > 0" }, AlgorithmType.BiCgStab);
            Assert.Equal(1 / 0.5, Run(factory, "Mean time to first failure"), 9);
        }

        [Fact]
        public void Mapper_NonExponentialTransitionRejected()
        {
            var ex = Assert.Throws<NotSupportedException>(() => PetriNetMapper.MapPetriNet(TestHost.Net("nets", "sample.pnml")));
            Assert.Equal("Only exponentially distributed transition firing rates are supported.", ex.Message);
        }

        [Fact]
        public void ComplexReward_RemovedRewardBecomesZero()
        {
            PetriNet net = Repair();
            net.ComplexRewardConfigurationCollection.Add(new ComplexRewardConfiguration("C") { RewardExpression = "inst(R) * 2 + acc(E)" });
            var control = new RewardAndSensitivitySettingsForm(net).ComplexRewardConfigurationControl;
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
                net.GetTransitions().Single(t => t.Id == "fail").Distrib.RateLinearCombination = "lambda";
                var failure = new PetriNetBase.Mtff.MtffFaultConfiguration("F");
                failure.FaultModes.Add(new PetriNetBase.Mtff.MtffFault { CtlExpression = "down > 0" });
                net.MtffFailureConfigurationCollection.Add(failure);

                var parameters = Find<SensitivityParametersControl>(new RewardAndSensitivitySettingsForm(net));
                parameters.Controls.Find("tbParameterDefault", false)[0].Text = "2";
                Click(parameters, "btnApply_Click");

                // The MTFF menu item as the user runs it: Run in the configuration form, then Start.
                string log = null;
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        {
                            if (f is MtffConfigurationForm) Click(f, "runButton_Click");
                            var runner = f as RunnerForm;
                            var text = runner == null ? null : runner.Controls.OfType<TextBox>().Single().Text;
                            if (runner != null && text == "") runner.Start();
                            if (text != null && text.Contains("DONE")) { log = text; runner.Close(); }
                        }
                    };
                    timer.Start();
                    new MtffAnalysisMenuItem(descriptor).ExecuteWorkflow();
                }
                // 1 / lambda with the applied lambda = 2
                Assert.Contains("Mean time to first failure: 0.5", log);
            }
        }

        [Fact]
        public void ComplexReward_NewRewardParsesForAnalysis()
        {
            PetriNet net = Repair();
            Click(new RewardAndSensitivitySettingsForm(net).ComplexRewardConfigurationControl, "btnAdd_Click");
            // The reward selection of Stochastic Analysis parses every complex reward.
            Assert.Null(Record.Exception(() => new RewardsToCalculateForm(net, true, true)));
        }
    }
}
