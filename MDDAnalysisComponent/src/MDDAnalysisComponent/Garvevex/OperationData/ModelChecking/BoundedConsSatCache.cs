/*
 * Memoizes diagram results in two dictionaries keyed by integer id tuples: one keyed by constraint
 * and saturation ids, and one that also includes a relation node id. Lookups return null on a
 * miss, so a stored null looks the same as no entry; ClearCaches empties both.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking
{
    public class BoundedConsSatCache
    {
        Dictionary<Tuple<int, int>, MDDNode> consSatCache = new Dictionary<Tuple<int, int>, MDDNode>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same id pair is already stored, so
        /// callers must look up before putting or clear first.
        /// </summary>
        public void PutInCacheCONSSAT(int constraintId, int satId, MDDNode resultNode)
        {
            consSatCache.Add(new Tuple<int, int>(constraintId, satId), resultNode);
        }

        public MDDNode GetFromCacheCONSSAT(int constraintId, int satId)
        {
            MDDNode result;

            if (consSatCache.TryGetValue(new Tuple<int,int>(constraintId, satId), out result))
            {
                return result;
            }

            return null;
        }

        public void ClearCacheCONSSAT()
        {
            consSatCache.Clear();
        }

        Dictionary<Tuple<int, int, int>, MDDNode> consRelProdCache = new Dictionary<Tuple<int, int, int>, MDDNode>();

        /// <summary>
        /// The same duplicate rule as PutInCacheCONSSAT applies; Tuple keys compare by value, so
        /// equal ids find the entry.
        /// </summary>
        public void PutInCacheCONSRELPROD(int constraintId, int satId, int rnodeid, MDDNode resultNode)
        {
            consRelProdCache.Add(new Tuple<int, int, int>(constraintId, satId, rnodeid), resultNode);
        }

        public MDDNode GetFromCacheCONSRELPROD(int constraintId, int satId, int rnodeid)
        {
            MDDNode result;

            if (consRelProdCache.TryGetValue(new Tuple<int, int, int>(constraintId, satId, rnodeid), out result))
            {
                return result;
            }

            return null;
        }

        public void ClearCacheCONSRELPROD()
        {
            consRelProdCache.Clear();
        }

        public void ClearCaches()
        {
            ClearCacheCONSRELPROD();
            ClearCacheCONSSAT();
        }
    }
}
