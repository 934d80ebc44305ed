/*
 * Parses an LTL formula string into a Node tree and wraps that tree with whole-formula operations.
 * Parsing has two passes. Preprocess cuts the text into a flat list of nodes through
 * ProcessPrefix; parenthesized groups are parsed recursively into single nodes. BuildTreeFromNodes
 * then links that list into a tree by precedence, grouping equal precedence to the left. Atomic
 * propositions are pooled in _APs so that repeated atom text gives the same instance. The
 * normal-form and reduction methods replace Root and return this.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace LtlChecker.Expressions
{
    public class Expression
    {
        /// <summary>
        /// Pool of atoms in the order they were first seen. The constructor that takes another
        /// Expression shares this list by reference, so atoms parsed there are added to both
        /// expressions.
        /// </summary>
        private readonly List<AtomicProposition> _APs = new List<AtomicProposition>();

        public Expression(Node root)
        {
            Root = root;
        }

        public Expression(String expression)
        {
            Root = Process(expression.Trim());
        }

        public Expression(String expression, Expression from)
        {
            _APs = from.APs;
            Root = Process(expression.Trim());
        }

        /// <summary>
        /// If the whole result is one parenthesized group, it is unwrapped. Parentheses is only for
        /// grouping, and most of its Node members throw.
        /// </summary>
        private Node Process(String expression)
        {
            var nodes = Preprocess(expression);
            Node expr = BuildTreeFromNodes(nodes, 0, nodes.Count);

            if (expr is Parentheses)
            {
                expr = ((Parentheses)expr).Argument;
            }
            return expr;
        }

        /// <summary>
        /// Builds the subtree over nodes[start, end). An empty range gives null and a single node
        /// is returned as is. For "a U b", the list is [a, U, b]: a becomes the root, U takes a as
        /// its left argument, and the scan from U gives b as its right argument.
        /// </summary>
        private Node BuildTreeFromNodes(List<Node> nodes, int start, int end)
        {
            if (start == end)
            {
                return null;
            }

            if (start == end - 1)
            {
                return nodes[start];
            }

            Node root = nodes[start];
            while (true)
            {
                int pos = start + 1;
                // An operator's argument is the run of following nodes up to the first binary
                // operator whose precedence is not higher than its own. Operators that bind more
                // tightly stay inside the argument.
                if (root is UnaryOperator || root is BinaryOperator)
                    while (pos < end && (nodes[pos].Precedence > root.Precedence || !(nodes[pos] is BinaryOperator))) pos++;

                if (root is UnaryOperator)
                {
                    ((UnaryOperator)root).Argument = BuildTreeFromNodes(nodes, start + 1, pos);
                    // A parenthesized argument is unwrapped, because the grouping has already been
                    // applied.
                    if (((UnaryOperator)root).Argument is Parentheses)
                    {
                        ((UnaryOperator)root).Argument = ((Parentheses)((UnaryOperator)root).Argument).Argument;
                    }
                }
                else if (root is BinaryOperator)
                {
                    ((BinaryOperator)root).RightArgument = BuildTreeFromNodes(nodes, start + 1, pos);
                    if (((BinaryOperator)root).RightArgument is Parentheses)
                    {
                        ((BinaryOperator)root).RightArgument = ((Parentheses)((BinaryOperator)root).RightArgument).Argument;
                    }
                }

                // The operand run reached the end of the range, so the tree is complete.
                if (pos == end) break;
                var binOp = nodes[pos] as BinaryOperator;
                // After an operand run, only a binary operator may follow. Two adjacent atoms, as
                // in "a b", throw here.
                if (binOp == null)
                {
                    throw new SyntaxErrorException("Non-binary operator or proposition found at the right side of an expression.");
                }

                // The finished left part becomes the left argument of the binary operator, which
                // then becomes the new root. Repeating this groups equal precedence to the left.
                if (root is Parentheses)
                {
                    root = ((Parentheses)root).Argument;
                }
                binOp.LeftArgument = root;
                root = binOp;
                start = pos;
            }
            return root;
        }

        /// <summary>
        /// ProcessPrefix sets expression to null once all the text is used, which ends the loop.
        /// </summary>
        private List<Node> Preprocess(String expression)
        {
            var nodes = new List<Node>();
            while (expression != null)
            {
                nodes.Add(ProcessPrefix(ref expression));
            }
            return nodes;
        }

        /// <summary>
        /// Reads one node from the front of the text and moves the text forward through the ref.
        /// The text becomes null when nothing is left.
        /// </summary>
        private Node ProcessPrefix(ref String expression)
        {
            if (expression == null) return null;
            expression = expression.Trim();
            Node ret = null;
            if (expression.StartsWith("("))
            {
                // The loop stops one past the matching ')'. For "(a)U b", pos ends at 3, the inner
                // text is "a", and "U b" is left.
                int depth = 1, pos;
                for (pos = 1; pos < expression.Length && depth != 0; pos++)
                {
                    if (expression[pos] == ')') depth--;
                    else if (expression[pos] == '(') depth++;
                }
                // There are more '(' than ')' in the text.
                if (depth != 0) throw new SyntaxErrorException("Missing closing parenthese!");

                ret = new Parentheses(Process(expression.Substring(1, pos - 2)));
                expression = pos == expression.Length ? null : expression.Substring(pos);
                return ret;
            }
            // Atoms already seen are matched first by text prefix when the token ends right after
            // them, so a longer token sharing such a prefix is not split there.
            foreach (AtomicProposition ap in _APs)
            {
                // For example, with "p" pooled, "p U q" matches "p", but "p2 U q" does not,
                // because AtomEndsAt sees "2 U q" after it.
                if (expression.StartsWith(ap.Proposition) && AtomEndsAt(expression.Substring(ap.Proposition.Length)))
                {
                    expression = expression.Substring(ap.Proposition.Length);
                    if (expression.Length == 0) expression = null;
                    return ap;
                }
            }
            // Constants are tested by bare prefix, after the pooled atoms but before operators and
            // unquoted atoms. Unpooled, unquoted text that begins with "true", "1", "false" or "0"
            // is read as a constant. Quoted text begins with a quote, so these tests do not catch
            // it.
            if (expression.StartsWith("true") || expression.StartsWith("True"))
            {
                expression = expression.Substring(4);
                if (expression.Length == 0) expression = null;
                return new True();
            }
            if (expression.StartsWith("1"))
            {
                expression = expression.Substring(1);
                if (expression.Length == 0) expression = null;
                return new True();
            }
            if (expression.StartsWith("false") || expression.StartsWith("False"))
            {
                expression = expression.Substring(5);
                if (expression.Length == 0) expression = null;
                return new False();
            }
            if (expression.StartsWith("0"))
            {
                expression = expression.Substring(1);
                if (expression.Length == 0) expression = null;
                return new False();
            }
            // Operators are tested before unquoted atoms, so text that begins with an operator
            // spelling, such as "U", "G" or "F", becomes that operator.
            if (StartsWithOperator(ref expression, out ret))
            {
                return ret;
            }
            Node node;
            // The atom is the text between this quote and the next one. It is reused from the pool
            // when the text is equal. Without a closing quote, IndexOf gives -1 and Substring
            // throws.
            if (expression.StartsWith("\""))
            {
                String proposition = expression.Substring(1, expression.IndexOf("\"", 1) - 1);
                ret = null;
                foreach (AtomicProposition ap in _APs)
                {
                    if (ap.Proposition.Equals(proposition))
                    {
                        ret = ap;
                        break;
                    }
                }

                if (ret == null)
                {
                    ret = new AtomicProposition(proposition);
                    _APs.Add((AtomicProposition)ret);
                }

                expression = expression.Substring(proposition.Length + 2);
                if (expression.Length == 0) expression = null;
                return ret;
            }

            // An unquoted atom runs up to the first position where any operator spelling begins.
            // For "p1>=3 U q", the loop stops with i at 7, one past the "U", so the atom is
            // "p1>=3" and "U q" is left. Uppercase letters that are operators therefore cut an
            // unquoted atom.
            String prefix = expression;
            int i = 0;
            //Loop through all prefixes
            for (; i < expression.Length && !StartsWithOperator(ref prefix, out node); prefix = expression.Substring(i), i++)
            { }

            // i is one past where the operator was found, unless the scan reached the end of the
            // text.
            String result = expression.Substring(0, i == expression.Length ? i : i - 1).Trim();
            ret = null;

            foreach (AtomicProposition ap in _APs)
            {
                if (ap.Proposition.Equals(result))
                {
                    ret = ap;
                    break;
                }
            }

            if (ret == null)
            {
                ret = new AtomicProposition(result);
                _APs.Add((AtomicProposition)ret);
            }

            // The rest of the text starts at the operator, which is read as the next node.
            expression = i == expression.Length ? null : expression.Substring(i - 1);
            return ret;
        }

        /// <summary>
        /// True when only whitespace or an operator follows. This keeps a pooled atom from matching
        /// just the front of a longer name.
        /// </summary>
        private bool AtomEndsAt(String rest)
        {
            rest = rest.TrimStart();
            Node op;
            return rest.Length == 0 || StartsWithOperator(ref rest, out op);
        }

        /// <summary>
        /// On a match, the text moves past the operator spelling and a node with null arguments
        /// comes back for BuildTreeFromNodes to fill. The order of tests matters: "||" comes before
        /// "|" and "&amp;&amp;" before "&amp;". Each single uppercase letter listed below is always
        /// an operator. On no match, the text is left as it was.
        /// </summary>
        private bool StartsWithOperator(ref String expression, out Node ret)
        {
            if (expression.StartsWith("R"))
            {
                ret = new Release(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("U"))
            {
                ret = new Until(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("=>") || expression.StartsWith("->"))
            {
                ret = new Implication(null, null);
                expression = expression.Substring(2);
            }
            else if (expression.StartsWith("<=>") || expression.StartsWith("<->"))
            {
                ret = new Equivalence(null, null);
                expression = expression.Substring(3);
            }
            else if (expression.StartsWith("^"))
            {
                ret = new Xor(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("xor"))
            {
                ret = new Xor(null, null);
                expression = expression.Substring(3);
            }
            else if (expression.StartsWith("||"))
            {
                ret = new Or(null, null);
                expression = expression.Substring(2);
            }
            else if (expression.StartsWith("+") || expression.StartsWith("|"))
            {
                ret = new Or(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("&&"))
            {
                ret = new And(null, null);
                expression = expression.Substring(2);
            }
            else if (expression.StartsWith("*") || expression.StartsWith("&"))
            {
                ret = new And(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("G"))
            {
                ret = new Globally(null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("F"))
            {
                ret = new Future(null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("X"))
            {
                ret = new Next(null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("#X"))
            {
                ret = new NextDual(null);
                expression = expression.Substring(2);
            }
            else if (expression.StartsWith("O"))
            {
                ret = new Once(null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("E"))
            {
                ret = new Earlier(null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("S"))
            {
                ret = new Since(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("B"))
            {
                ret = new Begins(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("P"))
            {
                ret = new Previous(null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("#P"))
            {
                ret = new PreviousDual(null);
                expression = expression.Substring(2);
            }
            else if (expression.StartsWith("W"))
            {
                ret = new MDDAnalysisComponent.Garvevex.LTLModelChecking.Expressions.Operators.Temporal.WeakUntil(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("M"))
            {
                ret = new MDDAnalysisComponent.Garvevex.LTLModelChecking.Expressions.Operators.Temporal.WeakRelease(null, null);
                expression = expression.Substring(1);
            }
            else if (expression.StartsWith("!"))
            {
                ret = new Negation(null);
                expression = expression.Substring(1);
            }
            else
            {
                ret = null;
                return false;
            }
            return true;
        }

        public Node Root { get; set; }
        public List<AtomicProposition> APs { get { return _APs; } }

        public bool IsBasic { get { return Root.IsBasic; } }
        public List<List<Expression>> Preconditions { get { return Root.Preconditions; } }
        public bool IsInNegatedNormalForm { get { return Root.IsInNegationNormalForm; } }

        /// <summary>
        /// Replaces Root with its normal form and returns this, so the original Root tree is not
        /// kept.
        /// </summary>
        public Expression ToNegatedNormalForm()
        {
            Root = Root.ToNegationNormalForm();
            return this;
        }

        public Expression ReduceOperators()
        {
            Root = Root.ReduceOperators();
            return this;
        }

        public override String ToString()
        {
            return Root.ToString();
        }

        public override int GetHashCode()
        {
            return Root.GetHashCode();
        }

        /// <summary>
        /// Two expressions are equal when their roots are structurally equal. Which atom pool each
        /// one uses does not matter.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Expression)) return false;
            return ((Expression)obj).Root.Equals(Root);
        }

        public int Size()
        {
            return Root.Size();
        }

        /// <summary>
        /// A wrapper used while parsing for a parenthesized group. It is unwrapped where it becomes
        /// the root or an argument. Normal form, reduction, the event properties and Symbol all
        /// throw on it.
        /// </summary>
        private class Parentheses : Operator
        {
            public Node Argument { get; set; }

            public Parentheses(Node argument)
            {
                Argument = argument;
            }

            /// <summary>
            /// 10 is above atoms (9) and Negation (8), so a group is never split when operator
            /// precedences are compared.
            /// </summary>
            public override int Precedence
            {
                get { return 10; }
            }
            public override bool IsInNegationNormalForm
            {
                get { throw new NotImplementedException(); }
            }
            public override Node ToNegationNormalForm()
            {
                throw new NotImplementedException();
            }
            protected override bool equals(object obj)
            {
                return Argument.Equals(((Parentheses)obj).Argument);
            }

            public override Node ReduceOperators()
            {
                throw new NotImplementedException();
            }

            public override bool IsPureEventuality
            {
                get { throw new NotImplementedException(); }
            }

            public override bool IsPureUniversality
            {
                get { throw new NotImplementedException(); }
            }

            public override String Symbol { get { throw new NotImplementedException(); } }

            public override bool IsFuture { get { return Argument.IsFuture; } }
            public override bool IsPureFuture { get { return Argument.IsPureFuture; } }
            public override bool IsPurePast { get { return Argument.IsPurePast; } }
            public override bool IsBasic { get { return Argument.IsBasic; } }
            public override List<List<Expression>> Preconditions { get { return Argument.Preconditions; } }
            public override int Size()
            {
                return Argument.Size();
            }
        }
    }
}
