using System.Collections.Generic;
using PetriNetBase;

namespace LtlChecker.Expressions
{
    /// <summary>
    /// The constant true, partner of False. It keeps the "true" text but never needs compiling,
    /// and Evaluate always returns true.
    /// </summary>
    public class True : AtomicProposition
    {
        public True()
            : base("true")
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
        /// Left empty on purpose: "true" has no place or operator to parse, and the base Compile
        /// would throw.
        /// </summary>
        public override void Compile(IEnumerable<Place> places)
        {
        }

        public override bool Evaluate()
        {
            return true;
        }
    }
}
