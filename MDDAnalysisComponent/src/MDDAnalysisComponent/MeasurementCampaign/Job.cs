using System;
using System.Linq;

namespace MDDAnalysisComponent.MeasurementCampaign
{
	/// <summary>
	/// Contains information necessary for checking a system for errors.
	/// </summary>
	[Serializable]
	public class Job
	{
		/// <summary>
		/// Gets or sets the specification for this Job.
		/// Serialized.
		/// </summary>
		public string Specification { get; set; }

		/// <summary>
		/// A specification to use in the process
		/// </summary>
		[System.NonSerialized]
		string expression = null;
		/// <summary>
		/// If the specification is in a textual form, return it.
		/// Otherwise, return the specification (in its binary form)
		/// </summary>
		public string Expression
		{
			get
			{
				// In binary form the serialized Specification is returned and any value set
				// through Expression is ignored. In other forms the non-serialized backing field
				// is returned, which is null after deserialization until it is set again.
				return Format == SpecificationForm.BA ? Specification : expression;
			}
			// Only writes the backing field and never touches Specification, so a value set here
			// is lost when the job is serialized.
			set
			{
				expression = value;
			}
		}

		/// <summary>
		/// Format of the expression.
		/// </summary>
		public SpecificationForm Format { get; set; }

		/// <summary>
		/// Goal for the verified system.
		/// </summary>
		public VerificationGoal Goal { get; set; }

		/// <summary>
		/// When true, the expression is optimized.
		/// </summary>
		public bool OptimizeExpression { get; set; }
		/// <summary>
		/// When true, the automaton generated from the expression is optimized.
		/// </summary>
		public bool OptimizeAutomaton { get; set; }

		/// <summary>
		/// When true, statistics about expression, and optionally automaton, will be recorded.
		/// </summary>
		public bool PrintStatistics { get; set; }

		/// <summary>
		/// When true, algorithms will record intermediate results.
		/// </summary>
		public bool SaveStatisticts { get; set; }

		/// <summary>
		/// If using decomposition, this path specifies the service addresses of the methods.
		/// </summary>
		public string DecompositionPath { get; set; }

		/// <summary>
		/// Algorithm to use for synchronous products.
		/// </summary>
		public ProductAlgorithm ProductAlgorithm { get; set; }

		/// <summary>
		/// Locality factor to use in decomposition.
		/// </summary>
		public int LocalityFactor { get; set; }

		/// <summary>
		/// Engage filters when decomposing.
		/// </summary>
		public bool BenchmarkFilters { get; set; }

		/// <summary>
		/// Contains the number of times this job should be repeated.
		/// </summary>
		public int ExecutionTimes { get; set; }
	}
}
