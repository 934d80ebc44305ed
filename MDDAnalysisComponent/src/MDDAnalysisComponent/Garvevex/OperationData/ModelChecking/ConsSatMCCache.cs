/*
 * Memo tables for the constraint-saturation checker, keyed by integer node ids. One maps a
 * constraint and node pair to a saturated node, one maps a constraint, node and relation node
 * triple to a product result, and one keeps three nodes under a four-id key. A lookup returns null
 * on a miss, so a stored null cannot be told apart from a miss. Keys hold only ids, so entries are
 * valid only while those ids name the same nodes; ClearCaches empties all three tables.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking
{
    public class ConsSatMCCache
    {
        private Dictionary<Tuple<int, int>, MDDNode> consSatCache =
            new Dictionary<Tuple<int, int>, MDDNode>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same id pair is stored twice, so
        /// callers look up before storing.
        /// </summary>
        public void PutInCacheCONSSAT(int constraintId, int satId, MDDNode resultNode)
        {
            this.consSatCache.Add(new Tuple<int, int>(constraintId, satId), resultNode);
        }

        public MDDNode GetFromCacheCONSSAT(int constraintId, int satId)
        {
            MDDNode result;
            if (this.consSatCache.TryGetValue(new Tuple<int, int>(constraintId, satId), out result))
            {
                return result;
            }

            return null;
        }

        public void ClearCacheCONSSAT()
        {
            this.consSatCache.Clear();
        }

        private Dictionary<Tuple<int, int, int>, MDDNode> consRelProdCache =
            new Dictionary<Tuple<int, int, int>, MDDNode>();

        public void PutInCacheCONSRELPROD(int constraintId, int satId, int rnodeid, MDDNode resultNode)
        {
            // The same rule applies here: a repeated id triple makes Add throw.
            this.consRelProdCache.Add(new Tuple<int, int, int>(constraintId, satId, rnodeid), resultNode);
        }

        public MDDNode GetFromCacheCONSRELPROD(int constraintId, int satId, int rnodeid)
        {
            MDDNode result;
            if (this.consRelProdCache.TryGetValue(new Tuple<int, int, int>(constraintId, satId, rnodeid), out result))
            {
                return result;
            }

            return null;
        }

        public void ClearCacheCONSRELPROD()
        {
            this.consRelProdCache.Clear();
        }



        /// <summary>
        /// The value holds the result, the union constraint and the recurring states, in that
        /// order, so one lookup returns all three.
        /// </summary>
        private Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode, MDDNode>> boostedConsRelProdCache =
            new Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode, MDDNode>>();

        public void PutInCacheBOOSTEDCONSRELPROD(
            int constraintId, int satId, int rnodeid, int unionConstraintId, 
            MDDNode resultNode, MDDNode unionConstraint, MDDNode recurringStates)
        {
            this.boostedConsRelProdCache.Add(
                new Tuple<int,int,int,int>(constraintId, satId, rnodeid, unionConstraintId),
                new Tuple<MDDNode,MDDNode,MDDNode>(resultNode, unionConstraint, recurringStates));
        }

        /// <summary>
        /// On a hit, Item2 and Item3 fill unionConstraint and recurringStates. On a miss, both out
        /// parameters and the return value are null.
        /// </summary>
        public MDDNode GetFromCacheBOOSTEDCONSRELPROD(int constraintId, int satId, int rnodeid, int unionConstraintId,
            out MDDNode unionConstraint, out MDDNode recurringStates)
        {
            Tuple<MDDNode, MDDNode, MDDNode> result;
            if (this.boostedConsRelProdCache.TryGetValue(
                new Tuple<int, int, int, int>(constraintId, satId, rnodeid, unionConstraintId), out result))
            {
                recurringStates = result.Item3;
                unionConstraint = result.Item2;

                return result.Item1;
            }

            recurringStates = null;
            unionConstraint = null;

            return null;
        }

        public void ClearCacheBOOSTEDCONSRELPROD()
        {
            this.boostedConsRelProdCache.Clear();
        }

        public void ClearCaches()
        {
            ClearCacheCONSRELPROD();
            ClearCacheCONSSAT();
            ClearCacheBOOSTEDCONSRELPROD();
        }
    }
}
