/*
 * A leaf test requirement backed by one CTL expression. Its target states are the expression's
 * MDD, recomputed on every call. It is met the first time TrySatisfy sees a state inside that MDD,
 * and it records that iteration for SatisfiedRequirements.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration
{
    public class SingleTestRequirement : TestRequirement
    {
        private Expression expression;
        private bool isSatisfied = false;
        public string UserFriendlyName { get; set; }


        public SingleTestRequirement(Expression expression)
        {
            this.expression = expression;
        }

        public override MDD GetNextReqStates()
        {
            var requiredStates = expression.CalculateMDD();
            return requiredStates;
        }

        public override void TrySatisfy(SymbolicState state, int iteration = -1)
        {
            // Once the requirement is met, later states are ignored, so the recorded iteration
            // stays the first hit.
            if (isSatisfied || (SymbolicState.ContainsState(expression.CalculateMDD(), state) == false))
                return;
            isSatisfied = true;
            iterationOfSatisfaction = iteration;
        }

        public override bool IsSatisfied
        {
            get { return isSatisfied; }
        }

        public override string ToString()
        {
            // Falls back to the bracketed expression text when no name is set.
            if (string.IsNullOrWhiteSpace(UserFriendlyName))
            {
                return InternalStringRepresentation;
            }
            return UserFriendlyName;
        }

        public override string InternalStringRepresentation
        {
            get { return string.Format("[{0}]", expression); }
        }

        /// <summary>
        /// Stays -1 until met; when TrySatisfy is called with the default argument, it is still -1
        /// after meeting.
        /// </summary>
        private int iterationOfSatisfaction = -1;

        public override void SatisfiedRequirements(int iteration, ref ICollection<SingleTestRequirement> requirements)
        {
            // Adds itself only when met at exactly the queried iteration; e.g. met at 3, it
            // reports for 3 but not for 4.
            if (iterationOfSatisfaction == iteration)
                requirements.Add(this);            
        }
    }
}
