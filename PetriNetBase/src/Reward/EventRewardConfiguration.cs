/*
 * A named reward tied to a set of transition ids plus source, target and function strings. It
 * declares no equality of its own, so comparison uses only the inherited name check.
 */
using System;
using System.Collections.Generic;

namespace PetriNetBase.Reward
{
    [Serializable()]
    public class EventRewardConfiguration : RewardBase
    {
        #region Constructors

        /// <summary>
        /// SelectedTransitionIds stays null here; only the named constructor creates the set.
        /// </summary>
        public EventRewardConfiguration()
        {
        }

        public EventRewardConfiguration(string configName)
            : base(configName)
        {
            this.SelectedTransitionIds = new HashSet<string>();
        }

        #endregion

        #region Properties

        public string CtlSource { get; set; }
        public string CtlTarget { get; set; }
        public string Function { get; set; }
        public HashSet<string> SelectedTransitionIds { get; set; }

        #endregion
    }
}
