/*
 * Builds an edge-valued decision diagram that pairs the markings of a timed Petri net, coloured or
 * not, with the times at which they were reached. Run creates level groups, sizes a TMDD and an
 * EDD from them and calls EarliestReach. EarliestReach loops over saturation, frontier, reset and
 * vanishing elimination, then advances time by the smallest nonzero delay. Each round's markings
 * are copied into EDD nodes by CopyFromMDD, tagged with the round's time and merged through
 * EDD.UnionMinLocal. ShowSSGResults reads the diagram and timings that Run stores, so it needs Run
 * to have finished first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class EarliestReachabilityData : TimedReachabilityData
    {
        private EDD earliestReachEDD;

        public EarliestReachabilityData(PetriNet petriNet)
            : base(petriNet)
        {
            // For coloured nets the inherited factory is cleared here; Run then builds its own
            // diagrams from the groups.
            if (isColoured)
            {
                factory = null;
            }
        }

        public override void Run()
        {
            DateTime runtime = MDDHelper.CreateRuntimeTimer();
            petriNet.ResetNet();

            if (isColoured)
            {
                groups = new MDD2KColouredTimedGroups();
            }
            else
            {
                // This is a timed non coloured Petri net
                groups = new MDD2KUnColouredTimedGroups();
            }
            // Groups must exist before the level descriptor, whose level count comes from
            // GroupCount.
            groups.CreateGroups(petriNet, levelDecompositionMode, null); 
            LevelsDescriptor<MDDNode, MDDFactory> timedLevelDesc = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = timedLevelDesc;

            Console.WriteLine("[MDD2K]Groups created.");

            TMDD mdd = null;

            if (isColoured)
            {
                MDD2KColouredTimedGroups g = (MDD2KColouredTimedGroups)groups;
                // Coloured nets pass MaxVariableLevel and MaxStateLevel separately, while the
                // uncoloured branch passes MaxStateLevel for both.
                mdd = new TMDD(timedLevelDesc, g.MaxVariableLevel, g.MaxStateLevel);
                LevelsDescriptor<EDDNode, EDDFactory> eddLevelDesc = new LevelsDescriptor<EDDNode, EDDFactory>(
                    (groups as MDD2KColouredTimedGroups).MaxStateLevel + 1);
                earliestReachEDD = new EDD(eddLevelDesc);
            }
            else
            {
                MDD2KUnColouredTimedGroups g = (MDD2KUnColouredTimedGroups)groups;
                mdd = new TMDD(timedLevelDesc, g.MaxStateLevel, g.MaxStateLevel);
                LevelsDescriptor<EDDNode, EDDFactory> eddLevelDesc = new LevelsDescriptor<EDDNode, EDDFactory>(
                    (groups as MDD2KUnColouredTimedGroups).MaxStateLevel + 1);
                earliestReachEDD = new EDD(eddLevelDesc);
            }

            mdd.Root = null;

            // The recursive saturation can exhaust the stack. On that exception the timing fields
            // keep their old values, a message box appears only when UI interaction is enabled,
            // and the method returns early.
            try
            {
                DateTime ssgTime = MDDHelper.CreateRuntimeTimer();
                earliestReachEDD.RootEdge = EarliestReach(mdd, earliestReachEDD);
                ssgGenTime = MDDHelper.EndRuntimeTimerTS(ssgTime);
            }
            catch (InsufficientExecutionStackException)
            {
                if (enabledUIInteractions)
                {
                    MessageBox.Show("Stack overflow. (Stack size: " + Properties.Settings.Default.MaxStackSizeInMB + " MB)", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                mdd.Root = null;
                return;
            }
            // Total time is measured from the start of Run, so it includes group and diagram setup
            // as well as the generation time.
            ssgGenTotalTime = MDDHelper.EndRuntimeTimerTS(runtime);

            Console.WriteLine("Earliest Reachability finished. Total elapsed time: {0}", MDDHelper.ElapsedTimeToString(ssgGenTotalTime));
        }

        public override void ShowSSGResults()
        {
            FormSSGFinished formSSGFinished = new FormSSGFinished(null, earliestReachEDD);
            formSSGFinished.SaveGroupDataButtonsEnabled = false;
            formSSGFinished.AddStatisticRow("Model:", petriNet.GetRootNet().Name);
            formSSGFinished.AddStatisticRow("Total runtime:", MDDHelper.ElapsedTimeToString(ssgGenTotalTime));
            formSSGFinished.AddStatisticRow("Runtime of saturation algorithm:", MDDHelper.ElapsedTimeToString(ssgGenTime));
            formSSGFinished.AddStatisticRow("Levels in MDD:", earliestReachEDD.LevelsDescriptor.LevelCount.ToString());
            formSSGFinished.AddStatisticRow("Used algoritm:", "Earliest Reachability");

            formSSGFinished.ShowDialog();
        }

        /// <summary>
        /// Stores mdd in the inherited tmdd field before any helper runs. The first round is done
        /// outside the loop and is recorded at time 0. The loop then repeats the same steps until
        /// the union of visited states stops changing. The final EDD edge is returned.
        /// </summary>
        private EDDEdge EarliestReach(TMDD mdd, EDD edd)
        {
            tmdd = mdd;
            MDDNode start = Initialize(mdd);  //MDD node containing the initial state | Vanishing marking

            int time = 0;
            start = RecSaturate(mdd, start.LevelNumber, start, Transposed.No, false);
            start = GetFrontier(mdd, start);
            start = Reset(mdd, start);
            start = mdd.ElimVan2(start);
            MDDNode ev = mdd.GetMarkings(start);
            EDDEdge ev_edd = MakeEvMdd(0, ev, edd);
            // With a smallest delay of 3, time goes from 0 to 3 and Elapse moves the state set
            // forward by 3.
            int t = mdd.MinNonzero(start);
            time += t;

            start = mdd.Elapse(start, t);

            MDDNode u = start;

            while (true) //repeat 
            {
                MDDNode tmp = u;
                //timed saturation
                start = RecSaturate(mdd, start.LevelNumber, start, Transposed.No, true);  //|  application of firing rule
                start = RecSaturate(mdd, start.LevelNumber, start, Transposed.No, false); //|
                start = GetFrontier(mdd, start);
                start = Reset(mdd, start);
                start = mdd.ElimVan2(start);

                ev = mdd.GetMarkings(start);
                // Markings are tagged with time before it is advanced below, so they carry the
                // time of the round in which they were found.
                ev_edd = EDD.UnionMinLocal(ev_edd, MakeEvMdd(time, ev, edd));

                t = mdd.MinNonzero(start);
                time += t;
                start = mdd.Elapse(start, t);

                u = mdd.UnionNodeLocal(u, start);
                // This is a reference comparison. The loop ends only when UnionNodeLocal returns
                // the very node object it was given, which means no new states were added this
                // round.
                if (tmp == u)
                    break;

                Console.WriteLine("theta: " + time);
            }

            FormMain.NotifyIcon.ShowBalloonTip(5000, "Finished!", "Earliest reachability generation finished.", ToolTipIcon.Info);
            
            return ev_edd;
        }

        /// <summary>
        /// A new nodeMap is made for each call, so node sharing applies only within a single copy.
        /// </summary>
        private EDDEdge MakeEvMdd(int time, MDDNode node, EDD edd)
        {
            Dictionary<int, EDDNode> nodeMap = new Dictionary<int, EDDNode>();
            EDDNode evNode = CopyFromMDD(node, nodeMap, edd);
            EDDEdge edge = EDDEdge.GetInstance(evNode, time);
            
            return edge;
        }

        /// <summary>
        /// Recursively copies an MDD into the EDD, memoized by node Id so that shared subgraphs are
        /// copied once. Zero edges are left unset. Nonzero edges get the value 0, and at level 1
        /// they point to TerminalONE.
        /// </summary>
        private EDDNode CopyFromMDD(MDDNode node, Dictionary<int, EDDNode> nodeMap, EDD edd)
        {
            if (nodeMap.ContainsKey(node.Id))
            {
                return nodeMap[node.Id];
            }

            EDDNode evNode = edd.NewNode(node.LevelNumber);

            if (node.LevelNumber == 1) // terminal
            {
                for (int i = 0; i < node.EdgeCount; i++)
                {
                    if (!node[i].IsZeroNode)
                    {
                        evNode[i] = EDDEdge.GetInstance(edd.LevelsDescriptor.TerminalONE, 0);
                    }
                }
            }
            else
            {
                for (int i = 0; i < node.EdgeCount; i++)
                {
                    if (!node[i].IsZeroNode)
                    {
                        evNode[i] = EDDEdge.GetInstance(CopyFromMDD(node[i], nodeMap, edd), 0);
                    }
                }
            }

            // CheckIn may return an existing equal node. The returned node is the one that gets
            // mapped and used.
            evNode = evNode.ContainerNative.CheckIn(evNode);
            nodeMap.Add(node.Id, evNode);
            
            return evNode;
        }
    }
}
