/*
 * Evaluates a CTL state expression to an MDD of goal states and hands a clone of it to the
 * shortest-path generator that matches the type of mChecking.Groups: KM, uncoloured 2K or coloured
 * 2K. Any other group type throws NotImplementedException.
 */
using System;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.CTLExpression;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public static class ShortestPathGenerator
    {
        public const bool ENABLED = false;

        public static bool AskOnGui()
        {
            return false;
        }

        public static void Generate(IModelChecking mChecking, Expression stateExpr, EDD stateSpace = null)
        {
            // The caches are cleared first so that CalculateMDD evaluates the expression afresh.
            stateExpr.ClearCaches();
            MDD stateMdd = stateExpr.CalculateMDD();
            // Only the clone goes to the generators, and the 2K generators call MaintainNodes on
            // the MDD they receive.
            MDD stateMddClone = stateMdd.CloneMDD();

            if (mChecking.Groups is KMGroups)
            {
                ShortestPathKMGenerationData spgd = new ShortestPathKMGenerationData(mChecking.Groups as KMGroups);
                spgd.FindShortestEFPath(stateMddClone, stateExpr.ToString());
            }
            else if (mChecking.Groups is MDD2KUnColouredGroups)
            {
                ShortestPath2KUncolouredGenerationData spgd = new ShortestPath2KUncolouredGenerationData(mChecking.Groups as MDD2KUnColouredGroups);
                spgd.FindShortestEFPath(stateMddClone, stateExpr.ToString());
            }
            else if (mChecking.Groups is MDD2KColouredGroups)
            {
                ShortestPath2KColouredGenerationData spgd 
                    = new ShortestPath2KColouredGenerationData(mChecking.Groups as MDD2KColouredGroups);

                // A prebuilt state space is used only for coloured groups, where it seeds
                // saturation; the other branches ignore stateSpace.
                if (stateSpace != null)
                {
                    spgd.StateSpaceEDD = stateSpace;
                }

                spgd.FindShortestEFPath(stateMddClone, stateExpr.ToString(), null, showOnGui: true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }


    }
}
