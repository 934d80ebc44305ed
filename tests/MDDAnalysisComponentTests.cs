/*
 * Checks the LTL checker by meaning rather than structure: formulas are parsed, put into negated
 * normal form and turned into Büchi automata. Each automaton is then run on lasso words by the
 * acceptance check at the end of the file. A stored automaton is compared with one built from its
 * own formula on the same words, and a missing parenthesis must raise a SyntaxErrorException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LtlChecker.Automata;
using LtlChecker.Expressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MDDAnalysisComponent's LTL checker: parsing, negation normal form, Büchi automata (built and parsed).
    /// Words are lassos "prefix" then "loop" for ever; letters are separated by spaces, each
    /// letter lists the true propositions joined by ',' ("-" for none).
    /// </summary>
    public class MDDAnalysisComponentTests
    {
        [Fact]
        public void FormulaGoesThroughNormalFormIntoABuechiAutomaton()
        {
            var e = new Expression("G(p -> F q)");
            // Printing and reparsing must give an equal expression, so ToString has to keep every
            // parenthesis the parser needs.
            Assert.Equal(e, new Expression(e.ToString()));

            e.ToNegatedNormalForm();
            Assert.True(e.IsInNegatedNormalForm);
            // G x becomes false R x, the implication becomes !p | x, and F q becomes true U q,
            // which gives the expected form.
            Assert.Equal(new Expression("false R (!p | true U q)"), e);

            Automaton ba = new Automaton(e).ToOrdinaryAutomaton();
            // In order: the loop p q answers every p, a single p is answered once and then nothing
            // follows, p alone for ever never meets q, and in q p the last p is never answered.
            Assert.True(Accepts(ba, "", "p q"));
            Assert.True(Accepts(ba, "p q", "-"));
            Assert.False(Accepts(ba, "", "p"));
            Assert.False(Accepts(ba, "q p", "-"));
        }

        [Fact]
        public void DerivedOperatorsKeepTheirMeaningInTheAutomaton()
        {
            var cases = new[]
            {
                Tuple.Create("a W b", "", "a", true), Tuple.Create("a W b", "a", "-", false), Tuple.Create("a W b", "a b", "-", true),
                Tuple.Create("!(a W b)", "a", "-", true), Tuple.Create("!(a W b)", "", "a", false),
                Tuple.Create("a M b", "", "b", false), Tuple.Create("a M b", "b a,b", "-", true),
                Tuple.Create("a ^ b", "a", "-", true), Tuple.Create("a xor b", "a,b", "-", false),
                Tuple.Create("!(a U b)", "", "a", true), Tuple.Create("!(a U b)", "a b", "-", false),
                Tuple.Create("!(a R b)", "", "b", false), Tuple.Create("!(a R b)", "b a", "-", true),
                Tuple.Create("X a", "-", "a", true), Tuple.Create("X a", "a", "-", false),
            };
            foreach (var c in cases)
            {
                Automaton ba = new Automaton(new Expression(c.Item1)).ToOrdinaryAutomaton();
                // Item2 and Item3 are the prefix and the loop, Item4 is the expected verdict, and
                // the message names the failing formula and word.
                Assert.True(c.Item4 == Accepts(ba, c.Item2, c.Item3), c.Item1 + " on " + c.Item2 + " (" + c.Item3 + ")^w");
            }
            // The past duals: !(a S b) = !a B !b.
            Assert.Equal(new Expression("!a B !b"), new Expression("!(a S b)").ToNegatedNormalForm());
        }

        [Fact]
        public void NegatedConjunctionWithNextIsNormalisedIntoTheAutomaton()
        {
            // !(a & X b) = !a | X !b on infinite words.
            Automaton ba = new Automaton(new Expression("!(a & X b)")).ToOrdinaryAutomaton();
            // With a and then nothing for ever, b is false at the second position, so X !b holds.
            // In a then b, both sides of the disjunction fail.
            Assert.True(Accepts(ba, "a", "-"));
            Assert.False(Accepts(ba, "a b", "a,b"));
        }

        [Fact]
        public void StoredAutomatonParsesToTheLanguageOfItsFormula()
        {
            Automaton parsed = Automaton.Parse(TestHost.FilePath("testdata", "mdd", "response.spn"));
            Assert.Equal(new Expression("G(p -> F q)"), parsed.SourceExpression);
            // The parsed automaton keeps its states' names and order from the file: two states and
            // five transitions.
            Assert.Equal(new[] { "accept_init", "T0_S2" }, parsed.States.Select(s => s.Name));
            Assert.Equal(5, parsed.Transitions.Count);

            Automaton built = new Automaton(new Expression(parsed.SourceExpression.ToString())).ToOrdinaryAutomaton();
            foreach (var word in new[] { Tuple.Create("", "p q"), Tuple.Create("", "p"), Tuple.Create("p", "-"), Tuple.Create("p,q", "p"), Tuple.Create("p -", "q") })
            {
                // The two automata need not have the same shape, only the same verdict on each of
                // these five words.
                Assert.Equal(Accepts(built, word.Item1, word.Item2), Accepts(parsed, word.Item1, word.Item2));
            }
        }

        [Fact]
        public void MalformedFormulaIsASyntaxError()
        {
            var ex = Assert.Throws<SyntaxErrorException>(() => new Expression("G(p -> F q"));
            Assert.Equal("Missing closing parenthese!", ex.Message);
        }

        /// <summary>
        /// Büchi acceptance of prefix·loop^ω: some accepting state is met again and again on a run,
        /// i.e. an accepting node of the product with the word's positions lies on a cycle.
        /// </summary>
        private static bool Accepts(Automaton ba, string prefix, string loop)
        {
            // Each letter becomes the set of its true propositions; "-" gives the empty set, so
            // every proposition is false there.
            var letters = (prefix + " " + loop).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => new HashSet<string>(l == "-" ? new string[0] : l.Split(','))).ToList();
            // loopStart is the index of the loop's first letter. With prefix "p" and loop "q r",
            // letters has 3 entries and loopStart is 1.
            int loopStart = letters.Count - loop.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
            // From (state, i), every outgoing edge is taken whose literals all hold in letter i,
            // and it moves to index i+1, wrapping from the last letter back to loopStart. An edge
            // with no literals is always taken.
            Func<Tuple<State, int>, IEnumerable<Tuple<State, int>>> next = n => n.Item1.Outgoing
                .Where(t => t.EdgeExpressions.All(l => l is Negation
                    ? !letters[n.Item2].Contains(((AtomicProposition)((Negation)l).Argument).Proposition)
                    : letters[n.Item2].Contains(((AtomicProposition)l).Proposition)))
                .Select(t => Tuple.Create(t.Output, n.Item2 + 1 < letters.Count ? n.Item2 + 1 : loopStart));
            Func<IEnumerable<Tuple<State, int>>, HashSet<Tuple<State, int>>> reach = start =>
            {
                // The start nodes are not put into seen, so a node is in reach({n}) only if n
                // comes back after at least one step, that is, only if n lies on a cycle.
                var seen = new HashSet<Tuple<State, int>>();
                var todo = new Stack<Tuple<State, int>>(start);
                while (todo.Count > 0)
                {
                    foreach (var m in next(todo.Pop()))
                    {
                        if (seen.Add(m)) todo.Push(m);
                    }
                }
                return seen;
            };
            var reachable = reach(ba.InitialStates.Select(s => Tuple.Create(s, 0)));
            // A reachable accepting product node on a cycle gives a run that meets that state
            // infinitely often. Only the first acceptance set is consulted.
            return reachable.Any(n => ba.AcceptanceSets[0].Contains(n.Item1) && reach(new[] { n }).Contains(n));
        }
    }
}
