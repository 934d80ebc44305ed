/*
 * Computes the reachable state space of a timed Petri net as a decision diagram, stepping time
 * forward until a threshold the user enters. Run builds the timed groups and a TMDD, reads the
 * threshold and calls TimedReach. TimedReach starts from the state that Initialize builds and
 * repeats a cycle: untimed saturation, GetFrontier, Reset, ElimVan2, then an Elapse by the
 * smallest nonzero value and a timed saturation. The cycle ends on a timelock or once the summed
 * steps pass the threshold. Reset rewrites the levels of non-Fix timed events through EnableTime
 * and DisableTime, which filter states against each event's enable and disable diagrams with
 * IsEnabled2 and IsEnabled3. SatCache and the IsEnabled caches persist in fields across calls, and
 * the static tmdd set by TimedReach is what BaseLevelCount reads afterwards.
 */
using System;
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.Events;
using System.Windows.Forms;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Properties;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    /// <summary>
    /// The inherited groups field must hold an ITimedGroups implementation; Run sets one up before
    /// TimedGroups is read anywhere.
    /// </summary>
    public class TimedReachabilityData : MDDSaturationWithMDD2KData
    {
        #region Fields
        /// <summary>
        /// Time bound read in Run; TimedReach stops once the summed elapse steps exceed it, and
        /// ShowSSGResults reports it.
        /// </summary>
        private int threshold;
        /// <summary>
        /// Static, so every instance shares it; it holds the TMDD of the latest TimedReach call,
        /// and BaseLevelCount only works once that call has assigned it.
        /// </summary>
        public static TMDD tmdd;

        /// <summary>
        /// Node-id counter values from the last progress line of TimedReach, so each line can print
        /// how many MDD2K (id2k) and MDD (id) ids were handed out since the previous one.
        /// </summary>
        private long id2k;
        private long id;

        Dictionary<long, MDDNode> rresetCache = new Dictionary<long, MDDNode>();
        Dictionary<long, MDDNode> resampleCache = new Dictionary<long, MDDNode>();
        /// <summary>
        /// Memo for IsEnabled2, keyed by the packed id pair; valid only for the set in
        /// isEnabledCache2Vars and cleared when a call passes a different set object.
        /// </summary>
        Dictionary<long, MDDNode> isEnabledCache2 = new Dictionary<long, MDDNode>();
        HashSet<int> isEnabledCache2Vars;
        /// <summary>
        /// Same role for IsEnabled3, kept apart so the two operations never share results.
        /// </summary>
        Dictionary<long, MDDNode> isEnabledCache3 = new Dictionary<long, MDDNode>();
        HashSet<int> isEnabledCache3Vars;
        Dictionary<Tuple<long, int>, MDDNode> enableTimeCache = new Dictionary<Tuple<long, int>, MDDNode>();
        Dictionary<Tuple<long, int>, MDDNode> disableTimeCache = new Dictionary<Tuple<long, int>, MDDNode>();

        /// <summary>
        /// Memo for RecSaturate keyed by source node id and the timed flag; it is never cleared, so
        /// it serves every round of TimedReach.
        /// </summary>
        Dictionary<Tuple<int, bool>, MDDNode> SatCache = new Dictionary<Tuple<int, bool>, MDDNode>();
        #endregion

        #region Constructors
        public TimedReachabilityData(PetriNet petriNet)
            : base(petriNet)
        {
            if (this.isColoured)
            {
                this.factory = null;
            }
        }
        #endregion

        #region IVerificationAlgorithm Implementation
        /// <summary>
        /// On cancel, unparsable input or a stack overflow this returns before stateSpaceMDD is
        /// set, so ShowSSGResults must not follow such a run.
        /// </summary>
        public override void Run()
        {
            DateTime now = MDDHelper.CreateRuntimeTimer();

            // The net is reset before CreateGroups reads it, so the groups are built from its
            // reset state.
            this.petriNet.ResetNet();

            if (isColoured)
            {
                groups = new MDD2KColouredTimedGroups();
            }
            else
            {
                groups = new MDD2KUnColouredTimedGroups();
            }


            groups.CreateGroups(petriNet, levelDecompositionMode, null);
            // One descriptor level per group; the same descriptor goes to the groups and to the
            // TMDD so both agree on the level layout.
            LevelsDescriptor<MDDNode, MDDFactory> levelsDesc = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);

            groups.LevelDescriptor = levelsDesc;
            Console.WriteLine("[MDD2K]Groups created.");

            TMDD mdd = null;
            // Later code treats StateLevelCount differing from BaseLevelCount as its cue to cast
            // events and groups to the coloured types.
            if (isColoured)
            {
                MDD2KColouredTimedGroups cTGs = (MDD2KColouredTimedGroups)groups;
                mdd = new TMDD(levelsDesc, cTGs.MaxVariableLevel, cTGs.MaxStateLevel);
            }
            else
            {
                MDD2KUnColouredTimedGroups uTGs = (MDD2KUnColouredTimedGroups)groups;
                mdd = new TMDD(levelsDesc, uTGs.MaxStateLevel, uTGs.MaxStateLevel);
            }

            // Default text shown in the dialog; closing it without OK ends the run with nothing
            // computed.
            string valueRead = "3";

            if (InputBox("Threshold", "Give the time threshold:", ref valueRead) != DialogResult.OK)
            {
                return;
            }


            // Parsed as short, so an entry outside the short range or a non-numeric entry ends
            // the run here, outside the try block.
            short parsedThreshold;
            if (!short.TryParse(valueRead, out parsedThreshold))
            {
                if (enabledUIInteractions)
                {
                    MessageBox.Show("Invalid threshold.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }
            threshold = parsedThreshold;

            // This timer measures only TimedReach, while now also covers group and TMDD
            // construction for ssgGenTotalTime.
            try
            {
                var ssgGenTime2 = MDDHelper.CreateRuntimeTimer();
                mdd.Root = TimedReach(mdd, threshold);
                ssgGenTime = MDDHelper.EndRuntimeTimerTS(ssgGenTime2);
            }
            catch (InsufficientExecutionStackException)
            {
                // TimedReach and its helpers recurse down the levels, so a deep diagram can
                // exhaust the stack; the root is then cleared and the run abandoned.
                if (enabledUIInteractions)
                {
                    MessageBox.Show("Stack overflow. (Stack size: " + Settings.Default.MaxStackSizeInMB + " MB)", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                mdd.Root = null;
                return;
            }

            if (mdd.Root == null && enabledUIInteractions)
            {
                MessageBox.Show("Error occured during state space generation.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                this.stateSpaceMDD = mdd;

                this.ssgGenTotalTime = MDDHelper.EndRuntimeTimerTS(now);
                Console.WriteLine("Timed Reachability finished. Total elapsed time: {0}", MDDHelper.ElapsedTimeToString(this.ssgGenTotalTime));
            }
        }

        /// <summary>
        /// Needs a successful Run, since it reads stateSpaceMDD and, through BaseLevelCount, the
        /// static tmdd.
        /// </summary>
        public override void ShowSSGResults()
        {
            FormSSGFinished form = new FormSSGFinished(null, this.stateSpaceMDD);
            form.SaveGroupDataButtonsEnabled = false;
            form.AddStatisticRow("Model:", this.petriNet.GetRootNet().Name);
            form.AddStatisticRow("Total runtime:", MDDHelper.ElapsedTimeToString(this.ssgGenTotalTime));
            form.AddStatisticRow("Runtime of saturation algorithm:", MDDHelper.ElapsedTimeToString(this.ssgGenTime));
            // Splits the level count as 1 + base levels + the levels above them; for example 10
            // levels with BaseLevelCount 6 show as "10 (1+6+3)".
            form.AddStatisticRow("Levels in MDD:", this.stateSpaceMDD.LevelsDescriptor.LevelCount.ToString() + " (" + "1+" + BaseLevelCount + "+" + (this.stateSpaceMDD.LevelsDescriptor.LevelCount - BaseLevelCount - 1) + ")");
            form.AddStatisticRow("Threshold:", this.threshold.ToString());
            form.AddStatisticRow("Used algoritm:", "Timed Reachability");
            form.ShowDialog();
        }
        #endregion

        #region Auxilary functions
        /// <summary>
        /// Shows a modal prompt and writes the text box content back into value whichever button
        /// closed it, so the caller should only use it when OK comes back.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;

            label.Text = promptText;

            textBox.Text = value;


            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;


            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new System.Drawing.Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // Width becomes label.Right + 10 but at least 300; a label ending at x = 159 gives
            // 169, so the width stays 300, while a long prompt widens the dialog.
            form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Through these two properties Enter closes the dialog as OK and Escape as Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            value = textBox.Text;
            return dialogResult;
        }
        #endregion Auxilary functions

        #region Properties
        public static int BaseLevelCount
        {
            // Null until TimedReach has run, since nothing else in this class assigns tmdd.
            get { return tmdd.BaseLevelCount; }
        }

        private ITimedGroups TimedGroups
        {
            get
            {
                // Throws InvalidCastException if groups holds a non-timed implementation.
                return (ITimedGroups)groups;
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Each round saturates without timed events, keeps the frontier, resets timed levels and
        /// applies ElimVan2, then takes the step from MinNonzero. For thetaF 3 and steps of 2 and
        /// 2, theta becomes 2 and the loop continues; it then becomes 4, which exceeds 3, so the
        /// loop ends before the second Elapse.
        /// </summary>
        private MDDNode TimedReach(TMDD mdd, int thetaF)
        {
            // Assigned first so BaseLevelCount works during and after the run.
            tmdd = mdd;
            MDDNode current = Initialize(mdd);

            int theta = 0;
            while (true)
            {
                // The root's own level is passed as k because RecSaturate requires k to match the
                // node's level.
                current = this.RecSaturate(mdd, current.LevelNumber, current, Transposed.No, false);

                current = GetFrontier(mdd, current);

                current = this.Reset(mdd, current);
                current = mdd.ElimVan2(current);
                
                // Prints current totals of both node-id counters and their increase since the last
                // line, then moves the baselines forward.
                Console.WriteLine("Szaturáció: mddid-" + MDDHelper.GetNodeID(MDDHelper.NodeType.MDD) + " mdd2kid-" + MDDHelper.GetNodeID(MDDHelper.NodeType.MDD2K) + " Dmddid-" + (MDDHelper.GetNodeID(MDDHelper.NodeType.MDD) - id) + " Dmdd2kid-" + (MDDHelper.GetNodeID(MDDHelper.NodeType.MDD2K) - id2k));
                id = MDDHelper.GetNodeID(MDDHelper.NodeType.MDD);
                id2k = MDDHelper.GetNodeID(MDDHelper.NodeType.MDD2K);

                // int.MaxValue from MinNonzero ends the loop as a timelock; theta is checked
                // before Elapse, so the time actually applied never goes past thetaF.
                int elapse = mdd.MinNonzero(current);
                if (elapse == int.MaxValue)
                {
                    break; //timelock
                }
                theta += elapse;
                if (theta > thetaF)
                {
                    break; //time barrier
                }
                Console.WriteLine("Elapse");
                // Shifts time by the step; the following saturation runs with timed set to true,
                // so its SatCache entries stay apart from the untimed ones.
                current = mdd.Elapse(current, elapse);
                Console.WriteLine("Időzített");
                current = RecSaturate(mdd, current.LevelNumber, current, Transposed.No, true);

                Console.WriteLine("Reset");
                current = this.Reset(mdd, current);
                Console.WriteLine("ElimVan");
                current = mdd.ElimVan2(current);
                
                Console.WriteLine("Időzített: mddid-" + MDDHelper.GetNodeID(MDDHelper.NodeType.MDD) + " mdd2kid-" + MDDHelper.GetNodeID(MDDHelper.NodeType.MDD2K) + " Dmddid-" + (MDDHelper.GetNodeID(MDDHelper.NodeType.MDD) - id) + " Dmdd2kid-" + (MDDHelper.GetNodeID(MDDHelper.NodeType.MDD2K) - id2k));
                id = MDDHelper.GetNodeID(MDDHelper.NodeType.MDD);
                id2k = MDDHelper.GetNodeID(MDDHelper.NodeType.MDD2K);

                Console.WriteLine("theta: " + theta);
            }

            // Tray notice through the main form's static icon, shown for 5000 ms.
            PetriTool.FormMain.NotifyIcon.ShowBalloonTip(5000, "Finished!", "Timed reachability generation finished.", ToolTipIcon.Info);

            //Kell a végén
            current = mdd.GetMarkings(current);
            return current;
        }

        /// <summary>
        /// For every timed event this writes its relation (_R, MDD2K) and enable (_E) diagrams,
        /// then its guard group and each event group numbered from 1. The guard and group part goes
        /// through Coloured2KTimedEvent, so every event must be one.
        /// </summary>
        public void WriteMDDs()
        {
            foreach (ITimedEvent e in this.TimedGroups.TimedEvents)
            {

                MDDHelper.MDD2KWriter(e.ToString() + "_R", e.Root, true);
                MDDHelper.MDDWriter(e.ToString() + "_E", e.EnableRoot, true);

                Coloured2KTimedEvent events = e as Coloured2KTimedEvent;

                MDDHelper.MDD2KWriter(e.ToString() + "_RGuard", events.GuardEventGroup.Root, true);
                MDDHelper.MDDWriter(e.ToString() + "_EGuard", (events.GuardEventGroup as ColouredTimedEventGroup).EnableRoot, true);

                for (int i = 0; i < events.EventGroups.Count; i++)
                {
                    ColouredTimedEventGroup eventG = events.EventGroups[i] as ColouredTimedEventGroup;

                    MDDHelper.MDD2KWriter(e.ToString() + "_REG_" + (i + 1), eventG.Root, true);
                    MDDHelper.MDDWriter(e.ToString() + "_EEG_" + (i + 1), eventG.EnableRoot, true);
                }
            }
        }
        #region Initalization
        /// <summary>
        /// Builds the single initial state bottom-up, starting from terminal ONE: each level gets a
        /// node with one edge to the node built just before it. CheckInKill makes each node unique
        /// before it becomes the child of the next level. Events and the two maps on mdd must be in
        /// place before the final Reset uses them.
        /// </summary>
        protected MDDNode Initialize(TMDD mdd)
        {
            groups.InitialMDD2Ks(mdd.LevelsDescriptor);
            groups.CreateEvents();

            mdd.infiniteMap = this.TimedGroups.InfiniteMap;
            mdd.reverseTransitionMap = this.TimedGroups.ReverseTransitionMap;

            MDDNode current = null;
            MDDNode terminalONE = mdd.LevelsDescriptor.TerminalONE;

            // Marking levels 1 to StateLevelCount take value 0 on their only edge, after Confirm
            // is called for that value.
            for (int level = 1; level <= mdd.StateLevelCount; level++)
            {
                Confirm(level, 0);
                current = mdd.NewNode(level);
                current[0] = terminalONE;

                current = mdd.CheckInKill(level, current);
                terminalONE = current;
            }

            // These levels exist only when the two counts differ, the case the code treats as
            // coloured; each gets its single edge at the index InfiniteMap gives for the level.
            if (mdd.StateLevelCount != mdd.BaseLevelCount)
            {
                for (int level = mdd.StateLevelCount + 1; level <= mdd.BaseLevelCount; level++)
                {
                    current = mdd.NewNode(level);
                    MDD2KColouredTimedGroups Tgroup = (MDD2KColouredTimedGroups)this.TimedGroups;
                    var contVariableLevel = Tgroup.reverseVariableMap[level * 2];

                    current[this.TimedGroups.InfiniteMap[level]] = terminalONE;
                    current = mdd.CheckInKill(current.LevelNumber, current);
                    terminalONE = current;
                }
            }
            
            // Levels from BaseLevelCount + 1 up to LevelCount - 1 also start at their InfiniteMap
            // index; the highest node built becomes the root.
            for (int level = mdd.BaseLevelCount + 1; level < mdd.LevelsDescriptor.LevelCount; level++)
            {
                Confirm(level, 0);
                current = mdd.NewNode(level);
                current[this.TimedGroups.InfiniteMap[level]] = terminalONE;
                current = mdd.CheckInKill(current.LevelNumber, current);
                terminalONE = current;
               
            }

            // Reset then rewrites the timed event levels of this one state, and the first
            // saturation starts from that result.
            current = Reset(mdd, current);
            return current;
        }
        #endregion Initialization

        #region Reset
        /// <summary>
        /// For each non-Fix timed event, replaces Ns by the union of EnableTime and DisableTime at
        /// the event's level. Events are handled in sequence, so each one works on the result of
        /// the previous. Fix events are skipped here; GetFrontier is where they are used.
        /// </summary>
        protected MDDNode Reset(TMDD mdd, MDDNode Ns)
        {
            // If is ordinary, deterministic or with memory.
            foreach (ITimedEvent e in this.TimedGroups.TimedEvents)
            {
                /////////////////// Idő behúzása a gráfba ///////////////////
                if (e.IsTimed && e.Distribution.Type != PetriNetBase.Distribution.DistributionType.Fix)
                {
                    // TransitionMap gives the level that carries this event's value.
                    int level = this.TimedGroups.TransitionMap[e];
                    MDDNode Nr1 = this.EnableTime(mdd, level, Ns, e.EnableRoot, e); //Marking remaining
                    MDDNode Nr2 = this.DisableTime(mdd, level, Ns, e.DisableRoot, e);
                    Ns = mdd.UnionNodeLocal(Nr1, Nr2);
                }
                /////////////////// Idő behúzása a gráfba vége ///////////////////
            }

            return Ns;
        }

        /// <summary>
        /// Walks down to the event's level and there keeps only the states that IsEnabled2 finds in
        /// the enable diagram Nr, placing them at new values of that level; nodes below that level
        /// pass through unchanged.
        /// </summary>
        private MDDNode EnableTime(TMDD mdd, int level, MDDNode Ns, MDDNode Nr, ITimedEvent e)
        {
            if (Ns.LevelNumber < level)
                return Ns;

            // Memo goes through the groups' fire cache, keyed by level and the two nodes;
            // DisableTime uses the same cache with the disable diagram as Nr.
            MDDNode Nt = groups.GetFromCacheFire(level, Ns, Nr);
            if (Nt != null)
                return Nt;

            Nt = mdd.NewNode(Ns.LevelNumber);

            if (Ns.LevelNumber == level)
            {
                int c_i = this.TimedGroups.InfiniteMap[level];
                // Values 1 to c_i - 1 keep their place; for example c_i = 4 copies edges 1, 2 and
                // 3, and the EdgeCount bound covers smaller nodes. Value 0 is not copied here.
                for (int i = 1; i < Ns.EdgeCount && i < c_i; i++)
                {
                    if (mdd.StateLevelCount != mdd.BaseLevelCount)
                    {
                        Coloured2KTimedEvent events = (Coloured2KTimedEvent)e;
                        Nt[i] = IsEnabled2(mdd, Ns[i], Nr, events.AffectedVariableLevels);
                    }
                    else
                    {
                        Nt[i] = IsEnabled2(mdd, Ns[i], Nr, null);
                    }
                }

                // Only exponential events carry states at value 0 forward, moving them to value 1.
                if (e.Distribution.Type == PetriNetBase.Distribution.DistributionType.Exponential && !Ns[0].IsZeroNode)
                {
                    Nt[1] = mdd.UnionNodeLocal(Nt[1], IsEnabled2(mdd, Ns[0], Nr, mdd.StateLevelCount != mdd.BaseLevelCount ? ((Coloured2KTimedEvent)e).AffectedVariableLevels : null));
                }

                // States at the infinite index c_i are filtered once and then copied into each
                // value of the uniform range; params 2 and 4 fill values 2, 3 and 4. For an
                // exponential event they go to value 1.
                if (!Ns[c_i].IsZeroNode)
                {
                    MDDNode tmpN4_0 = null;

                    if (mdd.StateLevelCount != mdd.BaseLevelCount)
                    {
                        Coloured2KTimedEvent events = (Coloured2KTimedEvent)e;
                        tmpN4_0 = IsEnabled2(mdd, Ns[c_i], Nr, events.AffectedVariableLevels);
                    }
                    else
                    {
                        tmpN4_0 = IsEnabled2(mdd, Ns[c_i], Nr, null);
                    }

                    if (e.Distribution.Type == PetriNetBase.Distribution.DistributionType.Uniform)
                    {
                        for (int i = (int)e.Distribution.GetParam(1); i <= (int)e.Distribution.GetParam(2); i++)
                        {
                            Nt[i] = mdd.UnionNodeLocal(Nt[i], tmpN4_0);
                        }
                    }
                    else if (e.Distribution.Type == PetriNetBase.Distribution.DistributionType.Exponential)
                    {
                        Nt[1] = mdd.UnionNodeLocal(Nt[1], tmpN4_0);
                    }
                    else
                    {
                        // Reset never passes Fix events, so any type other than uniform or
                        // exponential stops the run with this exception.
                        throw new Exception("Invalid distribution type");
                    }
                }
            }
            else
            {
                // Above the event's level each nonzero child is rebuilt alone, and zero children
                // stay unset.
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    if (!Ns[i].IsZeroNode)
                    {
                        Nt[i] = EnableTime(mdd, level, Ns[i], Nr, e);
                    }
                }
            }

            Nt = mdd.CheckInKill(Nt.LevelNumber, Nt);
            groups.PutInCacheFIRE(level, Ns, Nr, Nt);
            return Nt;
        }

        /// <summary>
        /// At the event's level, folds every value of Ns that IsEnabled3 keeps against the disable
        /// diagram into the single value c_i, so matching states end up only at that index. Other
        /// levels are rebuilt child by child, and Reset unions the result with EnableTime.
        /// </summary>
        private MDDNode DisableTime(TMDD mdd, int level, MDDNode Ns, MDDNode Nr, ITimedEvent e)
        {
            if (Ns.LevelNumber < level)
                return Ns;

            MDDNode Nt = groups.GetFromCacheFire(level, Ns, Nr);
            if (Nt != null)
                return Nt;

            Nt = mdd.NewNode(Ns.LevelNumber);

            if (Ns.LevelNumber == level)
            {
                int c_i = this.TimedGroups.InfiniteMap[level];
                // The loop runs over all edges, including 0 and c_i itself, so each value folds
                // into c_i.
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    if (mdd.StateLevelCount != mdd.BaseLevelCount)
                    {
                        Coloured2KTimedEvent events = (Coloured2KTimedEvent)e;
                        Nt[c_i] = mdd.UnionNodeLocal(Nt[c_i], IsEnabled3(mdd, Ns[i], Nr, events.AffectedVariableLevels));
                    }
                    else
                    {
                        Nt[c_i] = mdd.UnionNodeLocal(Nt[c_i], IsEnabled3(mdd, Ns[i], Nr, null));
                    }
                }
            }
            else
            {
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    if (!Ns[i].IsZeroNode)
                        Nt[i] = DisableTime(mdd, level, Ns[i], Nr, e);
                }
            }

            Nt = mdd.CheckInKill(Nt.LevelNumber, Nt);
            groups.PutInCacheFIRE(level, Ns, Nr, Nt);
            return Nt;
        }

        /// <summary>
        /// Restricts Ns to the paths Nr also allows, level by level: a zero side gives zero, and a
        /// nonzero terminal Nr keeps the rest of Ns. On a level of Ns that Nr skips, every child is
        /// restricted against the same Nr.
        /// </summary>
        private MDDNode IsEnabled2(TMDD mdd, MDDNode Ns, MDDNode Nr, HashSet<int> vars)
        {
            if (Ns.IsZeroNode)
                return Ns;

            if (Nr.IsZeroNode)
                return Nr;

            if (Nr.LevelNumber == 0)
            {
                return Ns;
            }

            // Packs both node ids into one 64-bit key: Ns.Id in the high 32 bits, Nr.Id in the low
            // 32 bits. For example, ids 5 and 7 give 0x0000000500000007. The cache is shared
            // across calls with the same vars set and keyed by this pair, so the same pair must
            // always mean the same result.
            if (!ReferenceEquals(vars, isEnabledCache2Vars))
            {
                isEnabledCache2.Clear();
                isEnabledCache2Vars = vars;
            }
            long key = ((long)Ns.Id << 32 | Nr.Id);
            if (isEnabledCache2.ContainsKey(key))
            {
                return isEnabledCache2[key];
            }

            var Nt = mdd.NewNode(Ns.LevelNumber);
            // On a shared level, children pair by value, and only values below Nr.EdgeCount are
            // kept.
            if (Ns.LevelNumber == Nr.LevelNumber)
            {
                for (int i = 0; i < Nr.EdgeCount; i++)
                {
                    Nt[i] = IsEnabled2(mdd, Ns[i], Nr[i], vars);
                }


                // vars must be non-null in the coloured case, since Contains is called on it;
                // uncoloured callers pass null and the first condition keeps them out. For a level
                // in vars, each Nr value also takes Ns's child at the infinite index, so an
                // infinite value in Ns matches every value of Nr.
                if (mdd.StateLevelCount != mdd.BaseLevelCount && vars.Contains(Ns.LevelNumber))
                {
                    var infNode = mdd.infiniteMap[Ns.LevelNumber];

                    for (int i = 0; i < Nr.EdgeCount; i++)
                    {
                        Nt[i] = mdd.UnionNodeLocal(Nt[i], (IsEnabled2(mdd, Ns[infNode], Nr[i], vars)));
                    }
                }
            }
            else
            {
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    Nt[i] = IsEnabled2(mdd, Ns[i], Nr, vars);
                }
            }

            Nt = mdd.CheckInKill(Nt.LevelNumber, Nt);

            isEnabledCache2.Add(key, Nt);
            return Nt;
        }

        /// <summary>
        /// Works like IsEnabled2 for DisableTime, but the infinite index acts the other way. On a
        /// shared level, children pair only by value. On a level of Ns that Nr skips, if that level
        /// is in vars, every child's result is merged into the infinite index.
        /// </summary>
        private MDDNode IsEnabled3(TMDD mdd, MDDNode Ns, MDDNode Nr, HashSet<int> vars)
        {
            if (Ns.IsZeroNode)
                return Ns;

            if (Nr.IsZeroNode)
                return Nr;

            if (Nr.LevelNumber == 0)
            {
                return Ns;
            }

            // Uses the same packing as the IsEnabled2 key, but it goes into a separate cache. A
            // result of one method is never returned for the other, even for an identical node
            // pair. Like that cache, it is kept only for one vars set.
            if (!ReferenceEquals(vars, isEnabledCache3Vars))
            {
                isEnabledCache3.Clear();
                isEnabledCache3Vars = vars;
            }
            long key = ((long)Ns.Id << 32 | Nr.Id);
            if (isEnabledCache3.ContainsKey(key))
            {
                return isEnabledCache3[key];
            }

            var Nt = mdd.NewNode(Ns.LevelNumber);
            if (Ns.LevelNumber == Nr.LevelNumber)
            {
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    Nt[i] = IsEnabled3(mdd, Ns[i], Nr[i], vars);
                }
            }
            else
            {
                // The same null rule for vars applies here as in IsEnabled2.
                if (mdd.StateLevelCount != mdd.BaseLevelCount && vars.Contains(Ns.LevelNumber))
                {
                    var infNode = mdd.infiniteMap[Ns.LevelNumber];

                    for (int i = 0; i < Ns.EdgeCount; i++)
                    {
                        Nt[infNode] = mdd.UnionNodeLocal(Nt[infNode], IsEnabled3(mdd, Ns[i], Nr, vars));
                    }
                }
                else
                {
                    for (int i = 0; i < Ns.EdgeCount; i++)
                    {
                        Nt[i] = IsEnabled3(mdd, Ns[i], Nr, vars);
                    }
                }
            }

            Nt = mdd.CheckInKill(Nt.LevelNumber, Nt);

            isEnabledCache3.Add(key, Nt);
            return Nt;
        }
        #endregion Reset

        #region Recursive assignment algorithm
        /// <summary>
        /// Starts with inti 0; k must equal Ns's own level.
        /// </summary>
        protected MDDNode RecSaturate(MDD mdd, int k, MDDNode Ns, Transposed transposedKroenecker, bool timed)
        {
            return this.RecSaturate(mdd, k, Ns, transposedKroenecker, timed, 0);
        }

        /// <summary>
        /// Recursive function that focuses saturation on one subtree pointed by the specified node
        /// </summary>
        protected MDDNode RecSaturate(MDD mdd, int k, MDDNode Ns, Transposed transposedKroenecker, bool timed, int inti)
        {
            // The cache is keyed by the node id and the mode, since the two modes fire different
            // events; k is the node's level, and every caller passes Transposed.No. The cache
            // persists across the whole run.
            if (SatCache.ContainsKey(Tuple.Create(Ns.Id, timed)))
            {
                return SatCache[Tuple.Create(Ns.Id, timed)];
            }

            // Rebuilds Ns at level k with already saturated children. Children of a level-k node
            // must sit exactly at k - 1, or the run stops with an exception, so levels may not be
            // skipped. At level 1 the children are taken as they are.
            var Nr = mdd.NewNode(k);

            if (k > 1)
            {

                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    if (Ns[i].IsZeroNode)
                    {
                        continue;
                    }

                    var ds = Ns[i];

                    if (k - 1 != ds.LevelNumber)
                    {
                        throw new Exception("Lehet még jó, de gyanús!");
                    }

                    Nr[i] = RecSaturate(mdd, k - 1, ds, transposedKroenecker, timed, inti);
                }
            }
            else
            {
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    if (!Ns[i].IsZeroNode)
                    {
                        Nr[i] = Ns[i];
                    }
                }
            }

            // Saturate runs on Nr before CheckInKill, so the node is made unique only once it is
            // saturated; the memo maps the original Ns id to that final node.
            this.Saturate(mdd, k, Nr, transposedKroenecker, timed);

            Nr = mdd.CheckInKill(Nr.LevelNumber, Nr);
            SatCache.Add(Tuple.Create(Ns.Id, timed), Nr);
            return Nr;
        }


        #endregion

        #region Operators
        #region Auxilary functions
        /// <summary>
        /// Merges the relation diagrams of the timed events with Fix distribution, finds with
        /// BackBFS the states that have such a step into Ns, and removes them from Ns. With no Fix
        /// events the union stays zero, BackBFS returns zero and Ns comes back unchanged.
        /// </summary>
        protected MDDNode GetFrontier(TMDD mdd, MDDNode Ns)
        {
            MDD2KNode finiteMDD2K = this.groups.Mdd2K.LevelsDescriptor.TerminalZERO;
            foreach (Abstract2KEvent e in this.groups.Events)
            {
                if (e.isTimed && ((ITimedEvent)e).Distribution.Type == PetriNetBase.Distribution.DistributionType.Fix)
                {
                    finiteMDD2K = this.groups.Mdd2K.UnionNodeLocal(finiteMDD2K, e.Root);
                }
            }

            // The cache lives only for this call.
            MDDNode fScript = BackBFS(mdd, Ns, finiteMDD2K, new Dictionary<long, MDDNode>());
            return mdd.DiffrenceNodeLocal(Ns, fScript);
        }

        /// <summary>
        /// Computes the predecessors of Ns under the relation Nr in one backward step with no
        /// iteration, matching level ln of Ns with level 2 * ln of Nr. For each target value k that
        /// Ns holds and Nr can reach, every source value j with a step to k receives the
        /// predecessors of Ns[k] under the lower part of the relation.
        /// </summary>
        private MDDNode BackBFS(TMDD mdd, MDDNode Ns, MDD2KNode Nr, Dictionary<long, MDDNode> cache)
        {
            int ln = Ns.LevelNumber;
            // && binds before ||, so either a nonzero terminal relation or a terminal Ns ends the
            // recursion with Ns as it is.
            if (Nr.LevelNumber == 0 && !Nr.IsZeroNode || ln == 0)
            {
                return Ns;
            }

            if (Ns.IsZeroNode || Nr.IsZeroNode)
            {
                return Ns.ContainerNative.ZeroNode;
            }

            long key = MDD2KGroup.CombineNodeAsKeys(Ns, Nr);

            if (cache.ContainsKey(key))
            {
                return cache[key];
            }

            MDDNode Nt = mdd.NewNode(ln);
            // Nr starts below this level, so the level is untouched; for example ln 3 with Nr at
            // level 4 only recurses into the children.
            if (ln * 2 > Nr.LevelNumber)
            {
                for (int i = 0; i < Ns.EdgeCount; i++)
                {
                    Nt[i] = BackBFS(mdd, Ns[i], Nr, cache);
                }
            }
            else
            {
                using (DisposableList<int> scriptNs = FillScriptL2(Ns, Nr))
                {
                    for (int i = 0; i < scriptNs.Count; i++)
                    {
                        int k = scriptNs[i];
                        using (IntSet S_rows = GetPossibleToStates2(ln, Nr, k))
                        {
                            foreach (int j in S_rows)
                            {
                                MDD2KNode Nk2 = LowerNode(ln, Nr, j, k);
                                MDDNode NpFrontier = BackBFS(mdd, Ns[k], Nk2, cache);
                                Nt[j] = mdd.UnionNodeLocal(NpFrontier, Nt[j]);
                            }
                        }
                    }
                }
            }

            Nt = mdd.CheckInKill(Nt.LevelNumber, Nt);

            cache.Add(key, Nt);
            return Nt;
        }

        /// <summary>
        /// Lists, once each, the target values of level p that Nk can produce and that Np holds. If
        /// Nk is not at level 2p, every nonzero value of Np is listed instead. The caller disposes
        /// the returned list.
        /// </summary>
        private DisposableList<int> FillScriptL2(MDDNode Np, MDD2KNode Nk)
        {
            int p = Np.LevelNumber;
            DisposableList<int> scriptN = DisposableList<int>.GetInstance(4);

            if (Nk.IsZeroNode)
            {
                return scriptN;
            }

            if (p * 2 == Nk.LevelNumber)
            {
                for (int k = 0; k < Nk.EdgeCount; k++)
                {
                    if (!Nk[k].IsZeroNode)
                    {
                        using (IntSet S_k = Nk.GetPossibleToStates(p, k))
                        {
                            foreach (int i in S_k)
                            {
                                if (!Np[i].IsZeroNode && !scriptN.Contains(i))
                                {
                                    scriptN.Add(i);
                                }
                            }
                        }
                    }
                }
            }
            else // (N.level != N_k.level) script := N
            {
                for (int i = 0; i < Np.EdgeCount; i++)
                {
                    if (!Np[i].IsZeroNode && !scriptN.Contains(i))
                    {
                        scriptN.Add(i);
                    }
                }
            }
            return scriptN;
        }

        /// <summary>
        /// Returns the source values j of Nr whose possible targets at this level include i. When
        /// Nr is not at level 2 * levelNumber the level is untouched, and i is its own only source.
        /// The caller disposes the returned set.
        /// </summary>
        private IntSet GetPossibleToStates2(int levelNumber, MDD2KNode Nr, int i)
        {
            IntSet s = IntSet.GetInstance();

            if (levelNumber * 2 != Nr.LevelNumber)
            {
                s.Add(i);
                return s;
            }

            for (int j = 0; j < Nr.EdgeCount; j++)
            {
                if (!Nr[j].IsZeroNode)
                {
                    using (IntSet possibleToStates = Nr.GetPossibleToStates(levelNumber, j))
                    {
                        if (possibleToStates.Contains(i))
                        {
                            s.Add(j);
                        }
                    }
                }
            }
            return s;
        }

        #endregion
        #endregion
        #endregion
    }
}
