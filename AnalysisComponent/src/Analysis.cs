/*
 * Adds an analysis menu to the host Petri net application and lets it run two command-line modes.
 * Initialize stores the host descriptor and registers menu entries. Most click handlers pass one
 * MDDAnalysis.GUIFunctions value to RunMDDAnalysis, and invariant analysis goes to a separate
 * adjacency module. Both paths do nothing when no net is open. Otherwise each click builds a fresh
 * analysis object, so the appDescriptor field is the only state the handlers share. Initialize
 * must run before any handler, because every handler reads that field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using PetriNetBase;

using PetriTool;
using MDDAnalysisComponent;
using LtlChecker.Automata;


namespace AnalysisComponent
{
    /// <summary>
    /// These attributes give the host the plugin's metadata, including the caption it uses for the
    /// plugin's menu.
    /// </summary>
    [AddinAuthorAttribute("Alex Example")]
    [ToolVersionAttribute("1.3")]
    [MenuItemNameAttribute("Analysis component")]
    public class Analysis : IPDNPlugin
    {
        /// <summary>
        /// The interface to the main PetriDotNet application.
        /// </summary>
        private PDNAppDescriptor appDescriptor;

        /// <summary>
        /// Initializes the interface to the main PetriDotNet application.
        /// </summary>
        /// <param name="appDescriptor">The interface to the main PetriDotNet
        /// application.</param>
        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            // The field is set before any menu item is registered, because each handler reads it
            // when clicked; a handler running before this assignment would find it null.
            this.appDescriptor = appDescriptor;
            // Each path string holds a group name and an item name separated by a backslash,
            // written as "\\" inside the C# literal.
            appDescriptor.AddPluginMenuItem("Net analysis\\Invariant analysis", new EventHandler(InvariantAnalysis));

            // The three Saturation items below call the same runner and differ only in the
            // GUIFunctions value each handler passes.
            appDescriptor.AddPluginMenuItem("Saturation\\MDD based SS analysis and classic MC", new EventHandler(MDDSSAnalysis));
            appDescriptor.AddPluginMenuItem("Saturation\\MDD based SS analysis with MDD2K and constrained MC", new EventHandler(MDD2KSSAnalysis));
            appDescriptor.AddPluginMenuItem("Saturation\\MDD based SS analysis with lazy MDD2K and constrained MC", new EventHandler(MDD2KLazySSAnalysis));
            appDescriptor.AddPluginMenuItem("Saturation\\Incremental bounded SS analysis", new EventHandler(BoundedIncrementalModelChecking));
            appDescriptor.AddPluginMenuItem("Saturation\\Compacting bounded saturation", new EventHandler(CompactingBoundedSaturation));

            appDescriptor.AddPluginMenuItem("Saturation\\Profile LTL model checking", new EventHandler(ProfileLtlModelChecking));
            appDescriptor.AddPluginMenuItem("Saturation\\Trace LTL model checking", new EventHandler(TraceLtlModelChecking));
            appDescriptor.AddPluginMenuItem("Saturation\\Compare abstraction depths", new EventHandler(CompareAbstractionSaturation));
            appDescriptor.AddPluginMenuItem("Saturation\\Run LTL measurement campaign", new EventHandler(LtlMeasurementCampaign));
            // Grouping comes only from the path prefix, so items registered in any order under
            // "Export", "Experiments" or "Saturation" share their group.
            appDescriptor.AddPluginMenuItem("Export\\Export JSON leveling", new EventHandler(ExportLeveling));
            appDescriptor.AddPluginMenuItem("Experiments\\LTL experiments", new EventHandler(LtlExperiments));

            appDescriptor.AddPluginMenuItem("Saturation\\Statistics", new EventHandler(ShowSaturationStatistics));
            appDescriptor.AddPluginMenuItem("Saturation\\R3-COP Test Input Generation", new EventHandler(R3CopTestGenerator));

            // Automated measurement mode runs one analysis and then ends the process with exit
            // code 0. The TRANSFORMLTL check below is therefore never reached in the same run. The
            // exit happens even when RunMDDAnalysis skipped its work because no net was loaded.
            if (appDescriptor.CommandLineArguments.Contains("plugin:AUTOMEAS"))
            {
                Console.WriteLine("AUTOMEASURING...");
                RunMDDAnalysis(MDDAnalysis.GUIFunctions.AutomatedMeasurement);
                Environment.Exit(0);
            }

            // The LTL transform mode reads the target path from the "out" parameter. It then
            // collects the source expression of every .spn automaton file under the current
            // directory, subdirectories included.
            if (appDescriptor.CommandLineArguments.Contains("plugin:TRANSFORMLTL"))
            {
                string outPath = appDescriptor.Parameters["out"];
                List<string> foundLtls = new List<string>();
                // The first line is a CSV header. Each later row is the expression in single
                // quotes, a comma, then the file name without its folder or extension, so
                // ".../models/a.spn" gives a row ending in ",a".
                foundLtls.Add("Expression,Id");
                foreach (string name in Directory.EnumerateFiles(Environment.CurrentDirectory, "*.spn", SearchOption.AllDirectories))
                {
                    string nameOnly = Path.GetFileNameWithoutExtension(name);
                    Automaton loadedAutomaton = Automaton.Parse(name);
                    foundLtls.Add("'" + loadedAutomaton.SourceExpression + "'," + nameOnly);
                }

                // File.WriteAllLines replaces any existing file at outPath. Unlike the measurement
                // mode, this branch does not exit, so Initialize returns normally afterwards.
                File.WriteAllLines(outPath, foundLtls);
            }
        }

        /// <summary>
        /// Each handler from here on differs only in the GUIFunctions member it forwards, and all
        /// of them share RunMDDAnalysis's null-net check.
        /// </summary>
        private void LtlModelChecking(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.LTLSaturation);
        }

        private void EvolutionOfAutomatons(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.EvolutionOfAutomatons);
        }

        private void LtlExperiments(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.LtlExperiments);
        }

        private void ExportLeveling(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.ExportLeveling);
        }

        private void BatchTest(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.BatchTest);
        }

        private void LtlMeasurementCampaign(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.LtlMeasurementCampaign);
        }

        private void ProfileLtlModelChecking(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.ProfileLTL);
        }
        
        private void TraceLtlModelChecking(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.TraceLTL);
        }

        private void CompareBoostedLtl(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.BoostedCompare);
        }

        private void CompareAbstractionSaturation(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.CompareAbstraction);
        }

        private void AutomatonTester(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.AutomatonTester);
        }

        private void AutomatonTesterVsOriginal(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.AutomatonTesterVsOriginal);
        }

        private void ImprovedAutomatonGenerator(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.ImprovedAutomatonGenerator);
        }

        private void ShowSaturationStatistics(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.ShowSaturationStatistics);
        }

        /// <summary>
        /// Unlike the other handlers, this one uses AdjacencyAnalysisModule rather than
        /// MDDAnalysis. It passes the open net, the host's current child form and a true flag.
        /// </summary>
        private void InvariantAnalysis(object sender, EventArgs e)
        {
            // Clicking with no net open does nothing and shows no message.
            if (appDescriptor.CurrentPetriNet != null)
            {
                AdjacencyAnalysisModule.AdjacencyAnalysis aa = new AdjacencyAnalysisModule.AdjacencyAnalysis();
                aa.Analyze(appDescriptor.CurrentPetriNet, appDescriptor.CurrentFormChild(), true);
            }
        }

        private void MDDSSAnalysis(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.MDDSSAnalysis);
        }

        private void MDD2KSSAnalysis(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.MDDSSAnalysisWithMDD2K);
        }

        private void MDD2KLazySSAnalysis(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.MDDSSAnalysisWithMDD2KLazy);
        }

        private void BoundedSSAnalysis(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.BoundedSSAnalysis);
        }

        private void BoundedSSAnalysisWithMDD2K(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.BoundedSSAnalysisWithMDD2K);
        }

        private void BoundedIncrementalModelChecking(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.BoundedIncrementalModelChecking);
        }

        private void TimedReachability(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.TimedReachability);
        }

        private void EariestReachability(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.EarliestReachability);
        }

        private void Test(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.TEST);
        }

        private void CompactingBoundedSaturation(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.CompactingBounded);
        }

        private void CompactingBoundedWithShortestPathGen(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.CompactingBoundedWithShortestPathGen);
        }

        private void R3CopTestGenerator(object sender, EventArgs e)
        {
            RunMDDAnalysis(MDDAnalysis.GUIFunctions.R3CopTestGenerator);
        }

        /// <summary>
        /// This is the shared runner for every MDD-based menu item and for automated measurement.
        /// It hands MDDAnalysis the whole descriptor rather than the net, so the analysis reads
        /// whatever it needs from the host itself.
        /// </summary>
        private void RunMDDAnalysis(MDDAnalysis.GUIFunctions function)
        {
            // Without an open net the call returns silently. Callers such as the AUTOMEAS branch
            // get no signal that nothing ran.
            if (appDescriptor.CurrentPetriNet != null)
            {
                // A new MDDAnalysis is created on every call, so no state carries over from one
                // menu click to the next.
                MDDAnalysis ma = new MDDAnalysis();
                ma.RemoteGUIRun(appDescriptor, function);
            }
        }
    }
}
