/*
 * Builds a hybrid MDD that joins the labels on an automaton's transitions to the transitions
 * themselves. FillMdd first groups transitions by their set of edge expressions and builds one
 * MDD2K per group over input and output state IDs. It then encodes each group as a chain with one
 * level per atomic proposition above a level-1 node that carries the group's MDD2K, and unions
 * every chain into Root. NextNode follows the proposition part using the propositions that one
 * descriptor reports as valid for a state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LtlChecker.Automata;
using LtlChecker.Expressions;

using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
	public class PredicateMDD2K
	{
		private HybridMDD mdd;
		private MDD2K transitions;
		private List<IPredicateStatesDescriptor> stateDescriptors;

		private List<AtomicProposition> propositionOrder = new List<AtomicProposition>();

		public PredicateMDD2K(Automaton automaton, List<IPredicateStatesDescriptor> stateDescriptors, MDD2K mdd2K)
		{
			this.stateDescriptors = stateDescriptors;
			foreach (IPredicateStatesDescriptor ipsd in stateDescriptors)
			{
				// Each descriptor's list is appended in reverse, so its first proposition gets the
				// highest level of its block; with [a, b] then [c] the order is b, a, c, which
				// lets NextNode walk a descriptor's list from the top down.
				for (int i = 0; i < ipsd.PossiblePropositions.Count; i++)
				{
					AtomicProposition ap = ipsd.PossiblePropositions[ipsd.PossiblePropositions.Count - i - 1];
					this.propositionOrder.Add(ap);
				}
			}
			LevelsDescriptor<MDDNode, MDDFactory> ld = new LevelsDescriptor<MDDNode, MDDFactory>(this.propositionOrder.Count + 2);
			// Level 1 has a single edge, 0, which leads to TerminalONE; proposition levels use
			// edge 0 for false and edge 1 for true.
			ld.SetEdgeCount(1, 1);
			for (int i = 2; i <= ld.LevelCount; i++)
				ld.SetEdgeCount(i, 2);

			this.transitions = mdd2K;
			this.mdd = new HybridMDD(ld, this.transitions);
			this.FillMdd(automaton);
		}

		private void FillMdd(Automaton automaton)
		{
			// ListComparer ignores order, so transitions whose expression lists hold the same
			// nodes share one entry and one unioned MDD2K.
			Dictionary<List<Node>, MDD2KNode> transitionsForNodes = new Dictionary<List<Node>, MDD2KNode>(new ListComparer());
			foreach (Transition trans in automaton.Transitions)
			{
				State input = trans.Input;
				State output = trans.Output;
				List<Node> expr = trans.EdgeExpressions;

				// The chain is built bottom-up: level 1 maps output.ID to TerminalONE, and level 2
				// maps input.ID to that node, encoding the single pair input to output. Each step
				// continues from the node CheckInKill returns, not from myNode.
				MDD2KNode node = this.transitions.LevelsDescriptor.TerminalONE;
				{
					MDD2KNode myNode = this.transitions.NewNode(1);
					myNode[output.ID] = node;
					node = myNode.ContainerNative.CheckInKill(myNode);
				}
				{
					MDD2KNode myNode = this.transitions.NewNode(2);
					myNode[input.ID] = node;
					node = myNode.ContainerNative.CheckInKill(myNode);
				}

				MDD2KNode nextNode;
				if (!transitionsForNodes.ContainsKey(expr))
					nextNode = node;
				else
					nextNode = this.transitions.UnionNodeLocal(node, transitionsForNodes[expr]);
				transitionsForNodes[expr] = nextNode;
			}

			foreach (KeyValuePair<List<Node>, MDD2KNode> item in transitionsForNodes)
			{
				List<Node> node = item.Key;
				MDD2KNode state = item.Value;

				MDDNode mddNode = this.mdd.NewNode(1, state);
				mddNode[0] = this.mdd.LevelsDescriptor.TerminalONE;
				mddNode = this.mdd.CheckInKill(mddNode.LevelNumber, mddNode);

				for (int i = 0; i < this.propositionOrder.Count; i++)
				{
					MDDNode myNode = this.mdd.NewNode(i + 2);
					if (i == 0  && myNode is HybridMDDNode<MDD2KNode>)
						Console.WriteLine("Damnit!");
					AtomicProposition ap = this.propositionOrder[i];
					// A required proposition keeps only edge 1, a negated one keeps only edge 0,
					// and an unmentioned one keeps both; for the label {a, not b}, level a allows
					// 1, level b allows 0, and any other level allows both.
					if (node.Contains(ap))
						myNode[1] = mddNode;
					else if (node.Contains(new Negation(ap)))
						myNode[0] = mddNode;
					else
					{
						myNode[0] = mddNode;
						myNode[1] = mddNode;
					}
					mddNode = this.mdd.CheckInKill(myNode.LevelNumber, myNode);
				}

				if (this.mdd.Root == null)
					this.mdd.Root = mddNode;
				else
					this.mdd.Root = this.mdd.UnionNodeLocal(this.mdd.Root, mddNode);
			}
			this.mdd.MaintainNodes();
		}

		public MDD Mdd
		{
			get { return this.mdd; }
		}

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
			// level - 2 picks a descriptor, and each of its propositions moves one level down:
			// edge 1 if the proposition is valid in that state, otherwise edge 0. A missing edge
			// yields the zero node.
			foreach (AtomicProposition ap in this.stateDescriptors[level - 2].PossiblePropositions)
			{
				if (this.stateDescriptors[level - 2].GetValidPropositions(state).Contains(ap))
					nextNode = nextNode[1] ?? nextNode.ContainerNative.ZeroNode;
				else
					nextNode = nextNode[0] ?? nextNode.ContainerNative.ZeroNode;
			}
			return nextNode;
		}

		private class ListComparer : IEqualityComparer<List<Node>>
		{
			#region IEqualityComparer<List<Node>> Members

			public bool Equals(List<Node> x, List<Node> y)
			{
				if (x.Count != y.Count)
					return false;
				return x.All((Node node) => y.Contains(node));
			}

			public int GetHashCode(List<Node> obj)
			{
				// XOR of the element hashes ignores order, matching Equals; an empty list hashes
				// to 0.
				return obj.Aggregate(0, (int current, Node node) => current ^ node.GetHashCode());
			}

			#endregion
		}
	}
}
