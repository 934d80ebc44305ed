using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using PetriNetBase;

using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath {
    /// <summary>
    /// This class help generating multi-state path for a test requirements.
    /// </summary>
    public static class MultistatePathGeneration {

        /// <summary>
        /// Generates path based on the given petri net and its expression is given in GUI as well.
        /// </summary>
        /// <param name="petriNet">The petri net takes to create all path.</param>
        /// <param name="ownerWindow">The window owning the dialogs.</param>
        public static void Run(PetriNet petriNet, IWin32Window ownerWindow) {
            // Without coloured places the coloured groups and bindings used below do not exist, so
            // the run stops here.
            if (petriNet.GetColouredPlaces().Count == 0) {
                MessageBox.Show("This algorithm works only for CPNs.");
                return;
            }

            var ssgData = new MDDSaturationWithMDD2KData(petriNet);
            ssgData.EnableUIInteractions(ownerWindow);

            // Read settings from GUI
            var settingsRead = ssgData.LoadSettingsFromGUI();
            if(settingsRead) {
                // Run state space generation computation in a new thread with larger stack
                MDDAnalysis.RunWithLargerStack(ssgData.Run, "MDDAnalysis thread");
                // Display results in a message
                ssgData.ShowSSGResults();
                // Continue if analysis was successful
                if (ssgData.StateSpace != null && ssgData.StateSpace.Root != null) {
                    MessageBox.Show("Please give the expression in the following format: A | (B & C) | D");
                    FormCTLExpression ctlForm = new FormCTLExpression() { PetriNet = petriNet };
                    DialogResult result = ctlForm.ShowDialog(ownerWindow);
                    if (result == DialogResult.OK) {
                        ColouredConsSatModelChecking msat = new ColouredConsSatModelChecking(ssgData.MDD2KGroups as MDD2KColouredGroups, ssgData.StateSpace, petriNet);
                        Expression ctlExpr = msat.BuildCtlExpressionTree(ctlForm.Expression);
                        // Only a boolean operator at the root can be split into separate
                        // requirements; a single atom or other operator is rejected as the wrong
                        // format.
                        if (ctlExpr is BoolOperator) {
                            MultiBoolOperator msatExpr = MultiBoolOperator.ConvertFromBinaryBoolOperators((BoolOperator)ctlExpr);
                            GeneratePaths(ssgData.MDD2KGroups as MDD2KColouredGroups, msatExpr);
                        } else {
                            MessageBox.Show("Wrong format: " + ctlForm.Expression);
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Generates a trace satisfying every operand of the given expression in any order and shows it.
        /// </summary>
        /// <param name="groups">The coloured groups of the analysed net.</param>
        /// <param name="mbo">The expression whose operands are the requirements.</param>
        public static void GeneratePaths(MDD2KColouredGroups groups, MultiBoolOperator mbo) {
            List<TestRequirement> reqList = new List<TestRequirement>();
            foreach (Expression operand in mbo.Operands)
                reqList.Add(new SingleTestRequirement(operand));
            // All operands become separate single requirements that may be met in any order.
            UnorderedTestRequirements reqs = new UnorderedTestRequirements(reqList, -1);

            IList<ColouredEventBindingPair> trace = GenerateTestSequence(groups, reqs);

            StringBuilder s = new StringBuilder();
            s.AppendLine("TRACE:");
            foreach (var entry in trace)
                s.AppendLine(string.Format("  {0} ({1})", entry.ColouredEvent, entry.Binding));
            MessageBox.Show(s.ToString());
        }

        public static IList<ColouredEventBindingPair> GenerateTestSequence(MDD2KColouredGroups groups, TestRequirement testReq) {
          
            Console.WriteLine("GeneratePaths started.");

            ShortestPath2KColouredGenerationData data = new ShortestPath2KColouredGenerationData(groups);
            data.AlwaysReRunSSG = true; // state space is rerun for each found path. EDD with state space will contain parent information, which will not change after path is found.

            int iter = 0; // iteration
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            List<ColouredEventBindingPair> trace = new List<ColouredEventBindingPair>();

            Console.WriteLine("Trace:");

            // Each round adds at least one satisfied requirement or throws, so the loop ends after
            // at most one round per requirement.
            while (!testReq.IsSatisfied) {
                
                Console.WriteLine("Iter {0} started.", iter);

                var path = data.FindShortestEFPath(testReq.GetNextReqStates(), "Iter " + iter, null, false);

                // A null path means no remaining requirement can be reached from the current start
                // states; iter equals the number of completed rounds.
                if(path == null) {
                    throw new UnableToGeneratePathException(string.Format("Unable to generate path. Only the first {0} requirement was satisfied.", iter));
                }

                foreach (var event_binding_tuple in path) {
                    var temp = ColouredEventBindingPair.FromTuple(event_binding_tuple);
                    trace.Add(temp);
                    Console.WriteLine("   {0} ({1})", temp.ColouredEvent, temp.Binding);

                }

                // The trace length at this point is passed together with the end state, so a
                // requirement records how many steps had been taken when it was met.
                testReq.TrySatisfy(data.LastSymbolicEndState, trace.Count);

                Console.WriteLine("-----------------------------------------------");

                if (!testReq.IsSatisfied) {

                    // Replacing the root with a diagram of only the last reached state makes the
                    // next search start from where this path ended, so the path pieces join into
                    // one continuous trace.
                    EDDEdge fromRootToLastState = AddStateToEDD(data.StateSpaceEDD, data.LastSymbolicEndState);
                    data.StateSpaceEDD.RootEdge = fromRootToLastState;

                    // Run after the root is swapped, so nodes reachable only from the old state
                    // space can be dropped.
                    data.StateSpaceEDD.MaintainNodes();

                }

                iter++;
            }

            stopwatch.Stop();
            Console.WriteLine("Multistate path generation time: {0} s", stopwatch.ElapsedMilliseconds / 1000.0);

            return trace;
        }

        private static EDDEdge AddStateToEDD(EDD edd, SymbolicState symbolicState) {

            // Builds a single-path diagram bottom-up: the chain starts at terminal ONE and each
            // level gets one node whose only edge, selected by the state's value at that level,
            // points to the node built just before.
            EDDNode newChild = edd.LevelsDescriptor.TerminalONE;

            for(int i = 1; i <= symbolicState.TopLevelNumber; i++) {
                EDDNode parent = edd.GetContainer(i).NewNode();
                parent[symbolicState[i]] = EDDEdge.GetInstance(newChild, 0);
                // CheckIn may return an existing equal node instead of the new one, so the
                // returned node must be kept and linked upward, not the one created above.
                parent = edd.GetContainer(i).CheckIn(parent);
                newChild = parent;
            }

            return EDDEdge.GetInstance(newChild, 0);
        }

    }

}
