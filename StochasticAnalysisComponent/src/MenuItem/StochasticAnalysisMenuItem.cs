/*
 * Starts a stochastic analysis of the current net. It keeps a list of analysis configurations that
 * is loaded from an XML file at construction and saved back after each configuration dialog. After
 * the user picks a configuration, an optional second dialog selects rewards. The static Map
 * methods then turn those editor reward configurations into the analysis library's types. Finally
 * partitions are built if requested, and everything is passed to an AnalysisWorkflowFactory shown
 * in a RunnerForm.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PetriTool;
using PDN.Analysis.SimpleWorkflowRunner;
using StochasticAnalysisComponent.Properties;
using StochasticAnalysisComponent.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;
using PetriNetBase;
using PetriNetBase.Reward;

namespace StochasticAnalysisComponent.MenuItem
{
    public class StochasticAnalysisMenuItem
    {
        /// <summary>
        /// A relative path, so it is resolved against the process's current working directory.
        /// </summary>
        private const string SettingsFile = @"add-in/AlgorithmConfigs.conf";
        private readonly PDNAppDescriptor descriptor;
        /// <summary>
        /// The only in-memory copy of the saved configurations. LoadConfigs replaces it, the
        /// configurator dialog's result replaces it again, and SaveConfigs writes it.
        /// </summary>
        private List<AnalysisConfiguration> configurations = new List<AnalysisConfiguration>();

        public StochasticAnalysisMenuItem(PDNAppDescriptor appDescriptor)
        {
            descriptor = appDescriptor;
            if (File.Exists(SettingsFile))
            {
                LoadConfigs();
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. File.Open throws if the add-in directory
        /// does not exist.
        /// </summary>
        private void SaveConfigs()
        {
            using (var stream = File.Open(SettingsFile, FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<AnalysisConfiguration>));
                serializer.Serialize(stream, configurations);
            }
        }

        /// <summary>
        /// Replaces the whole list. Invalid XML makes Deserialize throw, and since this runs from
        /// the constructor, construction fails as well.
        /// </summary>
        private void LoadConfigs()
        {
            using (var stream = File.OpenRead(SettingsFile))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<AnalysisConfiguration>));
                configurations = (List<AnalysisConfiguration>)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Each Map method builds one new analysis object per input item, keyed by the
        /// configuration name, so empty input gives an empty list.
        /// </summary>
        public static List<PDN.Analysis.PetriNet.Rewards.RewardBasedRewardConfiguration> MapComplexRewards(IEnumerable<ComplexRewardConfiguration> collection)
        {
            return new List<PDN.Analysis.PetriNet.Rewards.RewardBasedRewardConfiguration>(collection.Select(cr => new PDN.Analysis.PetriNet.Rewards.RewardBasedRewardConfiguration(cr.ConfigurationName)
            {
                RewardExpression = cr.RewardExpression
            }));
        }

        public static List<PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration> MapEventRewards(IEnumerable<EventRewardConfiguration> collection)
        {
            return new List<PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration>(collection.Select(er => new PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration(er.ConfigurationName)
            {
                CtlSource = er.CtlSource,
                CtlTarget = er.CtlTarget,
                Function = er.Function,
                SelectedTransitionIds = new HashSet<string>(er.SelectedTransitionIds)
            }));
        }

        /// <summary>
        /// Each state reward's three nested lists (CTL rewards, place rate rewards, transition
        /// impulse rewards) are mapped item by item into new objects.
        /// </summary>
        public static List<PDN.Analysis.PetriNet.Rewards.StateBasedRewardConfiguration> MapStateRewards(IEnumerable<StateRewardConfiguration> collection)
        {
            return new List<PDN.Analysis.PetriNet.Rewards.StateBasedRewardConfiguration>(collection.Select(sr => new PDN.Analysis.PetriNet.Rewards.StateBasedRewardConfiguration(sr.ConfigurationName)
            {
                CtlBasedRewards = new List<PDN.Analysis.PetriNet.Rewards.CtlBasedReward>(sr.CtlBasedRewards.Select(ctl => new PDN.Analysis.PetriNet.Rewards.CtlBasedReward()
                {
                    CtlExpression = ctl.CtlExpression,
                    RewardExpression = ctl.RewardExpression
                })),
                PlaceRateRewards = new List<PDN.Analysis.PetriNet.Rewards.SimpleElementReward>(sr.PlaceRateRewards.Select(pr => new PDN.Analysis.PetriNet.Rewards.SimpleElementReward()
                {
                    ElementId = pr.ElementId,
                    ScaleFactor = pr.ScaleFactor
                })),
                TransitionImpulseRewards = new List<PDN.Analysis.PetriNet.Rewards.SimpleElementReward>(sr.TransitionImpulseRewards.Select(tr => new PDN.Analysis.PetriNet.Rewards.SimpleElementReward()
                {
                    ElementId = tr.ElementId,
                    ScaleFactor = tr.ScaleFactor
                }))
            }));
        }

        public void ExecuteWorkflow()
        {
            PetriNet net = descriptor.CurrentPetriNet;
            if (net == null)
            {
                MessageBox.Show("Please load a Petri net first!", "No Petri net", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only state and event reward collections count here; a net that has only complex
            // rewards skips the reward selection dialog.
            bool rewardsAvailable =
                (net.StateRewardConfigurationCollection != null && net.StateRewardConfigurationCollection.Count > 0) ||
                    (net.EventRewardConfigurationCollection != null && net.EventRewardConfigurationCollection.Count > 0);

            var configForm = new WorkflowConfiguratorForm(net, configurations, rewardsAvailable);
            var result = configForm.ShowDialog(descriptor.CurrentFormChild());
            var analysisConfiguration = configForm.SelectedConfiguration;
            // The configurations are taken over and saved before the dialog result is checked, so
            // edits are kept even when the user cancels.
            configurations = configForm.Configurations;
            SaveConfigs();

            // Only Cancel aborts; every other dialog result continues with SelectedConfiguration.
            if (result == DialogResult.Cancel) { return; }

            var stateBasedInstantRewards = new List<PDN.Analysis.PetriNet.Rewards.StateBasedRewardConfiguration>();
            var stateBasedAccRewards = new List<PDN.Analysis.PetriNet.Rewards.StateBasedRewardConfiguration>();
            var eventBasedInstRewards = new List<PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration>();
            var eventBasedAccRewards = new List<PDN.Analysis.PetriNet.Rewards.EventBasedRewardConfiguration>();
            var complexReward = new List<PDN.Analysis.PetriNet.Rewards.RewardBasedRewardConfiguration>();
            var parameters = new Dictionary<string, HashSet<string>>();

            // Reward selection only applies to runs of the whole workflow (WorkflowTermination.ALL).
            // Otherwise every reward list and the parameter map stay empty.
            if (rewardsAvailable && analysisConfiguration.WorkflowTermination == WorkflowTermination.ALL)
            {
                // The dialog is told whether the state space is explicit and whether the analysis
                // is steady-state.
                var selectRewards = new RewardsToCalculateForm(net, analysisConfiguration.StateSpaceType == StateSpaceType.EXPLICIT, analysisConfiguration.AnalysisType == AnalysisType.STEADY_STATE);

                var selectRewardsResult = selectRewards.ShowDialog(descriptor.CurrentFormChild());

                // Closing the reward dialog with anything but OK ends the run without starting an
                // analysis.
                if (selectRewardsResult != DialogResult.OK)
                {
                    return;
                }

                stateBasedInstantRewards = MapStateRewards(selectRewards.InstantaneousStateRewards);
                stateBasedAccRewards = MapStateRewards(selectRewards.AccumulatedStateRewards);
                eventBasedInstRewards = MapEventRewards(selectRewards.InstantaneousEventRewards);
                eventBasedAccRewards = MapEventRewards(selectRewards.AccumulatedEventRewards);
                complexReward = MapComplexRewards(selectRewards.ComplexRewards);
                parameters = selectRewards.SensitivitiesForRewards;
            }

            // Partitions are set only when a partition type is chosen; otherwise the configuration
            // keeps its current Partitions.
            if (analysisConfiguration.PartitionType != null)
            {
                switch (analysisConfiguration.PartitionType.GetValueOrDefault())
                {
                    case PartitionType.ONE_TRANSITION:
                        analysisConfiguration.Partitions = PDN.Analysis.PetriNet.NetUtils.AssembleCoarsePartition(descriptor.CurrentPetriNet);
                        break;
                    case PartitionType.K_PLACE:
                        // K_PLACE requires KPartitionSize to be set, and Value throws otherwise.
                        analysisConfiguration.Partitions = PDN.Analysis.PetriNet.NetUtils.AssembleKPartition(descriptor.CurrentPetriNet, analysisConfiguration.KPartitionSize.Value);
                        break;
                    default:
                        // Reached only for a PartitionType value outside the two handled cases.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // The factory receives the five reward lists and the sensitivity map in this order,
            // and they are empty when reward selection was skipped.
            var scheduler = new RunnerForm(new AnalysisWorkflowFactory(descriptor.CurrentPetriNet, analysisConfiguration,
                stateBasedInstantRewards, stateBasedAccRewards, eventBasedInstRewards, eventBasedAccRewards, complexReward, parameters,
                false, null));
            scheduler.ShowDialog(descriptor.CurrentFormChild());
        }
    }
}
