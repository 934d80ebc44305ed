using System;

namespace PetriNetBase.Reward
{
    /// <summary>
    /// A reward earned in the states satisfying a CTL expression. The Guid only ties the reward to
    /// its row in the editor; equality is over the two expressions.
    /// </summary>
    [Serializable()]
    public class CtlReward
    {
        public CtlReward()
        {
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; set; }

        public string CtlExpression { get; set; }

        public string RewardExpression { get; set; }

        #region Equality Checks

        protected bool Equals(CtlReward other)
        {
            return string.Equals(this.CtlExpression, other.CtlExpression) && string.Equals(this.RewardExpression, other.RewardExpression);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CtlReward)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (this.CtlExpression != null ? this.CtlExpression.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.RewardExpression != null ? this.RewardExpression.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
    }
}
