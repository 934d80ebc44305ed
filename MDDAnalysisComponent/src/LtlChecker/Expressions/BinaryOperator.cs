/*
 * A base for operators with two arguments. It holds the left and right subtrees, prints them infix
 * with parentheses chosen by precedence, and compares them structurally. When IsCommutative is
 * true, the comparison also accepts the arguments swapped. The node count is both subtrees plus
 * one.
 */
using System;

namespace LtlChecker.Expressions
{
    public abstract class BinaryOperator : Operator
    {
        public abstract bool IsCommutative { get; }

        /// <summary>
        /// Arguments may be null here. The parser in Expression creates operators with null
        /// arguments and assigns them while it builds the tree.
        /// </summary>
        protected BinaryOperator(Node firstArgument, Node secondArgument)
        {
            this.LeftArgument = firstArgument;
            this.RightArgument = secondArgument;
        }
        public Node LeftArgument { get; set; }

        public Node RightArgument { get; set; }

        public override string ToString()
        {
            string leftString;
            // The left side uses < and the right side uses <=, so a chain of equal precedence
            // prints without parentheses only when it groups to the left. a U (b U c) prints as
            // aU(bUc). This matches the left grouping of the parser.
            if (this.LeftArgument.Precedence < this.Precedence)
            {
                leftString = "(" + this.LeftArgument.ToString() + ")";
            }
            else
            {
                leftString = this.LeftArgument.ToString();
            }
            string rightString;
            if (this.RightArgument.Precedence <= this.Precedence)
            {
                rightString = "(" + this.RightArgument.ToString() + ")";
            }
            else
            {
                rightString = this.RightArgument.ToString();
            }
            return leftString + this.Symbol + rightString;
        }

        protected override bool equals(object obj)
        {
            bool first = this.LeftArgument.Equals(((BinaryOperator)obj).LeftArgument) && this.RightArgument.Equals(((BinaryOperator)obj).RightArgument);
            if (this.IsCommutative)
            {
                return first || this.LeftArgument.Equals(((BinaryOperator)obj).RightArgument) && this.RightArgument.Equals(((BinaryOperator)obj).LeftArgument);
            }
            else
            {
                return first;
            }
        }

        /// <summary>
        /// XOR gives the same result in either order, so swapped arguments hash alike, which keeps
        /// hashing consistent with commutative equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.LeftArgument.GetHashCode() ^ this.RightArgument.GetHashCode() ^ this.Symbol.GetHashCode();
        }

        /// <summary>
        /// Counts this node plus every node in both subtrees.
        /// </summary>
        public override int Size()
        {
            return this.LeftArgument.Size() + this.RightArgument.Size() + 1;
        }
    }
}
