// Stand-in for the PDN.Analysis workflow runner (PDN.Analysis.SimpleWorkflowRunner and .Mtff): the stochastic
// analysis workflow (state space, generator, steady-state or transient solution, rewards, sensitivities) and the
// mean-time-to-first-failure workflow, each logging its results through an IProgressReporter.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using PDN.Analysis.Common.Algorithm;
using PDN.Analysis.Common.PetriNet;
using PDN.Analysis.Engine;
using PDN.Analysis.PetriNet.Rewards;
using ZetaModelChecker.TemporalLogics.Arithmetic;
using ZetaModelChecker.TemporalLogics.Arithmetic.FunctionExtensions;
using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;
using BaseNet = PetriNetBase.PetriNet;

namespace PDN.Analysis.Engine
{
    /// <summary>Runs a workflow body between the reporter's start and its completion, cancellation or failure.</summary>
    public abstract class WorkflowBase
    {
        public abstract string Name { get; }

        protected abstract void Execute(IProgressReporter reporter, CancellationToken token);

        public void Run(IProgressReporter reporter, CancellationToken token)
        {
            var watch = Stopwatch.StartNew();
            reporter.Start();
            try
            {
                Execute(reporter, token);
                reporter.ReportCompletion(watch.ElapsedMilliseconds);
            }
            catch (OperationCanceledException)
            {
                reporter.ReportCancellation(watch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                reporter.ReportMessage(ReportMessageLevel.Error, "{0}", ex.Message);
                reporter.ReportFailure(watch.ElapsedMilliseconds);
            }
        }

        protected static void Info(IProgressReporter reporter, string format, params object[] values)
        {
            reporter.ReportMessage(ReportMessageLevel.Info, "{0}", String.Format(CultureInfo.InvariantCulture, format, values));
        }

        private protected static SolverSettings Settings(IProgressReporter reporter, CancellationToken token, SimpleWorkflowRunner.AlgorithmType algorithm, double? tolerance, long? maxIterations)
        {
            return new SolverSettings
            {
                Algorithm = algorithm,
                Tolerance = tolerance ?? 1e-10,
                MaxIterations = maxIterations ?? 100000,
                Log = s => reporter.ReportMessage(ReportMessageLevel.Warning, "{0}", s),
                Token = token
            };
        }
    }
}

namespace PDN.Analysis.SimpleWorkflowRunner
{
    public class AnalysisWorkflowFactory : WorkflowBase, IWorkflowFactory
    {
        private readonly BaseNet net;
        private readonly AnalysisConfiguration configuration;
        private readonly List<StateBasedRewardConfiguration> stateInstantaneous, stateAccumulated;
        private readonly List<EventBasedRewardConfiguration> eventInstantaneous, eventAccumulated;
        private readonly List<RewardBasedRewardConfiguration> complex;
        private readonly Dictionary<string, HashSet<string>> sensitivities;

        /// <summary>The last two arguments are not used by this engine.</summary>
        public AnalysisWorkflowFactory(BaseNet net, AnalysisConfiguration configuration,
            List<StateBasedRewardConfiguration> stateInstantaneous, List<StateBasedRewardConfiguration> stateAccumulated,
            List<EventBasedRewardConfiguration> eventInstantaneous, List<EventBasedRewardConfiguration> eventAccumulated,
            List<RewardBasedRewardConfiguration> complex, Dictionary<string, HashSet<string>> sensitivities, bool unused, object unusedToo)
        {
            this.net = net;
            this.configuration = configuration;
            this.stateInstantaneous = stateInstantaneous;
            this.stateAccumulated = stateAccumulated;
            this.eventInstantaneous = eventInstantaneous;
            this.eventAccumulated = eventAccumulated;
            this.complex = complex;
            this.sensitivities = sensitivities;
        }

        public override string Name { get { return "Stochastic analysis" + (configuration.SettingsName == null ? "" : " (" + configuration.SettingsName + ")"); } }

