/*
 * A named reward defined by an expression string. Equality needs both the same configuration name
 * and the same expression, and the hash combines the two.
 */
using System;

namespace PetriNetBase.Reward
{
    [Serializable()]
    public class ComplexRewardConfiguration : RewardBase
    {
        public ComplexRewardConfiguration(string configurationName)
            : base(configurationName)
        {
        }

        /// <summary>
        /// The internal parameterless constructor leaves the name and the expression null.
        /// </summary>
        internal ComplexRewardConfiguration()
        {
        }

        public string RewardExpression { get; set; }

        protected bool Equals(ComplexRewardConfiguration other)
        {
            return base.Equals(other) && string.Equals(this.RewardExpression, other.RewardExpression);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != this.GetType())
                return false;
            return this.Equals((ComplexRewardConfiguration)obj);
        }

        public override int GetHashCode()
        {
            // The base name hash is multiplied by 397 before the XOR so the two hashes mix; a null
            // expression adds 0.
            return base.GetHashCode() * 397 ^ (this.RewardExpression != null ? this.RewardExpression.GetHashCode() : 0);
        }
    }
}
