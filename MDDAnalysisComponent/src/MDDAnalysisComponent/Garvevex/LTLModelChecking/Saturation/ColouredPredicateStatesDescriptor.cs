/*
 * Records, for each captured state, which of its atomic propositions hold, alongside the coloured
 * state descriptor's markings. Only propositions whose coloured subject is one of the descriptor's
 * places are kept, and index 0 is filled at construction from the propositions' current
 * evaluation. CaptureCurrentState appends a set for every new state and ClearStates drops them
 * all, so GetValidPropositions and ValidPropositions index the list by state ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MDDAnalysisComponent.Garvevex.StateDescriptor;

using PetriNetBase;
using PetriNetBase.CPN;

using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

using LtlChecker.Expressions;


namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
	/// <summary>
	/// Extends the ColouredStatesDescriptor to also track the valid AtomicPropositions for a given state.
	/// </summary>
	public class ColouredPredicateStatesDescriptor : ColouredStatesDescriptor, IPredicateStatesDescriptor
	{
		private List<HashSet<AtomicProposition>> propositions = new List<HashSet<AtomicProposition>>();
		private List<AtomicProposition> possiblePropositions = new List<AtomicProposition>();

		public ColouredPredicateStatesDescriptor(ICollection<ColouredPlace> places, IEnumerable<AtomicProposition> APs) : base(places)
		{
			foreach (AtomicProposition ap in APs)
				if (places.Contains(ap.ColouredSubject))
					this.possiblePropositions.Add(ap);
			this.propositions.Add(new HashSet<AtomicProposition>());
			foreach (AtomicProposition ap in this.PossiblePropositions)
				if (ap.Evaluate())
					this.propositions[0].Add(ap);
		}

		protected override void ClearStates()
		{
			base.ClearStates();
			// This also removes the entry for index 0 that the constructor recorded.
			this.propositions.Clear();
		}

		protected override int CaptureCurrentState()
		{
			// The new set is filled at the returned ID, so that ID must equal the position of the
			// set just added.
			int returnValue = base.CaptureCurrentState();
			this.propositions.Add(new HashSet<AtomicProposition>());
			foreach (AtomicProposition ap in this.PossiblePropositions)
				if (ap.Evaluate())
					this.propositions[returnValue].Add(ap);
			return returnValue;
		}

		public List<AtomicProposition> PossiblePropositions
		{
			get { return this.possiblePropositions; }
		}

		public HashSet<AtomicProposition> ValidPropositions
		{
			get { return this.propositions[this.GetCurrentStateId()]; }
		}

		public HashSet<AtomicProposition> GetValidPropositions(int state)
		{
			return this.propositions[state];
		}

		public void PrintStates()
		{
			// Prints only the marking of the first place for each reachable state.
			foreach (int state in this.GloballyReachableStates)
			{
				MultiSet<ColouredDescartesToken>[] marking = this.states[state];
				Console.WriteLine("State {0} of place {1} has {2} tokens.", state, this.Places.First<ColouredPlace>().Id, marking.First<MultiSet<ColouredDescartesToken>>());
			}
		}
	}
}
