/*
 * Builds a Petri net's state space as an MDD by saturation over KMGroups, then lets CTL
 * expressions be checked against it. Run, or RunWithLargerStackAndPartitions on a worker thread,
 * resets the net and builds the groups. It then creates a LevelsDescriptor with one level per
 * group and saturates bottom-up in GenerateStateSpace. The finished MDD, its node count and the
 * timings go into inherited fields. ShowSSGResults and RunModelChecking read those fields
 * afterwards, so a run must come first. LoadSettingsFromGUI, when used, must come before Run,
 * because it picks the leveling mode and file that Run hands to CreateGroups.
 */
using System;
using System.Windows.Forms;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Properties;
using MDDAnalysisComponent.CTLExpression;
using PetriNetBase.PNException;
using PetriTool.InfoMessage;
using System.Threading;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using System.Collections.Generic;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
	public class MDDSaturationWithKMData : AbstractMDDSaturation
	{
	    /// <summary>
	    /// Each run replaces this with a fresh instance, and model checking and the results form
	    /// read whatever the last run built. It stays null until Run or RunWithPartitions has
	    /// executed.
	    /// </summary>
	    private KMGroups kmGroups;

		public MDDSaturationWithKMData(PetriNet petriNet)
			: base(petriNet)
		{}

        public KMGroups KMGroups
        {
            get { return kmGroups; }
        }

        /// <summary>
        /// Any dialog result other than OK returns false and leaves the earlier leveling settings
        /// untouched. On OK, the chosen mode and file path are what the next Run passes to
        /// CreateGroups.
        /// </summary>
        public override bool LoadSettingsFromGUI()
        {
            if (ownerWindow == null)
                throw new InvalidOperationException("Not enabled if owner window is not given.");

            FormChooseLeveling form = new FormChooseLeveling();
            if (form.ShowDialog(ownerWindow) != DialogResult.OK)
                return false;

            levelDecompositionMode = form.Result;
            levelDecompositionFilePath = form.LevelDecompositionFilePath;

            return true;
        }

        public override void Run()
        {
            // The total timer covers reset, grouping and saturation. It stops before
            // MaintainNodes, so maintenance is not part of the reported total.
            DateTime startTime = MDDHelper.CreateRuntimeTimer();

            petriNet.ResetNet();

            kmGroups = new KMGroups();
            kmGroups.CreateGroups(petriNet, levelDecompositionMode, levelDecompositionFilePath);

            // The same descriptor object goes to kmGroups and to the MDD built next, so group
            // levels and MDD levels share one numbering.
            var levels = new LevelsDescriptor<MDDNode, MDDFactory>(kmGroups.GroupCount);
            kmGroups.LevelDescriptor = levels;

            Console.WriteLine("Groups created.");

            // The MDD stays local until generation finishes, so an early return leaves the
            // previously stored stateSpaceMDD in place.
            MDD stateSpaceMDD = new MDD(levels);
            stateSpaceMDD.Root = null;

            try
            {
                DateTime sStartTime = MDDHelper.CreateRuntimeTimer();

                stateSpaceMDD.Root = GenerateStateSpace(stateSpaceMDD);

                ssgGenTime = MDDHelper.EndRuntimeTimerTS(sStartTime);
            }
            catch (InsufficientExecutionStackException)
            {
                // Deep recursion in saturation surfaces as this exception. The message reports the
                // configured stack limit, and the method returns without storing a diagram, a node
                // count or the saturation time.
                if (enabledUIInteractions)
                {
                    MessageBox.Show("Stack overflow. (Stack size: " + Settings.Default.MaxStackSizeInMB + " MB)", "Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                
                stateSpaceMDD.Root = null;

                return;
            }

            if (stateSpaceMDD.Root == null && enabledUIInteractions)
            {
                MessageBox.Show("Error occured during state space generation.", "Error", MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
            }
            else
            {
                this.stateSpaceMDD = stateSpaceMDD;
                ssgGenTotalTime = MDDHelper.EndRuntimeTimerTS(startTime);

                Console.WriteLine("State space generation finished. Total elapsed time: {0}", MDDHelper.ElapsedTimeToString(ssgGenTotalTime));

                // The node count is read after maintenance, which is the figure the results form
                // labels as after maintain.
                stateSpaceMDD.MaintainNodes();
                Console.WriteLine("Maintaining finished.");

                stateSpaceMDDnodeCount = stateSpaceMDD.TotalNodeCount;

                // StackMaxSize is static on MDDNode, so this bound applies process-wide and is
                // sized to this state space's node count.
                MDDNode.StackMaxSize = stateSpaceMDDnodeCount;
            }
        }

        /// <summary>
        /// This is the thread entry point, so the partitions arrive as object and must be a
        /// string[][]. Unlike Run it shows no dialog, and it rethrows the stack shortage to the
        /// caller thread body.
        /// </summary>
        private void RunWithPartitions(object partitions)
        {
            petriNet.ResetNet();

            kmGroups = new KMGroups();
            // Levels come straight from the caller's partitions instead of the leveling mode, so
            // LoadSettingsFromGUI plays no part on this path.
            kmGroups.CreateLevelsFromArray(petriNet, (string[][])partitions);

            var levels = new LevelsDescriptor<MDDNode, MDDFactory>(kmGroups.GroupCount);
            kmGroups.LevelDescriptor = levels;

            MDD stateSpaceMDD = new MDD(levels);
            stateSpaceMDD.Root = null;

            try
            {
                DateTime sStartTime = MDDHelper.CreateRuntimeTimer();

                stateSpaceMDD.Root = GenerateStateSpace(stateSpaceMDD);

                ssgGenTime = MDDHelper.EndRuntimeTimerTS(sStartTime);
            }
            catch (InsufficientExecutionStackException)
            {
                stateSpaceMDD.Root = null;
                throw;
            }

            // No total time is recorded here, so ssgGenTotalTime keeps any value from an earlier
            // Run and the results form shows that.
            this.stateSpaceMDD = stateSpaceMDD;

            stateSpaceMDD.MaintainNodes();

            stateSpaceMDDnodeCount = stateSpaceMDD.TotalNodeCount;

            MDDNode.StackMaxSize = stateSpaceMDDnodeCount;
        }

        public void RunWithLargerStackAndPartitions(string[][] partitions, string threadName = "MDDSaturationWithKMData")
        {
            // The stack size in bytes is the configured megabytes times 1048576; for example, 64
            // MB gives 67108864 bytes. A larger stack lets recursive saturation go deeper before
            // it runs out.
            Thread worker = new Thread(RunWithPartitions, Settings.Default.MaxStackSizeInMB * 1048576); //1 MB = 1048576 B
            worker.Priority = ThreadPriority.AboveNormal;
            worker.Name = threadName;

            // SetApartmentState has to be called before Start; STA is the apartment WinForms code
            // expects.
            worker.SetApartmentState(ApartmentState.STA);

            worker.Start(partitions);
            // Join blocks the caller until the worker ends, so the call is synchronous and the
            // fields the worker set are ready on return.
            worker.Join();
        }

        /// <summary>
        /// Reads the groups, the diagram and the timings kept by the last completed run.
        /// </summary>
        public override void ShowSSGResults()
        {
            FormSSGFinished rf = new FormSSGFinished(kmGroups, stateSpaceMDD);
            rf.AddStatisticRow("Model:", petriNet.GetRootNet().Name);
            rf.AddStatisticRow("Total runtime:", MDDHelper.ElapsedTimeToString(ssgGenTotalTime));
            rf.AddStatisticRow("Runtime of saturation algorithm:", MDDHelper.ElapsedTimeToString(ssgGenTime));
            rf.AddStatisticRow("Nodes in MDD after maintain:", stateSpaceMDDnodeCount.ToString());
            rf.AddStatisticRow("Levels in MDD:", stateSpaceMDD.LevelsDescriptor.LevelCount.ToString());
            rf.AddStatisticRow("Used algoritm:", "Saturation with Kronecker matrices");
            rf.ShowDialog();
        }

        /// <summary>
        /// Reopens the expression dialog until it closes with anything but OK. A PetriNetException
        /// from one expression is shown and the dialog reopens. Any other exception is written in
        /// red to the console, the previous colour is restored, a message box appears and the loop
        /// ends.
        /// </summary>
        public void RunModelCheckingOnGUI()
        {
            if (ownerWindow == null)
                throw new InvalidOperationException("Not enabled if owner window is not given.");

            FormCTLExpression form = new FormCTLExpression()
            {
                PetriNet = this.petriNet
            };

            DialogResult result = DialogResult.OK;
            
            while (result == DialogResult.OK)
            {
                try
                {
                    result = form.ShowDialog(ownerWindow);
                    if (result == DialogResult.OK)
                    {
                        // The measured duration includes building the checker and the expression
                        // tree as well as evaluating it.
                        DateTime startTime = MDDHelper.CreateRuntimeTimer();
                        bool eval;

                        try
                        {
                            eval = RunModelChecking(form.Expression);
                        }
                        catch (PetriNetException pnex)
                        {
                            new ExceptionMessage(pnex).ShowDialog(ownerWindow);
                            continue;
                        }

                        TimeSpan duration = MDDHelper.EndRuntimeTimerTS(startTime);

                        string showText = "CTL MODEL CHECKING" +
                            "\nExpression: " + form.Expression +
                            "\nModel: " + this.petriNet.GetRootNet().Name +
                            "\nResult: " + eval +
                            "\nRuntime: " + MDDHelper.ElapsedTimeToString(duration);

                        MessageBox.Show(showText);
                    }
                }
                catch (Exception ex)
                {
                    ConsoleColor oldCol = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("ERROR OCCURED."); Console.WriteLine(ex.Message);
                    Console.ForegroundColor = oldCol;

                    MessageBox.Show("Error occured: " + ex.Message);
                    break;
                }
            }
        }

        /// <summary>
        /// Needs a state space from a previous run, since kmGroups and stateSpaceMDD go to the
        /// checker. Above 5000 levels, evaluation moves to RunWithLargerStack and the answer is
        /// read back from lastResult; otherwise it runs on the calling thread.
        /// </summary>
        public bool RunModelChecking(String expression)
        {
            var mc = new MDDModelChecking(this.kmGroups, this.stateSpaceMDD, this.petriNet) { OwnerWindow = ownerWindow };
            Expression exprRoot = mc.BuildCtlExpressionTree(expression);

            if (this.stateSpaceMDD.LevelsDescriptor.LevelCount > 5000)
            {
                MDDAnalysis.RunWithLargerStack(RunModelCheckingThreadWorker, exprRoot, "Model checking");
                return lastResult;
            }

            return exprRoot.CalculateBool();
        }

        /// <summary>
        /// Set by the worker and read by RunModelChecking once RunWithLargerStack returns. The
        /// worker takes an object because that is what a thread start delegate receives.
        /// </summary>
        private bool lastResult;
        private void RunModelCheckingThreadWorker(object root)
        {
            Expression exprRoot = root as Expression;
            
            lastResult = exprRoot.CalculateBool();
        }

        /// <summary>
        /// Builds the diagram from level 1 upward. Each level gets a new node whose child at local
        /// index 0 is the node finished for the level below, with terminal ONE for level 1; that
        /// node is saturated at its level, checked in and becomes the next child. With LevelCount
        /// 3, levels 1 and 2 are built and the level 2 node is returned; with LevelCount 1 the loop
        /// never runs and the result is null. CreateEvents runs before the loop, and unconfirmed
        /// Kronecker items are deleted after it.
        /// </summary>
        public MDDNode GenerateStateSpace(MDD mdd)
        {
            var com = new MDDCommonSaturationKMAlgorithms(kmGroups);
            kmGroups.CreateEvents();

            MDDNode result = null;
            MDDNode childNode = mdd.LevelsDescriptor.TerminalONE;

            for (int i = 1; i < mdd.LevelsDescriptor.LevelCount; ++i)
            {
                com.Confirm(i, 0);

                result = mdd.NewNode(i);
                result[0] = childNode;

                com.Saturate(mdd, i, result, Common.Transposed.No);
                // From here on the node CheckInKill returns is used, not the node built above.
                result = mdd.CheckInKill(i, result);

                childNode = result;
            }

            kmGroups.DeleteUnconfirmedKroeneckerItems();

            return result;
        }
	}
}
