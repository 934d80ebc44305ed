// Stand-in for the PDN.Analysis engine's numerical solvers: steady state (Gauss-Seidel, damped Jacobi, power,
// BiCGSTAB and LU from MathNet.Numerics), transient solution and accumulated probabilities by uniformization,
// and the mean time to reach a set of states. Algorithm choices without their own implementation here run
// one of these and say so in the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double.Solvers;
using MathNet.Numerics.LinearAlgebra.Solvers;
using PDN.Analysis.SimpleWorkflowRunner;

namespace PDN.Analysis.Engine
{
    internal class SolverSettings
    {
        public AlgorithmType Algorithm;
        public double Tolerance;
        public long MaxIterations;
        public Action<string> Log;
        public CancellationToken Token;
    }

    internal static class Solvers
    {
        /// <summary>The algorithm that actually runs for a requested one.</summary>
        public static AlgorithmType Implemented(AlgorithmType requested, Action<string> log)
        {
            AlgorithmType used;
            switch (requested)
            {
                case AlgorithmType.GSGSA: case AlgorithmType.GaussSeidelGpu: used = AlgorithmType.GAUSS_SEIDEL; break;
                case AlgorithmType.JGSA: used = AlgorithmType.JACOBI; break;
                case AlgorithmType.NPVIAROT: case AlgorithmType.NPVIAROT2: case AlgorithmType.BiCgStab: case AlgorithmType.BiCgStabGpu: used = AlgorithmType.BICGSTAB; break;
                case AlgorithmType.DirectLuGpu: used = AlgorithmType.LU_DECOMPOSITION; break;
                case AlgorithmType.TRBDF2: used = AlgorithmType.UNIFORMIZATION; break;
                default: used = requested; break;
            }
            if (used != requested && requested != AlgorithmType.BiCgStab)
            {
                log(String.Format("{0} is not implemented here; {1} runs instead.", requested, used));
            }
            return used;
        }

        /// <summary>Stationary distribution reached from the initial state (state 0).</summary>
        public static double[] SteadyState(StateSpace space, SolverSettings settings)
        {
            int n = space.Count;
            var q = space.Generator();
            var algorithm = Implemented(settings.Algorithm, settings.Log);
            if (!Irreducible(space) && algorithm != AlgorithmType.POWER)
            {
                settings.Log("The chain is reducible (not every state leads back to the initial one): power iteration from the initial state runs instead.");
                algorithm = AlgorithmType.POWER;
            }
            if (algorithm == AlgorithmType.POWER)
            {
                return Power(q, settings);
            }
            if (n == 1) return new[] { 1.0 }; // one state (with nothing enabled the sweeps below would divide 0 by 0)
            if (algorithm == AlgorithmType.GAUSS_SEIDEL || algorithm == AlgorithmType.JACOBI)
            {
                return Relaxation(q.Transpose(), new double[n], Enumerable.Repeat(1.0 / n, n).ToArray(), algorithm == AlgorithmType.GAUSS_SEIDEL, true, settings);
            }
            // Q^T pi = 0 with its last equation replaced by sum(pi) = 1.
            var a = q.Transpose();
            a.SetRow(n - 1, Enumerable.Repeat(1.0, n).ToArray());
            var b = Vector<double>.Build.Dense(n);
            b[n - 1] = 1;
            return Linear(a, b, algorithm, settings);
        }

        private static bool Irreducible(StateSpace space)
        {
            var predecessors = Enumerable.Range(0, space.Count).Select(s => new List<int>()).ToArray();
            foreach (var f in space.Firings) predecessors[f.To].Add(f.From);
            return Reach(new[] { 0 }, predecessors).All(r => r);
        }

        /// <summary>States reachable from the given ones along the given edges.</summary>
        public static bool[] Reach(IEnumerable<int> from, List<int>[] edges, bool[] blocked = null)
        {
            var seen = new bool[edges.Length];
            var queue = new Queue<int>(from);
            foreach (var s in queue) seen[s] = true;
            while (queue.Count > 0)
            {
                var s = queue.Dequeue();
                if (blocked != null && blocked[s]) continue;
                foreach (var t in edges[s].Where(t => !seen[t]))
                {
                    seen[t] = true;
                    queue.Enqueue(t);
                }
            }
            return seen;
        }

        private static double[] Power(Matrix<double> q, SolverSettings settings)
        {
            int n = q.RowCount;
            double lambda = 1.05 * Math.Max(q.Diagonal().AbsoluteMaximum(), 1e-300);
            var pi = Vector<double>.Build.Dense(n);
            pi[0] = 1;
            for (long it = 0; it < settings.MaxIterations; it++)
            {
                settings.Token.ThrowIfCancellationRequested();
                var step = q.TransposeThisAndMultiply(pi) / lambda;
                pi = pi + step;
                if (step.AbsoluteMaximum() <= settings.Tolerance) return pi.ToArray();
            }
            settings.Log(String.Format("Power iteration stopped after {0} iterations without reaching the tolerance.", settings.MaxIterations));
            return pi.ToArray();
        }

