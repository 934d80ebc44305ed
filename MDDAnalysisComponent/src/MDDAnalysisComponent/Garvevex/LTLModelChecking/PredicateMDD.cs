using System;
using System.Collections.Generic;
using System.Linq;

using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

using LtlChecker.Automata;
using LtlChecker.Expressions;

using PetriNetBase.CPN;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
	/// <summary>This class build an MDD from an automaton.</summary>
	/// <remarks>This class is public for developing and debugging purposes, once we solved these issues, the class shall be made internal.</remarks>
	public class PredicateMDD
	{
		private MDD mdd;
		private List<IPredicateStatesDescriptor> stateDescriptors;

		private List<AtomicProposition> propositionOrder = new List<AtomicProposition>();

		public PredicateMDD(MDD mdd)
		{
			this.mdd = mdd;
		}

		/// <summary>
		/// As in PredicateMDD2K, each descriptor's propositions are stacked in reverse order, so
		/// NextNode meets them top-down in list order. Level 1 has one edge per automaton state.
		/// </summary>
		public PredicateMDD(Automaton automaton, List<IPredicateStatesDescriptor> stateDescriptors)
		{
			this.stateDescriptors = stateDescriptors;

			// Note: possiblePropositions in the class ColouredPredicateStatesDescriptor contains pairs of APs, so in the case of a*b + ba*, it would contain
			// a,b,a,b. Therefore, we can not create one state per Atomic proposition as check for the current proposition will fail.
			foreach (IPredicateStatesDescriptor ipsd in stateDescriptors)
			{
				int start = this.propositionOrder.Count;
				foreach (AtomicProposition ap in ipsd.PossiblePropositions)
					this.propositionOrder.Insert(start, ap);
			}

			LevelsDescriptor<MDDNode, MDDFactory> ld = new LevelsDescriptor<MDDNode, MDDFactory>(this.propositionOrder.Count + 2);
			ld.SetEdgeCount(1, automaton.States.Count);
			for (int i = 2; i <= ld.LevelCount; i++)
				ld.SetEdgeCount(i, 2);

			this.mdd = new MDD(ld);
			this.FillMdd(automaton);
		}

		/// <summary>
		/// Builds one path per automaton state and unions all the paths into the root.
		/// </summary>
		private void FillMdd(Automaton automaton)
		{
			// Create a unique node per state
			foreach (State state in automaton.States)
			{
				// Terminal node
				MDDNode node = this.mdd.NewNode(1);
				// state.ID must be less than automaton.States.Count, the edge count set for level
				// 1.
				node[state.ID] = this.mdd.LevelsDescriptor.TerminalONE;
				node = this.mdd.CheckInKill(node.LevelNumber, node);
				for (int i = 0; i < this.propositionOrder.Count; i++)
				{
					MDDNode myNode = this.mdd.NewNode(i + 2);
					AtomicProposition ap = this.propositionOrder[i];

					if (state.Expressions.Contains(ap))
						myNode[1] = node;
					else if (state.Expressions.Contains(new Negation(ap)))
						myNode[0] = node;
					else
					{
						// This state doesn't care about this AP.
						myNode[0] = node;
						myNode[1] = node;
					}
					node = this.mdd.CheckInKill(myNode.LevelNumber, myNode);
				}
				// The first path becomes the root, and each later path is unioned into it.
				if (this.mdd.Root == null)
					this.mdd.Root = node;
				else
					this.mdd.Root = this.mdd.UnionNodeLocal(this.mdd.Root, node);
			}
		}

		public MDD Mdd
		{
			get { return this.mdd; }
		}

		/// <summary>
		/// Same walk as in PredicateMDD2K. level - 2 indexes a descriptor, and missing edges become
		/// the zero node.
		/// </summary>
		public MDDNode NextNode(MDDNode current, int state, int level)
		{
			if (level == 0)
				throw new InvalidOperationException("No more nodes under the terminal level.");
			if (level == 1)
			{
				if (current.LevelNumber != 1)
					throw new Exception("Invalid level given!");
				return current[state];
			}

			MDDNode nextNode = current;
			foreach (AtomicProposition ap in this.stateDescriptors[level - 2].PossiblePropositions)
				if (this.stateDescriptors[level - 2].GetValidPropositions(state).Contains(ap))
					nextNode = nextNode[1] ?? nextNode.ContainerNative.ZeroNode;
				else
					nextNode = nextNode[0] ?? nextNode.ContainerNative.ZeroNode;
			return nextNode;
		}
	}
}
