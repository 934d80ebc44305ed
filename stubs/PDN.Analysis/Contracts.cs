// Stand-in for the contract types of the PDN.Analysis engine: progress reporting (PDN.Analysis.Common.Algorithm),
// the analysis net model (PDN.Analysis.Common.PetriNet), partitions (PDN.Analysis.PetriNet), reward
// configurations (PDN.Analysis.PetriNet.Rewards) and the workflow settings (PDN.Analysis.SimpleWorkflowRunner).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using ZetaModelChecker.TemporalLogics.Arithmetic.ExpressionTree;
using ZetaModelChecker.TemporalLogics.Arithmetic.FunctionExtensions;
using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;
using BaseNet = PetriNetBase.PetriNet;

namespace PDN.Analysis.Common.Algorithm
{
    /// <summary>Ordered: a reporter shows the messages at or above its LogLevel.</summary>
    public enum ReportMessageLevel
    {
        Info,
        Warning,
        Error
    }

    public interface IProgressReporter
    {
        ReportMessageLevel LogLevel { get; set; }
        string Name { get; }
        void Start();
        /// <summary>Progress as a fraction from 0 to 1.</summary>
        void ReportPercentage(double percentage);
        void ReportMessage(ReportMessageLevel level, string formatString, params object[] formatParams);
        void ReportFailure(long elapsedMilliseconds);
        void ReportCancellation(long elapsedMilliseconds);
        void ReportCompletion(long elapsedMilliseconds);
        IProgressReporter GetNew(string name, ReportMessageLevel? logLevel);
    }
}

namespace PDN.Analysis.Common.PetriNet
{
    public enum FiringSemantic
    {
        SingleServer
    }

    public interface IPetriNet
    {
        IList<Place> Places { get; }
        IList<Transition> Transitions { get; }
    }

    public class Place
    {
        public string Id { get; internal set; }
        /// <summary>Hierarchical name, e.g. "Net.P1".</summary>
        public string Name { get; internal set; }
        public int Tokens { get; internal set; }
        /// <summary>Position in the marking vector.</summary>
        public int Index { get; internal set; }
    }

    public class Arc
    {
        public Place Place { get; internal set; }
        public int Weight { get; internal set; }
        public bool Inhibitor { get; internal set; }
    }

    public class Transition
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public double Rate { get; internal set; }
        public Dictionary<string, double> MutableSensitivityParameterRates { get; set; }
        public List<Arc> Inputs { get; } = new List<Arc>();
        public List<Arc> Outputs { get; } = new List<Arc>();
    }

    public class PetriNetImpl : IPetriNet
    {
        public IList<Place> Places { get; } = new List<Place>();
        public IList<Transition> Transitions { get; } = new List<Transition>();

        public Place CreatePlace(string id, string name, int tokens)
        {
            var place = new Place { Id = id, Name = name, Tokens = tokens, Index = Places.Count };
            Places.Add(place);
            return place;
        }

        /// <summary>Every transition fires single-server at its rate (StochasticAnalysisComponent passes SingleServer and 1 server).</summary>
        public Transition CreateTransition(string id, string name, double rate, FiringSemantic semantic, int servers)
        {
            var transition = new Transition { Id = id, Name = name, Rate = rate };
            Transitions.Add(transition);
            return transition;
        }

        public void CreatePtArc(Place place, Transition transition, int weight, bool inhibitor)
        {
            transition.Inputs.Add(new Arc { Place = place, Weight = weight, Inhibitor = inhibitor });
        }

        public void CreateTpArc(Transition transition, Place place, int weight)
        {
            transition.Outputs.Add(new Arc { Place = place, Weight = weight });
        }
    }
}

namespace PDN.Analysis.PetriNet
{
    /// <summary>Place partitions (lists of place ids) for the Kronecker and symbolic state spaces.</summary>
    public static class NetUtils
    {
        /// <summary>One component holding every place.</summary>
        public static List<List<string>> AssembleCoarsePartition(BaseNet net)
        {
            return new List<List<string>> { net.GetNonVisualPlaces().Select(p => p.Id).ToList() };
        }

        /// <summary>Components of k places each, in the net's place order.</summary>
        public static List<List<string>> AssembleKPartition(BaseNet net, int k)
        {
            var places = net.GetNonVisualPlaces();
            return Enumerable.Range(0, (places.Count + k - 1) / k).Select(i => places.Skip(i * k).Take(k).Select(p => p.Id).ToList()).ToList();
        }
    }
}

namespace PDN.Analysis.PetriNet.Rewards
{
    public class CtlBasedReward
    {
        public string CtlExpression { get; set; }
        public string RewardExpression { get; set; }
    }

    public class SimpleElementReward
    {
        public string ElementId { get; set; }
        public double ScaleFactor { get; set; }
    }

    public abstract class RewardConfigurationBase
    {
        protected RewardConfigurationBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>Rate rewards of states: CTL-selected expressions, scaled place tokens, scaled transition throughputs.</summary>
    public class StateBasedRewardConfiguration : RewardConfigurationBase
    {
        public StateBasedRewardConfiguration(string name) : base(name) { }
        public List<CtlBasedReward> CtlBasedRewards { get; set; } = new List<CtlBasedReward>();
        public List<SimpleElementReward> PlaceRateRewards { get; set; } = new List<SimpleElementReward>();
        public List<SimpleElementReward> TransitionImpulseRewards { get; set; } = new List<SimpleElementReward>();
    }

