using System;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    /// <summary>
    /// MDD whose nodes may carry an MDD2K node (a transition relation) as extra data, see
    /// <see cref="HybridMDDNode{ExtraDataType}"/>. The relations live in the given MDD2K.
    /// </summary>
    public class HybridMDD : MDD
    {
        private MDD2K transitions;

        public HybridMDD(LevelsDescriptor<MDDNode, MDDFactory> levelsDescriptor, MDD2K transitions)
            : base(levelsDescriptor)
        {
            this.transitions = transitions;
        }

        /// <summary>
        /// New, not checked in node carrying the given relation.
        /// </summary>
        public MDDNode NewNode(int level, MDD2KNode extra)
        {
            return GetContainerNative(level).NewNode<MDD2KNode>(extra);
        }

        /// <summary>
        /// The union of two hybrid nodes carries the union of their relations; any other pair is
        /// joined as in a plain MDD.
        /// </summary>
        public override MDDNode UnionNodeLocal(MDDNode Np, MDDNode Nq)
        {
            HybridMDDNode<MDD2KNode> hp = Np as HybridMDDNode<MDD2KNode>;
            HybridMDDNode<MDD2KNode> hq = Nq as HybridMDDNode<MDD2KNode>;
            if (hp == null || hq == null || Np == Nq || !hp.HasExtra || !hq.HasExtra)
                return base.UnionNodeLocal(Np, Nq);

            if (!Np.IsCheckedIn || !Nq.IsCheckedIn)
                throw new Exception("Union on not checked nodes.");

            int currentLevel = Np.LevelNumber;
            MDDNode retVal = GetFromCacheUNION(currentLevel, Np, Nq);
            if (retVal != null)
                return retVal;

            retVal = NewNode(currentLevel, transitions.UnionNodeLocal(hp.Extra, hq.Extra));
            for (int edge = 0; edge < Math.Max(Np.EdgeCount, Nq.EdgeCount); edge++)
            {
                retVal[edge] = UnionNodeLocal(Np[edge], Nq[edge]);
            }
            retVal = CheckInKill(currentLevel, retVal);
            PutInCacheUNION(currentLevel, Np, Nq, retVal);
            return retVal;
        }
    }
}
