/*
 * The abstract base of every formula tree node. Its members cover precedence for parsing and
 * printing, normal-form and operator-reduction transforms that return the replacement node, and
 * temporal classification flags. It also gives a node count. Equals handles same reference, null
 * and a different runtime type, and then passes to each subclass's equals for the structural
 * comparison.
 */
using System;
using System.Collections.Generic;

namespace LtlChecker.Expressions
{
    public abstract class Node
    {
        public abstract int Precedence { get; }
        public abstract bool IsInNegationNormalForm { get; }
        public abstract Node ToNegationNormalForm();

        public abstract bool IsPureEventuality { get; }
        public abstract bool IsPureUniversality { get; }

        public abstract bool IsFuture { get; }
        public abstract bool IsPureFuture { get; }
        public abstract bool IsPurePast { get; }

        public abstract bool IsBasic { get; }
        public abstract List<List<Expression>> Preconditions { get; }

        /// <summary>
        /// The exact type check means a subclass instance never equals its base, as with False and
        /// AtomicProposition. It also lets every equals cast obj without checking.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            if (obj == null) return false;
            if (!GetType().Equals(obj.GetType())) return false;
            return equals(obj);
        }

        protected abstract bool equals(object obj);
        /// <summary>
        /// Callers use the returned node, because a transform may replace this node and not only
        /// change it in place.
        /// </summary>
        public abstract Node ReduceOperators();

        public abstract int Size();
    }
}