    /// <summary>Impulse reward Function earned by each firing of a selected transition from a CtlSource state into a CtlTarget state.</summary>
    public class EventBasedRewardConfiguration : RewardConfigurationBase
    {
        public EventBasedRewardConfiguration(string name) : base(name) { }
        public string CtlSource { get; set; }
        public string CtlTarget { get; set; }
        public string Function { get; set; }
        public HashSet<string> SelectedTransitionIds { get; set; } = new HashSet<string>();
    }

    /// <summary>An arithmetic expression over inst(R) and acc(R) of other rewards.</summary>
    public class RewardBasedRewardConfiguration : RewardConfigurationBase
    {
        public RewardBasedRewardConfiguration(string name) : base(name) { }
        public string RewardExpression { get; set; }
    }

    /// <summary>
    /// Builds inst(R) and acc(R): a Function with the reward name R as a VariableReference parameter,
    /// evaluated from the instantaneous or accumulated reward values.
    /// </summary>
    public class RewardExpressionArithmeticExtensions : IFunctionBuilder
    {
        private readonly Dictionary<string, double> instantaneous;
        private readonly Dictionary<string, double> accumulated;

        public RewardExpressionArithmeticExtensions(Dictionary<string, double> instantaneous, Dictionary<string, double> accumulated, bool unused)
        {
            this.instantaneous = instantaneous;
            this.accumulated = accumulated;
        }

        public bool Builds(string name)
        {
            return name.ToLower() == "inst" || name.ToLower() == "acc";
        }

        public bool DeclaresParameter(string name)
        {
            return instantaneous.ContainsKey(name) || accumulated.ContainsKey(name);
        }

        public Function Build(string name, IList<Expression> parameters)
        {
            if (parameters.Count != 1 || !(parameters[0] is VariableReference))
            {
                throw new ArgumentException(String.Format("{0}() takes the name of one reward.", name));
            }
            var values = name.ToLower() == "inst" ? instantaneous : accumulated;
            return new Function(name, parameters, (ps, eval) =>
            {
                double value;
                if (!values.TryGetValue(ps[0].Name, out value))
                {
                    throw new ArgumentException(String.Format("No value for {0}({1}).", name, ps[0].Name));
                }
                return value;
            });
        }
    }
}

namespace PDN.Analysis.SimpleWorkflowRunner
{
    using PDN.Analysis.Common.Algorithm;

    public enum WorkflowTermination { STATE_SPACE_EXPLORATION, MATRIX_GENERATION, MATRIX_ANALYSIS, ALL }

    public enum StateSpaceType { EXPLICIT, SYMBOLIC }

    public enum PartitionType { ONE_TRANSITION, K_PLACE }

    public enum GeneratorType { DENSE_GENERATOR, SPARSE_GENERATOR, BLOCK_KRONECKER }

    public enum AnalysisType { STEADY_STATE, TRANSIENT }

    public enum OperationConfigurationType { PARALLEL, SEQUENTIAL }

    /// <summary>The upper-case names are the stochastic analysis solvers, the mixed-case ones the MTFF solvers.</summary>
    public enum AlgorithmType
    {
        BICGSTAB, GAUSS_SEIDEL, JACOBI, POWER, LU_DECOMPOSITION, GSGSA, JGSA, NPVIAROT, NPVIAROT2, UNIFORMIZATION, TRBDF2,
        BiCgStab, BiCgStabGpu, GaussSeidelGpu, DirectLuGpu
    }

    /// <summary>A runnable analysis, as started by StochasticAnalysisComponent's RunnerForm.</summary>
    public interface IWorkflowFactory
    {
        string Name { get; }
        void Run(IProgressReporter reporter, CancellationToken token);
    }

    /// <summary>Named settings of one analysis run; equal when every setting except the partitions is equal.</summary>
    public class AnalysisConfiguration : ICloneable
    {
        public string SettingsName { get; set; }
        public WorkflowTermination WorkflowTermination { get; set; }
        public StateSpaceType StateSpaceType { get; set; }
        public OperationConfigurationType GeneratorOperationConfigurationType { get; set; }
        public OperationConfigurationType AnalysisOperationConfigurationType { get; set; }
        public GeneratorType GeneratorType { get; set; }
        public PartitionType? PartitionType { get; set; }
        public int? KPartitionSize { get; set; }
        public AnalysisType AnalysisType { get; set; }
        public AlgorithmType AlgorithmType { get; set; }
        public AlgorithmType InnerAlgorithmType { get; set; }
        public double? Tolerance { get; set; }
        public double? InnerTolerance { get; set; }
        public double? TransientTime { get; set; }
        public long? MaxIterations { get; set; }
        public long? InnerMaxIterations { get; set; }
        public int? ShadowSpaceSize { get; set; }
        public int? MinimizerDegree { get; set; }
        public int? InnerShadowSpaceSize { get; set; }
        public int? InnerMinimizerDegree { get; set; }

        [XmlIgnore]
        public List<List<string>> Partitions { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        private object[] Settings()
        {
            return new object[]
            {
                SettingsName, WorkflowTermination, StateSpaceType, GeneratorOperationConfigurationType, AnalysisOperationConfigurationType,
                GeneratorType, PartitionType, KPartitionSize, AnalysisType, AlgorithmType, InnerAlgorithmType, Tolerance, InnerTolerance,
                TransientTime, MaxIterations, InnerMaxIterations, ShadowSpaceSize, MinimizerDegree, InnerShadowSpaceSize, InnerMinimizerDegree
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as AnalysisConfiguration;
            return other != null && Settings().SequenceEqual(other.Settings());
        }

        public override int GetHashCode()
        {
            return Settings().Aggregate(17, (h, v) => h * 31 + (v == null ? 0 : v.GetHashCode()));
        }
    }
}