        /// <summary>
        /// Gauss-Seidel or damped Jacobi sweeps for A x = b (A with a nonzero diagonal); with normalize the
        /// iterate is scaled to sum 1 after each sweep (the homogeneous steady-state system).
        /// </summary>
        private static double[] Relaxation(Matrix<double> a, double[] b, double[] x, bool gaussSeidel, bool normalize, SolverSettings settings)
        {
            int n = x.Length;
            var rows = Enumerable.Range(0, n).Select(i => a.Row(i).EnumerateIndexed(Zeros.AllowSkip).ToArray()).ToArray();
            for (long it = 0; it < settings.MaxIterations; it++)
            {
                settings.Token.ThrowIfCancellationRequested();
                var old = (double[])x.Clone();
                var source = gaussSeidel ? x : old;
                for (int i = 0; i < n; i++)
                {
                    double diagonal = 0, sum = b[i];
                    foreach (var e in rows[i])
                    {
                        if (e.Item1 == i) diagonal = e.Item2;
                        else sum -= e.Item2 * source[e.Item1];
                    }
                    x[i] = gaussSeidel ? sum / diagonal : 0.5 * old[i] + 0.5 * sum / diagonal;
                }
                if (normalize)
                {
                    var total = x.Sum();
                    for (int i = 0; i < n; i++) x[i] /= total;
                }
                double change = 0, size = 0;
                for (int i = 0; i < n; i++)
                {
                    change = Math.Max(change, Math.Abs(x[i] - old[i]));
                    size = Math.Max(size, Math.Abs(x[i]));
                }
                if (change <= settings.Tolerance * Math.Max(size, 1e-300)) return x;
            }
            settings.Log(String.Format("{0} stopped after {1} iterations without reaching the tolerance.", gaussSeidel ? "Gauss-Seidel" : "Jacobi", settings.MaxIterations));
            return x;
        }

        /// <summary>Solves A x = b with the given algorithm (BiCGSTAB, LU, Gauss-Seidel).</summary>
        private static double[] Linear(Matrix<double> a, Vector<double> b, AlgorithmType algorithm, SolverSettings settings)
        {
            switch (algorithm)
            {
                case AlgorithmType.LU_DECOMPOSITION:
                    return Matrix<double>.Build.DenseOfMatrix(a).LU().Solve(b).ToArray();
                case AlgorithmType.GAUSS_SEIDEL:
                    return Relaxation(a, b.ToArray(), new double[b.Count], true, false, settings);
                default:
                    var iterator = new Iterator<double>(
                        new IterationCountStopCriterion<double>((int)Math.Min(settings.MaxIterations, int.MaxValue)),
                        new ResidualStopCriterion<double>(settings.Tolerance),
                        new CancellationStopCriterion<double>(settings.Token));
                    var x = a.SolveIterative(b, new BiCgStab(), iterator, new ILU0Preconditioner());
                    settings.Token.ThrowIfCancellationRequested();
                    if (iterator.Status != IterationStatus.Converged)
                    {
                        settings.Log("BiCGSTAB ended with status " + iterator.Status + ".");
                    }
                    return x.ToArray();
            }
        }

        /// <summary>
        /// Uniformization: the distribution at time t and its integral over [0, t], starting in state 0.
        /// </summary>
        public static void Transient(StateSpace space, double time, SolverSettings settings, out double[] probabilities, out double[] accumulated)
        {
            Implemented(settings.Algorithm, settings.Log);
            int n = space.Count;
            var q = space.Generator();
            var pi = Vector<double>.Build.Dense(n);
            pi[0] = 1;
            double lambda = 1.02 * q.Diagonal().AbsoluteMaximum();
            if (lambda == 0 || time <= 0)
            {
                probabilities = pi.ToArray();
                accumulated = (pi * time).ToArray();
                return;
            }
            double lt = lambda * time, cumulative = 0;
            var result = Vector<double>.Build.Dense(n);
            var integral = Vector<double>.Build.Dense(n);
            for (int k = 0; ; k++)
            {
                settings.Token.ThrowIfCancellationRequested();
                double weight = Math.Exp(-lt + k * Math.Log(lt) - SpecialFunctions.GammaLn(k + 1));
                cumulative += weight;
                result += pi * weight;
                integral += pi * (Math.Max(1 - cumulative, 0) / lambda);
                // Past the mode the weights only shrink; stop when the tail is within the
                // tolerance or the terms no longer change the sum.
                if (k > lt && (1 - cumulative <= settings.Tolerance || weight < 1e-17 * cumulative)) break;
                pi = pi + q.TransposeThisAndMultiply(pi) / lambda;
            }
            probabilities = result.ToArray();
            accumulated = integral.ToArray();
        }

        /// <summary>Mean time from state 0 to the first of the target states; infinity when it may never come.</summary>
        public static double MeanTimeTo(StateSpace space, bool[] target, SolverSettings settings)
        {
            if (target[0]) return 0;
            var predecessors = Enumerable.Range(0, space.Count).Select(s => new List<int>()).ToArray();
            foreach (var f in space.Firings) predecessors[f.To].Add(f.From);
            var leadsToTarget = Reach(Enumerable.Range(0, space.Count).Where(s => target[s]), predecessors);
            var visited = Reach(new[] { 0 }, space.Successors, target);
            var transient = Enumerable.Range(0, space.Count).Where(s => visited[s] && !target[s]).ToList();
            if (transient.Any(s => !leadsToTarget[s]))
            {
                return double.PositiveInfinity;
            }
            var position = new Dictionary<int, int>();
            foreach (var s in transient) position[s] = position.Count;
            // -Q restricted to the transient states
            var entries = space.GeneratorEntries().Where(e => position.ContainsKey(e.Key.Item1) && position.ContainsKey(e.Key.Item2));
            int m = transient.Count;
            var a = Matrix<double>.Build.SparseOfIndexed(m, m, entries.Select(e => Tuple.Create(position[e.Key.Item1], position[e.Key.Item2], -e.Value)));
            var b = Vector<double>.Build.Dense(m, 1.0);
            return Linear(a, b, Implemented(settings.Algorithm, settings.Log), settings)[position[0]];
        }
    }
}
