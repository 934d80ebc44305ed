/*
 * Implements Kronecker-matrix saturation of an MDD level by level. Saturate fires the events whose
 * Top is level k on a node in place until nothing changes. SatFire applies one event at its top
 * level through a worklist of local states. SatRecFire computes the event's effect on the lower
 * levels recursively, saturating and caching each node it builds. Groups, fire caches and global
 * reachability of local states all live in the shared KMGroups. The Transposed argument chooses
 * the matrix or its transpose, and an optional event set limits which events fire.
 */
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Events;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    internal class MDDCommonSaturationKMAlgorithms
    {
        #region Fields
        KMGroups kmGroups;
        #endregion Fields

        #region Constructors
        public MDDCommonSaturationKMAlgorithms(KMGroups kmGroups)
        {
            this.kmGroups = kmGroups;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Fires all events of level k, since a null event set falls back to kmGroups.GetEvents(k).
        /// </summary>
        public void Saturate(MDD mdd, int k, MDDNode Np, Transposed transposedKroenecker)
        {
            Saturate(mdd, k, Np, transposedKroenecker, null);
        }

        /// <summary>
        /// Repeats passes until none changes Np, because one event's firing can enable another at
        /// the same level. A given event set is also passed down, so the recursive saturations
        /// below use the same restriction.
        /// </summary>
        public void Saturate(MDD mdd, int k, MDDNode Np, Transposed transposedKroenecker, HashSet<KMEvent> events)
        {
            bool isChanged = true;
            while (isChanged)
            {
                isChanged = false;
                foreach (KMEvent α in events ?? kmGroups.GetEvents(k))
                    if (α.Top == k) isChanged |= SatFire(mdd, α, k, Np, transposedKroenecker, events);
            }
        }

        private static MDDNode NewNode(MDD mdd, int k)
        {
            return mdd.NewNode(k);

        }
        /// <summary>
        /// Works through the local states from FillScriptL. For each i, Np[i] is fired recursively
        /// one level down. A nonempty result is merged into Np[j], where j comes from GetJItem and
        /// -1 means no target. A changed j is added back to the worklist only under the conditions
        /// below. The return value tells Saturate whether another pass is needed.
        /// </summary>
        public bool SatFire(MDD mdd, KMEvent α, int k, MDDNode Np, Transposed transposedKroenecker, HashSet<KMEvent> saturateEvents)
        {
            // Within the chain of (*4), we can stop as soon as a matrix
            // component is 0 at some level because then the following
            // function will produce Nq = bdd0 and thus unionMDD will only do
            // work to add nothing   
            if (k < α.Bot) return false;

			MDDNode node;

			bool isChanged = false;

			KMGroup group = kmGroups.GetGroup(k);

            var scriptL = group.FillScriptL(α, Np, transposedKroenecker);

            while (scriptL.Count > 0)
            {
                var i = scriptL.First();
                scriptL.Remove(i);

                node = SatRecFire(mdd, ref α, k - 1, Np[i], transposedKroenecker, saturateEvents);
                // A zero node one level down means the event yields nothing from i, so no merge is
                // attempted.
                if (node != mdd.ZeroNode(k - 1))
                {
                    int j = group.GetJItem(α, i, transposedKroenecker);
                    if (j != -1)
                    {
                        var tempMDD = mdd.UnionNodeLocal(node, Np[j]);

                        if (tempMDD != Np[j])
                        {
                            if (!group.GloballyReachableStates.Contains(j))
                                Confirm(k, j);
                            Np[j] = tempMDD;

                            isChanged = true;
                            // the changed item has to be processed again if the matrix is identity
                            bool isRelevant = group.IsKroeneckerMatrixIdentity(α) == true;

                            // or if the changed item belongs to a specific state
                            if (!isRelevant)
                            {
                                var matrix = group.GetKroeneckerMatrix(α);
                                if (transposedKroenecker == Transposed.No)
                                {
                                    isRelevant = matrix.IsItemToSpecificState(j); // or if not K; * , enable reevaluation
                                }
                                else
                                {
                                    isRelevant = matrix.IsItemFromSpecificState(j); // or if not K; * , enable reevaluation
                                }
                            }

                            if (isRelevant)
                            {
                                scriptL.Add(j);
                            }
                        }
                    }
                }
            }

            return isChanged;
		}

        /// <summary>
        /// Returns the node reached from Nq at level l by firing α on levels l down to α.Bot; below
        /// Bot, Nq passes through unchanged. Results are cached per level, event and input node. A
        /// node that received anything is saturated before it is cached, so cached results are
        /// already saturated.
        /// </summary>
        internal MDDNode SatRecFire(MDD mdd, ref KMEvent α, int l, MDDNode Nq, Transposed transposedKroenecker, HashSet<KMEvent> saturateEvents)
            // subdomain of C[l] and identity on all others
        {
            // Throws a catchable exception before the stack runs out; an overflow itself ends the process.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            if (l < α.Bot) return Nq;
            MDDNode node;

            // check the cache
            MDDNode cacheResult = kmGroups.GetFromCacheFire(l, α, Nq);
            if (cacheResult != null) return cacheResult;

            MDDNode conFirmedNode = mdd.NewNode(l);
            bool isChanged = false;

            KMGroup group = kmGroups.GetGroup(l);
            var scriptL = group.FillScriptL(α, Nq, transposedKroenecker);

            while (scriptL.Count > 0)
            {
                int i = scriptL.First();
                scriptL.Remove(i);

                node = SatRecFire(mdd, ref α, l - 1, Nq[i], transposedKroenecker, saturateEvents);
                if (node != mdd.ZeroNode(l - 1))
                {
                    int j = group.GetJItem(α, i, transposedKroenecker);
                    if (j != -1)
                    {
                        MDDNode temp = mdd.UnionNodeLocal(node, conFirmedNode[j]);
                        if (temp != conFirmedNode[j])
                        {
                            if (!group.GloballyReachableStates.Contains(j))
                                Confirm(l, j);

                            conFirmedNode[j] = temp;
                            isChanged = true;
                        }
                    }
                }
            }

            if (isChanged)
                Saturate(mdd, l, conFirmedNode, transposedKroenecker, saturateEvents);

            // CheckInKill yields the node kept by the MDD for level l, and that node is what gets
            // cached and returned. The level check below guards this contract.
            conFirmedNode = mdd.CheckInKill(l, conFirmedNode);
            kmGroups.PutInCacheFIRE(l, α, Nq, conFirmedNode);
            if (conFirmedNode.LevelNumber != l)
                throw new System.InvalidOperationException("Wrong return value at SatRecFire.");

            return conFirmedNode;
        }

        /// <summary>
        /// Forwards to KMGroups, so reachability recorded during saturation is shared with every
        /// other user of the same groups.
        /// </summary>
        public void Confirm(int k, int i)
        {
            kmGroups.Confirm(k, i);
        }
        #endregion Methods  
    }
}
