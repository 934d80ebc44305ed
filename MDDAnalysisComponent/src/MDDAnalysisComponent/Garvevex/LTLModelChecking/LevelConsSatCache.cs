/*
 * Memoizes results of three MDD operations, keyed by integer ids, in arrays of dictionaries. With
 * splitting on, the level argument picks the array slot; with it off, every call uses slot 0.
 * Callers store a computed result with a Put method and look it up with the matching Get, which
 * returns null on a miss. The Clear methods empty one slot or every slot. The boosted cache keeps
 * three nodes per key and hands them back through the return value and two out parameters.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    public class LevelConsSatCache
    {
		/// <summary>
		/// One dictionary per slot, mapping (constraintId, satId) to the stored result node.
		/// </summary>
		private Dictionary<Tuple<int, int>, MDDNode>[] consSatCache;
        /// <summary>
        /// Key is (constraintId, satId, rnodeid).
        /// </summary>
        private Dictionary<Tuple<int, int,int>, MDDNode>[] consRelProdCache;
        /// <summary>
        /// Key adds unionConstraintId to the relational-product key; the value holds the result
        /// node, the union constraint and the recurring states, in that order.
        /// </summary>
        private Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode,MDDNode>>[] boostedConsRelProdCache;
        /// <summary>
        /// True makes the level argument the array index; false sends every call to index 0. Only
        /// the parameterless constructor sets it to false.
        /// </summary>
        private bool splitByLevel = true;

        /// <summary>
        /// Builds single-slot arrays and turns splitting off, so a level of any value maps to slot
        /// 0 and never goes out of range.
        /// </summary>
        public LevelConsSatCache()
        {
        	this.splitByLevel = false;	
			consSatCache = new Dictionary<Tuple<int, int>, MDDNode>[1];
			consRelProdCache = new Dictionary<Tuple<int, int, int>, MDDNode>[1];
        	boostedConsRelProdCache = new Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode, MDDNode>>[1];  
        	for (int i = 0; i < 1; i++)
        	{
				consSatCache[i] = new Dictionary<Tuple<int, int>, MDDNode>();
				consRelProdCache[i] = new Dictionary<Tuple<int, int, int>, MDDNode>();
				boostedConsRelProdCache[i] = new Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode, MDDNode>>();
			}
        }

        /// <summary>
        /// Leaves splitByLevel true, so the valid levels are 0 to levelNumber-1 and any other level
        /// throws IndexOutOfRangeException. With levelNumber 0 the arrays are empty and every
        /// access throws.
        /// </summary>
        public LevelConsSatCache(int levelNumber)
        {
			consSatCache = new Dictionary<Tuple<int, int>, MDDNode>[levelNumber];
			consRelProdCache = new Dictionary<Tuple<int, int, int>, MDDNode>[levelNumber];
        	boostedConsRelProdCache = new Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode, MDDNode>>[levelNumber];
        	for (int i = 0; i < levelNumber; i++)
        	{
				consSatCache[i] = new Dictionary<Tuple<int, int>, MDDNode>();
				consRelProdCache[i] = new Dictionary<Tuple<int, int, int>, MDDNode>();
				boostedConsRelProdCache[i] = new Dictionary<Tuple<int, int, int, int>, Tuple<MDDNode, MDDNode, MDDNode>>();
			}
		}
        
        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same key is already in that slot, so a
        /// caller must look up or clear before storing again.
        /// </summary>
        public void PutInCacheCONSSAT(int level, int constraintId,int satId, MDDNode resultNode)
		{
			consSatCache[splitByLevel?level:0].Add(new Tuple<int, int>(constraintId, satId),resultNode);	
		}
        
        /// <summary>
        /// Tuple keys compare by value, so a new Tuple with equal ids finds the stored entry. A
        /// stored null result can't be told apart from a miss.
        /// </summary>
        public MDDNode GetFromCacheCONSSAT(int level, int constraintId, int satId)
        {
            MDDNode result;
            if (consSatCache[splitByLevel ? level : 0].TryGetValue(new Tuple<int, int>(constraintId, satId), out result)) return result;
            return null;
        }

        /// <summary>
        /// With splitting off this empties the shared slot, dropping the entries of every level.
        /// </summary>
        public void ClearCacheCONSSAT(int level)
        {
            consSatCache[splitByLevel ? level : 0].Clear();
        }

        public void ClearCacheCONSSAT()
        {
            foreach (var dico in consSatCache)
            {
                dico.Clear();
            }
        }


        /// <summary>
        /// As in PutInCacheCONSSAT, storing a duplicate (constraintId, satId, rnodeid) key throws.
        /// </summary>
        public void PutInCacheCONSRELPROD(int level, int constraintId,int satId, int rnodeid, MDDNode resultNode)
		{
			consRelProdCache[splitByLevel?level:0].Add(new Tuple<int, int,int>(constraintId, satId,rnodeid),resultNode);
        }

        public MDDNode GetFromCacheCONSRELPROD(int level, int constraintId,int satId, int rnodeid)
        {
            MDDNode result;
            if (consRelProdCache[splitByLevel ? level : 0].TryGetValue(new Tuple<int, int, int>(constraintId, satId,rnodeid), out result)) return result;
            return null;
        }

        public void ClearCacheCONSRELPROD(int level)
        {
            consRelProdCache[splitByLevel ? level : 0].Clear();
        }

        public void ClearCacheCONSRELPROD()
        {
            foreach (var dico in consRelProdCache)
            {
                dico.Clear();
            }
        }

        public void PutInCacheBOOSTEDCONSRELPROD(int level, int constraintId,int satId, int rnodeid,int unionConstraintId, MDDNode resultNode, MDDNode unionConstraint,MDDNode recurringStates)
		{
			boostedConsRelProdCache[splitByLevel?level:0].Add(new Tuple<int, int, int, int>(constraintId, satId,rnodeid,unionConstraintId),new Tuple<MDDNode, MDDNode,MDDNode>(resultNode,unionConstraint,recurringStates));
        }

        /// <summary>
        /// On a hit the three stored nodes come back as the return value, unionConstraint and
        /// recurringStates. On a miss all three are null.
        /// </summary>
        public MDDNode GetFromCacheBOOSTEDCONSRELPROD(int level, int constraintId,int satId, int rnodeid,int unionConstraintId, out MDDNode unionConstraint, out MDDNode recurringStates)
        {
            Tuple<MDDNode, MDDNode, MDDNode> result;
            if (boostedConsRelProdCache[splitByLevel ? level : 0].TryGetValue(new Tuple<int, int, int,int>(constraintId, satId,rnodeid,unionConstraintId), out result))
            {
                recurringStates = result.Item3;
                unionConstraint = result.Item2;
                return result.Item1;
            }
            // Out parameters must be assigned on every path, so the miss path sets them to null.
            recurringStates = null;
            unionConstraint = null;
            return null;
        }

        public void ClearCacheBOOSTEDCONSRELPROD(int level)
        {
            boostedConsRelProdCache[splitByLevel ? level : 0].Clear();
        }

        public void ClearCacheBOOSTEDCONSRELPROD()
        {
            foreach (var dico in boostedConsRelProdCache)
            {
                dico.Clear();
            }
        }

        /// <summary>
        /// Clears the same slot in all three caches; with splitting off this empties everything.
        /// </summary>
        public void ClearCaches(int level)
        {
            ClearCacheCONSRELPROD(level);
            ClearCacheCONSSAT(level);
            ClearCacheBOOSTEDCONSRELPROD(level);
        }

        public void ClearCaches()
        {
            ClearCacheCONSRELPROD();
            ClearCacheCONSSAT();
            ClearCacheBOOSTEDCONSRELPROD();
        }
	}
}
