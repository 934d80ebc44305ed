using System;

namespace PetriNetBase
{
    /// <summary>
    /// Capacity of a place: unlimited until a value is set.
    /// </summary>
    [Serializable]
    public class CapacityInt
    {
        private int value;
        private bool isUnlimited = true;

        public bool IsUnlimited
        {
            get { return isUnlimited; }
        }

        /// <summary>
        /// Setting a value limits the capacity.
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
                isUnlimited = false;
            }
        }

        /// <summary>
        /// "Unlimited" or the number, as the PNML reader parses it back.
        /// </summary>
        public override string ToString()
        {
            return isUnlimited ? "Unlimited" : value.ToString();
        }
    }
}
