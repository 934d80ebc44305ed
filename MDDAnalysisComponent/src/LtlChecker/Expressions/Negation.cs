/*
 * A logical-not node. To convert to normal form, it first normalizes its argument and then pushes
 * itself inward through dual operators: And/Or, Until/Release, Since/Begins and
 * Previous/PreviousDual. A double negation is dropped and constants are flipped, and each
 * rewritten result is normalized again. Negation stays only over an argument it cannot push
 * through, such as an atom.
 */
using System;

namespace LtlChecker.Expressions
{
    public class Negation : UnaryOperator
    {
        public Negation(Node argument)
            : base(argument)
        {
        }

        /// <summary>
        /// 8 is below the 9 of atoms. While the tree is built, a negation takes in every following
        /// binary operator whose precedence is above 8.
        /// </summary>
        public override int Precedence
        {
            get
            {
                return 8;
            }
        }

        public override bool IsInNegationNormalForm
        {
            get
            {
                // True only when the argument is none of the listed types and is itself in normal
                // form. For example, !"p" is in normal form and !(a U b) is not. Types that are
                // not listed, such as Globally, Future or WeakUntil, are also accepted here.
                return !(this.Argument is Until) && !(this.Argument is Release) && !(this.Argument is Next) && !(this.Argument is Since) && !(this.Argument is Begins) && !(this.Argument is Previous) && !(this.Argument is Negation) && !(this.Argument is True) && !(this.Argument is False) && !(this.Argument is And) && !(this.Argument is Or) && !(this.Argument is NextDual) && !(this.Argument is PreviousDual) && this.Argument.IsInNegationNormalForm;
            }
        }

        public override Node ToNegationNormalForm()
        {
            // The argument is normalized first so that the type tests see its final shape. For
            // "!!!a", the inner "!!a" becomes "a" and the result is "!a".
            this.Argument = this.Argument.ToNegationNormalForm();
            if (this.Argument is And)
            {
                And and = (And)this.Argument;
                // De Morgan: !(l & r) becomes !l | !r. Normalizing again pushes each new negation
                // further in.
                return new Or(new Negation(and.LeftArgument), new Negation(and.RightArgument)).ToNegationNormalForm();
            }
            if (this.Argument is Or)
            {
                Or or = (Or)this.Argument;
                return new And(new Negation(or.LeftArgument), new Negation(or.RightArgument)).ToNegationNormalForm();
            }
            if (this.Argument is Until)
            {
                Until until = (Until)this.Argument;
                return new Release(new Negation(until.LeftArgument), new Negation(until.RightArgument)).ToNegationNormalForm();
            }
            if (this.Argument is Since)
            {
                Since since = (Since)this.Argument;
                return new Begins(new Negation(since.LeftArgument), new Negation(since.RightArgument)).ToNegationNormalForm();
            }
            if (this.Argument is Release)
            {
                Release release = (Release)this.Argument;
                return new Until(new Negation(release.LeftArgument), new Negation(release.RightArgument)).ToNegationNormalForm();
            }
            if (this.Argument is Begins)
            {
                Begins begins = (Begins)this.Argument;
                return new Since(new Negation(begins.LeftArgument), new Negation(begins.RightArgument)).ToNegationNormalForm();
            }
            if (this.Argument is Next)
            {
                Next next = (Next)this.Argument;
                return new Next(new Negation(next.Argument)).ToNegationNormalForm();
            }
            if (this.Argument is NextDual)
            {
                NextDual nextDual = (NextDual)this.Argument;
                return new Next(new Negation(nextDual.Argument)).ToNegationNormalForm();
            }
            if (this.Argument is Previous)
            {
                Previous previous = (Previous)this.Argument;
                return new PreviousDual(new Negation(previous.Argument)).ToNegationNormalForm();
            }
            if (this.Argument is PreviousDual)
            {
                PreviousDual previousDual = (PreviousDual)this.Argument;
                return new Previous(new Negation(previousDual.Argument)).ToNegationNormalForm();
            }
            if (this.Argument is Negation)
            {
                Negation negation = (Negation)this.Argument;
                // The argument is already normalized, so its inner argument is returned unchanged.
                return negation.Argument;
            }
            // Constants are flipped by making a new instance of the opposite constant.
            if (this.Argument is True)
            {
                return new False();
            }
            if (this.Argument is False)
            {
                return new True();
            }
            // Nothing to push through, so the negation stays over its normalized argument.
            return this;
        }

        /// <summary>
        /// A negation is not rewritten itself; only its argument is reduced.
        /// </summary>
        public override Node ReduceOperators()
        {
            this.Argument = this.Argument.ReduceOperators();
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return this.Argument.IsPureEventuality; }
        }

        public override bool IsPureUniversality
        {
            get { return this.Argument.IsPureUniversality; }
        }

        public override string Symbol
        {
            get
            {
                return "!";
            }
        }

        /// <summary>
        /// True whatever the argument is, unlike the pure-future and pure-past flags, which follow
        /// the argument.
        /// </summary>
        public override bool IsFuture { get { return true; } }

        public override bool IsPureFuture
        {
            get
            {
                return this.Argument.IsPureFuture;
            }
        }

        public override bool IsPurePast
        {
            get
            {
                return this.Argument.IsPurePast;
            }
        }

        public override bool IsBasic { get { return this.Argument.IsBasic; } }

        /// <summary>
        /// Preconditions are not supported on a negation; asking for them throws.
        /// </summary>
        public override System.Collections.Generic.List<System.Collections.Generic.List<Expression>> Preconditions
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }
    }
}
