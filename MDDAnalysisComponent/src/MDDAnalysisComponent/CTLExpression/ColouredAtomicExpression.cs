using System.IO;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.CTLExpression
{
    /// <summary>
    /// The coloured twin of AtomicExpression: compares the number of the given tokens on a
    /// coloured place (all its tokens when token is null) with an integer constant, or is the
    /// constant TRUE when place is null.
    /// </summary>
    public class ColouredAtomicExpression : Expression, IStateExpression
	{
		private ColouredPlace place;
		private ColouredDescartesToken token;
		private OperatorType oper;
		private int value;
		IModelChecking mChecking;
		MDD mdd;
		LevelsDescriptor<MDDNode, MDDFactory> levelsDescriptor;
		IColouredGroups groups;
		string exprString;

		public string ExprString
		{
			set
			{
				exprString = value;
			}
		}

		public ColouredAtomicExpression(ColouredPlace place, ColouredDescartesToken token, OperatorType oper, int value, IModelChecking mChecking)
		{
			this.mChecking = mChecking;

			this.place = place;
			this.token = token;
			this.oper = oper;
			this.value = value;

			this.levelsDescriptor = mChecking.LevelsDescriptor;
			this.groups = (IColouredGroups)mChecking.Groups;
		}

		/// <summary>
		/// Builds the MDD bottom-up as AtomicExpression does: on the level whose group holds the
		/// place only the local states satisfying the comparison keep their edge, then the result
		/// is restricted to the reachable state space.
		/// </summary>
		private void MakeMDD(out MDD mdd)
		{
			mdd = new MDD(levelsDescriptor);

			MDDNode prevPath = levelsDescriptor.TerminalONE;
			for (int i = 1; i < levelsDescriptor.LevelCount; i++)
			{
				IColouredGroup group = groups.GetColouredGroup(i);
				bool levelOfInterest = (oper != OperatorType.TRUE) && group.Places.Contains(place);

				MDDNode newPath = mdd.NewNode(i);
				for (int j = 0; j < levelsDescriptor.GetEdgeCount(i); j++)
				{
					if (!levelOfInterest || SatisfyParameters(group.ColouredStatesDescriptor.GetTokenCount(j, place, token)))
					{
						newPath[j] = prevPath;
					}
				}

				prevPath = mdd.CheckInKill(i, newPath);
			}
			mdd.Root = prevPath;
			mdd.Intersect(mChecking.StateSpace);
			mdd.MaintainNodes();
		}

		private bool SatisfyParameters(int val)
		{
			switch (oper)
			{
				case OperatorType.eq: return val == value;
				case OperatorType.neq: return val != value;
				case OperatorType.lt: return val < value;
				case OperatorType.gt: return val > value;
				case OperatorType.le: return val <= value;
				case OperatorType.ge: return val >= value;
				default: return false;
			}
		}

		public override bool CalculateBool()
		{
			return ModelCheckingHelper.ContainsInitialState(CalculateMDD());
		}

		/// <summary>
		/// The MDD is built once and cached until ClearCaches resets it.
		/// </summary>
		public override MDD CalculateMDD()
		{
			if (mdd == null)
				MakeMDD(out mdd);
			return mdd;
		}

		public override void DrawDebugHierarchy(TextWriter twriter)
		{
			DrawHelper.WriteNode(twriter, this.id, this.exprString);
		}

		public override void ClearCaches()
		{
			mdd = null;
		}

		public override string ToString()
		{
			return exprString;
		}
	}
}
