/*
 * Prints a lasso-shaped path of states inside a given state set, where the path ends by reaching a
 * state already on it. Generate walks forward from a start state. At each step it picks one
 * concrete state, adds it to the visited set Y, and takes that state's successors under every
 * event of the uncoloured MDD2K groups, restricted to the given set. It stops as soon as the
 * current successor set meets Y. PickAState, PutStateToMDD and RelProd convert between single
 * states, MDD nodes and successor sets.
 */
namespace MDDAnalysisComponent.Garvevex.OperationData
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using MDDAnalysisComponent.CTLExpression;
    using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
    using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
    using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
    using MDDAnalysisComponent.Common;
    using MDDAnalysisComponent.Garvevex.Group;
    using MDDAnalysisComponent.Garvevex.Groups;
    using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
    using MDDAnalysisComponent.Garvevex.StateDescriptor;



    class DfsLassoWitnessGenerator
    {
        public const bool ENABLED = true;

        public static bool AskOnGui()
        {
            return MessageBox.Show(
                "Do you want to generate lasso witness?", "Question", MessageBoxButtons.YesNo)
                == DialogResult.Yes;
        }

        internal static void Generate(IModelChecking mChecking, MDD egP_states, EDD stateSpace = null)
        {
            if (!(mChecking.Groups is MDD2KUnColouredGroups))
                throw new NotImplementedException("Only uncoloured MDD2K groups are supported.");

            MDD2KUnColouredGroups oGroup = (MDD2KUnColouredGroups)mChecking.Groups;

            var resultMdd = egP_states.CloneMDD();
            var C = resultMdd.Root;

            var X = resultMdd;
            // Y starts as the empty set at the top level and collects every state printed by the
            // loop.
            var Y = X.GetContainerNative(X.LevelsDescriptor.TopLevelNumber).ZeroNode;

            // The loop builds, bottom-up, a single path with edge 0 at every level, so the walk
            // starts from the state whose local index is 0 at each level.
            var Xn = X.LevelsDescriptor.TerminalONE;

            int idx;
            for (idx = 1; idx <= X.LevelsDescriptor.TopLevelNumber; idx++)
            {
                MDDNode Z;
                Z = X.NewNode(idx);
                Z[0] = Xn;
                Z = X.CheckInKill(idx, Z);
                Xn = Z;
            }
            var oinit = Xn;

            var p_mdd2k = oGroup.Mdd2K;

            var R_XifX = p_mdd2k.GetContainer(p_mdd2k.LevelsDescriptor.TopLevelNumber).ZeroNode;

            foreach (var node in new List<MDD2KNode>(p_mdd2k.GetContainerNative(p_mdd2k.LevelsDescriptor.TopLevelNumber).Nodes))
            {
                R_XifX = p_mdd2k.UnionNodeLocal(R_XifX, node);
            }

            Console.WriteLine();
            Console.WriteLine("The EG witness:");
            while (true)
            {
                // A nonempty intersection means a successor was already visited, which closes the
                // loop of the lasso; if the successors in C ever become empty, PickAState throws
                // instead.
                var res = X.IntersectNodeLocal(Y, oinit);
                if (!res.IsZeroNode)
                    break;

                var rec = PickAState(oinit);
                Console.WriteLine("Picked state: ({0})", string.Join(",", rec));
                PrintStateTokenCounts(rec, oGroup);

                var recNode = PutStateToMDD(rec, X);
                Y = X.UnionNodeLocal(Y, recNode);

                var fromRecMDD = NextState(X, recNode, oGroup);
                oinit = X.IntersectNodeLocal(fromRecMDD, C);
            }

            // The state picked here is the one where the path loops back.
            var inters = X.IntersectNodeLocal(Y, oinit);

            var outrec = PickAState(inters);
            Console.WriteLine("Picked state: ({0})", string.Join(",", outrec));
            PrintStateTokenCounts(outrec, oGroup);

            Console.WriteLine("------------------------------------------");
        }

        private static void PrintStateTokenCounts(int[] state, MDD2KUnColouredGroups groups)
        {
            Console.Write("      in PN: ");
            // Starts at 1 because PickAState fills indices from the top level down to 1 and leaves
            // index 0 unused.
            for (int i = 1; i < state.Length; i++)
            {
                var group = groups.GetGroup(i);
                Console.Write(((UncolouredStatesDescriptor)group.StatesDescriptor).StatePnString(state[i]));
                Console.Write("  ");
            }
            Console.WriteLine();
        }

        private static void xassertNotNull(object obj)
        {
            if (obj == null)
                throw new Exception("The given object should not be null.");
        }

        private static MDDNode PutStateToMDD(int[] state, MDD mdd)
        {
            // Builds one node per level from level 1 upward, each holding only the edge state[i]
            // to the node below, so the result encodes exactly one state; state needs an entry for
            // every level up to the top.
            var M_ = mdd.LevelsDescriptor.TerminalONE;
            for (int i = 1; i <= mdd.LevelsDescriptor.TopLevelNumber; i++)
            {
                var z = mdd.NewNode(i);
                z[state[i]] = M_;
                z = mdd.CheckInKill(i, z);
                M_ = z;
            }

            return M_;
        }

        private static int[] PickAState(MDDNode y)
        {
            if (y == null || y.IsZeroNode)
                throw new Exception("Cannot pick a state from an empty set.");

            // Descends taking the lowest-indexed nonzero edge at each level; for example, edges
            // [zero, A, B] give index 1 and the walk continues into A. A node whose edges are all
            // zero throws.
            int[] result = new int[y.LevelNumber + 1];

            var currentNode = y;
            while (currentNode.LevelNumber > 0)
            {
                bool succeded = false;
                for (int edgeIdx = 0; edgeIdx < currentNode.EdgeCount; edgeIdx++)
                {
                    if (!currentNode[edgeIdx].IsZeroNode)
                    {
                        result[currentNode.LevelNumber] = edgeIdx;
                        currentNode = currentNode[edgeIdx];
                        succeded = true;
                        break;
                    }
                }

                if (!succeded)
                    throw new Exception("Cannot find state");
            }

            return result;
        }

        private static MDDNode NextState(MDD resultMdd, MDDNode toBeSaturated, MDD2KUnColouredGroups groups)
        {
            var everyEvent = groups.Events;

            MDDNode result = null;
            MDDNode res;
            foreach (var e in everyEvent)
            {
                // The successor set is the union of one relational product per event; with no
                // events the result is the empty top-level node.
                res = RelProd(resultMdd, toBeSaturated, e.Root, groups);
                if (result == null)
                    result = res;
                else
                    result = resultMdd.UnionNodeLocal(result, res);
            }

            if (result == null)
                result = resultMdd.ZeroNode(resultMdd.LevelsDescriptor.TopLevelNumber);

            return result;
        }

        private static MDDNode RelProd(MDD resultMdd, MDDNode toBeSaturated, MDD2KNode rnode, MDD2KUnColouredGroups groups)
        {
            var z = toBeSaturated.LevelNumber;
            var en = resultMdd.LevelsDescriptor.TerminalONE;

            // At the terminal level the input node is returned unchanged, ending the recursion.
            if (z == 0)
                return toBeSaturated;

            var nR = resultMdd.ZeroNode(z);

            int i, j;
            foreach (var ji in rnode.GetAllPossibleReachableTransitions(z, groups.GetAbstractGroup(z)))
            {
                i = ji.I;
                j = ji.J;

                var result = RelProd(resultMdd, toBeSaturated[i], rnode.GetChildren(z, i, j), groups);
                if (result.IsZeroNode) continue;

                if (nR.IsZeroNode)
                    nR = resultMdd.GetContainerNative(z).NewNode();

                nR[j] = resultMdd.UnionNodeLocal(nR[j], result);
            }

            nR = nR.ContainerNative.CheckInKill(nR);
            return nR;
        }
    }
}
