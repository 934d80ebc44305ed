using System;
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Tracer;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    /// <summary>
    /// Encapsulates the result when executing the 
    /// algorithms and their supporting operations.
    /// </summary>
    public interface IProductSaturation
    {
        /// <summary>
        /// Gets or sets the k-iterate count.
        /// </summary>
        int K { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether
        /// to execute the LTL MC algorithm in filter
        /// Benchmark Mode.
        /// </summary>
        bool FilterBenchmarkMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the run is 
        /// for state space generation or not.
        /// </summary>
        bool SSG { get; set; }

        /// <summary>
        /// Gets the value indicating whether the verification
        /// has passed or not.
        /// </summary>
        bool VerificationPassed { get; }

        /// <summary>
        /// Gets the pred constraint root.
        /// </summary>
        MDDNode PredicateConstraintRoot { get; }

        /// <summary>
        /// Gets or sets the level decomposition mode.
        /// </summary>
        LevelDecompositionMode LevelDecompositionMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the number of states of the product.
        /// </summary>
        long StateCount { get; }

        /// <summary>
        /// Gets the state space.
        /// </summary>
        MDD StateSpace { get; }

        /// <summary>
        /// Gets the states where the buchi atomicConstraint 
        /// container were held (at least once to achieve 
        /// accepting states).
        /// </summary>
        MDDNode AcceptingStates { get; }

        /// <summary>
        /// Gets the number of accepting states.
        /// </summary>
        long AcceptingStateCount { get; }

        /// <summary>
        /// Gets the Groups.
        /// </summary>
        MDD2KGroups Groups { get; }

        /// <summary>
        /// Gets the leveling.
        /// </summary>
        List<List<PlaceNode>> Leveling { get; set; }

        /// <summary>
        /// Gets the accepting states that are in circle.
        /// </summary>
        MDDNode ResultAcceptingStatesInCircle { get; }

        /// <summary>
        /// Gets or sets the profiler.
        /// </summary>
        Profiler Profiler { get; set; }

        /// <summary>
        /// Gets or sets the tracer.
        /// </summary>
        Tracer.Tracer Tracer { get; set; }

        /// <summary>
        /// Runs the LTL Model checking algorithm with the 
        /// default Initial states.
        /// </summary>
        /// <returns>
        /// A <c>TimeSpan</c> indicating the amount of time 
        /// needed to execute the algorithm.
        /// </returns>
        TimeSpan Run();

        /// <summary>
        /// The LTL MC algorithm working on the default Initial
        /// states.
        /// </summary>
        void LtlModelChecking();

        /// <summary>
        /// The LTL MC algorithm working on the given initial
        /// states.
        /// </summary>
        /// <param name="initialState">The initial states.</param>
        void LtlModelChecking(MDD initialState);
    }
}
