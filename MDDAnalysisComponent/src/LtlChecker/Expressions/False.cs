/*
 * A constant that always evaluates to false. Its text is "false", Compile ignores places and
 * Evaluate returns false without any compile step. Node.Equals compares exact runtime types, so
 * False never equals an AtomicProposition that has the same text.
 */
using System.Collections.Generic;
using PetriNetBase;

namespace LtlChecker.Expressions
{
    public class False : AtomicProposition
    {
        public False()
            : base("false")
        {
        }

        public override string ToString()
        {
            return this.Proposition;
        }

        public override int Precedence
        {
            get
            {
                return 9;
            }
        }

        public override bool IsInNegationNormalForm
        {
            get
            {
                return true;
            }
        }

        public override Node ToNegationNormalForm()
        {
            return this;
        }

        /// <summary>
        /// A constant has no subject place to look up.
        /// </summary>
        public override void Compile(IEnumerable<Place> places)
        {
        }

        public override bool Evaluate()
        {
            return false;
        }
    }
}
