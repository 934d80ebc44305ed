/*
 * Checks a CTL property over a Petri net state space that is explored in bounded slices with
 * edge-valued diagrams. Each pass of Run saturates the EDD up to the bound and cuts it into the
 * slice at the bound and the part below it. The part below is exported into an MDD that
 * accumulates over passes, and that MDD is model-checked. The loop stops once the check gives the
 * expected answer, or once the equality cut is infinity labelled. The eddsatdata field carries the
 * saturation state from one pass to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using PetriNetBase;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class CompactingBoundedSaturation
    {
        const bool MDD_BASED_MCHK = true;
        IncrementalBoundadSaturationDescriptor descriptor;

        IList<EDDEdge> eddStateSpaces = new List<EDDEdge>();

        internal Expression LastCTLExpression { get; private set; }

        internal EDDBounded2KConsSaturationData EDDSatData
        {
            get { return eddsatdata; }
        }

        /// <summary>
        /// State-space-level consSAT
        /// </summary>

        public CompactingBoundedSaturation(IncrementalBoundadSaturationDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public long LastRunMs { get; private set; }

        private EDDBounded2KConsSaturationData eddsatdata = null;

        public EDDEdge GetStateSpaceEdge(int distance)
        {
            throw new ArgumentException();
        }

        public EDDEdge GetLastStateSpaceEdge()
        {
            return GetStateSpaceEdge(eddStateSpaces.Count * descriptor.Increment);
        }

        /// <param name="showResultOnGui">if set to <c>true</c> the result will be shown on gui.</param>
        /// <returns>True/false, if the model checking returns a result. Null, if not.</returns>
        public bool? Run(bool showResultOnGui = false)
        {
            bool? result = null;

            // This is a static limit, so it applies to every EDD in the process, not just this
            // run.
            EDDNode.StackMaxSize = 20000;

            var sb = new StringBuilder();
            sb.AppendLine(String.Format("Model: {0}", descriptor.PetriNet.Name));

            eddsatdata = new EDDBounded2KConsSaturationData(descriptor.PetriNet);
            eddsatdata.SetTruncateMethod(EDDBoundedSaturationData.TruncateMethod.TruncateExact);
            eddsatdata.LevelDecompositionMode = descriptor.LevelingMethod;
            eddsatdata.Bound = descriptor.Increment;
            eddsatdata.Initialize();
            Console.WriteLine(@"'eddsatdata' initialized.");

            Stopwatch sw = Stopwatch.StartNew();
            Console.WriteLine(@"'sw' stopwatch started NOW.");

            EDDEdge cutGreaterThanEQ = EDDEdge.Null;
            MDD negatedConstraint = null;
            int i = 0;
            while (true)
            {
                // Later passes continue from the EDD left by the previous pass, with the
                // accumulated MDD handed over as the negated constraint root; the first pass
                // saturates from scratch.
                if (i > 0)
                {
                    eddsatdata.NegatedConstraintRoot = negatedConstraint.Root;

                    eddsatdata.StateSpaceEDD.MaintainNodes();

                    eddsatdata.BoundedEDDSaturation(eddsatdata.StateSpaceEDD);
                }
                else if (i == 0)
                {
                    eddsatdata.BoundedEDDSaturation();
                }

                var edd = eddsatdata.StateSpaceEDD;
                
                edd.MaintainNodes();
                EDDEdge root = edd.RootEdge;

                var watch = Stopwatch.StartNew();

                // Both cuts use the same bound, descriptor.Increment, on every pass;
                // CutBoundStrictlyLessThanGiven lowers it by one, so with Increment 5 the exact
                // truncation is at 4.
                EDDEdge cutPlus1EQResult = CutBoundEquality(root, descriptor.Increment);
                cutGreaterThanEQ = CutBoundStrictlyLessThanGiven(root, descriptor.Increment);

                String cutRuntime = String.Format("Cut time: {0} ms", watch.ElapsedMilliseconds);
                Console.WriteLine(cutRuntime);

                // The equality cut becomes the EDD root for the next pass; the temporary IncRef
                // keeps both cut results referenced while MaintainNodes runs and is undone right
                // after.
                edd.RootEdge = cutPlus1EQResult;
                cutPlus1EQResult.Node.IncRef();
                cutGreaterThanEQ.Node.IncRef();
                edd.MaintainNodes();
                cutGreaterThanEQ.Node.DecRef();
                cutPlus1EQResult.Node.DecRef();

                var mdd = negatedConstraint;
                MDDNode negC_oldRoot = null;
                // The previous accumulated root is referenced across the export so it is still
                // alive for the union below.
                if (mdd != null)
                {
                    negC_oldRoot = mdd.Root;
                    negC_oldRoot.IncRef();
                }

                MDD tmp = EDDBoundedSaturationData.ExportEDDToMDD(edd, cutGreaterThanEQ.Node, eddsatdata.Groups,
                    mdd == null ? null : mdd.LevelsDescriptor, mdd);

                if (mdd != null)
                {
                    // Taking the union with earlier slices makes negatedConstraint grow over
                    // passes, so each check sees every state exported so far.
                    tmp.Root = tmp.UnionNodeLocal(tmp.Root, negC_oldRoot);
                    negC_oldRoot.DecRef();
                    tmp.MaintainNodes();
                }
                negatedConstraint = tmp;

                MDD mddTest = negatedConstraint;
                MDDSaturationWithMDD2KData mdd2K = new MDDSaturationWithMDD2KData(eddsatdata.Groups,
                    mddTest, descriptor.PetriNet);

                bool testResult = mdd2K.RunConstrainedModelChecking(descriptor.Expression);
                LastCTLExpression = mdd2K.LastCTLExpression;

                // The printed range is i*Increment to (i+1)*Increment; for example, Increment 5 on
                // pass 2 prints bound 10..15.
                String iterResult = String.Format(
                    "{4,6} ms   [MDD] Iter: {0} finished (bound: {2}..{3}), result: {1}", i, testResult,
                    i * descriptor.Increment, (i + 1) * descriptor.Increment, sw.ElapsedMilliseconds);

                sb.AppendLine(iterResult);
                Console.WriteLine(iterResult);
                LastRunMs = sw.ElapsedMilliseconds;

                if (testResult == descriptor.ExpectedResult)
                {
                    Console.WriteLine("   ^^^    ezt az időt tüntetjük fel a CompactingBoundedSat futásidejeként.");
                    Console.WriteLine("-----------------------------------------------------------");
                    result = testResult;
                    break;
                }
                else if (cutPlus1EQResult.IsInfinityLabelled)
                {
                    Console.WriteLine("The cutEqResult is infinity labelled node. HALT.");
                    sb.AppendLine("The cutEqResult is infinity labelled node. HALT. (The SS is fully explored.)");
                    result = !descriptor.ExpectedResult;
                    break;
                }

                i++;
            }

            // Both loop exits assign result before reaching here.
            if (showResultOnGui)
            {
                sb.AppendLine(String.Format("RESULT: {0}", result));
                sb.AppendLine(String.Format("Total runtime: {0} ms", sw.ElapsedMilliseconds));
                MessageBox.Show(sb.ToString());
            }

            return result;
        }

        private EDDEdge CutBoundEquality(EDDEdge rootEdge, int bound)
        {
            // The truncate cache is cleared before and after, so results cached for another bound
            // or root are not reused and none are left behind for the next truncation.
            eddsatdata.ClearTruncateCache();
            EDDEdge result = eddsatdata.TruncateExactBoundEquality(rootEdge, bound);
            eddsatdata.ClearTruncateCache();
            return result;
        }

        private EDDEdge CutBoundStrictlyLessThanGiven(EDDEdge rootEdge, int bound)
        {
            eddsatdata.ClearTruncateCache();
            EDDEdge result = eddsatdata.TruncateExact(rootEdge, bound - 1);
            eddsatdata.ClearTruncateCache();
            return result;
        }
    }
}
