/*
 * A composite requirement whose children may be met in any order; it finishes once at least limit
 * of them are met. A parallel bool array records which children are met. TrySatisfy offers each
 * state to every unmet child. GetNextReqStates unions the target states of all unmet children into
 * one MDD.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using System.Linq;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration
{
    public class UnorderedTestRequirements : TestRequirement
    {
        private List<TestRequirement> requirements;
        private bool[] isSatisfied;
        /// <summary>
        /// Number of children that must be met; a non-positive constructor value means all of them.
        /// </summary>
        private int limit;

        public UnorderedTestRequirements(List<TestRequirement> requirements, int limit = -1)
        {
            if (requirements == null)
                throw new ArgumentNullException();
            this.requirements = requirements;
            // E.g. five children with limit 0 or -1 give a limit of 5, while limit 2 means any two
            // children suffice.
            if (limit > 0)
                this.limit = limit;
            else
                this.limit = requirements.Count;
            isSatisfied = new bool[requirements.Count];
            for (int i = 0; i < isSatisfied.Length; i++)
            {
                isSatisfied[i] = false;
            }
        }

        public override MDD GetNextReqStates()
        {
            // Returns null as soon as the limit is reached, even if some children are still unmet.
            if (IsSatisfied)
                return null;

            MDD nextReachableStates = null;
            for (int i = 0; i < this.requirements.Count; ++i )
            {
                if (isSatisfied[i] == true)
                    continue;

                MDD currentReachableStates = requirements[i].GetNextReqStates();
                // Children with no target states, such as TRUE or a finished composite, contribute
                // nothing.
                if (currentReachableStates == null)
                    continue;

                if (nextReachableStates == null)
                {
                    // The first non-null result seeds the accumulator, and later ones are merged
                    // into it with Union.
                    nextReachableStates = currentReachableStates.CloneMDD();
                    continue;
                }

                nextReachableStates.Union(currentReachableStates);
            }
            if (nextReachableStates != null)
                nextReachableStates.MaintainNodes();
            return nextReachableStates;
        }

        public override void TrySatisfy(SymbolicState state, int iteration)
        {
            for (int i = 0; i < this.isSatisfied.Length; i++)
            {
                if (isSatisfied[i])
                    continue;
                requirements[i].TrySatisfy(state, iteration);
                if (requirements[i].IsSatisfied)
                {
                    isSatisfied[i] = true;
                }
            }            
        }

        public override bool IsSatisfied
        {
            get
            {
                // Met children are recounted on every read, so the cost grows with the number of
                // children.
                var satisfiedCount = isSatisfied.Count(x => x == true);
                return (satisfiedCount >= limit);
            }
        }

        public override string ToString()
        {
            string ret = "";
            for (int i = 0; i < requirements.Count; ++i)
            {
                if (i > 0)
                    ret += ", ";
                ret += requirements[i].InternalStringRepresentation;
            }

            // The limit is printed only when it differs from the child count, e.g. { A, B, C  ≤2
            // }.
            if (requirements.Count == limit)
                return string.Format("{{ {0} }}", ret);
            return string.Format("{{ {0}  ≤{1} }}", ret, limit);
        }

        public override void SatisfiedRequirements(int iteration, ref ICollection<SingleTestRequirement> requirements)
        {
            // Delegates to every child, met or not, so each leaf decides by its own recorded
            // iteration.
            for (int i = 0; i < this.requirements.Count; ++i )
            {
                this.requirements[i].SatisfiedRequirements(iteration, ref requirements);
            }
        }

        public override string InternalStringRepresentation
        {
            get { return this.ToString(); }
        }
    }
}
