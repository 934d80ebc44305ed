using System;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// Operations that can be applied to a value, e.g. "succ x".
    /// </summary>
    public enum TokenOperations
    {
        Successor
    }

    /// <summary>
    /// The result of an operation on another value; it is bound whenever the inner value is.
    /// </summary>
    [Serializable]
    public class OperationResult : SingleValue
    {
        private SingleValue insideValue;
        private TokenOperations operation;

        public OperationResult(SingleValue insideValue, TokenOperations operation)
        {
            this.insideValue = insideValue;
            this.operation = operation;
        }

        public SingleValue InsideValue
        {
            get { return insideValue; }
        }

        /// <summary>
        /// The successor of the inner token (cyclic in an ordered colour set). Setting it binds the
        /// inner value to the predecessor, so reading it back gives the token set.
        /// </summary>
        public override ColouredSingleToken Token
        {
            get
            {
                ColouredSingleToken inner = insideValue.Token;
                return inner == null ? null : inner.Successor();
            }
            set { insideValue.Token = value == null ? null : value.Predecessor(); }
        }

        public override bool HasSet
        {
            get { return insideValue.HasSet; }
        }

        public override bool IsConstant
        {
            get { return insideValue.IsConstant; }
        }

        /// <summary>
        /// A guard number has no colour set, so its successor is just the next integer.
        /// </summary>
        public override int IntValue
        {
            get
            {
                ColouredSingleToken token = Token;
                return token != null ? token.Value : insideValue.IntValue + 1;
            }
        }

        public override string ToString()
        {
            return "succ " + insideValue;
        }
    }
}
