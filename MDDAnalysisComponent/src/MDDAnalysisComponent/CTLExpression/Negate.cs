/*
 * Logical negation node of a CTL expression tree, whose single operand is set through Op after
 * construction. Its state set is the inverse of the operand's MDD, produced by MakeInverse against
 * the model checker's groups. Unlike the other nodes it keeps no cache and recomputes on every
 * call, while ClearCaches is only forwarded to the operand.
 */
using System.IO;

using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.CTLExpression
{
    public class Negate : Expression, IStateExpression
	{
		Expression operand;
		IModelChecking mChecking;

		internal Expression Op
		{
			set
			{
				operand = value;
			}
		}

		public Negate(IModelChecking mChecking)
		{
			this.mChecking = mChecking;
		}

		public override bool CalculateBool()
		{
			return !operand.CalculateBool();
		}

		public override MDD CalculateMDD()
		{
			MDD m = operand.CalculateMDD().MakeInverse(mChecking.Groups, null);
			m.MaintainNodes();
			return m;
		}

		public override void DrawDebugHierarchy(TextWriter twriter)
		{
			DrawHelper.WriteNode(twriter, id, "!");

			DrawHelper.WriteEdge(twriter, id, operand.Id);

			operand.DrawDebugHierarchy(twriter);
		}

		public override void ClearCaches()
		{
			operand.ClearCaches();
		}
	}
}
