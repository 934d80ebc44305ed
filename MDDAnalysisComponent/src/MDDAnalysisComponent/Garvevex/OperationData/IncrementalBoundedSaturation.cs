/*
 * Repeats bounded saturation with a growing bound until a CTL formula gives the expected result,
 * or until a larger bound adds no states. A descriptor carries the net, bounds, truncation and
 * leveling modes, formula, expected result and next-state storage. Run picks the matching
 * saturation class and, on each pass, sets the bound, explores and model-checks. For a true EF or
 * EG formula it can also generate a witness. The total milliseconds are returned and kept in
 * LastRunMs.
 */
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using PetriNetBase;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public struct IncrementalBoundadSaturationDescriptor
    {
        /// <summary>
        /// Selects the saturation class used by Run. Kronecker uses EDDBoundedKMSaturationData,
        /// while MDD2K and MDD2KContinuing use the 2K classes. The continuing class also switches
        /// how Run detects that exploration is complete.
        /// </summary>
        public enum NextStateStorage
        {
            Kronecker,
            MDD2K,
            MDD2KContinuing
        }
        public int InitialBound { get; set; }
        public int Increment { get; set; }
        public EDDBoundedSaturationData.TruncateMethod TruncateMethod { get; set; }
        public LevelDecompositionMode LevelingMethod { get; set; }
        public string Expression { get; set; }
        public bool ExpectedResult { get; set; }
        public NextStateStorage NextStateStorageType { get; set; }

        public PetriNet PetriNet { get; set; }
    }

    public class IncrementalBoundedSaturation
    {
        private const bool HANDLE_FULLSS_EXPLORATION = true;
        private const bool OUTPUT_ENABLED = false;

        /// <summary>
        /// How Run decides that a larger bound found nothing new. StateCount compares the root's
        /// solution count with the previous bound. RootNodeId requires the same EDD object and an
        /// unchanged root node id.
        /// </summary>
        private enum FinishIndicator
        {
            StateCount,
            RootNodeId
        }

        private IncrementalBoundadSaturationDescriptor desc;
        private FinishIndicator finishIndicator;

        public IncrementalBoundedSaturation(IncrementalBoundadSaturationDescriptor descriptor)
        {
            desc = descriptor;
        }

        /// <summary>
        /// Milliseconds spent in exploration and model checking over all bounds of the last Run,
        /// including a final exploration that only showed no growth.
        /// </summary>
        public long LastRunMs { get; private set; }

        public double Run(bool showResultOnGUI = false)
        {
            var petriNet = desc.PetriNet;

            EDDBoundedSaturationData exe = null;
            switch (desc.NextStateStorageType)
            {
                case IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K:
                    exe = new EDDBounded2KSaturationData(petriNet);
                    finishIndicator = FinishIndicator.StateCount;
                    break;
                case IncrementalBoundadSaturationDescriptor.NextStateStorage.Kronecker:
                    exe = new EDDBoundedKMSaturationData(petriNet);
                    finishIndicator = FinishIndicator.StateCount;
                    break;
                case IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2KContinuing:
                    exe = new EDDIncrBounded2KSaturationData(petriNet);
                    finishIndicator = FinishIndicator.RootNodeId;
                    break;
            }

            exe.SetTruncateMethod(desc.TruncateMethod);
            exe.LevelDecompositionMode = desc.LevelingMethod;

            long time = 0;

            var sb = new StringBuilder();

            sb.AppendLine(string.Format("Expression: {0}", this.desc.Expression));

            long lastStateCount = -1;
            long lastRootNodeId = -1;
            MDDAnalysisComponent.DecDiagPackage.EDDPackage.EDD lastStateSpaceEdd = null;

            bool? result = null;
            // The loop has no upper bound and ends only through one of its two breaks.
            for (var i = desc.InitialBound; ; i += desc.Increment)
            {
                exe.Bound = i;
                long elapsedMsExploration = exe.Run();
                exe.StateSpaceEDD.MaintainNodes();

                if (lastStateSpaceEdd != null)
                {
                    // Example for StateCount: if bound 4 gives 1200 states and bound 6 also gives
                    // 1200, the loop stops at 6 without checking again, and the result from bound
                    // 4 stands. This test is skipped on the first pass, so at least one check
                    // always runs.
                    if ((finishIndicator == FinishIndicator.RootNodeId && ReferenceEquals(lastStateSpaceEdd, exe.StateSpaceEDD) && exe.StateSpaceEDD.Root.Id == lastRootNodeId) || finishIndicator == FinishIndicator.StateCount && lastStateCount == exe.StateSpaceEDD.Root.SolutionCount)
                    {
                        var frase = string.Format("Bound: {0},  SSG time: {1} s{2}Break: the full state space is explored.", i, elapsedMsExploration / 1000.0, Environment.NewLine);
                        time += elapsedMsExploration;

                        Console.WriteLine(frase);
                        sb.AppendLine(frase);
                        break;
                    }
                }

                // The values of this bound are kept for comparison on the next pass; the state
                // count is only kept when StateCount is the indicator.
                lastRootNodeId = exe.StateSpaceEDD.Root.Id;
                if (finishIndicator == FinishIndicator.StateCount)
                    lastStateCount = exe.StateSpaceEDD.Root.SolutionCount;
                lastStateSpaceEdd = exe.StateSpaceEDD;
                // This timer also covers witness generation and any prompt it shows, so
                // elapsedMsCheck can include time spent waiting for the user.
                Stopwatch watch = Stopwatch.StartNew();
                result = exe.RunCTLModelChecking(desc.Expression);
                // Witnesses are offered only for a true result whose last parsed formula is a
                // top-level EF or EG. EF uses its state expression for a path, and EG uses the
                // last computed MDD for a lasso.
                if (result.Value == true)
                {
                    var temporal = exe.LastCTLExpression as Temporal;
                    if (temporal != null && temporal.Type == TemporalType.EF)
                    {
                        if (ShortestPathGenerator.AskOnGui())
                        {
                            ShortestPathGenerator.Generate(exe.LastModelChecker, temporal.StateExpr, exe.StateSpaceEDD);
                        }
                    }
                    if (temporal != null && temporal.Type == TemporalType.EG)
                    {
                        if (DfsLassoWitnessGenerator.AskOnGui())
                        {
                            DfsLassoWitnessGenerator.Generate(exe.LastModelChecker, temporal.LastCalculatedMDD, exe.StateSpaceEDD);
                        }
                    }
                }

                long elapsedMsCheck = watch.ElapsedMilliseconds;

                if (showResultOnGUI)
                {
                    var intermediateOutput = string.Format("Bound: {0}, result: {1}    SSG time: {2} s, MChk time: {3} s", i, result, elapsedMsExploration / 1000.0, elapsedMsCheck / 1000.0);
                    Console.WriteLine(intermediateOutput);
                    sb.AppendLine(intermediateOutput);
                }

                time += elapsedMsExploration + elapsedMsCheck;

                // Check if we need to continue the loop.
                if (result == desc.ExpectedResult)
                {
                    break;
                }
            }

            this.LastRunMs = time;

            if (showResultOnGUI)
            {
                Console.WriteLine(string.Format("Finished in {0} seconds.", time / 1000.0));

                MessageBox.Show(sb + Environment.NewLine +
                                string.Format("Finished in {0} seconds, result: {1}.",
                                              time / 1000.0,
                                              result.HasValue ? result.Value.ToString() : "unknown")
                               );
            }

            // Always printed as result;milliseconds, whether or not results are shown on the GUI.
            Console.WriteLine(string.Format("{0};{1}", result.HasValue ? result.Value.ToString() : "unknown", time));

            return time;
        }
    }
}
