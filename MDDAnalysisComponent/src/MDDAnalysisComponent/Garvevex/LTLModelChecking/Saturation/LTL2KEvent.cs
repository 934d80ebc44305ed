/*
 * Wraps an inner 2K event so that it runs one level above it and is restricted by an automaton
 * event group. Build has the inner event build through an Ltl2KMDDWrapper, which shifts its
 * nonzero levels up by two. It then intersects the inner root with the automaton group's root when
 * that root is set. Level queries are shifted by one: AffectsLevel passes levelNr - 1, and Top is
 * the inner Top plus one.
 */
using System.Collections.Generic;

using LtlChecker.Automata;

using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
	public class LTL2KEvent <InnerEvent> : Abstract2KEvent where InnerEvent : Abstract2KEvent
	{
		private InnerEvent innerEvent;
		private AutomatonEventGroup automatonEventGroup;
		private MDD2K mdd2K;

		/// <summary>Constructor without initializing the root node</summary>
		public LTL2KEvent(InnerEvent innerEvent, AutomatonEventGroup automatonEventGroup, MDD2K mdd2K)
		{
			this.mdd2K = mdd2K;
			this.innerEvent = innerEvent;
			this.automatonEventGroup = automatonEventGroup;
		}

		/// <summary>Constructor without initializing the list of events.</summary>
		public LTL2KEvent(MDD2KNode nextStateRoot, InnerEvent innerEvent, AutomatonEventGroup automatonEventGroup, MDD2K mdd2K) : base(nextStateRoot)
		{
			this.mdd2K = mdd2K;
			this.innerEvent = innerEvent;
			this.automatonEventGroup = automatonEventGroup;
			this.Init(nextStateRoot);
		}

		/// <summary>Initializes the list of events.</summary>
		public void Init(MDD2KNode nextStateRoot)
		{
			// Only the inner event receives nextStateRoot here.
			this.innerEvent.Init(nextStateRoot);
		}

		public override void AffectsLevel(int levelNr)
		{
			this.innerEvent.AffectsLevel(levelNr - 1);
		}

		public override void Build(MDD2K mdd2K)
		{
			// In order to make sure that the parity nodes once find there places in the newly constructed parity mdd
			// we need the levels to add an LtlDontCareNode and not an normal IDontCareNode. This class makes that
			// possible.
			this.innerEvent.Build(new Ltl2KMDDWrapper(mdd2K));

			MDD2KNode oldRoot = this.root;
			this.root = this.innerEvent.Root;
			if(this.automatonEventGroup.Root != null)
				this.root = mdd2K.IntersectNodeLocal(this.root, this.automatonEventGroup.Root);

			// Exactly one reference is held on the current root. When the root changes, the old
			// root is released and the new one retained; an unchanged root leaves the counts
			// alone.
			if (oldRoot != this.root)
			{
				if (oldRoot != null)
					oldRoot.DecRef();
				if (this.root != null)
					this.root.IncRef();
			}
		}

		public override bool isTimed
		{
			get { return false; }
		}

		public override void AddEventGroup(AbstractEventGroup eventGroup)
		{
			this.innerEvent.AddEventGroup(eventGroup);
		}

		public override int Bot
		{
			get { return 0; }
		}

		public override int Top
		{
			get { return innerEvent.Top + 1; }
		}

		public override MDD2KNode Root
		{
			get
			{
				MDD2KNode oldRoot = this.root;
				// The root is recomputed on every read, so changes to the inner root or the
				// group's root show up without a call to Build. The same reference rule as in
				// Build applies.
				this.root = innerEvent.Root;
				if (this.automatonEventGroup.Root != null)
					this.root = this.mdd2K.IntersectNodeLocal(this.root, this.automatonEventGroup.Root);

				if (oldRoot != this.root)
				{
					if (oldRoot != null)
						oldRoot.DecRef();
					if (this.root != null)
						this.root.IncRef();
				}
				return this.root;
			}
		}

		public override List<AbstractEventGroup> EventGroups
		{
			get
			{
				List<AbstractEventGroup> ret = new List<AbstractEventGroup>();
				// The automaton group comes first, followed by the inner event's groups.
				ret.Add(this.automatonEventGroup);
				ret.AddRange(this.innerEvent.EventGroups);
				return ret;
			}
		}
		public Abstract2KEvent InnderEvent
		{
			get { return this.innerEvent; }
		}
	}
}
