/*
 * Pairs a net element's id and name with a scale factor, and gives value equality and hashing over
 * all three fields.
 */
using System;

namespace PetriNetBase.Reward
{
    [Serializable()]
    public class SimpleReward
    {
        public string ElementId { get; set; }

        public double ScaleFactor { get; set; }

        public string ElementName { get; set; }

        #region Equality Checks

        protected bool Equals(SimpleReward other)
        {
            // ScaleFactor uses double.Equals, which needs an exact match but treats NaN as equal
            // to NaN.
            return string.Equals(this.ElementId, other.ElementId) && this.ScaleFactor.Equals(other.ScaleFactor) && string.Equals(this.ElementName, other.ElementName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SimpleReward)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications by 397 wrap on overflow instead of throwing.
            unchecked
            {
                // Null strings add 0, so a reward with only a scale factor hashes to that factor's
                // hash times 397.
                int hashCode = (this.ElementId != null ? this.ElementId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.ScaleFactor.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.ElementName != null ? this.ElementName.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
    }
}
