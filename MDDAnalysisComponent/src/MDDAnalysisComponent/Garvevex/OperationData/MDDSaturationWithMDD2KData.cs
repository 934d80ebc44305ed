/*
 * Builds the reachable state space of a Petri net as a multi-level decision diagram by saturation,
 * using per-level 2K-MDD event relations held in the shared groups field, and then runs CTL model
 * checking on it. Run builds the groups (through the factory for coloured nets), a levels
 * descriptor and an empty MDD, then GenerateStateSpace builds the diagram from level 1 upward.
 * Saturate repeats SatFire at one level until nothing changes, and SatFire and SatRecFire recurse
 * downward, with SatRecFire caching its results in groups. Model checking needs stateSpaceMDD and
 * groups, which come from Run or from the second constructor.
 */
using System.Windows.Forms;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Properties;
using PetriNetBase;

using System;
using PetriTool;
using PetriTool.InfoMessage;
using MDDAnalysisComponent.Garvevex.Events;
using PetriNetBase.PNException;
using System.Linq;
using static PetriNetBase.Distribution;




namespace MDDAnalysisComponent.Garvevex.OperationData
{
	public class MDDSaturationWithMDD2KData : AbstractMDDSaturation
	{
		protected MDD2KGroups groups;
		protected bool isColoured;
		bool lastResult;
		protected IMDD2KColouredSaturationFactory factory;

		/// <summary>
		/// Each level's node starts with only local index 0, pointing at the node built for the
		/// level below (terminal ONE at level 1), and is saturated before the next level is built
		/// on it. The loop covers levels 1 to LevelCount-1, so with one level or fewer the result
		/// stays null, which Run reports as an error.
		/// </summary>
		private MDDNode GenerateStateSpace(MDD mdd)
		{

			CLRProfiling.OutputPath = @"D:\Temp\";

			// The levels descriptor is handed to the 2K-MDDs before the events are created, and
			// both happen before any event is fired.
			groups.InitialMDD2Ks(mdd.LevelsDescriptor);
			groups.CreateEvents();
			MDDNode result = null;
			MDDNode terminalNodeNodeToUse = mdd.LevelsDescriptor.TerminalONE;
			for (int i = 1; i < mdd.LevelsDescriptor.LevelCount; ++i)
			{
				// Local index 0 of each level is passed to Confirm before saturation, because it
				// is the starting state and is never reached by firing.
				Confirm(i, 0);
				result = mdd.NewNode(i);
				result[0] = terminalNodeNodeToUse;
				Saturate(mdd, i, result, Transposed.No, false);
				result = mdd.CheckInKill(i, result);
				terminalNodeNodeToUse = result;
			}

			// The balloon is shown only when UI interactions are enabled and a tray icon exists.
			if(enabledUIInteractions)
			if (FormMain.NotifyIcon != null)
			{
				FormMain.NotifyIcon.ShowBalloonTip(5000, "Finished!", "State space generation finished.", ToolTipIcon.Info);
			}

			return result;
		}

		/// <summary>
		/// Sweeps every event of level k's group and repeats the sweep until no SatFire call
		/// changes Np, so states enabled by another event's firing are caught. For example, if
		/// event A adds local state 2 and event B can only fire from 2, B fires in the second
		/// sweep. Np is changed in place.
		/// </summary>
		protected void Saturate(MDD mdd, int k, MDDNode Np, Transposed transposedKroenecker, bool timed = false)
		{
			bool isSatFireResult = true;
			while (isSatFireResult)
			{
				isSatFireResult = false;
				foreach (var currentEvent2K in groups.GetMDD2KGroup(k).Events)
				{
					if (currentEvent2K.Root != null && Tuzelhet(currentEvent2K, timed))
					{
						isSatFireResult |= SatFire(mdd, k, Np, currentEvent2K, transposedKroenecker);
					}
				}
			}
		}

