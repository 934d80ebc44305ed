/*
 * Adds a statistics menu command that opens a run dialog for uncoloured Petri nets, and a console
 * batch mode started from the command line. In batch mode, Initialize reads the iteration count
 * and an optional progress flag, runs BatchFiring on the current net, prints one "name;count" line
 * per transition, then ends the process. BatchFiring fires a uniformly random enabled transition
 * on each iteration and counts the successful firings. A deadlock stops the run and yields no
 * results.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;

namespace LargeScaleStatisticsComponent
{
    [MenuGroupName("Statistics")]
    [MenuItemName("Large scale statistics")]
    [ToolVersion("1.2")]
    [IncludeInPublicRelease(true)]
    [AddinAuthor("Jane Doe, John Roe")]
    public class LargeScaleStatistics : PetriTool.IPDNPlugin
    {
        private PDNAppDescriptor appDescriptor;

        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            this.appDescriptor = appDescriptor;

            this.appDescriptor.AddPluginMenuItem(@"Statistics\Large scale statistics", new EventHandler(RunStatistics));

            // Batch mode runs only when the "plugin:LSS" argument is present; otherwise Initialize
            // just registers the menu item.
            if (appDescriptor.CommandLineArguments.Contains("plugin:LSS"))
            {
                long iterations = -1;
                try
                {
                    // Any exception while reading or parsing the count falls into the catch, which
                    // prints usage and returns without exiting the process.
                    iterations = long.Parse(this.appDescriptor.Parameters["iterations"]);
                }
                catch
                {
                    Console.WriteLine("Unable to deterine number of iterations, use p:iterations=XXX parameter, where XXX is the number of iterations.");
                    return;
                }

                bool showProgress = false;
                try
                {
                    // A missing or unparsable flag leaves progress output off.
                    showProgress = bool.Parse(this.appDescriptor.Parameters["showprogress"]);
                }
                catch
                {
                }
                Dictionary<TransitionNode, long> result = BatchFiring(appDescriptor.CurrentPetriNet, iterations, showProgress);
                if (result != null)
                {
                    Console.WriteLine("# Results after {0} firing: ", iterations);
                    foreach (var pair in result)
                    {
                        Console.WriteLine("{0};{1}", pair.Key.Name, pair.Value);
                    }
                }
                // The exit code is 0 even when a deadlock produced no results.
                Environment.Exit(0);
            }
        }

        void RunStatistics(object sender, EventArgs e)
        {
            PetriNet pn = appDescriptor.CurrentPetriNet;

            if (pn == null)
            {
                MessageBox.Show("Please open or create a Petri net first.", "No active Petri net",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
            //----------------------------------------------------------------
            // Check if net is uncoloured
            NetType netType = pn.GetNetType();
            if (netType.HasColouredNode)
            {
                MessageBox.Show("This add-in only works with uncoloured Petri Nets.");
                return;
            }

            FormRunLargeScale formRunLargeScale = new FormRunLargeScale();
            formRunLargeScale.PetriNetToRun = pn;
            formRunLargeScale.ShowDialog(appDescriptor.CurrentFormChild());
        }

        /// <summary>
        /// One static generator is shared by every BatchFiring call.
        /// </summary>
        static Random random = new Random();

        private static Dictionary<TransitionNode, long> BatchFiring(PetriNet pn, long iterations, bool showProgress)
        {
            if (pn == null)
            {
                return null;
            }

            Dictionary<TransitionNode, long> firings = new Dictionary<TransitionNode, long>();
            // Every transition starts at zero, so transitions that never fire still appear in the
            // output.
            foreach (var t in pn.GetTransitions())
            {
                firings.Add(t, 0);
            }

            Console.WriteLine("");
            DateTime lastMessage = DateTime.Now;
            for (long i = 0; i < iterations; i++)
            {
                // The elapsed-time check runs only every 1000 iterations, and a message prints
                // only if more than a second has passed since the last one. At i = 0 less than a
                // second has elapsed, so nothing prints.
                if (showProgress && i%1000 == 0)
                {
                    if((DateTime.Now - lastMessage).TotalSeconds > 1)
                    {
                        // For example, i = 5000 of 20000 iterations prints 25 %.
                        Console.WriteLine("# Progress: {0}/{1}  ({2} %)", i, iterations, ((double)i * 100) / iterations);
                        lastMessage = DateTime.Now;
                    }
                }

                List <TransitionNode> enableds = pn.GetEnabledTransitions();
                if (enableds.Count == 0)
                {
                    // The reported iteration is 1-based, so a deadlock at i = 0 reports iteration
                    // 1.
                    Console.WriteLine("Deadlock occured at iteration {0}.", i+1);
                    return null;
                }
                // Next(n) returns 0 to n-1, so every enabled transition is equally likely.
                int index = random.Next(enableds.Count);
                TransitionNode t = enableds[index];
                PetriNet ownerPn = t.ContainingNet;

                // The transition is fired on its own containing net, not on pn.
                Boolean fireResult = ownerPn.FireTransition(t,false);
                // A failed firing still uses up one iteration but adds no count.
                if (fireResult)
                {
                    firings[t]++;
                }

            }

            return firings;
        }
    }
}
