/*
 * A named reward built from three ordered lists: CtlBasedRewards, PlaceRateRewards and
 * TransitionImpulseRewards. Equality needs the same name and, for each list in turn, equal counts
 * and equal items at every index. The same items in a different order therefore make two
 * configurations unequal. No hash override is declared, so the inherited name hash is used; it
 * stays consistent because equal configurations share a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PetriNetBase.Reward
{
	[Serializable()]
	public class StateRewardConfiguration : RewardBase
	{
		#region Constructors
		 /// <summary>
        /// Initializes a new instance of the StateRewardconfiguration class.
        /// </summary>
        /// <param name="configurationName"></param>
        public StateRewardConfiguration(string configurationName)
            : base(configurationName)
        {
            // All three lists start empty here; the internal constructor leaves them null.
            this.CtlBasedRewards = new List<CtlReward>();
            this.PlaceRateRewards = new List<SimpleReward>();
            this.TransitionImpulseRewards = new List<SimpleReward>();
        }

        /// <summary>
        /// Initializes a new instance of the StateRewardConfiguration class.
        /// </summary>
        internal StateRewardConfiguration()
        {
        }
		#endregion
		#region Properties

		public List<CtlReward> CtlBasedRewards { get; set; }
		public List<SimpleReward> PlaceRateRewards { get; set; }
		public List<SimpleReward> TransitionImpulseRewards { get; set; }
		#endregion
		#region Equality Checks

		protected bool Equals(StateRewardConfiguration other)
		{
			if(!base.Equals(other))
				return false;
			// Both sides must have non-null lists; an instance made by the internal constructor
			// needs its lists assigned before it is compared.
			if (CtlBasedRewards.Count != other.CtlBasedRewards.Count)
				return false;
			for (int i = 0; i < CtlBasedRewards.Count; i++)
			{
				// Each item is compared by its own type's Equals, index against index.
				if (!CtlBasedRewards[i].Equals(other.CtlBasedRewards[i]))
					return false;
			}
			if (PlaceRateRewards.Count != other.PlaceRateRewards.Count)
				return false;
			for (int i = 0; i < PlaceRateRewards.Count; i++)
			{
				if (!PlaceRateRewards[i].Equals(other.PlaceRateRewards[i]))
					return false;
			}
			if (TransitionImpulseRewards.Count != other.TransitionImpulseRewards.Count)
				return false;
			for (int i = 0; i < TransitionImpulseRewards.Count; i++)
			{
				if (!TransitionImpulseRewards[i].Equals(other.TransitionImpulseRewards[i]))
					return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((StateRewardConfiguration)obj);
		}
		#endregion
	}
}
