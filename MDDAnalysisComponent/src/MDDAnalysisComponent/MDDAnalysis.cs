/*
 * Dispatches analysis commands chosen in the host GUI to routines that work on the current Petri
 * net. These cover decision-diagram state-space generation, bounded and incremental model
 * checking, timed reachability, automaton experiments, and LTL model checking by saturating the
 * product of the net with an automaton built from a formula. RemoteGUIRun stores the current
 * window in a static field and then calls one routine. The LTL routines share one pipeline: parse
 * and compile the formula, pick a leveling, normalize it, build and reduce the automaton, then run
 * product saturation. Measurement campaigns chain two background workers that fill run-indexed
 * arrays, which the report builders read back in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LtlChecker;
using LtlChecker.Automata;
using LtlChecker.Expressions;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.MeasurementCampaign;
using MDDAnalysisComponent.Properties;
using MDDAnalysisComponent.Tracer;
using MDDAnalysisComponent.Tracer.Entries;
using MDDAnalysisComponent.Tracer.Entries.Saturation;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.LTLModelChecking;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;
using PetriNetBase;
using PetriTool;

namespace MDDAnalysisComponent
{
	/// <summary>
	/// Holds no instance state. Each routine builds its own data objects, and the static window
	/// field is the only value shared between calls.
	/// </summary>
	public class MDDAnalysis
	{
		#region Debug flags
		/// <summary>
		/// Being const, these switches let code guarded by them compile out while they are false.
		/// </summary>
		public const bool VERBOSE_INFO = false;
		public const bool DEBUG_OUTPUT = false;
		#endregion

		// ------------- Consts & Enums -------------


		[Flags]
		private enum Algorithm
		{
			Old = 0,
			/// <summary>
			/// Inter and New are separate bits, so ModelTask.With can OR them together; for
			/// example, '#with inter new' yields 0b11.
			/// </summary>
			Inter = 0b01,
			New = 0b10
		}

		/// <summary>
		/// Commands the host can request. RemoteGUIRun maps each value listed here to exactly one
		/// routine.
		/// </summary>
		public enum GUIFunctions
		{
			MDDSSAnalysis,
			MDDSSAnalysisWithMDD2K,
			MDDSSAnalysisWithMDD2KLazy,
			BoundedSSAnalysis,
			BoundedSSAnalysisWithMDD2K,
			BoundedIncrementalModelChecking,
			TimedReachability,
			EarliestReachability,
			TEST,
			LTLSaturation,
			CompactingBoundedWithShortestPathGen,
			ShowSaturationStatistics,
			AutomatedMeasurement,
			CompactingBounded,
			R3CopTestGenerator,
			TraceLTL,
			AutomatonTester,
			AutomatonTesterVsOriginal,
			ImprovedAutomatonGenerator,
			EvolutionOfAutomatons,
			BoostedCompare,
			BatchTest,
			ProfileLTL,
			CompareAbstraction,
			LtlMeasurementCampaign,
			AutomatedLtlMeasurementCampaign,
			ExportLeveling,
			LtlExperiments
		}

		/// <summary>
		/// Describes one model file from a batch task file, with the expressions to check on it and
		/// the algorithm flags gathered from its #with lines.
		/// </summary>
		private class ModelTask
		{
			/// <summary>
			/// Starts at zero and is only accumulated through With.
			/// </summary>
			private Algorithm algorithms;
			private readonly List<Expression> expressions = new List<Expression>();

			public ModelTask(string modelPath)
			{
				ModelPath = modelPath;
			}

			public string ModelPath { get; set; }

			public List<Expression> Expressions
			{
				get { return expressions; }
			}

			public void With(Algorithm alg)
			{
				// OR-ing keeps earlier flags, so repeated #with lines add algorithms rather than
				// replace them.
				algorithms |= alg;
			}

			public bool IsToBeDoneWith(Algorithm alg)
			{
				// HasFlag is true when every bit of alg is present in the accumulated flags.
				return algorithms.HasFlag(alg);
			}
		}

		/// <summary>
		/// Static copy of the current form child, overwritten on each RemoteGUIRun call. The batch
		/// and campaign routines use it as their owner window, and the campaign disables it while
		/// jobs run.
		/// </summary>
		internal static FormChild OwnerWindow_disgusting_hack;

		/// <summary>
		/// Entry point from the host. It reads the current net and window from the descriptor,
		/// prepares the hourglass helper for that window, then dispatches to the one routine for
		/// the requested command.
		/// </summary>
		public void RemoteGUIRun(PDNAppDescriptor appDescriptor, GUIFunctions function)
		{
			// ----------------- Begin GUI interactions ---------------------
			var petriNet = appDescriptor.CurrentPetriNet;
			var ownerWindow = appDescriptor.CurrentFormChild();
			// Assigned before the switch so routines that read the static field see this call's
			// window rather than an earlier one.
			OwnerWindow_disgusting_hack = appDescriptor.CurrentFormChild();

			// Initialized before dispatch, with the same window, so any routine below can use the
			// hourglass.
			Common.Hourglass.Initialize(appDescriptor.CurrentFormChild());

			switch (function)
			{
				case GUIFunctions.MDDSSAnalysis:
					RunMDDSSAnalysis(petriNet, ownerWindow);
					break;
				case GUIFunctions.BoundedSSAnalysis:
					RunBoundedSSAnalysis(petriNet, ownerWindow);
					break;
				case GUIFunctions.BoundedSSAnalysisWithMDD2K:
					RunBoundedSSAnalysisWithMDD2K(petriNet, ownerWindow);
					break;
				case GUIFunctions.MDDSSAnalysisWithMDD2K:
					RunMDD2KSSAnalysis(petriNet, ownerWindow);
					break;
				case GUIFunctions.MDDSSAnalysisWithMDD2KLazy:
					RunMDD2KLazySSAnalysis(petriNet, ownerWindow);
					break;
				case GUIFunctions.BoundedIncrementalModelChecking:
					RunBoundedIncrementalModelChecking(petriNet, ownerWindow);
					break;
				case GUIFunctions.TimedReachability:
					RunTimedReachability(petriNet, ownerWindow);
					break;
				case GUIFunctions.EarliestReachability:
					RunEariestReachability(petriNet, ownerWindow);
					break;
				case GUIFunctions.TEST:
					MultistatePathGeneration.Run(petriNet, ownerWindow);
					break;
				case GUIFunctions.LTLSaturation:
					RunLtlSaturation(petriNet, ownerWindow);
					break;
				case GUIFunctions.CompactingBounded:
					RunCompactingBoundedIncrementalModelChecking(petriNet, ownerWindow);
					break;
				case GUIFunctions.CompactingBoundedWithShortestPathGen:
					RunCompactingBoundedIncrementalModelCheckingAndShortestPathGen(petriNet, ownerWindow);
					break;
				case GUIFunctions.ShowSaturationStatistics:
					ShowSaturationStatistics(ownerWindow);
					break;
				case GUIFunctions.AutomatedMeasurement:
					// Automated measurement receives the whole descriptor instead of just the net
					// and window.
					new AutomatedMeasurement().Measure(appDescriptor);
					break;
				case GUIFunctions.R3CopTestGenerator:
					MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration.R3CopTestGenerator.Generate(petriNet, ownerWindow);
					break;
				case GUIFunctions.AutomatonTester:
					RunAutomatonTester(ownerWindow);
					break;
				case GUIFunctions.AutomatonTesterVsOriginal:
					RunAutomatonTesterVsOriginal(ownerWindow);
					break;
				case GUIFunctions.ImprovedAutomatonGenerator:
					RunImprovedAutomatonGenerator(ownerWindow);
					break;
				case GUIFunctions.EvolutionOfAutomatons:
					RunEvolutionOfAutomatons(ownerWindow);
					break;
				case GUIFunctions.BoostedCompare:
					CompareBoostedSaturation(petriNet, ownerWindow);
					break;
				case GUIFunctions.TraceLTL:
					TraceLtlSaturation(petriNet, ownerWindow);
					break;
				case GUIFunctions.ProfileLTL:
					ProfileLtlSaturation(petriNet, ownerWindow);
					break;
				case GUIFunctions.BatchTest:
					// Batch testing passes the static form child because it must open other model
					// files into it.
					RunBatchTest(appDescriptor, OwnerWindow_disgusting_hack);
					break;
				case GUIFunctions.CompareAbstraction:
					CompareAbstractionSaturation(petriNet, ownerWindow);
					break;
				case GUIFunctions.LtlMeasurementCampaign:
					RunLtlSaturationMeasurementCampaign(petriNet, ownerWindow);
					break;
				case GUIFunctions.AutomatedLtlMeasurementCampaign:
					RunAutomatedLtlSaturationMeasurementCampaign(petriNet, ownerWindow, appDescriptor);
					break;
				case GUIFunctions.ExportLeveling:
					ExportLeveling(petriNet, ownerWindow);
					break;
				case GUIFunctions.LtlExperiments:
					LtlExperiments();
					break;
				default:
					// Reached only by values outside the declared enum, such as an integer cast to
					// GUIFunctions, because every declared command has a case.
					throw new NotImplementedException();
			}
		}

		private void ShowSaturationStatistics(IWin32Window ownerWindow)
		{
			FormSaturationStatistics.ShowNewForm(ownerWindow);
		}

		/// <summary>
		/// Shows the bounded model checking dialog with the truncate method, initial bound and
		/// next-state storage options disabled. It then runs compacting bounded saturation on the
		/// descriptor the dialog built; cancelling runs nothing.
		/// </summary>
		private void RunCompactingBoundedIncrementalModelChecking(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var form = new FormIncrementalBoundedModelChecking(petriNet);
			form.DisableTruncateMethod();
			form.DisableInitialBound();
			form.DisableNextStateStorage();

			if (form.ShowDialog(ownerWindow) == DialogResult.OK)
			{
				var boundedSat = new CompactingBoundedSaturation(form.Descriptor);
				boundedSat.Run();
			}
		}

		/// <summary>
		/// Same dialog and saturation as the previous routine. In addition, when the last checked
		/// CTL formula is an EF formula that held, it searches for a shortest path to states
		/// satisfying the formula's inner state expression. The total stopwatch covers both phases.
		/// </summary>
		private void RunCompactingBoundedIncrementalModelCheckingAndShortestPathGen(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var form = new FormIncrementalBoundedModelChecking(petriNet);
			form.DisableTruncateMethod();
			form.DisableInitialBound();
			form.DisableNextStateStorage();
			if (form.ShowDialog(ownerWindow) == DialogResult.OK)
			{
				var swTotal = new Stopwatch();
				swTotal.Start();
				var boundedSat = new CompactingBoundedSaturation(form.Descriptor);
				// Run(false) returns a nullable flag. Only a value of true lets path generation
				// start; null and false skip it.
				var result = boundedSat.Run(false);
				var lastCTLExpression = boundedSat.LastCTLExpression;

				if (lastCTLExpression is CTLExpression.Temporal 
					&& ((CTLExpression.Temporal)lastCTLExpression).Type == CTLExpression.TemporalType.EF 
					&& result.HasValue && result.Value)
				{
					// The target set is the MDD of the state expression under EF. Its text is
					// passed to the path search as well.
					var targetStateMDD = ((CTLExpression.Temporal)lastCTLExpression).StateExpr.CalculateMDD();
					var targetStateExprString = ((CTLExpression.Temporal)lastCTLExpression).StateExpr.ToString();

					Console.WriteLine("Finished, total time (with ssg): {0} ms", swTotal.ElapsedMilliseconds);
					// Path generation is supported only for uncoloured 2K groups; any other group
					// kind shows a message box instead.
					if (boundedSat.EDDSatData.Groups is MDD2KUnColouredGroups)
					{
						var shortestPathGenData = new ShortestPath2KUncolouredGenerationData(boundedSat.EDDSatData.Groups as MDD2KUnColouredGroups);
						// The delta function closes over boundedSat, so each step fetches the
						// state-space edge recorded for the given distance before computing
						// successors from it.
						shortestPathGenData.DeltaFunction = (stateArray, lastStateDistance) =>
																{
																	var stateSpaceEdge = boundedSat.GetStateSpaceEdge(lastStateDistance);

																	return ShortestPathGenerationData.Delta(stateArray, stateSpaceEdge);
																};
						shortestPathGenData.StateSpaceEDD = boundedSat.EDDSatData.StateSpaceEDD;
						// The root edge is set to the last state-space edge before the search, so
						// the search runs on the final bounded state space.
						shortestPathGenData.StateSpaceEDD.RootEdge = boundedSat.GetLastStateSpaceEdge();
						shortestPathGenData.FindShortestEFPath(targetStateMDD, targetStateExprString.ToString());

					}
					else
					{
						MessageBox.Show("Not implemented yet for coloured nets.");
					}

					Console.WriteLine("Finished, total time (with ssg and spg): {0} ms", swTotal.ElapsedMilliseconds);
				}
			}
		}

		/// <summary>
		/// Plain incremental bounded model checking, with every option of the dialog left enabled.
		/// </summary>
		private void RunBoundedIncrementalModelChecking(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var form = new FormIncrementalBoundedModelChecking(petriNet);
			if (form.ShowDialog(ownerWindow) == DialogResult.OK)
			{
				var boundedSat = new IncrementalBoundedSaturation(form.Descriptor);

				boundedSat.Run();
			}
		}

		/// <summary>
		/// Runs bounded saturation with KM data, shows its result, then offers CTL checking.
		/// Nothing runs if LoadSettingsFromGUI returns false.
		/// </summary>
		private void RunBoundedSSAnalysis(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var bsData = new EDDBoundedKMSaturationData(petriNet);
			bsData.EnableUIInteractions(ownerWindow);
			if (bsData.LoadSettingsFromGUI(ownerWindow))
			{
				bsData.RunAndDisplayResult();
				bsData.RunCTLModelCheckingOnGUI();
			}
		}

		/// <summary>
		/// Same flow as RunBoundedSSAnalysis, using 2K-bounded data.
		/// </summary>
		private void RunBoundedSSAnalysisWithMDD2K(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var bsData = new EDDBounded2KSaturationData(petriNet);
			bsData.EnableUIInteractions(ownerWindow);
			if (bsData.LoadSettingsFromGUI(ownerWindow))
			{
				bsData.RunAndDisplayResult();
				bsData.RunCTLModelCheckingOnGUI();
			}
		}

		/// <summary>
		/// Saturation runs on a dedicated large-stack thread while this method waits for it. Model
		/// checking is offered only if a state-space root was produced.
		/// </summary>
		private void RunMDDSSAnalysis(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var ssData = new MDDSaturationWithKMData(petriNet);
			ssData.EnableUIInteractions(ownerWindow);
			if (ssData.LoadSettingsFromGUI())
			{
				RunWithLargerStack(ssData.Run, "MDDAnalysis thread");
				ssData.ShowSSGResults();
				if (ssData.StateSpace != null && ssData.StateSpace.Root != null)
				{
					ssData.RunModelCheckingOnGUI();
				}
			}
		}

		private void LtlExperiments()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Exports a leveling chosen by the user as a JSON array of arrays of place names, with one
		/// inner array per level in dialog order.
		/// </summary>
		private void ExportLeveling(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var form = new FormCustomLevels();
			var places = petriNet.GetPlaces();
			// Places that have a parent reference are removed, so the dialog only lists places
			// without one.
			places.RemoveAll(x => x.HasParentReference());
			form.Places = places.Cast<PlaceNode>().ToList();

			if (form.ShowDialog() == DialogResult.OK)
			{
				var result = form.Result;
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.DefaultExt = ".json";
				sfd.AddExtension = true;
				sfd.FileName = petriNet.Name;

				if (sfd.ShowDialog(ownerWindow) == DialogResult.OK)
				{
					using (var outStream = new StreamWriter(sfd.OpenFile()))
					{
						var sb = new StringBuilder();
						sb.AppendLine("[");
						// [["toL7", "toU7"],["toL8", "toU8"],["toL9", "toB9"],["toL4"],["toU4"]]
						List<string> levels = new List<string>();
						foreach (var level in result)
						{
							// Each level becomes a bracketed, comma-separated list of quoted
							// names; for example, places p1 and p2 give ["p1","p2"].
							levels.Add("[" + string.Join(",", level.Select(p => "\"" + p.Name + "\"")) + "]");
						}
						// Levels are joined by a comma and a newline, so each level sits on its
						// own line between the outer brackets.
						var line = string.Join("," + Environment.NewLine, levels);
						sb.AppendLine(line);
						sb.AppendLine("]");
						outStream.Write(sb.ToString());
					}
					MessageBox.Show("Successfully exported JSON leveling.");
				}
			}
		}

		/// <summary>
		/// Reads a batch task file line by line. A '#model path' line starts a new task if the file
		/// exists, '#with' lines add algorithm flags to the current task, and blank lines are
		/// ignored. Every other line is parsed as an LTL expression for the current task. For
		/// example, '#model a.pn', '#with inter new', 'G p' yields one task with flags Inter|New
		/// and one expression.
		/// </summary>
		private List<ModelTask> ParseTasks(string path)
		{
			var tasks = new List<ModelTask>();

			var stream = new StreamReader(path);
			ModelTask currentTask = null;
			string line = null;
			while (!stream.EndOfStream)
			{
				line = stream.ReadLine().Trim();
				if (string.IsNullOrWhiteSpace(line))
				{
					continue;
				}
				if (line.StartsWith("#model"))
				{
					// A new #model line closes the previous task. A task exists only if its model
					// file existed.
					if (currentTask != null)
					{
						tasks.Add(currentTask);
						currentTask = null;
					}
					// Removes the six characters of '#model' and the surrounding whitespace,
					// leaving the path.
					line = line.Substring(6).Trim();
					if (File.Exists(line.Trim()))
					{
						currentTask = new ModelTask(line);
					}
					else
					{
						// A missing model leaves currentTask null, so the following #with and
						// expression lines are reported as skipped until the next #model line.
						Console.WriteLine("Model not found: {0}", line);
					}
				}
				else if (line.StartsWith("#with"))
				{
					// Removes '#with' and searches the rest for substrings, so 'old,new' and 'new
					// old' both set two flags.
					line = line.Substring(5).Trim();
					if (currentTask == null)
					{
						Console.WriteLine("Skipping algorithm specification: {0}", line);
						continue;
					}
					if (line.Contains("old"))
					{
						currentTask.With(Algorithm.Old);
					}
					if (line.Contains("inter"))
					{
						currentTask.With(Algorithm.Inter);
					}
					if (line.Contains("new"))
					{
						currentTask.With(Algorithm.New);
					}
				}
				else if (currentTask == null)
				{
					Console.WriteLine("Skipping expression: {0}", line);
				}
				else
				{
					// A line that fails to parse is reported and dropped; the rest of the task is
					// unaffected.
					try
					{
						var exp = new Expression(line);
						currentTask.Expressions.Add(exp);
					}
					catch (Exception e)
					{
						Console.WriteLine("Invalid expression: {0}\n\t{1}", line, e.Message);
					}
				}
			}

			// The final task has no following #model line to close it, so it is added here.
			if (currentTask != null)
			{
				tasks.Add(currentTask);
			}

			return tasks;
		}

		/// <summary>
		/// Lets the user pick a task file, then opens each task's model in the given form child.
		/// For each of the task's expressions, it calls the batch routine for every algorithm flag
		/// set on the task.
		/// </summary>
		private void RunBatchTest(PDNAppDescriptor appDescriptor, FormChild formChild)
		{
			var ofd = new OpenFileDialog();
			if (ofd.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			var tasks = ParseTasks(ofd.FileName);
			var batchData = new BatchData();
			foreach (var task in tasks)
			{
				// Opening replaces the form child's current net, so the calls below read
				// CurrentRootPetriNet only after this call.
				formChild.OpenPetriNet(task.ModelPath);

				foreach (var exp in task.Expressions)
				{
					if (task.IsToBeDoneWith(Algorithm.Old))
						BatchOld(formChild.CurrentRootPetriNet, exp, batchData);
					if (task.IsToBeDoneWith(Algorithm.Inter))
						BatchInter(formChild.CurrentRootPetriNet, exp, batchData);
					if (task.IsToBeDoneWith(Algorithm.New))
						BatchNew(formChild.CurrentRootPetriNet, exp, batchData);
				}
			}
		}

		private void BatchNew(PetriNet petriNet, Expression exp, BatchData batchData)
		{
		}

		private void BatchInter(PetriNet petriNet, Expression exp, BatchData batchData)
		{
		}

		private void BatchOld(PetriNet petriNet, Expression exp, BatchData batchData)
		{
		}

		/// <summary>
		/// Builds automata from one formula with constructor variants 0, 1 and 2 and reduces each
		/// to an ordinary automaton. Each is written before and after optimization into its own
		/// subfolder of a timestamped directory.
		/// </summary>
		private void RunEvolutionOfAutomatons(IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					// In validity mode the typed formula is wrapped as !(...), so 'G p' becomes
					// '!(G p)'; in satisfiability mode it is used as typed. A parse error shows a
					// message and reopens the dialog, and cancelling leaves the method.
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			// The folder name appends the current time to the second after AutomatonTest_, so runs
			// started in different seconds get separate folders.
			var directory = Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "AutomatonTest_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			var directory0G = Directory.CreateDirectory(Path.Combine(directory.FullName, "VardiGerthPeled"));
			var directory1G = Directory.CreateDirectory(Path.Combine(directory.FullName, "PnueliSimple"));
			var directory2G = Directory.CreateDirectory(Path.Combine(directory.FullName, "PnueliImproved"));
			Console.WriteLine("----------------------------------------------------");
			var nnf = e.ToNegatedNormalForm();
			Console.WriteLine("Normalized expression: " + nnf);

			Console.WriteLine("Creating automaton 0G...");
			Automaton a0G = null;
			try
			{
				// If variant 0 throws, variant 1 is used for the first folder too, and its files
				// then match the second folder's construction.
				a0G = new Automaton(nnf, 0);
			}
			catch (Exception)
			{
				a0G = new Automaton(nnf, 1);
			}

			Console.WriteLine("Creating automaton 1G...");
			Automaton a1G = new Automaton(nnf, 1);

			Console.WriteLine("Creating automaton 2G...");
			var a2G = new Automaton(nnf, 2);

			// Reduction happens before the first serialization, so the 'before' files show the
			// ordinary automata rather than the generalized ones.
			a0G = a0G.ToOrdinaryAutomaton();
			a1G = a1G.ToOrdinaryAutomaton();
			a2G = a2G.ToOrdinaryAutomaton();

			Console.WriteLine("Serializing automaton 0G...");
			AutomatonSerializer.WriteAutomaton(a0G, Path.Combine(directory0G.FullName, "automaton_before"), false);
			Console.WriteLine("Serializing automaton 1G...");
			AutomatonSerializer.WriteAutomaton(a1G, Path.Combine(directory1G.FullName, "automaton_before"), false);
			Console.WriteLine("Serializing automaton 2G...");
			AutomatonSerializer.WriteAutomaton(a2G, Path.Combine(directory2G.FullName, "automaton_before"), false);

			a0G.Optimize();
			a1G.Optimize();
			a2G.Optimize();

			Console.WriteLine("Serializing automaton 0G_OPT...");
			AutomatonSerializer.WriteAutomaton(a0G, Path.Combine(directory0G.FullName, "automaton_after"), false);
			Console.WriteLine("Serializing automaton 1G_OPT...");
			AutomatonSerializer.WriteAutomaton(a1G, Path.Combine(directory1G.FullName, "automaton_after"), false);
			Console.WriteLine("Serializing automaton 2G_OPT...");
			AutomatonSerializer.WriteAutomaton(a2G, Path.Combine(directory2G.FullName, "automaton_after"), false);

			Console.WriteLine();
			Console.WriteLine("---------------------DONE---------------------------");
		}

		/// <summary>
		/// Builds the variant-2 automaton for the normalized formula and prints its state and
		/// transition counts. The before and after files are written only when automaton
		/// optimization is selected, in which case the printed counts are the optimized ones.
		/// </summary>
		private void RunImprovedAutomatonGenerator(IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			Console.WriteLine("----------------------------------------------------");
			var sat = new Expression("!(" + form.Expression + ")");
			var unsat = e.ToNegatedNormalForm();
			Console.WriteLine("Specification: " + unsat);

			var unsatAutomaton = new Automaton(unsat, 2);

			unsatAutomaton = unsatAutomaton.ToOrdinaryAutomaton();

			// The timestamped folder is created in either case but receives files only when
			// optimization is selected.
			var directory = Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "AutomatonTest_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			if (form.OptimizeAutomaton)
			{
				AutomatonSerializer.WriteAutomaton(unsatAutomaton, Path.Combine(directory.FullName, "automaton_before"), false);
				unsatAutomaton.Optimize();
				AutomatonSerializer.WriteAutomaton(unsatAutomaton, Path.Combine(directory.FullName, "automaton_after"), false);
			}

			Console.WriteLine("States: " + unsatAutomaton.States.Count + " Transitions: " + unsatAutomaton.Transitions.Count);
			Console.WriteLine();
			Console.WriteLine("----------------------------------------------------");
		}

		/// <summary>
		/// Compares two constructions: variant 2 on the formula (negated in validity mode) and
		/// variant 0 on the negation of the typed formula. It then builds their synchronous product
		/// and writes it as a generalized, an ordinary and an optimized automaton.
		/// </summary>
		private void RunAutomatonTesterVsOriginal(IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			Console.WriteLine("----------------------------------------------------");
			// This is the negation of the typed text whatever the satisfiability setting is.
			var sat = new Expression("!(" + form.Expression + ")");
			var unsat = e.ToNegatedNormalForm();
			Console.WriteLine("Specification: " + unsat);

			var negatedExpression = sat.ToNegatedNormalForm();

			Console.WriteLine("Negated expression: " + negatedExpression);

			var unsatAutomaton = new Automaton(unsat, 2);

			unsatAutomaton = unsatAutomaton.ToOrdinaryAutomaton();

			Console.WriteLine("New algorithm (normal expression): ");
			Console.WriteLine("States: " + unsatAutomaton.States.Count + " Transitions: " + unsatAutomaton.Transitions.Count);
			Console.WriteLine();
			var satAutomaton = new Automaton(negatedExpression, 0);

			satAutomaton = satAutomaton.ToOrdinaryAutomaton();

			Console.WriteLine("Old algorithm (negated expression): ");
			Console.WriteLine("States: " + satAutomaton.States.Count + " Transitions: " + satAutomaton.Transitions.Count);
			Console.WriteLine();

			var directory = Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "AutomatonTest_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			if (form.OptimizeAutomaton)
			{
				AutomatonSerializer.WriteAutomaton(unsatAutomaton, Path.Combine(directory.FullName, "automaton_before"), false);
				unsatAutomaton.Optimize();
				AutomatonSerializer.WriteAutomaton(unsatAutomaton, Path.Combine(directory.FullName, "automaton_after"), false);
				AutomatonSerializer.WriteAutomaton(satAutomaton, Path.Combine(directory.FullName, "negated_automaton_before"), false);
				satAutomaton.Optimize();

				AutomatonSerializer.WriteAutomaton(satAutomaton, Path.Combine(directory.FullName, "negated_automaton_after"), false);
			}

			// The product is built from the automata as they stand, so it uses the optimized
			// versions when optimization was selected.
			var product = unsatAutomaton.SynchronousProduct(satAutomaton);
			Console.WriteLine("Generalized product - States: " + product.States.Count + " Transitions: " + product.Transitions.Count);
			AutomatonSerializer.WriteAutomaton(product, Path.Combine(directory.FullName, "generalized_product"), false);
			product = product.ToOrdinaryAutomaton();
			// The accepting-state count printed here is the size of the first acceptance set of
			// the reduced product.
			Console.WriteLine("Ordinary product - States: " + product.States.Count + " Transitions: " + product.Transitions.Count + " Accepting states: " + product.AcceptanceSets[0].Count);
			AutomatonSerializer.WriteAutomaton(product, Path.Combine(directory.FullName, "ordinary_product"), false);
			product.Optimize();
			Console.WriteLine("Optimized product - States: " + product.States.Count + " Transitions: " + product.Transitions.Count + " Accepting states: " + product.AcceptanceSets[0].Count);
			AutomatonSerializer.WriteAutomaton(product, Path.Combine(directory.FullName, "optimized_product"), false);
			Console.WriteLine("----------------------------------------------------");
		}

		/// <summary>
		/// Same comparison as RunAutomatonTesterVsOriginal, but both automata use the default
		/// constructor and no counts are printed for the two inputs.
		/// </summary>
		private void RunAutomatonTester(IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			var sat = new Expression("!(" + form.Expression + ")");
			var unsat = e.ToNegatedNormalForm();

			var unsatAutomaton = new Automaton(unsat);
			var satAutomaton = new Automaton(sat.ToNegatedNormalForm());

			unsatAutomaton = unsatAutomaton.ToOrdinaryAutomaton();
			satAutomaton = satAutomaton.ToOrdinaryAutomaton();

			var directory = Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "AutomatonTest_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			if (form.OptimizeAutomaton)
			{
				AutomatonSerializer.WriteAutomaton(unsatAutomaton, Path.Combine(directory.FullName, "automaton_before"), false);
				unsatAutomaton.Optimize();
				AutomatonSerializer.WriteAutomaton(unsatAutomaton, Path.Combine(directory.FullName, "automaton_after"), false);
				AutomatonSerializer.WriteAutomaton(satAutomaton, Path.Combine(directory.FullName, "negated_automaton_before"), false);
				satAutomaton.Optimize();

				AutomatonSerializer.WriteAutomaton(satAutomaton, Path.Combine(directory.FullName, "negated_automaton_after"), false);
			}

			var product = unsatAutomaton.SynchronousProduct(satAutomaton);
			Console.WriteLine("Generalized product - States: " + product.States.Count + " Transitions: " + product.Transitions.Count);
			AutomatonSerializer.WriteAutomaton(product, Path.Combine(directory.FullName, "generalized_product"), false);
			product = product.ToOrdinaryAutomaton();
			Console.WriteLine("Ordinary product - States: " + product.States.Count + " Transitions: " + product.Transitions.Count + " Accepting states: " + product.AcceptanceSets[0].Count);
			AutomatonSerializer.WriteAutomaton(product, Path.Combine(directory.FullName, "ordinary_product"), false);
			product.Optimize();
			Console.WriteLine("Optimized product - States: " + product.States.Count + " Transitions: " + product.Transitions.Count + " Accepting states: " + product.AcceptanceSets[0].Count);
			AutomatonSerializer.WriteAutomaton(product, Path.Combine(directory.FullName, "optimized_product"), false);
		}



		/// <summary>
		/// Interactive LTL check of the current net using boosted product saturation with K = 1. It
		/// reports validity or satisfiability, and writes the automaton and, on failure, a
		/// counterexample MDD into a timestamped Results_ folder.
		/// </summary>
		private void RunLtlSaturation(PetriNet petriNet, IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					// Atomic propositions are compiled against coloured places for nets with a
					// coloured node, and against ordinary places otherwise. True and False are
					// skipped because they name no place. Any compile failure is caught below and
					// the dialog reopens.
					if (petriNet.GetNetType().HasColouredNode)
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.CompileColoured(petriNet.GetColouredPlaces());
						}
					}
					else
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.Compile(petriNet.GetPlaces());
						}
					}
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			// Cancelling the leveling dialog aborts the routine before any automaton is built.
			FormChooseLeveling formChooseLeveling = new FormChooseLeveling();
			if (formChooseLeveling.ShowDialog(ownerWindow) != DialogResult.OK)
			{
				return;
			}
			var nnf = e.ToNegatedNormalForm();
			Console.WriteLine("Converted to negation normal form.");
			Console.WriteLine("Negation normal form: " + nnf.ToString());

			var optimized = nnf;
			if (form.OptimizeFormula)
			{
				// ReduceOperators returns a new expression. Since optimized starts equal to nnf,
				// skipping this step simply keeps the normal form.
				optimized = nnf.ReduceOperators();
				Console.WriteLine("Optimized form: " + optimized.ToString());
			}

			var automaton = new Automaton(optimized);
			Console.WriteLine("Automaton constructed.");

			// The constructed automaton can have several acceptance sets, which the profiling
			// routine sums. The reduced automaton is reported through its first set.
			automaton = automaton.ToOrdinaryAutomaton();
			Console.WriteLine("Automaton reduced.");

			var path = Environment.CurrentDirectory;
			var directory = Directory.CreateDirectory(Path.Combine(path, "Results_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			if (form.OptimizeAutomaton)
			{
				Console.WriteLine("Accepting states before optimization: " + automaton.AcceptanceSets.First().Count);
				var oldAutomatonStateCount = automaton.States.Count;
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton_before"), false);
				automaton.Optimize();
				Console.WriteLine("Accepting states after optimization: " + automaton.AcceptanceSets.First().Count);
				Console.WriteLine("Total states before/after optimization: {0}/{1}", oldAutomatonStateCount, automaton.States.Count);
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton_after"), false);
			}
			// Automata with more than 1000 states are not drawn: 1000 states is still written,
			// 1001 is not.
			if (automaton.States.Count > 1000)
			{
				Console.WriteLine("Automaton is too large to draw.");
			}
			else
			{
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton"), false);
			}

			// K is fixed to 1 here, while CompareAbstractionSaturation varies it from 1 to 9.
			var productSat = new BoostedProductSaturation(petriNet, automaton);
			productSat.K = 1;
			productSat.LevelDecompositionMode = formChooseLeveling.Result;
			var runtime = productSat.Run();
			// In satisfiability mode the typed formula itself is checked and a pass is shown as
			// NOT SATISFIABLE. In validity mode its negation is checked and a pass is shown as
			// VALID.
			MessageBox.Show("Model checking finished in " + runtime + " (total runtime). "
				+ (form.Satisfiability
					? "The expression is " + (productSat.VerificationPassed ? "NOT SATISFIABLE" : "SATISFIABLE") + " by the model."
					: "The expression is " + (productSat.VerificationPassed ? "VALID" : "NOT VALID") + " on the model.") +
				"Details are saved in the folder of the executable.", "Finished!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			if (!productSat.VerificationPassed)
			{
				// ResultAcceptingStatesInCircle is written as the counterexample only when
				// verification fails.
				MDDHelper.MDDWriter(Path.Combine(directory.FullName, "counterexample"), productSat.ResultAcceptingStatesInCircle, true);
			}
		}

		/// <summary>
		/// Same pipeline as RunLtlSaturation, with a Profiler that times normalization, automaton
		/// construction and reduction and records formula texts and automaton sizes. The statistics
		/// text is printed and saved as Statistics.txt in the Results_ folder.
		/// </summary>
		private void ProfileLtlSaturation(PetriNet petriNet, IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					if (petriNet.GetNetType().HasColouredNode)
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.CompileColoured(petriNet.GetColouredPlaces());
						}
					}
					else
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.Compile(petriNet.GetPlaces());
						}
					}
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			FormChooseLeveling formChooseLeveling = new FormChooseLeveling();
			if (formChooseLeveling.ShowDialog(ownerWindow) != DialogResult.OK)
			{
				return;
			}

			// Started before normalization, so the phases below are measured from this point.
			var profiler = new Profiler();
			profiler.ModelName = petriNet.Name;
			profiler.Start();
			profiler.LtlExpression = e.ToString();
			profiler.PhaseStarted(Phases.NormalizeLTL);
			var nnf = e.ToNegatedNormalForm();
			profiler.PhaseEnded(Phases.NormalizeLTL);
			Console.WriteLine("Converted to negation normal form.");

			profiler.LtlNegationNormalForm = nnf.ToString();
			Console.WriteLine("Negation normal form: " + profiler.LtlNegationNormalForm);

			var optimized = nnf;
			if (form.OptimizeFormula)
			{
				optimized = nnf.ReduceOperators();
				profiler.LtlOptimizedForm = optimized.ToString();
				Console.WriteLine("Optimized form: " + profiler.LtlOptimizedForm);
			}
			else
			{
				// A dash marks that no operator reduction was done, so the field is never empty in
				// the statistics.
				profiler.LtlOptimizedForm = "-";
			}

			profiler.PhaseStarted(Phases.CreateAutomaton);
			var automaton = new Automaton(optimized);
			profiler.PhaseEnded(Phases.CreateAutomaton);

			Console.WriteLine("Automaton constructed.");

			profiler.GeneralizedAutomatonStateCount = automaton.States.Count;
			// Generalized accepting states are summed over all acceptance sets, while the reduced
			// automaton below is measured by its first set only.
			profiler.GeneralizedAutomatonAcceptingStateCount = automaton.AcceptanceSets.Sum(a => a.Count);
			profiler.GeneralizedAutomatonTransitionCount = automaton.Transitions.Count;

			profiler.PhaseStarted(Phases.ReduceAutomaton);

			automaton = automaton.ToOrdinaryAutomaton();
			profiler.PhaseEnded(Phases.ReduceAutomaton);

			Console.WriteLine("Automaton reduced.");

			profiler.AutomatonStateCount = automaton.States.Count;
			profiler.AutomatonAcceptingStateCount = automaton.AcceptanceSets.First().Count;
			profiler.AutomatonTransitionCount = automaton.Transitions.Count;


			var path = Environment.CurrentDirectory;
			var directory = Directory.CreateDirectory(Path.Combine(path, "Results_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			if (form.OptimizeAutomaton)
			{
				Console.WriteLine("Accepting states before optimization: " + automaton.AcceptanceSets.First().Count);
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton_before"), false);
				automaton.Optimize();
				Console.WriteLine("Accepting states after optimization: " + automaton.AcceptanceSets.First().Count);
				Console.WriteLine("Total states before/after optimization: {0}/{1}", profiler.AutomatonStateCount, automaton.States.Count);
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton_after"), false);
				profiler.OptimizedAutomatonStateCount = automaton.States.Count;
				profiler.OptimizedAutomatonAcceptingStateCount = automaton.AcceptanceSets.First().Count;
				profiler.OptimizedAutomatonTransitionCount = automaton.Transitions.Count;
			}
			if (automaton.States.Count > 1000)
			{
				Console.WriteLine("Automaton is too large to draw.");
			}
			else
			{
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton"), false);
			}

			var productSat = new BoostedProductSaturation(petriNet, automaton);
			// Assigning the profiler lets saturation report into it; ExploredStates is read from
			// it after the run.
			productSat.profiler = profiler;
			productSat.LevelDecompositionMode = formChooseLeveling.Result;
			productSat.Run();
			MessageBox.Show("Model checking finished in " + profiler.TotalRuntime + " (without initialization). "
				+ (form.Satisfiability
					? "The expression is " + (productSat.VerificationPassed ? "NOT SATISFIABLE" : "SATISFIABLE") + " by the model."
					: "The expression is " + (productSat.VerificationPassed ? "VALID" : "NOT VALID") + " on the model.") +
				"Details are saved in the folder of the executable.", "Finished!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			profiler.VerificationSuccessful = productSat.VerificationPassed;
			// The state-space MDD is drawn only when at most 10000 states were explored.
			if (profiler.ExploredStates > 10000)
			{
				Console.WriteLine("State space MDD is too large to draw.");
			}
			else
			{
				MDDHelper.MDDWriter(Path.Combine(directory.FullName, "statespace"), productSat.StateSpace.Root, true);
			}
			if (!productSat.VerificationPassed)
			{
				MDDHelper.MDDWriter(Path.Combine(directory.FullName, "counterexample"), productSat.ResultAcceptingStatesInCircle, true);
			}
			var result = profiler.ToString();
			Console.WriteLine();
			Console.WriteLine(result);
			var sw = new StreamWriter(Path.Combine(directory.FullName, "Statistics.txt"));
			sw.Write(result);
			sw.Close();
		}

		/// <summary>
		/// Same pipeline as ProfileLtlSaturation, except that Optimize is called with true and a
		/// Tracer records the run. The trace tree opens in a TracerWindow after saturation.
		/// </summary>
		private void TraceLtlSaturation(PetriNet petriNet, IWin32Window ownerWindow)
		{
			FormLTLExpressionEditor form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;

			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					if (petriNet.GetNetType().HasColouredNode)
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.CompileColoured(petriNet.GetColouredPlaces());
						}
					}
					else
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.Compile(petriNet.GetPlaces());
						}
					}
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			FormChooseLeveling formChooseLeveling = new FormChooseLeveling();
			if (formChooseLeveling.ShowDialog(ownerWindow) != DialogResult.OK)
			{
				return;
			}

			var profiler = new Profiler();
			profiler.ModelName = petriNet.Name;
			profiler.Start();
			profiler.LtlExpression = e.ToString();
			profiler.PhaseStarted(Phases.NormalizeLTL);
			var nnf = e.ToNegatedNormalForm();
			profiler.PhaseEnded(Phases.NormalizeLTL);
			Console.WriteLine("Converted to negation normal form.");

			profiler.LtlNegationNormalForm = nnf.ToString();
			Console.WriteLine("Negation normal form: " + profiler.LtlNegationNormalForm);

			var optimized = nnf;
			if (form.OptimizeFormula)
			{
				optimized = nnf.ReduceOperators();
				profiler.LtlOptimizedForm = optimized.ToString();
				Console.WriteLine("Optimized form: " + profiler.LtlOptimizedForm);
			}
			else
			{
				profiler.LtlOptimizedForm = "-";
			}

			profiler.PhaseStarted(Phases.CreateAutomaton);
			var automaton = new Automaton(optimized);
			profiler.PhaseEnded(Phases.CreateAutomaton);

			Console.WriteLine("Automaton constructed.");

			profiler.GeneralizedAutomatonStateCount = automaton.States.Count;
			profiler.GeneralizedAutomatonAcceptingStateCount = automaton.AcceptanceSets.Sum(a => a.Count);
			profiler.GeneralizedAutomatonTransitionCount = automaton.Transitions.Count;


			profiler.PhaseStarted(Phases.ReduceAutomaton);

			automaton = automaton.ToOrdinaryAutomaton();
			profiler.PhaseEnded(Phases.ReduceAutomaton);

			Console.WriteLine("Automaton reduced.");

			profiler.AutomatonStateCount = automaton.States.Count;
			profiler.AutomatonAcceptingStateCount = automaton.AcceptanceSets.First().Count;
			profiler.AutomatonTransitionCount = automaton.Transitions.Count;

			var path = Environment.CurrentDirectory;
			var directory = Directory.CreateDirectory(Path.Combine(path, "Results_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			if (form.OptimizeAutomaton)
			{
				Console.WriteLine("Accepting states before optimization: " + automaton.AcceptanceSets.First().Count);
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton_before"), false);
				automaton.Optimize(true);
				Console.WriteLine("Accepting states after optimization: " + automaton.AcceptanceSets.First().Count);
				Console.WriteLine("Total states before/after optimization: {0}/{1}", profiler.AutomatonStateCount, automaton.States.Count);
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton_after"), false);
				profiler.OptimizedAutomatonStateCount = automaton.States.Count;
				profiler.OptimizedAutomatonAcceptingStateCount = automaton.AcceptanceSets.First().Count;
				profiler.OptimizedAutomatonTransitionCount = automaton.Transitions.Count;
			}
			if (automaton.States.Count > 1000)
			{
				Console.WriteLine("Automaton is too large to draw.");
			}
			else
			{
				AutomatonSerializer.WriteAutomaton(automaton, Path.Combine(directory.FullName, "automaton"), false);
			}

			var productSat = new BoostedProductSaturation(petriNet, automaton);
			productSat.profiler = profiler;
			productSat.LevelDecompositionMode = formChooseLeveling.Result;
			Tracer.Tracer tracer = new Tracer.Tracer("LTL model checking");
			productSat.tracer = tracer;

			// The specification text and the automaton are added to the tracer before Run starts.
			tracer.AddData(new Data { Name = "Specification", Text = form.Expression });
			tracer.AddData(new AutomatonData("Automaton", optimized.ToString(), automaton));

			productSat.Run();
			new TracerWindow() { Root = tracer.Root }.Show();

			MessageBox.Show("Model checking finished in " + profiler.TotalRuntime + ". "
				+ (form.Satisfiability
					? "The expression is " + (productSat.VerificationPassed ? "NOT SATISFIABLE" : "SATISFIABLE") + " by the model."
					: "The expression is " + (productSat.VerificationPassed ? "VALID" : "NOT VALID") + " on the model.") +
				"Details are saved in the folder of the executable.", "Finished!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			profiler.VerificationSuccessful = productSat.VerificationPassed;
			var result = profiler.ToString();
			Console.WriteLine();
			Console.WriteLine(result);
			var sw = new StreamWriter(Path.Combine(directory.FullName, "Statistics.txt"));
			sw.Write(result);
			sw.Close();
		}

		/// <summary>
		/// Checks one formula with both traditional 2K constrained product saturation and boosted
		/// saturation, then times five fresh runs of each. It reports whether the two agree.
		/// </summary>
		private void CompareBoostedSaturation(PetriNet petriNet, IWin32Window ownerWindow)
		{
			double t1 = 0, t2 = 0;

			var form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;
			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					if (petriNet.GetNetType().HasColouredNode)
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.CompileColoured(petriNet.GetColouredPlaces());
						}
					}
					else
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.Compile(petriNet.GetPlaces());
						}
					}
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			FormChooseLeveling formChooseLeveling = new FormChooseLeveling();
			if (formChooseLeveling.ShowDialog(ownerWindow) != DialogResult.OK)
			{
				return;
			}
			var nnf = e.ToNegatedNormalForm();
			var optimized = nnf;
			if (form.OptimizeFormula)
			{
				optimized = nnf.ReduceOperators();
			}
			var automaton = new Automaton(optimized);
			automaton = automaton.ToOrdinaryAutomaton();
			if (form.OptimizeAutomaton)
			{
				automaton.Optimize();
			}
			var productSat_NEW = new MDDProduct2KConsSaturationWithCircleDetectionData(petriNet, automaton);
			productSat_NEW.LevelDecompositionMode = formChooseLeveling.Result;
			productSat_NEW.Run();
			// The boosted run reuses the traditional run's leveling through FromCode, so both work
			// on the same level order; the timed runs below reuse it as well.
			var leveling = productSat_NEW.Leveling;
			var productSat = new BoostedProductSaturation(petriNet, automaton);
			productSat.LevelDecompositionMode = LevelDecompositionMode.FromCode;
			productSat.Leveling = leveling;
			productSat.Run();
			if (productSat_NEW.StateSpace == null || productSat_NEW.StateSpace.Root == null)
			{
				MessageBox.Show("Tranditional saturation failed.");
				return;
			}
			if (productSat.StateSpace == null || productSat.StateSpace.Root == null)
			{
				MessageBox.Show("Boosted saturation failed.");
				return;
			}
			// The roots and counterexamples are captured in locals before the loops replace
			// productSat_NEW and productSat, so the image task draws the results of these first
			// runs.
			var tradNode = productSat_NEW.StateSpace.Root;
			var boostedNode = productSat.StateSpace.Root;
			var tradCE = productSat_NEW.ResultAcceptingStatesInCircle;
			var boostedCE = productSat.ResultAcceptingStatesInCircle;
			// Images are written on a separate task while timing continues on this thread.
			new Task(() =>
			{
				Console.WriteLine("Saving state space images to " + Environment.CurrentDirectory);
				MDDHelper.MDDWriter(Path.Combine(Environment.CurrentDirectory, "TraditionalSS.jpg"), tradNode, false);
				MDDHelper.MDDWriter(Path.Combine(Environment.CurrentDirectory, "BoostedSS.jpg"), boostedNode, false);
				MDDHelper.MDDWriter(Path.Combine(Environment.CurrentDirectory, "TraditionalSSCounterExample.jpg"), tradCE, false);
				MDDHelper.MDDWriter(Path.Combine(Environment.CurrentDirectory, "BoostedSSCounterExample.jpg"), boostedCE, false);
			}).Start();
			for (int i = 0; i < 5; i++)
			{
				productSat_NEW = new MDDProduct2KConsSaturationWithCircleDetectionData(petriNet, automaton);
				// Garbage from the previous instance is collected before each timed run starts.
				System.GC.Collect();
				productSat_NEW.LevelDecompositionMode = LevelDecompositionMode.FromCode;
				productSat_NEW.Leveling = leveling;
				// The traditional Run's return value is added as is, while the boosted Run returns
				// a TimeSpan read through TotalSeconds. Each sum is divided by 5 to give the
				// average.
				t1 += productSat_NEW.Run();
			}
			t1 /= 5;
			for (int i = 0; i < 5; i++)
			{
				productSat = new BoostedProductSaturation(petriNet, automaton);
				System.GC.Collect();
				productSat.LevelDecompositionMode = LevelDecompositionMode.FromCode;
				productSat.Leveling = leveling;
				t2 += productSat.Run().TotalSeconds;
			}
			t2 /= 5;
			// Agreement means equal pass flags and equal counterexample sizes, with a null
			// counterexample counted as 0 solutions. The last timed instance of each algorithm is
			// compared.
			if (productSat_NEW.VerificationPassed == productSat.VerificationPassed
				&& (productSat_NEW.ResultAcceptingStatesInCircle == null ? 0 : productSat_NEW.ResultAcceptingStatesInCircle.SolutionCount)
				== (productSat.ResultAcceptingStatesInCircle == null ? 0 : productSat.ResultAcceptingStatesInCircle.SolutionCount))
			{
				MessageBox.Show("Tranditional and boosted saturation gave equivalent results, " +
								"the algorithm " + (productSat_NEW.VerificationPassed ? "did not find" : "have found") + " a counterexample." +
								"\nTraditional saturation time: " + t1 + "s\nState count: " + productSat_NEW.StateSpace.Root.SolutionCount +
								"\nBoosted saturation time: " + t2 + "s\nState count: " + productSat.StateSpace.Root.SolutionCount);
			}
			else
			{
				MessageBox.Show("Tranditional and boosted saturation gave different results." +
								"\nTraditional saturation time: " + t1 + "s\nState count: " + productSat_NEW.StateSpace.Root.SolutionCount +
								"\nBoosted saturation time: " + t2 + "s\nState count: " + productSat.StateSpace.Root.SolutionCount);
			}
		}

		/// <summary>
		/// Measures boosted saturation with K from 1 to 9 on one fixed leveling. One run picks the
		/// leveling and three untimed warm-up runs follow. Then each K runs once with its own
		/// profiler, whose statistics go to Statistics_k followed by K and .txt.
		/// </summary>
		private void CompareAbstractionSaturation(PetriNet petriNet, IWin32Window ownerWindow)
		{
			// Slot k-1 holds the time for K = k, so nine slots cover K = 1 to 9.
			double[] times = new double[9];

			var form = new FormLTLExpressionEditor();
			Expression e = null;
			var valid = false;
			while (!valid)
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					e = new Expression(form.Satisfiability ? form.Expression : "!(" + form.Expression + ")");
					if (petriNet.GetNetType().HasColouredNode)
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.CompileColoured(petriNet.GetColouredPlaces());
						}
					}
					else
					{
						foreach (var ap in e.APs)
						{
							if (ap is True || ap is False)
							{
								continue;
							}
							ap.Compile(petriNet.GetPlaces());
						}
					}
					valid = true;
				}
				catch (Exception ep)
				{
					MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + ep.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			FormChooseLeveling formChooseLeveling = new FormChooseLeveling();
			if (formChooseLeveling.ShowDialog(ownerWindow) != DialogResult.OK)
			{
				return;
			}
			var nnf = e.ToNegatedNormalForm();
			var optimized = nnf;
			if (form.OptimizeFormula)
			{
				optimized = nnf.ReduceOperators();
			}
			var automaton = new Automaton(optimized);
			automaton = automaton.ToOrdinaryAutomaton();
			if (form.OptimizeAutomaton)
			{
				automaton.Optimize();
			}
			var start = Environment.CurrentDirectory;
			var directory = Directory.CreateDirectory(Path.Combine(start, "Results_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
			var productSat_NEW = new BoostedProductSaturation(petriNet, automaton);
			productSat_NEW.LevelDecompositionMode = formChooseLeveling.Result;
			productSat_NEW.K = 1;
			productSat_NEW.Run();
			var leveling = productSat_NEW.Leveling;
			if (productSat_NEW.StateSpace == null || productSat_NEW.StateSpace.Root == null)
			{
				MessageBox.Show("Tranditional saturation failed.");
				return;
			}
			for (int i = 0; i < 3; i++)
			{
				productSat_NEW = new BoostedProductSaturation(petriNet, automaton);
				productSat_NEW.LevelDecompositionMode = LevelDecompositionMode.FromCode;
				productSat_NEW.Leveling = leveling;
				productSat_NEW.K = 1;
				productSat_NEW.Run();
			}
			for (int k = 1; k < 10; k++)
			{
				var profiler = new Profiler();
				profiler.ModelName = petriNet.Name;
				profiler.Start();
				productSat_NEW = new BoostedProductSaturation(petriNet, automaton);
				System.GC.Collect();
				productSat_NEW.LevelDecompositionMode = LevelDecompositionMode.FromCode;
				productSat_NEW.Leveling = leveling;
				productSat_NEW.K = k;
				productSat_NEW.profiler = profiler;
				times[k - 1] += productSat_NEW.Run().TotalSeconds;
				var result = profiler.ToString();
				var sw = new StreamWriter(Path.Combine(directory.FullName, "Statistics_k" + k + ".txt"));
				sw.Write(result);
				sw.Close();
			}
			// The verdict shown comes from the last instance, the K = 9 run.
			MessageBox.Show("Abstraction test done, the algorithm " + (productSat_NEW.VerificationPassed ? "did not find" : "have found") + " a counterexample." +
				"\nResults are: " + PrintTimes(times));
		}

		/// <summary>
		/// Formats one line per slot after a leading newline. For example, times 1.5 and 2 give
		/// 'k=1:', a tab and '1.5s', then 'k=2:', a tab and '2s', each line ending in a newline.
		/// </summary>
		private string PrintTimes(double[] time)
		{
			string result = "\n";
			for (int i = 0; i < time.Length; i++)
			{
				result += "k=" + (i + 1) + ":\t" + time[i] + "s\n";
			}
			return result;
		}

		/// <summary>
		/// Interactive campaign whose Campaign comes from MeasurementCampaignForm. With the default
		/// flags, errors appear in message boxes and the process keeps running afterwards.
		/// </summary>
		private void RunLtlSaturationMeasurementCampaign(PetriNet model, IWin32Window ownerWindow, bool silent = false, bool terminateWhenFinished = false)
		{
			var form = new MeasurementCampaignForm(model);
			if (form.ShowDialog(ownerWindow) != DialogResult.OK)
			{
				return;
			}
			var campaign = form.Campaign;

			// The static window, not the ownerWindow parameter, is passed on as the owner for the
			// campaign's dialogs.
			RunLtlSaturationMeasurementCampaign(model, OwnerWindow_disgusting_hack, campaign, silent, terminateWhenFinished);
		}

		/// <summary>
		/// Headless campaign driven by the p:cpg=PATH startup parameter. It loads the Campaign from
		/// XML, runs it silently and exits the process when it finishes.
		/// </summary>
		private void RunAutomatedLtlSaturationMeasurementCampaign(PetriNet model, IWin32Window ownerWindow, PDNAppDescriptor appDescriptor)
		{
			if (!appDescriptor.Parameters.ContainsKey("cpg"))
			{
				Console.WriteLine("ERROR: Invalid parameter. Add p:cpg=PATH to set a campaign file.");
				return;
			}

			var cpgPath = appDescriptor.Parameters["cpg"];
			Console.WriteLine("==== Automated measurement starting ({0}) ====", DateTime.Now.ToString());
			Campaign campaign = null;
			// DTD processing is ignored and no resolver is set, so the reader does not fetch
			// external entities or documents.
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Campaign));
			try
			{
				using (var fs = System.IO.File.Open(cpgPath, System.IO.FileMode.Open))
				using (var reader = System.Xml.XmlReader.Create(fs, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null }))
				{
					campaign = (Campaign)serializer.Deserialize(reader);
				}
			}
			catch (Exception e)
			{
				// A missing file or malformed XML is reported on the console, and no job runs.
				Console.WriteLine("ERROR: Error occured while loading the campaign: " + e.Message);
				return;
			}

			RunLtlSaturationMeasurementCampaign(model, OwnerWindow_disgusting_hack, campaign, true, true);
		}

		/// <summary>
		/// Runs a campaign in two background phases. Preprocessing turns each distinct
		/// specification into an automaton. On completion, a second worker runs every job
		/// ExecutionTimes times, records per-run results, rewrites the skip list, writes text and
		/// HTML summaries and optionally mails them. The method returns as soon as the first worker
		/// has started.
		/// </summary>
		private void RunLtlSaturationMeasurementCampaign(PetriNet model, IWin32Window ownerWindow, Campaign campaign, bool silent = true, bool terminateWhenFinished = true)
		{
			//--------------
			ResolveCampaign(campaign, model);
			//--------------
			var skipList = new HashSet<string>();
			// The skip list holds one specification string per non-blank line, and jobs whose
			// Specification matches a line are not run. A read failure only warns, leaving the
			// list empty or partly filled.
			try
			{
				if (!string.IsNullOrWhiteSpace(campaign.SkipListPath) && File.Exists(campaign.SkipListPath))
				{
					foreach (var line in File.ReadAllLines(campaign.SkipListPath))
					{
						if (!string.IsNullOrWhiteSpace(line))
						{
							skipList.Add(line);
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("WARNING: Could not read skip list. " + e.Message);
			}
			//--------------
			var autbg = new BackgroundWorker();
			autbg.WorkerReportsProgress = true;
			// Progress is counted in jobs, from 0 up to the job count, while specifications are
			// preprocessed.
			var progress = new GenericProgress(0, campaign.Jobs.Count, "Preprocessing specifications...");
			// Set by either worker handler after an error in interactive mode, which cancels the
			// run phase.
			bool stop = false;
			progress.Show();
			// Cache keyed by expression text, both optimize flags and the product algorithm. Jobs
			// sharing all four reuse one automaton, while the same formula with and without
			// automaton optimization gets two entries.
			var specifications = new Dictionary<Tuple<string, bool, bool, ProductAlgorithm>, SpecificationHolder>();
			// Runs on a worker thread. Errors are handed to ProgressChanged as the user state
			// instead of being thrown.
			autbg.DoWork += (o, ea) =>
			{
				for (int i = 0; i < campaign.Jobs.Count; i++)
				{
					var job = campaign.Jobs[i];
					// The job index is reported as progress, matching the bar's range.
					autbg.ReportProgress(i);
					// Skip-listed jobs get no automaton here, and the run phase records them as
					// Skipped.
					if (skipList.Contains(job.Specification))
					{
						// will skip anyway
						continue;
					}
					// convert BA to LTL if necessary
					if (job.Format == SpecificationForm.BA && (job.ProductAlgorithm == ProductAlgorithm.GenericWithTableau || job.ProductAlgorithm == ProductAlgorithm.Tableau))
					{
						// A BA job meant for a tableau algorithm is rewritten in place into an LTL
						// Tableau job using the automaton's source expression. The run phase
						// recomputes its key from these changed fields, so both phases produce the
						// same key. Without a source expression the job stays BA and an error is
						// reported.
						var automaton = Automaton.Parse(job.Specification);
						if (automaton.SourceExpression != null)
						{
							job.Specification = automaton.SourceExpression.ToString();
							job.Expression = job.Specification;
							job.ProductAlgorithm = ProductAlgorithm.Tableau;
							job.Format = SpecificationForm.LTL;
						}
						else
						{
							autbg.ReportProgress(i, new Exception("Automaton source expression is not available."));
							if (!silent)
							{
								stop = true;
								return;
							}
						}
					}
					// Satisfiability goals and BA specifications are used as written, while other
					// LTL goals are negated; for example, a validity job 'G p' is keyed and built
					// as '!(G p)'. The run phase computes the same string.
					var expressionString = job.Goal == VerificationGoal.Satisfiability || job.Format == SpecificationForm.BA ? job.Specification : "!(" + job.Specification + ")";
					var key = new Tuple<string, bool, bool, ProductAlgorithm>(expressionString, job.OptimizeExpression, job.OptimizeAutomaton, job.ProductAlgorithm);
					// Only the first job with a given key builds an automaton; later jobs with
					// that key reuse it.
					if (!specifications.ContainsKey(key))
					{
						if (job.Format == SpecificationForm.LTL)
						{
							Expression expression;
							try
							{
								expression = new Expression(expressionString);
								if (model.GetNetType().HasColouredNode)
								{
									foreach (var ap in expression.APs)
									{
										if (ap is True || ap is False)
										{
											continue;
										}
										ap.CompileColoured(model.GetColouredPlaces());
									}
								}
								else
								{
									foreach (var ap in expression.APs)
									{
										if (ap is True || ap is False)
										{
											continue;
										}
										ap.Compile(model.GetPlaces());
									}
								}
								// The holder keeps the formula text at three stages for the
								// profiler: as parsed, in negation normal form, and after optional
								// reduction.
								var holder = new SpecificationHolder();
								holder.LtlExpression = expression.ToString();
								expression = expression.ToNegatedNormalForm();
								holder.NegatedNormalForm = expression.ToString();
								if (job.OptimizeExpression)
								{
									expression = expression.ReduceOperators();
									holder.OptimizedExpression = expression.ToString();
								}
								// Assigned again unconditionally, so without reduction the
								// optimized text equals the negation normal form.
								holder.OptimizedExpression = expression.ToString();
								Automaton automaton = new Automaton(expression);
								automaton = automaton.ToOrdinaryAutomaton();
								if (job.OptimizeAutomaton)
								{
									// The optimizer receives true for the two tableau-based
									// algorithms and false otherwise.
									automaton.Optimize(job.ProductAlgorithm == ProductAlgorithm.Tableau || job.ProductAlgorithm == ProductAlgorithm.GenericWithTableau);
								}
								holder.Specification = automaton;
								specifications.Add(key, holder);
							}
							catch (Exception e)
							{
								// In silent mode the failing job gets no cache entry and
								// preprocessing continues; otherwise the whole campaign stops.
								autbg.ReportProgress(i, e);
								if (!silent)
								{
									stop = true;
									return;
								}
							}
						}
						else if (job.Format == SpecificationForm.BA)
						{
							try
							{
								// A BA specification is parsed directly, and the propositions in
								// its alphabet are compiled against the model's places just like
								// LTL propositions.
								var automaton = Automaton.Parse(expressionString);
								if (model.GetNetType().HasColouredNode)
								{
									foreach (var ap in automaton.Alphabet)
									{
										if (ap is True || ap is False)
										{
											continue;
										}
										ap.CompileColoured(model.GetColouredPlaces());
									}
								}
								else
								{
									foreach (var ap in automaton.Alphabet)
									{
										if (ap is True || ap is False)
										{
											continue;
										}
										ap.Compile(model.GetPlaces());
									}
								}
								var holder = new SpecificationHolder();
								if (automaton.SourceExpression != null)
								{
									holder.LtlExpression = automaton.SourceExpression.ToString();
									// Recording the source formula on the job lets both reports
									// print it next to the BA text.
									job.Expression = holder.LtlExpression;
								}
								// Accepting states are trimmed before the automaton is cached.
								automaton.TrimAcceptingStates();
								holder.Specification = automaton;
								specifications.Add(key, holder);
							}
							catch (Exception e)
							{
								autbg.ReportProgress(i, e);
								if (!silent)
								{
									stop = true;
									return;
								}
							}
						}
					}
				}
			};
			// Updates the progress bar. An exception passed as the user state becomes a message
			// box in interactive mode or an error line in silent mode.
			autbg.ProgressChanged += (o, ea) =>
			{
				progress.Value = ea.ProgressPercentage;
				var exception = ea.UserState as Exception;
				if (exception != null)
				{
					if (!silent)
					{
						MessageBox.Show(ownerWindow, "Error parsing LTL expression: " + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						stop = true;
						return;
					}
					else
					{
						Console.WriteLine("ERROR: Error parsing LTL expression. " + exception.Message);
					}
				}
			};
			// Runs after preprocessing ends. It hides the progress bar and, unless stopped,
			// prepares the output and starts the measuring worker.
			autbg.RunWorkerCompleted += (o1, ea1) =>
			{

				progress.Hide();
				if (stop)
					return;
				// Destination already has <mfn> replaced. With CreateSubfolder set, a timestamped
				// Results_ folder inside it receives the outputs instead.
				var dir = Directory.CreateDirectory(campaign.Destination);
				if (campaign.CreateSubfolder)
				{
					dir = Directory.CreateDirectory(Path.Combine(campaign.Destination, "Results_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
				}
				// Shared across all jobs. Once a leveling is known, from a decomposition file or
				// from a finished run, later runs pass it through FromCode; until then, runs use
				// FromFile.
				bool levelsSelected = false;
				List<List<PlaceNode>> leveling = null;
				// One slot per run of every job, filled in job-then-run order through the run
				// counter; the report builders walk the same order. For example, jobs with 2 and 1
				// executions use slots 0, 1 and 2.
				TimeSpan[] runtimes = new TimeSpan[campaign.CalculateTotalRuns()];
				Exception[] exceptions = new Exception[campaign.CalculateTotalRuns()];
				VerificationResult.ResultEnum[] results = new VerificationResult.ResultEnum[campaign.CalculateTotalRuns()];
				// The progress window receives these arrays themselves and shows their contents
				// when UpdateReport is called.
				var progressWindow = new SaturationProgress(campaign, runtimes, exceptions, results);
				// The main window stays disabled while the jobs run.
				OwnerWindow_disgusting_hack.Enabled = false;
				progressWindow.Show(ownerWindow);
				var bg = new BackgroundWorker();
				bg.DoWork += (o, ea) =>
				{
					// Advanced once per execution on every path, including skipped and failed
					// runs, so the slots stay aligned with the reports.
					int run = 0;
					for (int i = 0; i < campaign.Jobs.Count; i++)
					{
						Exception state = null;
						bool skip = false;
						var job = campaign.Jobs[i];
						SpecificationHolder holder = null;
						// A skip-listed job is never looked up, so holder stays null and each of
						// its runs is recorded as Skipped.
						if (skipList.Contains(job.Specification))
						{
							skip = true;
						}
						if (!skip)
						{
							var expressionString = job.Goal == VerificationGoal.Satisfiability || job.Format == SpecificationForm.BA ? job.Specification : "!(" + job.Specification + ")";
							var key = new Tuple<string, bool, bool, ProductAlgorithm>(expressionString, job.OptimizeExpression, job.OptimizeAutomaton, job.ProductAlgorithm);
							try
							{
								// A key missing from the cache means preprocessing failed for this
								// job, which becomes an exception recorded for each of its runs.
								holder = specifications[key];
							}
							catch (Exception e)
							{
								state = new Exception("Error parsing LTL expression: " + expressionString);
							}
							// load leving from file if exists
							if (job.DecompositionPath != null)
							{
								try
								{
									// A decomposition file sets the shared leveling for this job
									// and later ones. A load failure is recorded the same way as a
									// missing specification.
									leveling = FormCustomLevels.LoadLeveling(model.GetPlaces().Cast<PlaceNode>().ToList(), job.DecompositionPath);
									levelsSelected = true;
								}
								catch (Exception e)
								{
									state = e;
								}

							}
						}
						for (int j = 0; j < job.ExecutionTimes; j++)
						{
							progressWindow.UpdateReport();
							if (state != null)
							{
								exceptions[run++] = state;
								continue;
							}
							// A job marked skip after a timeout still runs its remaining
							// executions unless TimeoutStopsJob is set.
							if (skip)
							{
								if (campaign.TimeoutStopsJob || holder == null)
								{
									results[run++] = VerificationResult.ResultEnum.Skipped;
									continue;
								}
							}
							// An abort reported by the progress window marks this run Skipped; the
							// flag is cleared only before a run that actually starts.
							if (progressWindow.Aborted)
							{
								results[run++] = VerificationResult.ResultEnum.Skipped;
								continue;
							}
							// GenericWithTableau runs as Generic, because its tableau variant only
							// affected automaton optimization during preprocessing. The CSV goes
							// to SummaryPath when that is set, and otherwise to Summary.csv in the
							// output folder.
							var config = new LtlSaturationConfiguration()
							{
								AbstractionDepth = job.LocalityFactor,
								AddToCsv = true,
								CsvPath = campaign.SummaryPath == null ? Path.Combine(dir.FullName, "Summary.csv") : campaign.SummaryPath,
								DataDirectory = dir.FullName,
								FilterBenchmarkMode = job.BenchmarkFilters,
								Goal = job.Goal,
								LevelMode = levelsSelected ? LevelDecompositionMode.FromCode : LevelDecompositionMode.FromFile,
								Leveling = levelsSelected ? leveling : null,
								LtlExpression = holder.LtlExpression,
								LtlNegatedNormalForm = holder.NegatedNormalForm,
								LtlOptimizedExpression = holder.OptimizedExpression,
								Model = model,
								Id = i,
								Print = job.PrintStatistics,
								Profile = true,
								ProductAlgorithm = job.ProductAlgorithm == ProductAlgorithm.GenericWithTableau ? ProductAlgorithm.Generic : job.ProductAlgorithm,
								Save = job.SaveStatisticts,
								Specification = holder.Specification,
								Trace = false
							};

							try
							{
								// The window flags are cleared before each run, so a skip or
								// timeout request applies only to this run.
								progressWindow.Skip = false;
								progressWindow.Timeout = false;
								progressWindow.Aborted = false;
								// The run is marked Running first so the progress window can show
								// which run is active.
								results[run] = VerificationResult.ResultEnum.Running;
								var res = RunLtlSaturationWithConfiguration(config, progressWindow, "Measurement " + (i + 1) + " Run " + (j + 1));
								// The run's leveling is reused by later runs until a job's
								// decomposition file replaces it.
								levelsSelected = true;
								leveling = res.Leveling;
								// Without a skip request the run's runtime and verdict are stored.
								// A skip with Timeout records Timeout and marks the job's later
								// runs as skip; when UpdateWithTimeout and a skip-list path are
								// set, it also adds the specification to the skip list written at
								// the end. A plain skip records Skipped.
								if (!progressWindow.Skip)
								{
									runtimes[run] = res.Runtime;
									results[run] = res.Result;
									exceptions[run] = null;
								}
								else if (progressWindow.Timeout)
								{
									results[run] = VerificationResult.ResultEnum.Timeout;
									skip = true;
									if (!string.IsNullOrWhiteSpace(campaign.SkipListPath) && campaign.UpdateWithTimeout)
									{
										skipList.Add(job.Specification);
									}
								}
								else
								{
									results[run] = VerificationResult.ResultEnum.Skipped;
								}
								Console.WriteLine("INFO: Measurement finished with runtime of " + res.Runtime.TotalSeconds + " seconds.");
							}
							catch (Exception e)
							{
								// The exception is also kept in state, so the job's remaining runs
								// are recorded with it without running. The whole chain of causes
								// is printed to standard error.
								exceptions[run] = e;
								state = e;
								var eRecursive = e;
								while (eRecursive != null)
								{
									Console.Error.WriteLine(eRecursive.ToString());
									eRecursive = eRecursive.InnerException;
								}
							}
							run++;
						}
					}
					//------------
					try
					{
						// The skip-list file is replaced, not appended to, with the in-memory set,
						// which now includes timed-out specifications. The file's directory is
						// created first when the path names one.
						if (!string.IsNullOrWhiteSpace(campaign.SkipListPath) && campaign.UpdateWithTimeout)
						{
							if (File.Exists(campaign.SkipListPath))
							{
								File.Delete(campaign.SkipListPath);
							}
							var skipListDirectory = Path.GetDirectoryName(campaign.SkipListPath);
							if (!string.IsNullOrEmpty(skipListDirectory))
							{
								Directory.CreateDirectory(skipListDirectory);
							}
							File.WriteAllLines(campaign.SkipListPath, skipList);
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("WARNING: Could not update skip list. " + e.Message);
					}
					//------------
					progressWindow.UpdateReport();
					// Both reports are built from the same arrays, and a failure to write them
					// only produces a warning.
					var report = GeneratePlainTextReport(campaign, runtimes, exceptions, results);
					var htmlReport = GenerateHtmlReport(campaign, runtimes, exceptions, results);
					try
					{
						var sw = new StreamWriter(System.IO.Path.Combine(dir.FullName, "Summary.txt"));
						sw.WriteLine(report);
						sw.Close();

						var swHtml = new StreamWriter(System.IO.Path.Combine(dir.FullName, "Summary.html"));
						swHtml.WriteLine(htmlReport);
						swHtml.Close();
					}
					catch (Exception)
					{
						Console.WriteLine("WARNING: Failed to save runtime reports.");
					}

					// A report mail is sent only when the campaign lists addresses. These may be
					// separated by commas, semicolons or spaces and are all added as Bcc. The
					// plain-text and HTML reports go in as alternate views, with the campaign CSV
					// attached.
					if (!string.IsNullOrWhiteSpace(campaign.Email))
					{
						var sender = new MailAddress("measurement@analysis-tool.example", "PetriDotNet Agent");
						var alternatePlainText = AlternateView.CreateAlternateViewFromString(report, null, "text/plain");
						var alternateHtml = AlternateView.CreateAlternateViewFromString(htmlReport, null, "text/html");

						// Mail is sent over SMTP on port 587 with SSL, authenticating as the
						// sender address.
						var smtp = new SmtpClient
						{
							Host = "smtp.gmail.com",
							Port = 587,
							EnableSsl = true,
							DeliveryMethod = SmtpDeliveryMethod.Network,
							UseDefaultCredentials = false,
							Credentials = new NetworkCredential(sender.Address, "<SMTP_PASSWORD>")
						};
						using (var message = new MailMessage()
						{
							From = sender,
							Subject = "Measurement completed!",
						})
						{
							message.AlternateViews.Add(alternatePlainText);
							message.AlternateViews.Add(alternateHtml);
							foreach (var add in campaign.Email.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
							{
								message.Bcc.Add(new MailAddress(add.Trim()));
							}
							try
							{
								// The CSV attachment is taken from the same path the measurements
								// wrote to.
								message.Attachments.Add(new Attachment(campaign.SummaryPath == null ? System.IO.Path.Combine(dir.FullName, "Summary.csv") : campaign.SummaryPath));
								smtp.Send(message);
							}
							catch (Exception)
							{
								// A missing CSV or a failed send only produces a message or a
								// console warning; the measured results are unaffected.
								if (!silent)
								{
									MessageBox.Show("Could not send report.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
								}
								else
								{
									Console.WriteLine("WARNING: Could not send e-mail.");
								}
							}
						}
					};
				};
				// Runs when the measuring worker ends. In terminate mode the process exits with
				// code 0 right after reporting.
				bg.RunWorkerCompleted += (o, ea) =>
				{
					progressWindow.Retire(silent);
					if (!silent)
					{
						MessageBox.Show("The scheduled measurement campaign has finished. Please refer to the log files for details.", "Finished!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else
					{
						Console.WriteLine("INFO: The scheduled measurement campaign has finished. Please refer to the log files for details.");
					}
					if (terminateWhenFinished)
					{
						Environment.Exit(0);
					}
				};
				bg.RunWorkerAsync();
			};
			// Starts preprocessing and returns; everything after this happens in the worker
			// callbacks.
			autbg.RunWorkerAsync();
		}

		/// <summary>
		/// Replaces the &lt;mfn&gt; token with the model's file name without extension, in the
		/// destination and in every decomposition path. For example, model 'net10.pn' turns
		/// 'out/&lt;mfn&gt;' into 'out/net10'.
		/// </summary>
		private void ResolveCampaign(Campaign campaign, PetriNet model)
		{
			string fileName = Path.GetFileNameWithoutExtension(model.FileName);
			campaign.Destination = campaign.Destination.Replace("<mfn>", fileName);
			foreach (var job in campaign.Jobs)
			{
				if (job.DecompositionPath != null)
				{
					job.DecompositionPath = job.DecompositionPath.Replace("<mfn>", fileName);
				}
			}
		}

		/// <summary>
		/// Builds the plain-text report. It begins with a header saying whether any run threw, then
		/// lists one entry per run in slot order with its runtime or status, then gives each
		/// exception with its stack trace and inner causes.
		/// </summary>
		public static string GeneratePlainTextReport(Campaign campaign, TimeSpan[] runtimes, Exception[] exceptions, VerificationResult.ResultEnum[] results)
		{
			bool except = false;
			var sb = new StringBuilder();
			sb.Append("A scheduled measurement campaign has finished ");
			sb.Append(exceptions.Any(e => e != null) ? "with errors" : "without errors");
			sb.Append(" on model \"");
			sb.Append(campaign.ModelName);
			sb.AppendLine("\".");
			sb.AppendLine("Refer to the following table for runtimes of the jobs.");
			sb.AppendLine("For a detailed summary, see the attached file.");
			sb.AppendLine();
			int run = 0;
			for (int i = 0; i < campaign.Jobs.Count; i++)
			{
				for (int j = 0; j < campaign.Jobs[i].ExecutionTimes; j++)
				{
					sb.Append("Job ");
					sb.Append(i + 1);
					if (campaign.Jobs[i].ExecutionTimes > 1)
					{
						sb.Append(" (Run ");
						sb.Append(j + 1);
						sb.Append(")");
					}
					sb.Append(": \t");
					// An exception takes precedence over the result. Running, Unspecified, Skipped
					// and Timeout print their names, and any other result prints the runtime in
					// seconds, such as '12.5 s'.
					if (exceptions[run] != null)
					{
						except = true;
						sb.AppendLine("Exception");
					}
					else if (results[run] == VerificationResult.ResultEnum.Running || results[run] == VerificationResult.ResultEnum.Unspecified || results[run] == VerificationResult.ResultEnum.Skipped || results[run] == VerificationResult.ResultEnum.Timeout)
					{
						sb.Append(results[run]);
					}
					else
					{
						sb.Append(runtimes[run].TotalSeconds);
						sb.AppendLine(" s");
					}
					sb.Append(" (Specification: ");
					sb.Append(campaign.Jobs[i].Specification);
					// For a BA job whose source formula is known, that formula follows in
					// brackets.
					if (campaign.Jobs[i].Format == SpecificationForm.BA && campaign.Jobs[i].Expression != null)
					{
						sb.AppendFormat(" [{0}]", campaign.Jobs[i].Expression);
					}
					sb.Append(" - ");
					sb.Append(exceptions[run] != null ? results[run].ToString() : "-");
					sb.Append(")");
					run++;
				}
			}
			// The counter restarts so the exception section walks the same slots as the list
			// above.
			run = 0;
			if (except)
			{
				sb.AppendLine();
				sb.AppendLine("The following exceptions occured during the campaign:");
				sb.AppendLine();
				for (int i = 0; i < campaign.Jobs.Count; i++)
				{
					for (int j = 0; j < campaign.Jobs[i].ExecutionTimes; j++)
					{
						if (exceptions[run] != null)
						{
							sb.Append("An exception occured in job ");
							sb.Append(i + 1);
							if (campaign.Jobs[i].ExecutionTimes > 1)
							{
								sb.Append(" (Run ");
								sb.Append(j + 1);
								sb.Append(")");
							}
							sb.Append(": ");
							Exception e = exceptions[run];
							sb.AppendLine(e.Message);
							sb.AppendLine(e.StackTrace);
							e = e.InnerException;
							while (e != null)
							{
								sb.AppendLine("Caused by:");
								sb.AppendLine(e.Message);
								sb.AppendLine(e.StackTrace);
								e = e.InnerException;
							}
						}
						run++;
					}
				}
			}
			sb.AppendLine();
			sb.AppendLine("Best regards,");
			sb.AppendLine("The PetriDotNet Agent");
			sb.AppendLine();
			sb.AppendLine();
			sb.AppendLine("This message was generated automatically on a server running a PetriDotNet measurement campaign.");
			sb.AppendLine("http://www.analysis-tool.example");
			return sb.ToString();
		}

		/// <summary>
		/// Builds the HTML version of the report. It contains a table whose job, specification and
		/// result cells span the job's ExecutionTimes rows, one row per run with its runtime or
		/// status, and then the exception details.
		/// </summary>
		public static string GenerateHtmlReport(Campaign campaign, TimeSpan[] runtimes, Exception[] exceptions, VerificationResult.ResultEnum[] results)
		{
			bool except = false;
			var sb = new StringBuilder();
			sb.AppendLine("<h1><b>Measurement notification</b></h1><br/>");
			sb.Append("<p>");
			sb.Append("A scheduled measurement campaign has finished ");
			if (exceptions.Any(e => e != null))
			{
				sb.Append("<b>with errors</b> ");
			}
			sb.Append("on model <i>");
			sb.Append(campaign.ModelName);
			sb.AppendLine("</i>.<br/>");
			sb.AppendLine("Refer to the following table for runtimes of the jobs.<br/>");
			sb.AppendLine("For a detailed summary, see the attached file.</p>");
			sb.AppendLine("<br/>");
			//-------------
			sb.AppendLine("<div><table cellspacing=\"2\" cellpadding=\"3\" border=\"0\" bgcolor=\"#000000\">");
			sb.AppendLine("<tr bgcolor=\"#aaaaaa\"><th>Job ID</th><th>Specification</th><th>Result</th><th><i>Run ID</i></th><th>Runtime</th></tr>");
			int run = 0;
			//-------------
			for (int i = 0; i < campaign.Jobs.Count; i++)
			{
				for (int j = 0; j < campaign.Jobs[i].ExecutionTimes; j++)
				{
					//-------------
					sb.AppendLine("<tr bgcolor=\"#ffffff\">");
					// The spanning cells are written only on a job's first row; for example, a job
					// with 3 runs writes rowspan="3" once, and its other two rows carry only run
					// cells.
					if (j == 0)
					{
						sb.Append("<td align=\"center\" valign=\"middle\" rowspan=\"");
						sb.Append(campaign.Jobs[i].ExecutionTimes);
						sb.Append("\">");
						sb.Append(i + 1);
						sb.Append("</td><td align=\"center\" valign=\"middle\" rowspan=\"");
						sb.Append(campaign.Jobs[i].ExecutionTimes);
						sb.Append("\">");
						sb.Append(campaign.Jobs[i].Specification);
						if (campaign.Jobs[i].Format == SpecificationForm.BA && campaign.Jobs[i].Expression != null)
						{
							sb.AppendFormat("</br>[[{0}]]", campaign.Jobs[i].Expression);
						}
						sb.Append("</td><td align=\"center\" valign=\"middle\" rowspan=\"");
						sb.Append(campaign.Jobs[i].ExecutionTimes);
						sb.Append("\">");
						// The shared result cell summarizes the job's slots, starting at the
						// current run index and covering ExecutionTimes slots.
						sb.Append(GetResultIfAny(results, exceptions, run, campaign.Jobs[i].ExecutionTimes));
						sb.Append("</td>");
					}
					sb.Append("<td align=\"center\"><i>");
					sb.Append(j + 1);
					sb.Append("</i></td>");
					sb.Append("<td align=\"center\">");
					//-------------
					if (exceptions[run] != null)
					{
						except = true;
						sb.AppendLine("Exception");
					}
					else if (results[run] == VerificationResult.ResultEnum.Running || results[run] == VerificationResult.ResultEnum.Unspecified || results[run] == VerificationResult.ResultEnum.Skipped || results[run] == VerificationResult.ResultEnum.Timeout)
					{
						sb.Append(results[run]);
					}
					else
					{
						sb.Append(runtimes[run].TotalSeconds);
						sb.AppendLine(" s");
					}
					sb.AppendLine("</td></tr>");
					run++;
				}
			}
			sb.AppendLine("</table>");
			run = 0;

			if (except)
			{
				sb.AppendLine("<br/>");
				sb.AppendLine("<br/>");
				sb.AppendLine("<p>The following exceptions occured during the campaign:</p>");
				sb.AppendLine("<br/>");
				for (int i = 0; i < campaign.Jobs.Count; i++)
				{
					for (int j = 0; j < campaign.Jobs[i].ExecutionTimes; j++)
					{
						if (exceptions[run] != null)
						{
							sb.Append("<p><b>An exception occured in Job ");
							sb.Append(i + 1);
							if (campaign.Jobs[i].ExecutionTimes > 1)
							{
								sb.Append(" (Run ");
								sb.Append(j + 1);
								sb.Append(")");
							}
							sb.AppendLine(":</b> ");
							Exception e = exceptions[run];
							sb.AppendLine(e.Message);
							sb.AppendLine("<br/>");
							sb.AppendLine(e.StackTrace);
							sb.AppendLine("<br/>");
							e = e.InnerException;
							while (e != null)
							{
								sb.AppendLine("<i>Caused by:</i><br/>");
								sb.AppendLine(e.Message);
								sb.AppendLine(e.StackTrace);
								e = e.InnerException;
							}
							sb.AppendLine("</p>");
						}
						run++;
					}
				}
			}
			sb.AppendLine("</div><br/>");
			sb.AppendLine("<br/>");
			sb.AppendLine("<p>Best regards,<br/>");
			sb.AppendLine("The PetriDotNet Agent</p>");
			sb.AppendLine("<br/>");
			sb.AppendLine("<hr/>");
			sb.AppendLine("This message was generated automatically on a server running a PetriDotNet measurement campaign.<br/>");
			sb.AppendLine("<a href=\"http://www.analysis-tool.example\">http://www.analysis-tool.example</a><br/>");
			sb.AppendLine("<a href=\"http://www.analysis-tool.example\"><img src=\"http://www.analysis-tool.example/logo_h32.png\" alt=\"\"></a>");


			return sb.ToString();
		}

		/// <summary>
		/// Summarizes one job's slots, from index runs up to runs+j-1. It returns the first result
		/// that has no exception and is neither Skipped nor Unspecified, and Timeout counts as such
		/// a result. If every slot is Skipped without an exception, it returns Skipped; otherwise
		/// it returns '-'. For example, [Skipped, Skipped] gives Skipped, [Skipped, Timeout] gives
		/// Timeout, [exception, Valid] gives Valid and [exception, Skipped] gives '-'.
		/// </summary>
		private static string GetResultIfAny(VerificationResult.ResultEnum[] results, Exception[] exceptions, int runs, int j)
		{
			bool timeout = false;
			int countOfTimeouts = 0;
			for (int i = runs; i < runs + j; i++)
			{
				if (exceptions[i] == null && results[i] != VerificationResult.ResultEnum.Skipped && results[i] != VerificationResult.ResultEnum.Unspecified)
				{
					return results[i].ToString();
				}
				if (exceptions[i] == null && results[i] != VerificationResult.ResultEnum.Unspecified)
				{
					if (results[i] == VerificationResult.ResultEnum.Skipped || results[i] == VerificationResult.ResultEnum.Timeout)
					{
						countOfTimeouts++;
					}
				}
				if (results[i] == VerificationResult.ResultEnum.Timeout)
					timeout = true;
			}
			if (countOfTimeouts == j)
			{
				if (!timeout)
				{
					return VerificationResult.ResultEnum.Skipped.ToString();
				}
				else
				{
					return VerificationResult.ResultEnum.Timeout.ToString();
				}
			}
			return "-";
		}

		/// <summary>
		/// Runs one configured LTL check and returns its runtime, its verdict and the leveling
		/// used. Generic selects boosted product saturation and Tableau selects the tableau
		/// product; any other algorithm throws ArgumentOutOfRangeException, so callers must map
		/// GenericWithTableau first.
		/// </summary>
		private VerificationResult RunLtlSaturationWithConfiguration(LtlSaturationConfiguration config, SaturationProgress progressWindow = null, string tag = "")
		{
			// A model and an automaton are required; the formula texts are used only for
			// profiling.
			if (config.Model == null || config.Specification == null)
			{
				throw new Exception("Incomplete configuration.");
			}
			IProductSaturation productSat;
			switch (config.ProductAlgorithm)
			{
				case ProductAlgorithm.Generic:
					productSat = new BoostedProductSaturation(config.Model, config.Specification, progressWindow);
					break;
				case ProductAlgorithm.Tableau:
					productSat = new TableauProductSaturation(config.Model, config.Specification, progressWindow);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			// SSG is set only for the SSG goal, whose verdict below is simply Finished.
			productSat.SSG = config.Goal == VerificationGoal.SSG;
			Profiler profiler = null;
			Tracer.Tracer tracer = null;
			// Garbage is collected and the thread pauses for 100 ms before timing starts, and
			// again after the run.
			GC.Collect();
			Thread.Sleep(100);
			productSat.K = config.AbstractionDepth;
			productSat.FilterBenchmarkMode = config.FilterBenchmarkMode;
			productSat.LevelDecompositionMode = config.LevelMode;
			// The supplied leveling is applied only in FromCode mode; in other modes the
			// saturation handles leveling itself, and its leveling is returned in result.Leveling.
			if (config.LevelMode == LevelDecompositionMode.FromCode)
			{
				productSat.Leveling = config.Leveling;
			}

			if (config.Profile)
			{
				profiler = new Profiler();
				profiler.ModelName = Path.GetFileNameWithoutExtension(config.Model.FileName);
				profiler.JobId = config.Id;
				profiler.LtlExpression = config.LtlExpression;
				profiler.LtlNegationNormalForm = config.LtlNegatedNormalForm;
				profiler.LtlOptimizedForm = config.LtlOptimizedExpression;
				profiler.Start();
				productSat.Profiler = profiler;
			}
			if (config.Trace)
			{
				tracer = new Tracer.Tracer(tag);
				productSat.Tracer = tracer;
				tracer.AddData(new AutomatonData("Automaton", "", config.Specification));
			}
			var result = new VerificationResult();
			result.Runtime = productSat.Run();
			result.Leveling = productSat.Leveling;
			// Validity runs check the negated formula, so a pass means Valid. Satisfiability runs
			// check the formula itself, so a pass means Unsatisfiable.
			if (config.Goal == VerificationGoal.Validity)
			{
				if (productSat.VerificationPassed)
				{
					result.Result = VerificationResult.ResultEnum.Valid;
				}
				else
				{
					result.Result = VerificationResult.ResultEnum.Invalid;
				}
			}
			else if (config.Goal == VerificationGoal.Satisfiability)
			{
				if (productSat.VerificationPassed)
				{
					result.Result = VerificationResult.ResultEnum.Unsatisfiable;
				}
				else
				{
					result.Result = VerificationResult.ResultEnum.Satisfiable;
				}
			}
			else
			{
				result.Result = VerificationResult.ResultEnum.Finished;
			}
			if (config.Profile)
			{
				productSat.Profiler.VerificationSuccessful = productSat.VerificationPassed;
				if (config.Print)
				{
					Console.WriteLine(profiler);
				}
				if (config.Save)
				{
					// The tag names the file with spaces turned into underscores; for example,
					// 'Measurement 3 Run 1' gives Statistics_Measurement_3_Run_1.txt.
					StreamWriter sw = new StreamWriter(Path.Combine(config.DataDirectory, "Statistics_" + tag.Replace(' ', '_') + ".txt"));
					sw.Write(profiler.ToString());
					sw.Close();
				}
				if (config.AddToCsv)
				{
					// Writes this run's statistics to the CSV path, which is the same for every
					// run of a campaign.
					profiler.WriteToCsvFile(config.CsvPath, false);
				}
			}
			GC.Collect();
			Thread.Sleep(100);
			GC.Collect();
			return result;
		}

		/// <summary>
		/// 2K variant of RunMDDSSAnalysis that offers constrained model checking when a state-space
		/// root exists.
		/// </summary>
		private void RunMDD2KSSAnalysis(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var ssData = new MDDSaturationWithMDD2KData(petriNet);
			ssData.EnableUIInteractions(ownerWindow);
			if (ssData.LoadSettingsFromGUI())
			{
				RunWithLargerStack(ssData.Run, "MDDAnalysis thread");
				ssData.ShowSSGResults();
				if (ssData.StateSpace != null && ssData.StateSpace.Root != null)
				{
					ssData.RunConstrainedModelCheckingOnGUI();
				}
			}
		}

		/// <summary>
		/// Lazy 2K variant with the same flow as RunMDD2KSSAnalysis.
		/// </summary>
		private void RunMDD2KLazySSAnalysis(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var ssData = new MDDLazySaturationWithMDD2KData(petriNet);
			ssData.EnableUIInteractions(ownerWindow);
			if (ssData.LoadSettingsFromGUI())
			{
				RunWithLargerStack(ssData.Run, "MDDAnalysis thread");
				ssData.ShowSSGResults();
				if (ssData.StateSpace != null && ssData.StateSpace.Root != null)
				{
					ssData.RunConstrainedModelCheckingOnGUI();
				}
			}
		}

		/// <summary>
		/// Timed reachability: settings dialog, then a run on the large-stack thread, then the
		/// results. No model checking follows.
		/// </summary>
		private void RunTimedReachability(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var timedReachData = new TimedReachabilityData(petriNet);
			timedReachData.EnableUIInteractions(ownerWindow);
			if (timedReachData.LoadSettingsFromGUI())
			{
				RunWithLargerStack(timedReachData.Run, "MDDAnalysis thread");
				timedReachData.ShowSSGResults();
			}
		}


		/// <summary>
		/// Earliest reachability, with the same flow as timed reachability.
		/// </summary>
		private void RunEariestReachability(PetriNet petriNet, IWin32Window ownerWindow)
		{
			var timedReachData = new EarliestReachabilityData(petriNet);
			timedReachData.EnableUIInteractions(ownerWindow);
			if (timedReachData.LoadSettingsFromGUI())
			{
				RunWithLargerStack(timedReachData.Run, "MDDAnalysis thread");
				timedReachData.ShowSSGResults();
			}
		}

		/// <summary>
		/// Runs worker on a new above-normal-priority STA thread with a stack of MaxStackSizeInMB
		/// megabytes, and blocks until the worker finishes. For example, a setting of 256 gives
		/// 268,435,456 bytes. The STA apartment lets the worker show WinForms dialogs.
		/// </summary>
		public static void RunWithLargerStack(ThreadStart worker, string threadName = "Worker thread")
		{
			Thread thread = new Thread(worker, Settings.Default.MaxStackSizeInMB * 1048576);
			thread.Priority = ThreadPriority.AboveNormal;
			thread.Name = threadName;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Join makes the call synchronous, so callers can read the worker's results as soon as
			// this method returns.
			thread.Join();
		}

		/// <summary>
		/// Same as the overload above, for a worker that takes one argument, passed through
		/// Thread.Start.
		/// </summary>
		public static void RunWithLargerStack(ParameterizedThreadStart worker, object param, string threadName = "Worker thread")
		{
			Thread thread = new Thread(worker, Settings.Default.MaxStackSizeInMB * 1048576);
			thread.Priority = ThreadPriority.AboveNormal;
			thread.Name = threadName;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start(param);
			thread.Join();
		}

		// ------------- URI API -------------

		public MDDKMAnalysisResult MDDKMSSAnalyze(PetriNet pn, LevelDecompositionMode levelDecompositionMode)
		{
			// Headless KM saturation with the given decomposition, run on the caller's thread
			// without the enlarged stack. UI interactions are disabled before Run.
			var ssData = new MDDSaturationWithKMData(pn);
			ssData.Decomposition = levelDecompositionMode;
			ssData.DisableUIInteractions();
			ssData.Run();
			return new MDDKMAnalysisResult(ssData);
		}

		/// <summary>
		/// Headless 2K saturation that returns only the resulting state space.
		/// </summary>
		public AnalysisStateSpaceResult MDD2KSSAnalyze(PetriNet pn, LevelDecompositionMode levelDecompositionMode)
		{
			// State space generation

			var ssData = new MDDSaturationWithMDD2KData(pn);
			ssData.Decomposition = levelDecompositionMode;
			ssData.DisableUIInteractions();
			ssData.Run();

			return new AnalysisStateSpaceResult(ssData.StateSpace);
		}
	}
}
