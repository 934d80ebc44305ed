/*
 * Represents one atomic CTL proposition: either a comparison between a single place's token count
 * and an integer constant, or the constant TRUE. CalculateMDD turns it into an MDD of the states
 * that satisfy it. The MDD is built once through MakeMDD and SatisfyParameters and kept in the mdd
 * field until ClearCaches runs. CalculateBool asks whether that set holds the initial state.
 */
using System;
using System.IO;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.CTLExpression
{
    public class AtomicExpression : Expression, IStateExpression
	{
		private Place place;
		private OperatorType oper;
		private int value;
		IModelChecking mChecking;
		MDD mdd;
		LevelsDescriptor<MDDNode, MDDFactory> levelsDescriptor;
		IUncolouredGroups kmGroups;
		string exprString;		

		public string ExprString
		{
			set
			{
				exprString = value;
			}
		}

		internal Place Place {
			get { return place; }
		}

		public AtomicExpression (Place place, OperatorType oper, int value, IModelChecking mChecking)
		{
			this.mChecking = mChecking;

			this.place = place;
			this.oper = oper;
			this.value = value;

			this.levelsDescriptor = mChecking.LevelsDescriptor;
			this.kmGroups = (IUncolouredGroups)mChecking.Groups;
		}

		private void MakeMDD(out MDD mdd, bool ponated)
		{
     		// Builds the diagram bottom-up. prevPath starts at terminal ONE, and each level from 1
     		// up to LevelCount-1 gets one node whose kept edges all point to the node built for
     		// the level below.
     		mdd = new MDD(levelsDescriptor);

            int prevNumber = 1;
            MDDNode prevPath = levelsDescriptor.TerminalONE;
            for (int i = prevNumber; i < levelsDescriptor.LevelCount; i++)
            {
				IUncolouredGroup closableGroup = kmGroups.GetUncolouredGroup(i);

                MDDNode newPath = mdd.NewNode(i);

                for (int j = 0; j < levelsDescriptor.GetEdgeCount(i); j++)
                {
					// A level restricts edges only when the comparison is real (not TRUE) and the
					// group of that level contains the place; every other level passes all its
					// edges through.
					bool satisfyLevelOnInterest = 
						(oper != OperatorType.TRUE) && 
						closableGroup.Places.Contains(place);
					
					// Edge j stays unset, which excludes those states, only when the token count
					// it encodes fails the comparison. Example: oper ge and value 2 keep an edge
					// with 3 tokens and drop one with 1 token.
					if (!(satisfyLevelOnInterest &&
						!SatisfyParameters(closableGroup.UncolouredStatesDescriptor.GetTokenCount(j, place), ponated)))
					{
						newPath[j] = prevPath;
					}
                }

                // The node returned by CheckInKill, not newPath itself, is what the next level
                // links to and what finally becomes the root.
                prevPath = mdd.CheckInKill(i, newPath);
			}
			mdd.Root = prevPath;
			// Intersecting with mChecking.StateSpace keeps only the states that belong to the
			// model checker's state space.
			mdd.Intersect(mChecking.StateSpace);
			mdd.MaintainNodes();
        }

		/// <summary>
		/// Any operator not listed, including TRUE, gives false before the flag is applied, and
		/// ponated false inverts whatever the comparison gave.
		/// </summary>
		private bool SatisfyParameters(int val, bool ponated)
		{
			bool ret = false;
			switch (oper)
			{
				case OperatorType.eq:
					ret = (val == value);
					break;
				case OperatorType.neq:
					ret = !(val == value);
					break;
				case OperatorType.lt:
					ret = (val < value);
					break;
				case OperatorType.gt:
					ret = (val > value);
					break;
				case OperatorType.le:
					ret = (val <= value);
					break;
				case OperatorType.ge:
					ret = (val >= value);
					break;
				default:
					ret = false;
					break;
			}

			if (!ponated) ret = !ret;

			return ret;
		}

		public override bool CalculateBool()
		{
			return ModelCheckingHelper.ContainsInitialState(CalculateMDD());
		}

		/// <summary>
		/// Built lazily and cached, so every caller gets the same MDD instance until ClearCaches
		/// sets it back to null.
		/// </summary>
		public override MDD CalculateMDD()
		{
			if (mdd == null)
				MakeMDD(out mdd, true);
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
