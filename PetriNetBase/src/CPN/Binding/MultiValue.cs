using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// One tuple of an arc expression, e.g. "(x,1)": a value per dimension of the place's colour
    /// set. Each instance is its own dictionary key (reference identity).
    /// </summary>
    [Serializable]
    public class MultiValue
    {
        private ColouredDescartesTokenType tokenType;
        private SingleValue[] values;

        public MultiValue(ColouredDescartesTokenType tokenType)
        {
            this.tokenType = tokenType;
            values = new SingleValue[tokenType.Dimension];
        }

        public ColouredDescartesTokenType TokenType
        {
            get { return tokenType; }
        }

        public SingleValue this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public int SingleValueCount
        {
            get { return values.Length; }
        }

        /// <summary>
        /// The token under the current binding; unbound components stay null.
        /// </summary>
        public ColouredDescartesToken Token
        {
            get
            {
                ColouredDescartesToken token = new ColouredDescartesToken(tokenType);
                for (int i = 0; i < values.Length; i++)
                    token[i] = values[i] == null ? null : values[i].Token;
                return token;
            }
        }

        public override string ToString()
        {
            return "(" + string.Join<SingleValue>(",", values) + ")";
        }
    }
}
