/*
 * A leaf of the formula tree that stands for one quoted text condition on a place marking. Compile
 * or CompileColoured parses the text into a comparison operator, an integer bound and a subject
 * place; CompileColoured also parses a token for coloured places. Evaluate then compares the
 * subject's current count against the bound, and it throws if neither compile method has run
 * first. Equality and hashing use only the proposition text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PetriNetBase;
using PetriNetBase.CPN;

namespace LtlChecker.Expressions
{
    public class AtomicProposition : Node
    {
        public enum Operators
        {
            More, MoreOrEqual, Less, LessOrEqual, Equal, NotEqual,
        }

        /// <summary>
        /// Set only by CompileColoured. Evaluate counts how many of this token the coloured subject
        /// holds.
        /// </summary>
        private ColouredDescartesToken token;
        private Place subject;
        private ColouredPlace colouredSubject;
        private Operators op;
        /// <summary>
        /// The integer bound parsed from the text that follows the operator.
        /// </summary>
        private int value;

        public AtomicProposition(String proposition)
        {
            Proposition = proposition;
        }

        public String Proposition { get; set; }

        public override String ToString()
        {
            return "\"" + Proposition + "\"";
        }

        /// <summary>
        /// 9 is above Negation's 8, so UnaryOperator.ToString prints a negated atom without
        /// parentheses.
        /// </summary>
        public override int Precedence { get { return 9;} }

        /// <summary>
        /// An atom is already in normal form. Negation checks the atom itself when it decides
        /// whether it can stay over it.
        /// </summary>
        public override bool IsInNegationNormalForm { get { return true; } }

        public override Node ToNegationNormalForm()
        {
            return this;
        }

        /// <summary>
        /// The cast cannot fail, because Node.Equals has already checked that both objects have the
        /// same runtime type.
        /// </summary>
        protected override bool equals(object obj)
        {
            return Proposition.Equals(((AtomicProposition) obj).Proposition);
        }

        public override Node ReduceOperators()
        {
            return this;
        }

        public override bool IsPureEventuality
        {
            get { return false; }
        }

        public override bool IsPureUniversality
        {
            get { return false; }
        }

        public Place Subject
        {
            get { return subject; }
        }

        public ColouredPlace ColouredSubject
        {
            get { return colouredSubject; }
        }

        /// <summary>
        /// Two-character operators are searched before their one-character prefixes, so "p1&gt;=3"
        /// gives MoreOrEqual with value 3 and name "p1", and never More with "=3". The first
        /// occurrence in the text decides the split. int.Parse throws on a bound that is not an
        /// integer. The name is the untrimmed text before the operator, and it must equal a place's
        /// Name or Id exactly.
        /// </summary>
        public virtual void Compile(IEnumerable<Place> places)
        {
            int pos = -1;
            if ((pos = Proposition.IndexOf(">=")) >= 0)
            {
                op = Operators.MoreOrEqual;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf("<=")) >= 0)
            {
                op = Operators.LessOrEqual;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf(">")) >= 0)
            {
                op = Operators.More;
                value = int.Parse(Proposition.Substring(pos + 1).Trim());
            }
            else if ((pos = Proposition.IndexOf("<")) >= 0)
            {
                op = Operators.Less;
                value = int.Parse(Proposition.Substring(pos + 1).Trim());
            }
            else if ((pos = Proposition.IndexOf("==")) >= 0)
            {
                op = Operators.Equal;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf("!=")) >= 0)
            {
                op = Operators.NotEqual;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf("=")) >= 0)
            {
                op = Operators.Equal;
                value = int.Parse(Proposition.Substring(pos + 1).Trim());
            }
            else
            {
                throw new SyntaxErrorException("No operators found in the expression: " + Proposition);
            }

            // pos 0 means the text begins with the operator and has no name, as in ">=3".
            if (pos <= 0)
            {
                throw new SyntaxErrorException("No place IDs found in the expression: " + Proposition);
            }

            String name = Proposition.Substring(0, pos);
            // The first place whose Name or Id matches becomes the subject. Later places are never
            // looked at.
            foreach (Place place in places)
            {
                if (name.Equals(place.Name) || name.Equals(place.Id))
                {
                    Console.WriteLine("Atomic proposition subject: " + place.Name + " (" + place.Id + ")");
                    subject = place;
                    return;
                }
            }

            // Reached only when the loop above finds no matching place.
            throw new SyntaxErrorException("No place IDs found in the expression: " + Proposition);
        }

        /// <summary>
        /// Parses the operator and bound the same way as Compile, then splits the name into a place
        /// prefix and a token part. For "p2.x&gt;=1": the operator is found at 4, value is 1, the
        /// name is "p2.x", place p2 matches 2 characters, the rest ".x" loses its separator, and
        /// "x" is parsed as a token of p2's type.
        /// </summary>
        public void CompileColoured(List<ColouredPlace> colouredPlaces)
        {
            int pos = -1;
            if ((pos = Proposition.IndexOf(">=")) >= 0)
            {
                op = Operators.MoreOrEqual;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf("<=")) >= 0)
            {
                op = Operators.LessOrEqual;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf(">")) >= 0)
            {
                op = Operators.More;
                value = int.Parse(Proposition.Substring(pos + 1).Trim());
            }
            else if ((pos = Proposition.IndexOf("<")) >= 0)
            {
                op = Operators.Less;
                value = int.Parse(Proposition.Substring(pos + 1).Trim());
            }
            else if ((pos = Proposition.IndexOf("==")) >= 0)
            {
                op = Operators.Equal;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf("!=")) >= 0)
            {
                op = Operators.NotEqual;
                value = int.Parse(Proposition.Substring(pos + 2).Trim());
            }
            else if ((pos = Proposition.IndexOf("=")) >= 0)
            {
                op = Operators.Equal;
                value = int.Parse(Proposition.Substring(pos + 1).Trim());
            }
            else
            {
                throw new SyntaxErrorException("No operators found in the expression: " + Proposition);
            }

            if (pos <= 0)
            {
                throw new SyntaxErrorException("No place IDs found in the expression: " + Proposition);
            }

            String name = Proposition.Substring(0, pos);
            // -1 means no place prefix has matched yet. A matched prefix of 0 characters still
            // counts, because it is greater than -1.
            int matchedLength = -1;
            foreach (ColouredPlace place in colouredPlaces)
            {
                // This is a prefix match where the longest matching name or id wins, so a place
                // "p2" takes "p2.x" even when a place named "p" comes first in the list.
                int length = Math.Max(name.StartsWith(place.Name) ? place.Name.Length : -1,
                                      name.StartsWith(place.Id) ? place.Id.Length : -1);
                if (length > matchedLength)
                {
                    colouredSubject = place;
                    matchedLength = length;
                }
            }
            // Keeps only the text after the matched place prefix. When the name is exactly a place
            // name, nothing is left.
            if (matchedLength >= 0)
            {
                Console.WriteLine("Atomic proposition subject: " + colouredSubject.Name + " (" + colouredSubject.Id + ")");
                name = name.Substring(matchedLength);
            }

            if (colouredSubject == null)
            {
                throw new SyntaxErrorException("No place IDs or names found in the expression: " + Proposition);
            }
            // One leading '.' or ':' separates the place from the token. A separator with nothing
            // after it is rejected.
            if (name.Length > 0)
            {
                if (name[0] == '.' || name[0] == ':')
                {
                    if (name.Length == 1) throw new Exception("Missing token name after '" + name[0] + "'");
                    name = name.Substring(1);
                }
            }
            // The token text is read against the subject's own token type.
            token = PetriNetBase.CPN.Binding.Parser.ParseDescartesToken(name, colouredSubject.TokenType);
        }

        /// <summary>
        /// The plain subject is used when it is set. Otherwise the count of the compiled token in
        /// the coloured place is used. For example, "p1&gt;=3" with a TokenCount of 2 gives 2 &gt;=
        /// 3, which is false.
        /// </summary>
        public virtual bool Evaluate()
        {
            if (subject == null && colouredSubject == null)
            {
                throw new InvalidOperationException("The proposition is not compiled yet!");
            }
            int markingValue;
            if(subject != null) markingValue = subject.TokenCount;
            else markingValue = colouredSubject.Tokens.GetCountOf(token);

            switch (op)
            {
                case Operators.More:
                    return markingValue > value;
                case Operators.MoreOrEqual:
                    return markingValue >= value;
                case Operators.Less:
                    return markingValue < value;
                case Operators.LessOrEqual:
                    return markingValue <= value;
                case Operators.Equal:
                    return markingValue == value;
                case Operators.NotEqual:
                    return markingValue != value;
            }
            // Reached only for an op value outside the declared enum members.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// All four flags are true, so an atom counts as pure future and pure past at the same
        /// time.
        /// </summary>
        public override bool IsFuture { get { return true; } }
        public override bool IsPureFuture { get { return true; } }
        public override bool IsPurePast { get { return true; } }
        public override bool IsBasic { get { return true; } }
        /// <summary>
        /// Atoms do not support preconditions; asking for them throws.
        /// </summary>
        public override List<List<Expression>> Preconditions { get { throw new InvalidOperationException(); } }

        /// <summary>
        /// Hashes the text, which matches equals comparing the text.
        /// </summary>
        public override int GetHashCode()
        {
            return Proposition.GetHashCode();
        }

        /// <summary>
        /// An atom counts as one node in the formula size.
        /// </summary>
        public override int Size()
        {
            return 1;
        }
    }
}
