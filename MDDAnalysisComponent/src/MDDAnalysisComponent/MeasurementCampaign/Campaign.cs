using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.MeasurementCampaign
{
	/// <summary>
	/// Contains the results from an automatic verification
	/// </summary>
	[Serializable]
	public class Campaign
	{
		/// <summary>
		/// Path for saving the result.
		/// </summary>
		public string Destination { get; set; }
		/// <summary>
		/// First creates a directory named after the model (if such does not exist). Results are then saved here.
		/// </summary>
		public bool CreateSubfolder { get; set; }
		/// <summary>
		/// Name of the model that has been checked.
		/// </summary>
		public string ModelName { get; set; }

		/// <summary>
		/// E-mail to send result to, after benchmark is done.
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// Time, in seconds, a job can run before timeout will occur.
		/// </summary>
		public int Timeout { get; set; }
		/// <summary>
		/// If true: when timeout run, job is stopped immediately. Causes Timeout result to be shown.
		/// If false: When timeout runs, job is allowed to finish. Result shown, with no address to result file.
		/// </summary>
		public bool TimeoutStopsJob { get; set; }

		/// <summary>
		/// Path to save final result summary at.
		/// </summary>
		public string SummaryPath { get; set; }

		/// <summary>
		/// If true, backend will not attempt to read model
		/// it has already solved.
		/// </summary>
		public bool Overwrite { get; set; }

		/// <summary>
		/// Path for text-file where models to skip are saved
		/// </summary>
		public string SkipListPath { get; set; }

		/// <summary>
		/// Update GUI through Invoke on timeout to get correct timeout.
		/// Otherwise, it depends on when the GUI refreshes.
		/// </summary>
		public bool UpdateWithTimeout { get; set; }

		/// <summary>
		/// System performs a shallow state space exploration, where
		/// only up to ten thousand states are generated. If an upper
		/// bound for a place is identified if the bound is used instead
		/// of generating the complete reachability graph.
		/// </summary>
		public bool PerformPreliminaryStateSpaceExploration { get; set; }

		/// <summary>
		/// Saves the bounds of each place found during preliminary state
		/// space exploration. The bounds are saved automatically for
		/// each campaign (further alleviating the need of generating graphs).
		/// </summary>
		public bool SavePlaceBounds { get; set; }

		/// <summary>
		/// Jobs to perform
		/// </summary>
		public List<Job> Jobs
		{
			// Returns the live list, not a copy, so callers that add or remove jobs change this
			// campaign directly.
			get { return jobs; }
			// Accepts null; after that, CalculateTotalRuns throws NullReferenceException when it
			// enumerates the list.
			set { jobs = value; }
		}
		/// <summary>
		/// Starts as an empty list so a new campaign can take jobs and report zero total runs
		/// without setup.
		/// </summary>
		private List<Job> jobs = new List<Job>();

		/// <summary>
		/// Sums ExecutionTimes over every job, so a job set to repeat three times counts as three
		/// runs. Nothing clamps the value, so zero or negative counts lower the total, and a very
		/// large sum wraps around in unchecked int arithmetic.
		/// </summary>
		public int CalculateTotalRuns()
		{
			int total = 0;
			foreach (Job job in jobs)
				total += job.ExecutionTimes;
			return total;
		}
	}
}
