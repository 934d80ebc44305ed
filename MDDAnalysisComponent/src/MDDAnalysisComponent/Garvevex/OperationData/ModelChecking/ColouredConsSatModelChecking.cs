/*
 * Model checking that behaves exactly like the constraint-saturation checker, except that it takes
 * coloured groups and builds expressions with the last Build argument set to true.
 */
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.Garvevex.Groups;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking
{
    public class ColouredConsSatModelChecking : ConsSatModelChecking
    {
        public ColouredConsSatModelChecking(MDD2KColouredGroups groups, MDD stateSpace, PetriNet petriNet)
            : base(groups, stateSpace, petriNet)
        {}

        public override Expression BuildCtlExpressionTree(string expr)
        {
            return CTLExpressionBuilder.Build(expr, this.petriNet, this, true);
        }
    }
}
