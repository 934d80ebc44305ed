using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// One component of an arc expression or an operand of a guard: a variable, a constant or an
    /// operation on another value.
    /// </summary>
    [Serializable]
    public abstract class SingleValue
    {
        /// <summary>
        /// The token the value stands for at the moment; null while unbound.
        /// </summary>
        public abstract ColouredSingleToken Token { get; set; }

        public abstract bool HasSet { get; }

        public abstract bool IsConstant { get; }

        public abstract int IntValue { get; }
    }
}
