/*
 * Holds a named net parameter with its description and default value. Equality runs over all three
 * fields, so two separately built parameters with the same data compare and hash alike.
 */
namespace PetriNetBase.Sensitivity
{
    /// <summary>
    /// A named parameter of the net that rate expressions may use; DefaultValue applies when no
    /// sensitivity configuration gives another.
    /// </summary>
    [System.Serializable]
    public class SensitivityNetParameter
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public double DefaultValue { get; set; }

        protected bool Equals(SensitivityNetParameter other)
        {
            return string.Equals(Name, other.Name) && string.Equals(Description, other.Description) && DefaultValue.Equals(other.DefaultValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps an instance of a subclass from equalling a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((SensitivityNetParameter)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                // Fields are combined by multiplying by 397 and XOR-ing, unchecked so overflow
                // wraps; a null string counts as 0.
                hashCode = (hashCode * 397) ^ DefaultValue.GetHashCode();
                return hashCode;
            }
        }
    }
}