		/// <summary>
		/// With timed set, only timed events whose distribution is not Immediate pass. Otherwise
		/// untimed events and timed Immediate events pass. A timed event that does not implement
		/// ITimedEvent passes in neither case.
		/// </summary>
		private bool Tuzelhet(Abstract2KEvent e, bool timed)
		{
			if (timed)
			{
				return (e is ITimedEvent) && e.isTimed && !((e as ITimedEvent).Distribution.Type == DistributionType.Immediate);
			}
			else
			{
				return !(e.isTimed) || ((e is ITimedEvent) && e.isTimed && ((e as ITimedEvent).Distribution.Type == DistributionType.Immediate));
			}
		}

		protected virtual bool SatFire(MDD mdd, int k, MDDNode Np, Abstract2KEvent e, Transposed transposedKroenecker)
		{
			if (k != Np.LevelNumber) throw new Exception("SatFire levelnumber error.");

			MDDNode Nd;
			MDDNode N2U;
			int I;
			bool result = false;

			var currentGroup = groups.GetMDD2KGroup(k);

			using (var iArray = groups.FillScriptL(k, Np, e.Root))
			{
				for (int iArrayIndex = 0; iArrayIndex < iArray.Count; iArrayIndex++)
				{
					I = iArray[iArrayIndex];
					using (var jArray = e.Root.GetPossibleToStates(k, I))
					{
						foreach (var J in jArray)
						{
							MDD2KNode lowerNode = LowerNode(k, e.Root, I, J);

							// At level 1 a non-zero child on the terminal level counts as enabled
							// without asking the lower group.
							if ( ( ( currentGroup.LevelNumber == 1) && (Np[I].LevelNumber == 0) && !(Np[I].IsZeroNode) ) || currentGroup.LowerGroupNative.IsEnabled(Np[I], lowerNode))
							{
								Nd = SatRecFire(mdd, k - 1, Np[I], lowerNode, transposedKroenecker);

								N2U = mdd.UnionNodeLocal(Nd, Np[J]);

								if (Np[J] != N2U)
								{
									Np[J] = N2U;
									result = true;
									if (!currentGroup.GloballyReachableStates.Contains(J))
									{
										Confirm(k, J);
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Relation nodes use two levels per MDD level, so level k's part sits at 2k. If the node
		/// is below 2k, the relation does not touch this level and the same node is passed down.
		/// Otherwise it steps by the from-index i, and by j too if the next node is exactly one
		/// level lower. For example, with k=3 and the node at level 6, a child at level 5 gives
		/// node[i][j], but a child at level 4 stays node[i].
		/// </summary>
		protected MDD2KNode LowerNode(int levelNumber, MDD2KNode node, int i, int j)
		{
			if (node.LevelNumber < (levelNumber * 2))
				return node;

			MDD2KNode lowerNode = node[i];
			if (lowerNode.LevelNumber + 1 == node.LevelNumber)
				lowerNode = lowerNode[j];

			return lowerNode;
		}

		MDDNode SatRecFire(MDD mdd, int k, MDDNode Np, MDD2KNode N, Transposed transposedKroenecker)
		{
			// Throws a catchable exception before the stack runs out; an overflow itself ends the process.
			System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
			if (k != Np.LevelNumber) throw new Exception("Wrong levelNumber @ SatRecFire");
			// The && binds first, so it returns Np unchanged either when the relation has reached
			// a non-zero terminal or when level 0 is reached.
			if (N.LevelNumber == 0 && !N.IsZeroNode || k == 0)
			{
				return Np;
			}

			// Results are cached per level, node and relation node. Because results are saturated
			// before they are stored, a cache hit needs no further work.
			var cacheList = groups.GetFromCacheFire(k, Np, N);

			if (cacheList != null)
			{
				if (cacheList.LevelNumber != k)
				{
					throw new Exception("Wrong value from SatRecFire cache!");
				}
				return cacheList;
			}

			MDDNode Nd;
			MDDNode N2NP;
			MDDNode NpNew;

			var group = groups.GetMDD2KGroup(k);

			bool result = false;
			// A new node collects the images, and Np itself is left unchanged because it may be
			// shared or cached.
			NpNew = mdd.NewNode(k);
			int I;

			using (var iArray = groups.FillScriptL(k, Np, N))
			{
				for (int iArrayIndex = 0; iArrayIndex < iArray.Count; iArrayIndex++)
				{
					I = iArray[iArrayIndex];
					using (var jArray = N.GetPossibleToStates(k, I))
					{
						foreach (var J in jArray)
						{
							MDD2KNode lowerNode = LowerNode(k, N, I, J);
							Nd = SatRecFire(mdd, k - 1, Np[I], lowerNode, transposedKroenecker);

							if (Nd.LevelNumber != k - 1) { throw new Exception("Wrong result of SatRecFire."); }

							N2NP = mdd.UnionNodeLocal(Nd, NpNew[J]);

							if (NpNew[J] != N2NP)
							{
								NpNew[J] = N2NP;
								result = true;
								if (!group.GloballyReachableStates.Contains(J))
								{
									Confirm(k, J);
								}
							}
						}
					}
				}
			}

			if (result)
			{
				// Only newly filled nodes are saturated, and only with untimed and Immediate
				// events.
				Saturate(mdd, k, NpNew, transposedKroenecker, false);
			}

			NpNew = mdd.CheckInKill(k, NpNew);

			// The node returned by CheckInKill is cached, so later hits return that same node.
			groups.PutInCacheFIRE(k, Np, N, NpNew);

			if (NpNew.LevelNumber != k)
			{
				throw new InvalidOperationException("Wrong return value at SatRecFire.");
			}

			return NpNew;
		}

		protected void Confirm(int k, int i)
		{
			groups.Confirm(k, i);
		}

		/// <summary>
		/// The factory is set only for coloured nets. For uncoloured nets it stays null, so
		/// ShowSSGResults reports "DJ".
		/// </summary>
		public MDDSaturationWithMDD2KData(PetriNet petriNet)
			: base(petriNet)
		{
			this.isColoured = petriNet.GetNetType().HasColouredNode;
			if (isColoured)
			{
				factory = MDD2KColouredDJSaturationFactory.GetSingletonInstance();
			}
		}

		/// <summary>
		/// Takes groups and a state space that are already built, so model checking can run without
		/// calling Run.
		/// </summary>
		public MDDSaturationWithMDD2KData(MDD2KGroups groups, MDD stateSpace, PetriNet petriNet)
			: base(petriNet)
		{
			this.isColoured = petriNet.GetNetType().HasColouredNode;
			if (isColoured)
			{
				factory = MDD2KColouredDJSaturationFactory.GetSingletonInstance();
			}

			this.stateSpaceMDD = stateSpace;

			this.groups = groups;
		}

		public MDD2KGroups MDD2KGroups
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return groups; }
		}

		public Expression LastCTLExpression { get; private set; }	

		private string TryToGetModelPath()
		{
			try
			{
				// If ownerWindow is null or is not a FormChild, the exception is caught and null
				// is returned.
				return (ownerWindow as FormChild).DocumentPath;
			}
			catch { return null; }
		}

		protected bool TryToLoadLevelDecomposition()
		{
			if (Settings.Default.AutoLoadLevelDecompositionIfPossible)
			{
				// A null model path turns into just ".dcd", which File.Exists checks against the
				// working directory.
				string path = TryToGetModelPath()+".dcd";
				if (System.IO.File.Exists(path))
				{
					levelDecompositionFilePath = path;
					levelDecompositionMode = LevelDecompositionMode.FromFile;
					System.Console.WriteLine("Level decomposition successfully loaded from {0}.", path);
					
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Skips the dialog when a ".dcd" file next to the model is found. It returns false only
		/// when the dialog is cancelled.
		/// </summary>
		public override bool LoadSettingsFromGUI()
		{
			if (ownerWindow == null)
			{
				throw new InvalidOperationException("Not enabled if owner window is not given.");
			}

			if(TryToLoadLevelDecomposition())
				return true;

			var form = new FormChooseLeveling();
			var result = form.ShowDialog(ownerWindow);

			if (result != DialogResult.OK)
				return false;

			levelDecompositionMode = form.Result;
			levelDecompositionFilePath = form.LevelDecompositionFilePath;


			return true;
		}

		public override void Run()
		{

			DateTime generationStarted = MDDHelper.CreateRuntimeTimer();

			petriNet.ResetNet();

			if (isColoured)
			{
				groups = factory.CreateGroups();
				groups.Factory = factory;
			}
			else
			{
				groups = new MDD2KUnColouredGroups(null);
			}

			#region Group initialization.(levelDecompositionFactory)
			// The descriptor has one level per group, so groups must be created before it.
			groups.CreateGroups(petriNet, levelDecompositionMode, levelDecompositionFilePath);


			var levelDescriptor = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);

			groups.LevelDescriptor = levelDescriptor;

			Console.WriteLine("[MDD2K]Groups created.");

			#endregion

			MDD StateSpace = new MDD(levelDescriptor);
			StateSpace.Root = null;


			try
			{
				DateTime dt = MDDHelper.CreateRuntimeTimer();
				StateSpace.Root = GenerateStateSpace(StateSpace);
				ssgGenTime = MDDHelper.EndRuntimeTimerTS(dt);
			}
			catch (InsufficientExecutionStackException)
			{
				// The stack check in SatRecFire ends here. stateSpaceMDD keeps its earlier value
				// and no timings are recorded.
				if (enabledUIInteractions)
				{
					MessageBox.Show("Stack overflow. (Stack size: " + Settings.Default.MaxStackSizeInMB + " MB)",
						"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				StateSpace.Root = null;

				return;
			}

			if (StateSpace.Root == null && enabledUIInteractions)
			{
				MessageBox.Show("Error occured during state space generation.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			stateSpaceMDD = StateSpace;
			ssgGenTotalTime = MDDHelper.EndRuntimeTimerTS(generationStarted);

			Console.WriteLine("State space generation finished. Total elapsed time: {0}",
				MDDHelper.ElapsedTimeToString(ssgGenTotalTime));

			int beforeMaintain = StateSpace.TotalNodeCount;
			StateSpace.MaintainNodes();

			Console.WriteLine("Maintaining finished.");



			stateSpaceMDDnodeCount = StateSpace.TotalNodeCount;
			// The node stack limit is set to the node count after maintenance.
			MDDNode.StackMaxSize = (int)stateSpaceMDDnodeCount;
		}

		/// <summary>
		/// Needs stateSpaceMDD, which Run or the second constructor sets.
		/// </summary>
		public override void ShowSSGResults()
		{
			FormSSGFinished ssgGenForm = new FormSSGFinished(null, stateSpaceMDD);

			ssgGenForm.SaveGroupDataButtonsEnabled = false;
			ssgGenForm.AddStatisticRow("Model:", petriNet.GetRootNet().Name);
			ssgGenForm.AddStatisticRow("Total runtime:", MDDHelper.ElapsedTimeToString(ssgGenTotalTime));

			ssgGenForm.AddStatisticRow("Runtime of saturation algorithm:",
				MDDHelper.ElapsedTimeToString(ssgGenTime));

			ssgGenForm.AddStatisticRow("Nodes in MDD after maintain:",
				stateSpaceMDDnodeCount.ToString());

			ssgGenForm.AddStatisticRow("Levels in MDD:",
				stateSpaceMDD.LevelsDescriptor.LevelCount.ToString());

			ssgGenForm.AddStatisticRow("Used algoritm:",
				"Saturation with 2K-MDDs");


			ssgGenForm.AddStatisticRow("Used algoritm submethod:",
					factory is MDD2KColouredLazySaturationFactory?"Lazy":"DJ");
				

			ssgGenForm.ShowDialog();
		}

		public void RunConstrainedModelCheckingOnGUI()
		{
			if (ownerWindow == null)
				throw new InvalidOperationException("Not enabled if owner window is not given.");


			FormCTLExpression form = new FormCTLExpression();
			form.PetriNet = petriNet;

			DialogResult result = DialogResult.OK;
			// The dialog is reopened after every result until it is cancelled. A PetriNetException
			// shows its message and reopens the dialog, while any other exception ends the loop.
			while (result == DialogResult.OK)
			{
				try
				{
					result = form.ShowDialog(ownerWindow);
					if (result == DialogResult.OK)
					{
						DateTime dt = MDDHelper.CreateRuntimeTimer();

						bool isRes;

						try
						{
							isRes = RunConstrainedModelChecking(form.Expression);
						}
						catch (PetriNetException pex)
						{
							new ExceptionMessage(pex).ShowDialog(ownerWindow);
							continue;
						}

						TimeSpan ts = MDDHelper.EndRuntimeTimerTS(dt);

						string resultString = "CTL MODEL CHECKING\n" +
							"Expression: " + form.Expression + "\n" +
							"Model: " + petriNet.GetRootNet().Name + "\n" +
							"Result: " + isRes + "\n" +
							"Runtime: " + MDDHelper.ElapsedTimeToString(ts);

						MessageBox.Show(resultString);

						// A path is generated only for a true result, a confirmed prompt and an EF
						// expression, using the checker and tree saved by
						// RunConstrainedModelChecking.
						if (isRes && ShortestPathGenerator.AskOnGui())
						{
							Temporal tempExpr = LastCTLExpression as Temporal;
							if (tempExpr != null)
							{
								if (tempExpr.Type == TemporalType.EF)
								{
									ShortestPathGenerator.Generate(LastModelChecker, tempExpr.StateExpr);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					var originalColor = Console.ForegroundColor;
					Console.ForegroundColor = ConsoleColor.Red;
					Console.WriteLine("ERROR OCCURED.");
					Console.WriteLine(ex.Message);
					Console.ForegroundColor = originalColor;

					MessageBox.Show("Error occured: " + ex.Message);

					break;
				}

			}
		}

		public IModelChecking LastModelChecker { get; private set; }

		/// <summary>
		/// The checker and parsed tree are kept in LastModelChecker and LastCTLExpression. Above
		/// 500 levels, evaluation runs through RunWithLargerStack, and the worker passes its result
		/// back through lastResult.
		/// </summary>
		public bool RunConstrainedModelChecking(string expression)
		{
			IModelChecking mc;

			if (isColoured)
			{
				mc = new ColouredConsSatModelChecking(groups as MDD2KColouredGroups, stateSpaceMDD, petriNet);

			}
			else
			{
				mc = new ConsSatModelChecking(groups, stateSpaceMDD, petriNet);

			}

			LastModelChecker = mc;

			Expression root = mc.BuildCtlExpressionTree(expression);
			LastCTLExpression = root;

			const int levelCountSaftyTreshold = 500;

			if (stateSpaceMDD.LevelsDescriptor.LevelCount > levelCountSaftyTreshold)
			{
				MDDAnalysis.RunWithLargerStack(RunConstrainedModelCheckingThreadWorker, root, "Model checking");
				return lastResult;

			}
			else
			{
				return root.CalculateBool();
			}
		}

		private void RunConstrainedModelCheckingThreadWorker(Object root)
		{
			var expr = root as Expression;
			lastResult = expr.CalculateBool();
		}

		internal void ClearCaches()
		{
			// Fire caches are cleared for groups 1 to TopGroupNumber inclusive, then the MDD's own
			// caches are cleared.
			for (int i = 1; i <= groups.TopGroupNumber; i++)
			{
				groups.DeleteFireCahce(i);
			}

			stateSpaceMDD.ClearCaches();
		}
	}
}
