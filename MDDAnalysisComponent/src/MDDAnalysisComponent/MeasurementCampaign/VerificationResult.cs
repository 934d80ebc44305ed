using System;
using System.Collections.Generic;

namespace MDDAnalysisComponent.MeasurementCampaign
{
	/// <summary>
	/// Contains the result of a job performed in a bench
	/// </summary>
	public class VerificationResult
	{

		/// <summary>
		/// The resulting type
		/// </summary>
		public enum ResultEnum
		{
			/// <summary>
			/// A result begins in Waiting and moves to Running while its job executes.
			/// </summary>
			Waiting,
			Running,
			Skipped,
			/// <summary>
			/// Timeout, Skipped and the outcome values that follow are final states. Valid/Invalid
			/// and Satisfiable/Unsatisfiable are separate pairs, presumably chosen by the job's
			/// goal.
			/// </summary>
			Timeout,
			Valid,
			Invalid,
			Satisfiable,
			Unsatisfiable,
			/// <summary>
			/// Finished is for a run that ended without any of the outcomes listed above.
			/// </summary>
			Finished,
			/// <summary>
			/// No result has been given.
			/// </summary>
			Unspecified
		}

		/// <summary>
		/// Gets or sets the runtime.
		/// </summary>
		/// <value>
		/// The runtime.
		/// </value>
		public TimeSpan Runtime { get; set; }

		/// <summary>
		/// Gets or sets the leveling.
		/// </summary>
		/// <value>
		/// The leveling.
		/// </value>
		public List<List<PetriNetBase.PlaceNode>> Leveling { get; set; }

		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>
		/// The result.
		/// </value>
		public ResultEnum Result { get; set; }
	}
}