        /// <summary>The analysis net with the rates of rate functions evaluated at the given parameter values.</summary>
        private PetriNetImpl Map(Dictionary<string, double> parameters)
        {
            var result = new PetriNetImpl();
            var places = net.GetNonVisualPlaces().ToDictionary(p => p.Id, p => result.CreatePlace(p.Id, p.HierarchicalName, p.InitialTokenCount));
            var transitions = new Dictionary<string, Transition>();
            foreach (var t in net.GetTransitions())
            {
                if (t.Distrib == null || t.Distrib.Type != PetriNetBase.Distribution.DistributionType.Exponential)
                {
                    throw new NotSupportedException("Only exponentially distributed transition firing rates are supported.");
                }
                double rate = String.IsNullOrWhiteSpace(t.Distrib.RateLinearCombination) ? t.Distrib.GetParam(1)
                    : EvaluateConstantExpressionsVisitor.ReduceExpressionToDouble(null, parameters, ArithmeticParser.Parse(t.Distrib.RateLinearCombination));
                transitions[t.Id] = result.CreateTransition(t.Id, t.HierarchicalName, rate, FiringSemantic.SingleServer, 1);
            }
            foreach (var edge in net.GetNonVisualEdges())
            {
                if (edge.RealSource is PetriNetBase.Place)
                    result.CreatePtArc(places[edge.RealSource.Id], transitions[edge.RealTarget.Id], edge.Weight, edge.Inhibitor);
                else
                    result.CreateTpArc(transitions[edge.RealSource.Id], places[edge.RealTarget.Id], edge.Weight);
            }
            return result;
        }

        private Dictionary<string, double> ParameterValues()
        {
            return net.CurrentSensitivityConfiguration != null ? net.CurrentSensitivityConfiguration.GetValues() : net.SensitivityNetParameterCollection.GetDefaultValues();
        }

        protected override void Execute(IProgressReporter reporter, CancellationToken token)
        {
            var parameters = ParameterValues();
            var analysisNet = Map(parameters);
            if (configuration.StateSpaceType == StateSpaceType.SYMBOLIC || configuration.GeneratorType == GeneratorType.BLOCK_KRONECKER)
            {
                reporter.ReportMessage(ReportMessageLevel.Warning, "{0}", "Symbolic state spaces and Kronecker generators are not implemented here; the explicit state space and sparse generator are built.");
            }
            if (configuration.Partitions != null)
            {
                Info(reporter, "Partition: {0} component(s) of {1} place(s)", configuration.Partitions.Count, String.Join(", ", configuration.Partitions.Select(c => c.Count)));
            }
            var space = StateSpace.Explore(analysisNet, token);
            Info(reporter, "State space: {0} states, {1} state transitions", space.Count, space.Firings.Count);
            reporter.ReportPercentage(0.25);
            if (configuration.WorkflowTermination == WorkflowTermination.STATE_SPACE_EXPLORATION) return;

            Info(reporter, "Generator matrix: {0} x {0}, {1} nonzero entries", space.Count, space.GeneratorEntries().Count);
            reporter.ReportPercentage(0.5);
            if (configuration.WorkflowTermination == WorkflowTermination.MATRIX_GENERATION) return;

            double[] probabilities, accumulated;
            Solve(space, reporter, token, out probabilities, out accumulated);
            foreach (var p in analysisNet.Places)
                Info(reporter, "Mean tokens of {0}: {1:G10}", p.Name, space.States.Select((m, s) => probabilities[s] * m[p.Index]).Sum());
            foreach (var t in analysisNet.Transitions)
                Info(reporter, "Throughput of {0}: {1:G10}", t.Name, space.Firings.Where(f => f.Transition == t).Sum(f => probabilities[f.From] * f.Rate));
            reporter.ReportPercentage(0.75);
            if (configuration.WorkflowTermination == WorkflowTermination.MATRIX_ANALYSIS) return;

            var values = Rewards(space, probabilities, accumulated, parameters, reporter);
            foreach (var v in values) Info(reporter, "Reward {0}: {1:G10}", v.Key, v.Value);
            foreach (var entry in sensitivities)
            {
                foreach (var parameter in entry.Value)
                {
                    double h = 1e-5 * Math.Max(Math.Abs(parameters[parameter]), 1);
                    var up = Perturbed(parameters, parameter, h, reporter, token);
                    var down = Perturbed(parameters, parameter, -h, reporter, token);
                    foreach (var key in values.Keys.Where(k => k == entry.Key || k == "inst(" + entry.Key + ")" || k == "acc(" + entry.Key + ")"))
                        Info(reporter, "Sensitivity of {0} to {1}: {2:G10}", key, parameter, (up[key] - down[key]) / (2 * h));
                }
            }
            reporter.ReportPercentage(1);
        }

