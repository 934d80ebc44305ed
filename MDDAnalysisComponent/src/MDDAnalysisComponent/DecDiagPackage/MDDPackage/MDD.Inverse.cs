using System;
using System.Collections.Generic;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    /// <summary>
    /// Complement of an MDD over the local states the groups have reached.
    /// </summary>
    public partial class MDD
    {
        /// <summary>
        /// Complement: the states built from the groups' globally reachable local states (group
        /// n on level n) that this diagram does not hold. The result is a new diagram on the same
        /// levels descriptor; inverseCache maps node ids of this diagram to their complements.
        /// </summary>
        public MDD MakeInverse(IGroups groups, Dictionary<int, MDDNode> inverseCache = null)
        {
            if (this.Root == null)
                throw new ArgumentNullException();
            if (inverseCache == null)
                inverseCache = new Dictionary<int, MDDNode>();

            MDD result = new MDD(this.levelsDescriptor);
            result.Root = result.InverseNode(this.Root, groups, inverseCache);
            return result;
        }

        /// <summary>
        /// Builds the complement of a node of another diagram in this one. A zero child (or an
        /// edge past EdgeCount) turns into the full set below.
        /// </summary>
        private MDDNode InverseNode(MDDNode node, IGroups groups, Dictionary<int, MDDNode> inverseCache)
        {
            int level = node.LevelNumber;
            if (level == 0)
                return node.IsZeroNode ? levelsDescriptor.TerminalONE : levelsDescriptor.TerminalZERO;

            MDDNode result;
            if (inverseCache.TryGetValue(node.Id, out result))
                return result;

            result = NewNode(level);
            foreach (int state in groups.GetAbstractGroup(level).GloballyReachableStates)
            {
                result[state] = InverseNode(node[state], groups, inverseCache);
            }
            result = CheckInKill(level, result);
            inverseCache.Add(node.Id, result);
            return result;
        }
    }
}
