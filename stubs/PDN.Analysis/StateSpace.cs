// Stand-in for the PDN.Analysis engine's explicit state space: reachable markings of an IPetriNet whose
// transitions fire after exponentially distributed delays (arc weights, inhibitor arcs), and its CTMC generator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MathNet.Numerics.LinearAlgebra;
using PDN.Analysis.Common.PetriNet;

namespace PDN.Analysis.Engine
{
    /// <summary>One firing: from state, to state, transition, rate.</summary>
    internal struct Firing
    {
        public int From, To;
        public Transition Transition;
        public double Rate;
    }

    internal class StateSpace
    {
        public const int MaxStates = 200000;

        public IPetriNet Net { get; private set; }
        public List<int[]> States { get; } = new List<int[]>();
        public List<Firing> Firings { get; } = new List<Firing>();
        /// <summary>Successor states per state; a dead state is its own successor (for CTL).</summary>
        public List<int>[] Successors { get; private set; }

        public int Count { get { return States.Count; } }

        public static bool IsEnabled(Transition t, int[] marking)
        {
            return t.Inputs.All(a => a.Inhibitor ? marking[a.Place.Index] < a.Weight : marking[a.Place.Index] >= a.Weight);
        }

        /// <summary>Breadth-first search from the initial marking.</summary>
        public static StateSpace Explore(IPetriNet net, CancellationToken token)
        {
            var space = new StateSpace { Net = net };
            var index = new Dictionary<string, int>();
            var initial = net.Places.Select(p => p.Tokens).ToArray();
            space.States.Add(initial);
            index[String.Join(",", initial)] = 0;
            for (int s = 0; s < space.States.Count; s++)
            {
                token.ThrowIfCancellationRequested();
                var marking = space.States[s];
                foreach (var t in net.Transitions.Where(t => IsEnabled(t, marking)))
                {
                    var next = (int[])marking.Clone();
                    foreach (var a in t.Inputs.Where(a => !a.Inhibitor)) next[a.Place.Index] -= a.Weight;
                    foreach (var a in t.Outputs) next[a.Place.Index] += a.Weight;
                    var key = String.Join(",", next);
                    int to;
                    if (!index.TryGetValue(key, out to))
                    {
                        if (space.States.Count >= MaxStates)
                        {
                            throw new InvalidOperationException(String.Format("The state space has more than {0} states.", MaxStates));
                        }
                        to = space.States.Count;
                        index[key] = to;
                        space.States.Add(next);
                    }
                    space.Firings.Add(new Firing { From = s, To = to, Transition = t, Rate = t.Rate });
                }
            }
            space.Successors = Enumerable.Range(0, space.Count).Select(s => new List<int>()).ToArray();
            foreach (var f in space.Firings) space.Successors[f.From].Add(f.To);
            for (int s = 0; s < space.Count; s++)
            {
                if (space.Successors[s].Count == 0) space.Successors[s].Add(s);
            }
            return space;
        }

        /// <summary>States with no firing leading elsewhere.</summary>
        public bool[] Absorbing()
        {
            var result = Enumerable.Repeat(true, Count).ToArray();
            foreach (var f in Firings.Where(f => f.From != f.To)) result[f.From] = false;
            return result;
        }

        /// <summary>Generator entries (row, column, value), self-loops left out, duplicates summed.</summary>
        public Dictionary<Tuple<int, int>, double> GeneratorEntries()
        {
            var q = new Dictionary<Tuple<int, int>, double>();
            Action<int, int, double> add = (i, j, v) =>
            {
                var key = Tuple.Create(i, j);
                double old;
                q.TryGetValue(key, out old);
                q[key] = old + v;
            };
            foreach (var f in Firings.Where(f => f.From != f.To))
            {
                add(f.From, f.To, f.Rate);
                add(f.From, f.From, -f.Rate);
            }
            return q;
        }

        public Matrix<double> Generator()
        {
            return Matrix<double>.Build.SparseOfIndexed(Count, Count, GeneratorEntries().Select(e => Tuple.Create(e.Key.Item1, e.Key.Item2, e.Value)));
        }
    }
}