        private void Solve(StateSpace space, IProgressReporter reporter, CancellationToken token, out double[] probabilities, out double[] accumulated)
        {
            var settings = Settings(reporter, token, configuration.AlgorithmType, configuration.Tolerance, configuration.MaxIterations);
            accumulated = null;
            if (configuration.AnalysisType == AnalysisType.TRANSIENT)
                Solvers.Transient(space, configuration.TransientTime ?? 10, settings, out probabilities, out accumulated);
            else
                probabilities = Solvers.SteadyState(space, settings);
        }

        private Dictionary<string, double> Perturbed(Dictionary<string, double> parameters, string parameter, double h, IProgressReporter reporter, CancellationToken token)
        {
            var moved = new Dictionary<string, double>(parameters);
            moved[parameter] += h;
            var space = StateSpace.Explore(Map(moved), token);
            double[] probabilities, accumulated;
            Solve(space, reporter, token, out probabilities, out accumulated);
            return Rewards(space, probabilities, accumulated, moved, null);
        }

        /// <summary>inst(R)/acc(R) of the state and event rewards, then the complex rewards by name.</summary>
        private Dictionary<string, double> Rewards(StateSpace space, double[] probabilities, double[] accumulated, Dictionary<string, double> parameters, IProgressReporter reporter)
        {
            var inst = new Dictionary<string, double>();
            var acc = new Dictionary<string, double>();
            foreach (var r in stateInstantaneous) inst[r.Name] = StateReward(r, space, probabilities, parameters);
            foreach (var r in eventInstantaneous) inst[r.Name] = EventReward(r, space, probabilities, parameters);
            if (accumulated == null && (stateAccumulated.Count > 0 || eventAccumulated.Count > 0) && reporter != null)
            {
                reporter.ReportMessage(ReportMessageLevel.Warning, "{0}", "Accumulated rewards need a transient analysis; they are left out.");
            }
            if (accumulated != null)
            {
                foreach (var r in stateAccumulated) acc[r.Name] = StateReward(r, space, accumulated, parameters);
                foreach (var r in eventAccumulated) acc[r.Name] = EventReward(r, space, accumulated, parameters);
            }
            var result = inst.ToDictionary(v => "inst(" + v.Key + ")", v => v.Value);
            foreach (var v in acc) result["acc(" + v.Key + ")"] = v.Value;

            var builders = ArithmeticParser.DefaultFunctionBuilders.Concat(new IFunctionBuilder[] { new RewardExpressionArithmeticExtensions(inst, acc, false) }).ToArray();
            var variables = new Dictionary<string, double>(parameters);
            foreach (var p in space.Net.Places) variables[p.Name] = space.States.Select((m, s) => probabilities[s] * m[p.Index]).Sum();
            foreach (var r in complex)
            {
                var expression = ArithmeticParser.Parse(r.RewardExpression, builders, new IVariableBuilder[0], true);
                result[r.Name] = EvaluateConstantExpressionsVisitor.ReduceExpressionToDouble(null, variables, expression);
            }
            return result;
        }

