using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// Holds value and the corresponding token
    /// </summary>
    [Serializable]
    public class ValueTokenPair
    {
        private SingleValue value;
        private ColouredSingleToken tokenValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueTokenPair"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="tokenValue">The token value.</param>
        public ValueTokenPair (SingleValue value, ColouredSingleToken tokenValue)
        {
            // Both fields are set only here, so a pair never changes after construction.
            this.value = value;
            this.tokenValue = tokenValue;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public SingleValue Value
        {
            get
            {
                return value;
            }
        }

        /// <summary>
        /// Gets the token value.
        /// </summary>
        /// <value>
        /// The token value.
        /// </value>
        public ColouredSingleToken TokenValue
        {
            get
            {
                return tokenValue;
            }
        }
    }
}
