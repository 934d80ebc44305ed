using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// A constant: a number in a guard, or a token of the arc's colour set in an arc expression.
    /// </summary>
    [Serializable]
    public class ConstantValue : SingleValue
    {
        private ColouredSingleToken token;
        private int intValue;

        /// <summary>
        /// A number in a guard; it has no colour set, so Token stays null.
        /// </summary>
        public ConstantValue(int value)
        {
            intValue = value;
        }

        /// <summary>
        /// A token in an arc expression.
        /// </summary>
        public ConstantValue(ColouredSingleToken token)
        {
            this.token = token;
            intValue = token.Value;
        }

        /// <summary>
        /// The binding generator assigns to every value it enumerates; a constant keeps its token.
        /// </summary>
        public override ColouredSingleToken Token
        {
            get { return token; }
            set { }
        }

        public override bool HasSet
        {
            get { return true; }
        }

        public override bool IsConstant
        {
            get { return true; }
        }

        public override int IntValue
        {
            get { return token != null ? token.Value : intValue; }
        }

        public override string ToString()
        {
            return token != null ? token.ValueString : intValue.ToString();
        }
    }
}