        /// <summary>An expression over the marking (place names) and the parameters; empty means 1.</summary>
        private static double Evaluate(string expression, int[] marking, StateSpace space, Dictionary<string, double> parameters)
        {
            if (String.IsNullOrWhiteSpace(expression)) return 1;
            var tokens = space.Net.Places.ToDictionary(p => p.Name, p => marking[p.Index]);
            return EvaluateConstantExpressionsVisitor.ReduceExpressionToDouble(tokens, parameters, ArithmeticParser.Parse(expression));
        }

        private static double StateReward(StateBasedRewardConfiguration reward, StateSpace space, double[] weights, Dictionary<string, double> parameters)
        {
            double value = 0;
            foreach (var ctl in reward.CtlBasedRewards)
            {
                var holds = CtlChecker.Check(ctl.CtlExpression, space);
                for (int s = 0; s < space.Count; s++)
                    if (holds[s] && weights[s] != 0) value += weights[s] * Evaluate(ctl.RewardExpression, space.States[s], space, parameters);
            }
            foreach (var r in reward.PlaceRateRewards)
            {
                var place = space.Net.Places.Single(p => p.Id == r.ElementId);
                value += r.ScaleFactor * space.States.Select((m, s) => weights[s] * m[place.Index]).Sum();
            }
            foreach (var r in reward.TransitionImpulseRewards)
            {
                value += r.ScaleFactor * space.Firings.Where(f => f.Transition.Id == r.ElementId).Sum(f => weights[f.From] * f.Rate);
            }
            return value;
        }

        private static double EventReward(EventBasedRewardConfiguration reward, StateSpace space, double[] weights, Dictionary<string, double> parameters)
        {
            var source = CtlChecker.Check(reward.CtlSource, space);
            var target = CtlChecker.Check(reward.CtlTarget, space);
            return space.Firings.Where(f => reward.SelectedTransitionIds.Contains(f.Transition.Id) && source[f.From] && target[f.To])
                .Sum(f => weights[f.From] * f.Rate * Evaluate(reward.Function, space.States[f.From], space, parameters));
        }
    }
}

namespace PDN.Analysis.SimpleWorkflowRunner.Mtff
{
    /// <summary>Mean time from the initial marking to the first state satisfying a fault CTL (absorbing states when none is given).</summary>
    public class MtffWorkflowFactory : WorkflowBase, IWorkflowFactory
    {
        private readonly IPetriNet net;
        private readonly IList<string> faults;
        private readonly AlgorithmType algorithm;

        public MtffWorkflowFactory(IPetriNet net, BaseNet editorNet, IList<string> faults, AlgorithmType algorithm)
        {
            this.net = net;
            this.faults = faults;
            this.algorithm = algorithm;
        }

        public override string Name { get { return "Mean time to first failure"; } }

        protected override void Execute(IProgressReporter reporter, CancellationToken token)
        {
            var space = StateSpace.Explore(net, token);
            Info(reporter, "State space: {0} states, {1} state transitions", space.Count, space.Firings.Count);
            reporter.ReportPercentage(0.3);
            bool[] failed;
            if (faults == null || faults.Count == 0)
            {
                Info(reporter, "No fault modes given: the absorbing states are the failures.");
                failed = space.Absorbing();
            }
            else
            {
                failed = faults.Select(f => CtlChecker.Check(f, space)).Aggregate((a, b) => a.Select((x, i) => x || b[i]).ToArray());
            }
            Info(reporter, "Failure states: {0} of {1}", failed.Count(f => f), space.Count);
            var mtff = Solvers.MeanTimeTo(space, failed, Settings(reporter, token, algorithm, null, null));
            Info(reporter, "Mean time to first failure: {0:G10}", mtff);
            reporter.ReportPercentage(1);
        }
    }
}
