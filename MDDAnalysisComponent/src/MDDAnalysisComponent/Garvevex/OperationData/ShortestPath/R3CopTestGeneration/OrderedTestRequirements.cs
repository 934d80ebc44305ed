/*
 * A composite test requirement whose children must be met in list order. A single cursor,
 * nextReqToSatisfy, marks the first unmet child. TrySatisfy advances the cursor past every child
 * the given state meets. GetNextReqStates returns the target states of the child at the cursor, or
 * null once all children are met.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration
{
    public class OrderedTestRequirements : TestRequirement
    {
        private List<TestRequirement> requirements;
        /// <summary>
        /// Index of the first child not yet met; it only moves forward, and a value equal to Count
        /// means every child is met.
        /// </summary>
        private int nextReqToSatisfy;

        public OrderedTestRequirements(List<TestRequirement> requirements)
        {
            // An empty list is accepted and counts as met from the start, since the cursor already
            // equals Count.
            if (requirements == null)
                throw new ArgumentNullException();
            this.requirements = requirements;
        }
        
        public override MDD GetNextReqStates()
        {
            if (nextReqToSatisfy >= requirements.Count)
                return null;
            // Skips children that were met in the meantime, recursing until it reaches an unmet
            // child or the end; e.g. with children [A met, B unmet] the cursor moves to 1 and B's
            // states are returned.
            if (requirements[nextReqToSatisfy].IsSatisfied)
            {
                nextReqToSatisfy++;
                return GetNextReqStates();
            }
            
            return requirements[nextReqToSatisfy].GetNextReqStates();
        }

        public override void TrySatisfy(SymbolicState state, int iteration)
        {
            while (nextReqToSatisfy < requirements.Count)
            {
                requirements[nextReqToSatisfy].TrySatisfy(state, iteration);
                // Stops at the first child the state does not meet, so later children wait even
                // when this state meets them; e.g. with children A and B, a state meeting only B
                // leaves the cursor at 0.
                if (requirements[nextReqToSatisfy].IsSatisfied == false)
                    break;
                nextReqToSatisfy++;
            }
        }

        public override bool IsSatisfied
        {
            get 
            {
                if (nextReqToSatisfy >= requirements.Count)
                    return true;
                return false;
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
            return string.Format("({0})", ret);
        }

        public override string InternalStringRepresentation
        {
            get { return this.ToString(); }
        }

        /// <summary>
        /// Delegates to every child regardless of the cursor, because each leaf compares against
        /// its own recorded iteration.
        /// </summary>
        public override void SatisfiedRequirements(int iteration, ref ICollection<SingleTestRequirement> requirements)
        {
            for (int i = 0; i < this.requirements.Count; ++i)
            {
                this.requirements[i].SatisfiedRequirements(iteration, ref requirements);
            }
        }
    }
}
