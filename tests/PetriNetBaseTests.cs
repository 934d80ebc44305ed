/*
 * Exercises the Petri net library directly: parsing and printing coloured markings, guard-driven
 * bindings and firing, the token game's priority, inhibitor and capacity rules, enabling of timed
 * beside coloured transitions, independence of a cloned net, and XML round trips of reward and
 * fault settings. ColouredNet builds the shared colour sets and variable that most tests put on
 * their places and arcs. Each net test calls ResetNet before asking for enabled transitions or
 * bindings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PetriNetBase;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using PetriNetBase.Mtff;
using PetriNetBase.Reward;
using Xunit;

namespace Tests
{
    public class PetriNetBaseTests
    {
        // A net with the colour set Int = 1..3 (alias "c" for 3), the product Pair = Int x Int and
        // the variable x : Int.
        private static PetriNet ColouredNet(out ColouredNetData data)
        {
            PetriNet net = new PetriNet("n1", "net");
            data = net.ColouredNetData;
            ColouredSingleTokenType integer = new ColouredSingleTokenType(1, 3) { ShortName = "Int", LongName = "Integer" };
            integer[3] = "c";
            data.AddSingleTokenType(integer);
            ColouredDescartesTokenType pair = new ColouredDescartesTokenType { ShortName = "Pair", LongName = "Pair" };
            pair.AddDimension(integer);
            pair.AddDimension(integer);
            data.AddComplexTokenType(pair);
            data.AddVariable(new Variable("x", integer));
            return net;
        }

        [Fact]
        public void ColouredMarkingTextIsParsedAndWrittenBack()
        {
            ColouredNet(out ColouredNetData data);
            ColouredDescartesTokenType pair = data.GetComplexTokenTypeByShortName("Pair");

            // Duplicate entries are summed: [1,2] appears 2 + 1 = 3 times and [c;1] once, giving 4
            // tokens, so the semicolon form is accepted between components.
            MultiSet<ColouredDescartesToken> tokens = Parser.ParseInitialTokens(pair, "2`[1,2]++1`[c;1]++1`[1,2]");
            Assert.Equal(4, tokens.ElementCount);
            Assert.Equal(3, tokens[Parser.ParseDescartesToken("[1,2]", pair)]);
            // Printing merges the counts, keeps the alias c and writes the components with commas.
            Assert.Equal("3`[1,2]++1`[c,1]", Parser.TokensToString(tokens));
            // Parsing the printed text gives back an equal multiset.
            Assert.Equal(tokens, Parser.ParseInitialTokens(pair, Parser.TokensToString(tokens)));

            // "all" is the full domain, the last component changing fastest.
            MultiSet<ColouredDescartesToken> all = Parser.ParseInitialTokens(pair, "all");
            // Two components of three values each give 3 × 3 = 9 distinct tokens, starting at
            // [1,1].
            Assert.Equal(9, all.UniqueElementCount);
            Assert.Equal("[1,1]", all.First().Key.ValueString);
            Assert.Throws<PetriNetBase.PNException.PNSyntaxErrorException>(() => Parser.ParseDescartesToken("[1]", pair));
            // A token that is not there cannot be taken away.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => tokens.AddMultipleElement(all.First().Key, -1));
            // The failed removal leaves the count at 4.
            Assert.Equal(4, tokens.ElementCount);
        }

        [Fact]
        public void GuardSelectsBindingsAndFiringMovesTheBoundToken()
        {
            PetriNet net = ColouredNet(out ColouredNetData data);
            // The single colour set Int is found through the complex-type lookup and used as the
            // token type of all three places.
            ColouredDescartesTokenType integer = data.GetComplexTokenTypeByShortName("Int");
            ColouredPlace p = net.AddColouredPlace(new Point(0, 0));
            ColouredPlace q = net.AddColouredPlace(new Point(100, 0));
            ColouredPlace r = net.AddColouredPlace(new Point(0, 100));
            p.TokenType = q.TokenType = r.TokenType = integer;
            p.InitialTokensString = "all";
            r.InitialTokensString = "1`[1]++1`[2]";
            ColouredTransition t = net.AddColouredTransition(new Point(50, 0), TransitionOrientation.Vertical);
            // With x ranging over 1..3, only x=2 passes both x>1 and !(x=3).
            t.Guard = "x>1 & !(x=3)";
            ((ColouredEdge)net.AddColouredEdge(p, t, null)).ArcExpression = "x";
            ((ColouredEdge)net.AddColouredEdge(r, t, null)).ArcExpression = "1";
            ((ColouredEdge)net.AddColouredEdge(t, q, null)).ArcExpression = "x";
            ((ColouredEdge)net.AddColouredEdge(t, r, null)).ArcExpression = "1";
            // The expectations below assume that after ResetNet p holds [1], [2] and [3] and r
            // holds [1] and [2].
            net.ResetNet();

            List<GlobalBinding> bindings = t.GetPossibleBindings(false);
            Assert.Equal("x=2", Assert.Single(bindings).VariableValueString);
            Assert.Equal(new[] { t }, net.GetEnabledTransitions());

            // Firing takes [2] from p and puts it on q, while r gives up and gets back the
            // constant token 1, so its marking is as before.
            t.FireWithBinding(bindings[0]);
            Assert.Equal(Parser.ParseInitialTokens(integer, "1`[1]++1`[3]"), p.Tokens);
            Assert.Equal(Parser.ParseInitialTokens(integer, "1`[2]"), q.Tokens);
            Assert.Equal(Parser.ParseInitialTokens(integer, "1`[1]++1`[2]"), r.Tokens);
            // p is left with 1 and 3, which the guard rejects, so no binding remains.
            Assert.Empty(t.GetPossibleBindings(false));
        }

        [Fact]
        public void TokenGameHonoursPriorityInhibitorArcAndCapacity()
        {
            PetriNet net = new PetriNet("n1", "net");
            Place p1 = net.AddPlace(new Point(0, 0));
            Place p2 = net.AddPlace(new Point(100, 0));
            Place full = net.AddPlace(new Point(0, 100));
            p1.InitialTokenCount = 2;
            full.InitialTokenCount = 1;
            full.Capacity = new CapacityInt { Value = 1 };
            Transition high = net.AddTransition(new Point(50, 100), TransitionOrientation.Vertical);
            Transition low = net.AddTransition(new Point(50, 0), TransitionOrientation.Horizontal);
            Transition inhibited = net.AddTransition(new Point(50, 50), TransitionOrientation.Vertical);
            high.Priority = 200;
            net.AddEdge(p1, high, null);
            net.AddEdge(high, full, null);
            net.AddEdge(p1, low, null);
            net.AddEdge(low, p2, null);
            net.AddEdge(p1, inhibited, null);
            net.AddEdge(p2, inhibited, null).Inhibitor = true;
            net.ResetNet();

            // "high" outranks the others but its output place is full.
            Assert.Equal(new TransitionNode[] { low, inhibited }, net.GetEnabledTransitions());
            // Firing low moves one of p1's two tokens to p2.
            Assert.True(net.FireTransition(low, false));
            Assert.Equal(1, p1.TokenCount);
            Assert.Equal(1, p2.TokenCount);
            // p2 now holds a token, so the inhibitor arc from p2 disables inhibited.
            Assert.Equal(new TransitionNode[] { low }, net.GetEnabledTransitions());

            // A CapacityInt with no Value set counts as unlimited, which frees high; with priority
            // 200 it is then the only enabled transition.
            full.Capacity = new CapacityInt();
            Assert.Equal(new TransitionNode[] { high }, net.GetEnabledTransitions());
            Assert.Equal("Unlimited", full.Capacity.ToString());
        }

        [Fact]
        public void TimedTransitionIsEnabledBesideAColouredTransition()
        {
            PetriNet net = ColouredNet(out ColouredNetData data);
            Place p = net.AddPlace(new Point(0, 0));
            p.InitialTokenCount = 1;
            Transition timed = net.AddTransition(new Point(50, 0), TransitionOrientation.Vertical);
            // A fixed delay of 2 makes timed a timed transition, yet it is still listed as enabled
            // next to ct.
            timed.Distrib = new Distribution(Distribution.DistributionType.Fix, 2);
            net.AddEdge(p, timed, null);
            ColouredPlace cp = net.AddColouredPlace(new Point(0, 50));
            cp.TokenType = data.GetComplexTokenTypeByShortName("Int");
            cp.InitialTokensString = "1`[1]";
            ColouredTransition ct = net.AddColouredTransition(new Point(50, 50), TransitionOrientation.Vertical);
            ((ColouredEdge)net.AddColouredEdge(cp, ct, null)).ArcExpression = "x";
            net.ResetNet();

            Assert.Equal(new TransitionNode[] { timed, ct }, net.GetEnabledTransitions());
        }

        [Fact]
        public void ClonedNetKeepsItsStructureApartFromTheOriginal()
        {
            PetriNet net = ColouredNet(out ColouredNetData data);
            Place p = net.AddPlace(new Point(0, 0));
            p.InitialTokenCount = 3;
            Transition t = net.AddTransition(new Point(50, 0), TransitionOrientation.Horizontal);
            // The weight 2 on this input arc is checked again in the clone.
            net.AddEdge(p, t, null).Weight = 2;
            ColouredPlace cp = net.AddColouredPlace(new Point(0, 50));
            cp.TokenType = data.GetComplexTokenTypeByShortName("Pair");
            cp.InitialTokensString = "2`[1,c]";
            ColouredTransition ct = net.AddColouredTransition(new Point(50, 50), TransitionOrientation.Vertical);
            // Only x=1 can bind, since cp holds [1,c] and the guard requires x<3.
            ct.Guard = "x<3";
            ((ColouredEdge)net.AddColouredEdge(cp, ct, null)).ArcExpression = "[x,c]";
            net.ResetNet();

            // The assertions below require the clone's edges to point at the clone's own nodes and
            // its markings to change apart from the original's.
            PetriNet clone = (PetriNet)net.Clone();

            Assert.Equal(net.Elements.Count, clone.Elements.Count);
            Edge edge = clone.Elements.OfType<Edge>().Single(e => !(e is ColouredEdge));
            Assert.Same(clone.GetPlaces().Single(), edge.Source);
            Assert.Equal(2, edge.Weight);
            Assert.Equal(TransitionOrientation.Horizontal, clone.GetTransitions().Single().Orientation);
            ColouredTransition cloneCt = clone.GetColouredTransitions().Single();
            Assert.Equal("x=1", Assert.Single(cloneCt.GetPossibleBindings(false)).VariableValueString);

            // Firing in the clone and clearing its place must leave cp with two [1,c] tokens and p
            // with 3.
            cloneCt.Fire();
            clone.GetPlaces().Single().TokenCount = 0;
            Assert.Equal("1`[1,c]", Parser.TokensToString(clone.GetColouredPlaces().Single().Tokens));
            Assert.Equal("2`[1,c]", Parser.TokensToString(cp.Tokens));
            Assert.Equal(3, p.TokenCount);
        }

        [Fact]
        public void RewardAndFaultConfigurationsSurviveXmlSerialization()
        {
            StateRewardConfigurationCollection rewards = new StateRewardConfigurationCollection();
            StateRewardConfiguration config = new StateRewardConfiguration("r");
            config.CtlBasedRewards.Add(new CtlReward { CtlExpression = "EF p1>0", RewardExpression = "2" });
            rewards.Add(config);
            MtffFaultConfigurationCollection faults = new MtffFaultConfigurationCollection();
            MtffFaultConfiguration faultConfig = new MtffFaultConfiguration("f");
            faultConfig.FaultModes.Add(new MtffFault { CtlExpression = "p2=0" });
            faults.Add(faultConfig);

            // The reward collection must compare equal after being written and read back.
            Assert.Equal(rewards, RoundTrip(rewards));
            MtffFaultConfigurationCollection faultsBack = RoundTrip(faults);
            Assert.Equal(faultConfig.FaultModes, faultsBack[0].FaultModes);
            // The fault mode's Guid must survive serialization along with its expression.
            Assert.Equal(faultConfig.FaultModes[0].Guid, faultsBack[0].FaultModes[0].Guid);
        }

        /// <summary>
        /// Writes the value to a string with XmlSerializer and reads it back with the same
        /// serializer, so T must be XML-serializable.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, value);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }
    }
}
