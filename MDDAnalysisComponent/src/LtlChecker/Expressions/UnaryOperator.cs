/*
 * The base of one-argument operators. It holds the argument, prints it prefix with parentheses
 * chosen by precedence, compares and hashes using the argument and the symbol, and counts the
 * argument's nodes plus one.
 */
namespace LtlChecker.Expressions
{
    public abstract class UnaryOperator : Operator
    {
        protected UnaryOperator(Node argument)
        {
            this.Argument = argument;
        }

        public Node Argument { get; set; }

        public override string ToString()
        {
            // Adds parentheses when the argument binds no more tightly, except for nested unary
            // operators, which print chained. For example, a negated atom prints as !"p" because 9
            // is above 8.
            if (this.Argument.Precedence <= this.Precedence && !(this.Argument is UnaryOperator))
            {
                return this.Symbol + "(" + this.Argument.ToString() + ")";
            }
            else
            {
                return this.Symbol + this.Argument.ToString();
            }
        }

        protected override bool equals(object obj)
        {
            return this.Argument.Equals(((UnaryOperator)obj).Argument);
        }

        /// <summary>
        /// Mixing in the symbol keeps different unary operators over the same argument from always
        /// hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Argument.GetHashCode() ^ this.Symbol.GetHashCode();
        }

        public override int Size()
        {
            return this.Argument.Size() + 1;
        }
    }
}
