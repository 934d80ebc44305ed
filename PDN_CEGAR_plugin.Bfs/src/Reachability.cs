using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;

using lpsolve55;

using System.Diagnostics;


namespace PDN_CEGAR_plugin.Bfs
{
    /// <summary>
    /// Decides reachability. It solves the state equation, simulates firing orders of each solution
    /// to get partial solutions, and refines them with increment, jump and distant-invariant
    /// constraints. It stops at the first full solution.
    /// </summary>
    public class Reachability
    {

        private PetriNetMatrix netMatrix;   //stored incidence matrix of the Petri net

        private ICaller form;   //interface for the UI form

        private List<PredicateConstraint> predConstraints;  //list of predicates which must be satisfied in final solution

        private ReachabilityParams reachParams;

        private IncrementBuilder incrementBuilder;

        private List<PartialSolution> psStack;  //stack with partial solutions

        private List<StEqSolution> svStack; //stack with solutions of the state equation

        private List<StEqSolution> jmpStack;    //stack with solution of the state equation with additional transitions that may fire in an order

        private PartialSolutionCatalog psCatalog;   //the existing partial solutions (for intermediate result searching)

        private bool badGuess;  //the alg has guessed and skipped some partial solutions, so it cannot safely finish as "not reachable"

        private bool filteredSolution;  //the alg has filtered a full solution by T-invariants

        private Stopwatch stopwatch;

        /// <summary>
        /// Stop may be called while IsReachable is running. volatile lets the loops see the flag
        /// without further synchronisation.
        /// </summary>
        private volatile bool stopped;  //true if the execution has been manually stopped by user


        //statistics:
        int ps_found;
        int ps_processed;
        int sv_found;
        int sv_processed;

        /// <summary>
        /// Stops reachability alg by forcing it to stop main algorithm loop
        /// </summary>
        public void Stop()
        {
            stopped = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="net">Petri Net itself</param>
        /// <param name="caller">Interface of the calling form</param>
        /// <param name="reachParams">Parameters of the reachability problem</param>
        public Reachability(PetriNetMatrix net, ICaller caller, ReachabilityParams reachParams)
        {
            this.netMatrix = net;
            this.form = caller;

            this.reachParams = reachParams;

            // The builder is bound to the initial marking given here.
            incrementBuilder = new IncrementBuilder(netMatrix, reachParams.InitialMarking, null);

            // Transition conditions go into the same constraint list, so every later solve
            // includes them.
            predConstraints = reachParams.GetConstraints(netMatrix);

            //add some conditioins:
            foreach (var transCond in reachParams.TransitionConditions)
            {
                predConstraints.Add(transCond);
            }
        }

        /// <summary>
        /// Decides if the target marking *m is reachable from the initial marking *m0 in the Petri Net
        /// </summary>
        public bool IsReachable()
        {
            ConsoleHandler.Instance.Form = form;

            psStack = new List<PartialSolution>();
            svStack = new List<StEqSolution>();
            jmpStack = new List<StEqSolution>();

            psCatalog = new PartialSolutionCatalog();

            badGuess = false;
            filteredSolution = false;

            ps_found = ps_processed = sv_found = sv_processed = 0;

            stopwatch = new Stopwatch();    //measuring time of execution
            stopwatch.Start();

            ConsoleHandler.Instance.WriteStartingInfo(netMatrix, reachParams);

            if (Config.GenerateStateSpaceGraph)
                GraphViz.Instance.OpenStream("statespace.dot");

            // Must run before the first solve, so that dead transitions are fixed at zero firings
            // in every solution from the start.
            if (Config.FilterDeadTransitions)
                CreatePredicatesForDeadTransitions();

            // null means the state equation has no solution. Then all stacks stay empty, the loop
            // never runs and the verdict is NotReachable.
            Vector solution = LpSolveTool.Solve(netMatrix, predConstraints, null, reachParams.OptimizedFunction); //solve the state equation by LP solve and get the solution vector

            if (solution != null) //if the state equation has solution
            {
                svStack.Add(new StEqSolution(new ConstrList(), solution, null, false));   //create a solution object without any other constraintss
                sv_found++;
                if (Config.GenerateStateSpaceGraph)
                    GraphViz.Instance.MinimalSolutionFound(svStack[0]);
            }

            int loopcnt = 0;
            // svStack and psStack are taken from the front, so they are processed FIFO. jmpStack
            // is taken from the back, LIFO, and only once both other stacks are empty.
            while ( psStack.Count + svStack.Count + jmpStack.Count > 0 && !stopped)
            {
                if (psStack.Count + svStack.Count > 0)
                {
                    // Even passes drain svStack and odd passes drain psStack. New items produced
                    // during a drain are handled in the same pass when they go to the stack being
                    // drained.
                    if (loopcnt % 2 == 0)
                    {
                        while (svStack.Count > 0)   //first process solutions of the state equation
                        {
                            var act = svStack[0];
                            svStack.RemoveAt(0);

                            var ret = ProcessStateEqSolution(act);
                            if (ret != null) //find full solution
                            {
                                ReportResult(ReachabilityResult.ResultType.Reachable, ret);
                                if(Config.GenerateStateSpaceGraph)
                                    GraphViz.Instance.CloseStream();
                                return true;
                            }
                        }
                        ++loopcnt;
                        // The continue keeps this pass from also draining psStack, so the next
                        // pass, which is odd, handles partial solutions.
                        continue;
                    }

                    while (psStack.Count > 0)   //after empty svStack process partial solutions
                    {
                        var act = psStack[0];   //get first PS from the list
                        psStack.RemoveAt(0);
                        ProcessPartialSolution(act);
                    }
                    ++loopcnt;
                }
                else
                {   //we can proces solutions with jumps if svStack and psStack is empty:
                    // Only one jump solution is moved per step. Its results must run out before
                    // the next one is taken.
                    StEqSolution act = jmpStack[jmpStack.Count - 1];
                    jmpStack.RemoveAt(jmpStack.Count - 1);
                    svStack.Add(act);
                    // Resetting to 0 makes the moved solution be processed on the next pass before
                    // any partial solution.
                    loopcnt = 0;    //new level of solutions, we will be running PS and SV alternatively again
                }
            }

            // The filtered verdict is reported ahead of the bad-guess verdict when both flags are
            // set. Only when neither is set is NotReachable claimed.
            if (filteredSolution)
            {
                ReportResult(ReachabilityResult.ResultType.FilteredSolutions);
            }
            else if (badGuess)  //wrong guess in the alg can result in non-reachability
            {
                ReportResult(ReachabilityResult.ResultType.PossibleBadGuess);
            }
            else
            {
                ReportResult(ReachabilityResult.ResultType.NotReachable);
            }

            if (Config.GenerateStateSpaceGraph)
                GraphViz.Instance.CloseStream();

            return false;
        }

        /// <summary>
        /// Processes the partial solution, i.e. it attempts to create new constraints to break them
        /// </summary>
        /// <param name="actPs">PartialSolution object representing a partial solution</param>
        private void ProcessPartialSolution(PartialSolution actPs)
        {
            ps_processed++;
            ConsoleHandler.Instance.WriteLine("\r\nProcessing partial solution: " + actPs.ToString(), 2);

            List<StEqSolution> newSVs = new List<StEqSolution>();

            //check if the PS can be skipped by filtering methods, e.g. T-invariants:
            PartialSolution simPs = null;
            int filRes = 0;
            if (Config.FilterByTinvariants)
                filRes = actPs.CanBeFilteredByTinvariants(netMatrix, out simPs);
            // Any positive result skips increment refinement for this PS entirely. Only result 1
            // on a non-intermediate PS also searches for better intermediates.
            if (filRes > 0) //partial solution can be filtered by T-invariants filter:
            {
                filteredSolution = true; //we know that the problem cannot be decided in the "not reachable" case, because of possible bad guess
                ConsoleHandler.Instance.WriteLine("\tThis partial solution can be filtered by T-invarinats.", 2);
                ConsoleHandler.Instance.WriteLine("\t\tSimilar PS: " + simPs.ToString(), 2);
                if (Config.GenerateStateSpaceGraph)
                    GraphViz.Instance.PartialSolutionSkipped(actPs, simPs);
                ConsoleHandler.Instance.WriteLine("\t\tFiltering criterion: " + filRes, 2);

                if (!actPs.IsIntermediate && filRes == 1)
                {   //try to find another better intermediate from which we can reach the target marking
                    ConsoleHandler.Instance.WriteLine("\t\tFinding better intermediate PSs:", 2);
                    var betterPSs = actPs.GetIntermediateSolutions(netMatrix, reachParams.InitialMarking, psCatalog);
                    ConsoleHandler.Instance.WriteLine("\t\tFound " + betterPSs.Count + ":", 2);
                    foreach (var iPs in betterPSs)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\t" + iPs.ToString(), 2);
                    }
                    if (Config.GenerateStateSpaceGraph)
                        GraphViz.Instance.BetterStatesFound(actPs, betterPSs);

                    //get their solutions SVs and add them to stack
                    psStack.AddRange(betterPSs);
                    // The new intermediates are also recorded under the same state-equation
                    // solution as actPs.
                    actPs.StateEqSolution.PartialSolutions.AddRange(betterPSs);

                    ps_found += betterPSs.Count;

                    // Skipped for nets with inhibitor arcs.
                    if (Config.TryToPutTokensOnFilteredInvariant && !netMatrix.HasInhibitor)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\tTrying to involve distant invarinats:", 2);
                        StEqSolution newSol = InvolveDistantInvariants(actPs, simPs, betterPSs.Count);
                        if (newSol != null)
                        {
                            ConsoleHandler.Instance.WriteLine("\t\tFound new solution vector: " + newSol.Solution.ToString(true), 2);
                            if (Config.GenerateStateSpaceGraph)
                                GraphViz.Instance.SolutionFoundWithDistantInvariants(actPs, newSol);
                            var level = new SolSpaceLevel();
                            level.StateEqSolutions.Add(newSol);
                            svStack.Add(newSol);
                            sv_found++;
                        }
                        else
                        {
                            ConsoleHandler.Instance.WriteLine("\t\tNo new solution vector was found", 2);
                        }
                    }
                }
                // A filtered PS never reaches the increment-constraint branch.
                return;
            }
            else    //there is no full solution and this PS cannot be filtered
            {
                bool canOccurBadGuess;
                ConstrList incrConstraintCandidates = incrementBuilder.GetIncrementConstraints(actPs, out canOccurBadGuess);  //check repeating pattern in PS

                // badGuess is never cleared during a run. One possible bad guess is enough to
                // block a NotReachable verdict.
                if (canOccurBadGuess)
                    badGuess = true;

                if (incrConstraintCandidates == null || incrConstraintCandidates.Count == 0)    //unfortunately we cannot add any new constraint which could brake this partial solution
                {   
                    ConsoleHandler.Instance.WriteLine("\tNo increment constraints were found for this PS.", 2);
                    if (Config.GenerateStateSpaceGraph)
                        GraphViz.Instance.NoConstraintFound(actPs);
                }
                else
                {
                    ConsoleHandler.Instance.WriteLine("\tFound " + incrConstraintCandidates.Count + " increment constraint(s).", 2);

                    for (int i = 0; i < incrConstraintCandidates.Count; i++)  //for each pattern
                    {
                        ConsoleHandler.Instance.WriteLine("\tProcessing constraint" + (i + 1) + ":", 2);

                        // Each candidate extends its own copy of the parent's constraints, so
                        // sibling candidates never see each other's additions.
                        ConstrList newSVList = actPs.StateEqSolution.Constraints.CreateCopy();    //take constraints from the original solution of the SE and create new list of constraints

                        IConstraint newConstr = incrConstraintCandidates[i];
                        ConsoleHandler.Instance.WriteLine("\t\t- " + newConstr, 3);
                        
                        newSVList.Add(newConstr);  //add increment constraint

                        Vector newSV = LpSolveTool.Solve(netMatrix, predConstraints, newSVList, reachParams.OptimizedFunction); //solve state eq with new addition

                        if (newSV != null) //if there is solution, create new object StEqSolution and add it to SV stack
                        {
                            ConsoleHandler.Instance.WriteLine("\tFound new solution vector: " + newSV.ToString(true), 2);
                            // The parent link is what ReportResult follows to print the solution
                            // trace.
                            newSVs.Add(new StEqSolution(newSVList, newSV, actPs.StateEqSolution, actPs.IsIntermediate));
                            if (Config.GenerateStateSpaceGraph)
                                GraphViz.Instance.SolutionFoundWithIncrement(actPs, newSVs[newSVs.Count-1], newConstr);
                        }
                        else
                        {
                            ConsoleHandler.Instance.WriteLine("\tNo new solution vector was found.", 2);
                        }
                    }
                    if (newSVs.Count > 0)
                    {
                        svStack.AddRange(newSVs);
                        sv_found += newSVs.Count;
                    }
                    else
                    {
                        if (Config.GenerateStateSpaceGraph)
                            GraphViz.Instance.NoSolutionFoundWithIncrement(actPs);
                    }
                }
            }
        }

        /// <summary>
        /// Processes a solution of the state equation, creates new partial solutions and distinguishs if it is a full one.
        /// This is actually tuning of the state eq solution.
        /// </summary>
        /// <param name="steqsol">A solution of the state equation which represents a space of possible trajectories</param>
        /// <returns>Full solution if we are lucky. Otherwise returns null and partial solutions are added to the stack instead.</returns>
        private PartialSolution ProcessStateEqSolution(StEqSolution steqsol)
        {
            ConsoleHandler.Instance.WriteLine("\r\nProcessing state equation solution: " + steqsol.Solution.ToString(true), 1);
            sv_processed++;

            // Runs before TransformJumps and RemoveRedundancy change steqsol.Constraints, so the
            // jump solutions copy the constraints as they were before those calls.
            List<StEqSolution> jmpSms = GetSolutionsWithJumps(steqsol);
            if (jmpSms.Count > 0)
            {
                jmpStack.AddRange(jmpSms);
                sv_found += jmpSms.Count;
                ConsoleHandler.Instance.WriteLine("\tFound " + jmpSms.Count + " new solution(s) with jumps.", 1);
                foreach (var sm in jmpSms)
                {
                    ConsoleHandler.Instance.WriteLine("\t\t- " + sm.Solution.ToString(true), 2);
                }
                if (Config.GenerateStateSpaceGraph)
                    GraphViz.Instance.SolutionsFoundWithJumps(steqsol, jmpSms);
            }

            steqsol.Constraints.TransformJumps(steqsol.Solution);
            int red = steqsol.Constraints.RemoveRedundancy();   //reduce redundant constraints
            if (red > 0)
                ConsoleHandler.Instance.WriteLine("\tRemoved " + red + " redundant constraints", 4);

            List<PartialSolution> newPSs = GetPartialSolutions(steqsol); //attempt to fire transitions from initial marking and generate all possible partial solutions

            ps_found += newPSs.Count;

            // GetPartialSolutions returns a one-element list when it finds a full solution. A
            // single non-full PS is still checked by IsFullSolution.
            if(newPSs.Count == 1 && newPSs[0].IsFullSolution)
            {
                if (Config.GenerateStateSpaceGraph)
                    GraphViz.Instance.FullSolutionFound(steqsol, newPSs[0]);
                return newPSs[0]; //return full solution
            }

            psStack.AddRange(newPSs);   //add partial solutions to the stack

            // Attached only when the T-invariant filter is on, since that filter is what reads
            // them.
            if (Config.FilterByTinvariants)
                steqsol.PartialSolutions.AddRange(newPSs);  //state eq solution added temporary to each of them

            ConsoleHandler.Instance.WriteLine("\tFound " + newPSs.Count + " partial solution(s).", 1);
            if (Config.LogToConsole >= 2)
                foreach (var ps in newPSs)
                {
                    ConsoleHandler.Instance.WriteLine("\t\t" + ps.ToString(), 2);
                }

            if (Config.GenerateStateSpaceGraph)
                GraphViz.Instance.PartialSolutionsFound(steqsol, newPSs);

            return null;
        }

        /// <summary>
        /// Simulates firing transitions from initial marking according to the firing vector.
        /// It excludes partial solutions which contain solution vector smaller or equal to some already found PS.
        /// It excludes partial solutions which are not reachable according to Rank test.
        /// </summary>
        /// <param name="steqsol">A solution of the state equation which represents a space of possible trajectories, a rank test is done to it</param>
        /// <returns>Set of partial solutions</returns>
        private List<PartialSolution> GetPartialSolutions(StEqSolution steqsol)
        {
            List<PartialSolution> newPSs = new List<PartialSolution>(); //set containing all new partial solutions

            // A state is a pair of marking and remaining firing vector. Two equal pairs have
            // identical subtrees, so with subtree omission the second one is skipped.
            HashSet<MarkingRemainderPair> treestates = new HashSet<MarkingRemainderPair>();

            List<MarkingTreeNode> stack = new List<MarkingTreeNode>();
            List<int> firingSequence = new List<int>();
            // Depth-first walk over firing orders. Each node consumes its TransitionsToFire list
            // in turn, and stack holds the ancestors together with their unconsumed candidates.
            MarkingTreeNode act = new MarkingTreeNode(reachParams.InitialMarking, steqsol.Solution, netMatrix);
            while (true)    //this process simulates all possible trajectories created from the state equation solution (at leased subset of them), 
            {               //i.e. subset of all possible trajectories which can be created from a solution of the state equation
                if (stopped)
                    break;

                if (act.TransitionsToFire.Count > 0) //if some transitions can be fired
                {
                    //fire one
                    int transition = act.TransitionsToFire[0];
                    act.TransitionsToFire.RemoveAt(0);  //remove it
                    firingSequence.Add(transition);   //create a firing trajectory
                    // The node itself is pushed after its candidate is removed, so returning to it
                    // resumes with the next candidate.
                    stack.Add(act);

                    Vector m = netMatrix.FireTransition(act.Marking, transition);  //fire transition, result is new marking
                    Vector r = new Vector(act.Remaining);   //and decrese values in the Remaining vector
                    // Example: remaining [2,1] after firing transition 0 gives [1,1].
                    r[transition]--; 
                    MarkingRemainderPair statPair = new MarkingRemainderPair(m, r); //try match with some of previous states

                    if (Config.UseSubtreeOmission && treestates.Contains(statPair))  //check if the state is already in tree, if yes, skip this tree node (subtree omission)
                    {   
                        // Undo the push and the sequence entry. act is unchanged, so the next
                        // iteration tries its next candidate.
                        firingSequence.RemoveAt(firingSequence.Count - 1);    //revert firing of the transition
                        stack.RemoveAt(stack.Count - 1);
                    }
                    else
                    {
                        MarkingTreeNode next = new MarkingTreeNode(m, r, netMatrix);    //create next marking node
                        act = next;

                        if(Config.UseSubtreeOmission)
                            treestates.Add(statPair);   //add to rank test set
                    }
                }
                else
                {
                    // Nodes that run out of candidates without being leaves produce no PS and are
                    // just popped.
                    if (act.IsLeaf)    //if no transition is possible, create a new partial solution SM and leaf respectively
                    {
                        PartialSolution newPs = new PartialSolution(steqsol, new Vector(firingSequence), act.Marking);    //create new PS

                        if (newPs.IsFullSolution)
                        {
                            List<PartialSolution> ret = new List<PartialSolution>();
                            ret.Add(newPs);
                            // A full solution returns at once, and PSs collected so far from this
                            // tree are dropped.
                            return ret;    //full solution found
                        }

                        // With StorePartialSolutions on, a PS already in the catalog from any
                        // earlier solution is not added again.
                        if (!Config.StorePartialSolutions || !psCatalog.Contains(newPs))
                        {
                            newPSs.Add(newPs);

                            if(Config.StorePartialSolutions)
                                psCatalog.Add(newPs);   //add to the catalog
                        }
                    }

                    // An empty stack here means the root's candidates are used up.
                    if (stack.Count == 0)   //if the three is completely proccesed, break
                        break;
                    act = stack[stack.Count - 1];   //go to parent
                    stack.RemoveAt(stack.Count - 1);
                    firingSequence.RemoveAt(firingSequence.Count - 1);
                }
            }

            return newPSs;
        }

        /// <summary>
        /// Creates another solutions of the state equation with additional transitions that may fire 
        /// </summary>
        /// <param name="steqsol">Source solution of the state equation</param>
        /// <remarks>Although these solutions look like partial solutions they cannot be stored in
        /// partial solution catalog because infinitely many partial solution with the number of jumps 
        /// higher than zero can be created.</remarks>
        private List<StEqSolution> GetSolutionsWithJumps(StEqSolution steqsol)
        {
            List<StEqSolution> ret = new List<StEqSolution>();
            HashSet<Vector> resSVs = new HashSet<Vector>();

            for (int i = 0; i < netMatrix.TransitionCount; i++)
            {
                ConstrList newSVList = steqsol.Constraints.CreateCopy();
                // One extra solve per transition, each adding a JumpConstraint for transition i
                // built from its current count minus one. For example, a count of 3 gives 2.
                newSVList.Add(new JumpConstraint(i, netMatrix.TransitionCount, steqsol.Solution[i] - 1));

                Vector newSV = LpSolveTool.Solve(netMatrix, predConstraints, newSVList, reachParams.OptimizedFunction);
                // Duplicates are dropped according to Vector's own equality.
                if (newSV != null && !resSVs.Contains(newSV))
                {
                    resSVs.Add(newSV);
                    // These solutions take steqsol's parent, so in a trace they sit beside steqsol
                    // and not below it.
                    ret.Add(new StEqSolution(newSVList, newSV, steqsol.Parent, false));
                }
            }

            return ret;
        }

        /// <summary>
        /// Creates additional constraints for transitions of the invariant TransSet and solves the state equation with the constraints.
        /// It attempts to put tokens on already filtered invariant in order to jump to its "easier" variant (see the paper).
        /// </summary>
        private StEqSolution InvolveDistantInvariants(PartialSolution actPs, PartialSolution familiarPS, int betterStateCount)
        {
            HashSet<int> diffTransitions = PartialSolution.GetDifferenceTransitions(actPs, familiarPS, netMatrix);

            TinvChain invChain = null;
          
            // A filtered similar PS with better states found reuses that PS's whole invariant
            // chain instead of building one.
            if (familiarPS.IsFiltered && betterStateCount > 0)
            {
                actPs.DistantInvariants = invChain = familiarPS.DistantInvariants;
            }
            else
            {
                bool invNeeded = false;
                foreach (var diff in diffTransitions)
                {
                    // A new invariant is needed as soon as one differing transition is outside the
                    // largest known distant invariant, or when there is none.
                    if (familiarPS.DistantInvariants.GetLargestInv() == null || !familiarPS.DistantInvariants.GetLargestInv().Contains(diff))
                    {
                        invNeeded = true;
                        break;
                    }
                }

                if (invNeeded)
                {
                    HashSet<int> invSum = new HashSet<int>();
                    if (familiarPS.DistantInvariants.GetLargestInv() != null)
                    {
                        foreach (var dist in familiarPS.DistantInvariants.GetLargestInv())
                        {
                            invSum.Add(dist);
                        }
                    }
                    foreach (var diff in diffTransitions)
                    {
                        invSum.Add(diff);
                    }
                    // actPs gets the familiar chain extended by the union, but only the union
                    // itself is turned into constraints here.
                    actPs.DistantInvariants = familiarPS.DistantInvariants.CloneAndAdd(invSum);
                    invChain = new TinvChain();
                    invChain.Add(invSum);
                }
            }

            if (invChain != null)
            {
                List<IConstraint> newConstrs = new List<IConstraint>();
                foreach (var tInv in invChain)
                {
                    ConsoleHandler.Instance.Write("\t\t\tT-invariant: ", 2);
                    foreach (var inv in tInv)
                    {
                        ConsoleHandler.Instance.Write("t" + inv + " ", 2);
                    }
                    ConsoleHandler.Instance.WriteLine(2);
                    HashSet<int> PsForInv = PartialSolution.GetPlacesForTransitions(tInv, netMatrix);   //create a place set from the transition set

                    ConsoleHandler.Instance.Write("\t\t\t\tPlace(s) to put tokens on: ", 3);
                    foreach (var p in PsForInv)
                    {
                        ConsoleHandler.Instance.Write("p" + p + " ", 3);
                    }
                    ConsoleHandler.Instance.WriteLine(3);

                    STXtuple stx = new STXtuple()
                    {
                        S = PsForInv
                    };

                    // Remainder is raised by one for each invariant transition so that the
                    // increment constraint is computed for one more pass of the invariant.
                    foreach (var trans in tInv) //create new G incrementally by one (see the paper)
                    {
                        actPs.Remainder[trans]++;
                    }

                    IncrementConstraint newConstr = incrementBuilder.CalculateIncrementConstraint(stx, 1, actPs);   //calculate constraints for each place

                    // Restores Remainder, because actPs and its remainder remain in use after this
                    // call.
                    foreach (var trans in tInv) //recover G
                    {
                        actPs.Remainder[trans]--;
                    }

                    if (newConstr != null)
                    {
                        newConstrs.Add(newConstr);
                        ConsoleHandler.Instance.WriteLine("\t\t\t\tConstraint: " + newConstr.ToString(), 4);
                    }
                    else
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\t\tNo constraint was found for this invariant", 4);
                        // If any invariant yields no constraint, the whole attempt is dropped and
                        // no partial set is solved.
                        newConstrs = null;
                        break;
                    }
                }
                if (newConstrs != null)
                {
                    ConstrList ls = actPs.StateEqSolution.Constraints.CreateCopy();
                    foreach (var newc in newConstrs)
                    {
                        ls.Add(newc);
                    }

                    Vector newSV = LpSolveTool.Solve(netMatrix, predConstraints, ls, reachParams.OptimizedFunction);   //solve state eq with new addition

                    // Marked intermediate, so its later PSs carry IsIntermediate.
                    if (newSV != null) 
                        return new StEqSolution(ls, newSV, actPs.StateEqSolution, true);
                }

            }

            return null;
        }

        /// <summary>
        /// A transition counts as dead only if it is disabled at m0 by the arc test and also fails
        /// the usability test. Each dead transition gets x[t] = 0 added to predConstraints.
        /// </summary>
        private void CreatePredicatesForDeadTransitions()
        {
            //check if there are some transition which are dead from M0:
            Vector cons = new Vector(netMatrix.PlaceCount);
            bool any = false;
            for (int t = 0; t < netMatrix.TransitionCount; t++)
            {
                //if it is disabled by the arc test:
                if (netMatrix.IsDisabledByArc(reachParams.InitialMarking, t))
                {
                    //construct border constraint:
                    for (int p = 0; p < netMatrix.PlaceCount; p++)
                    {
                        cons[p] = netMatrix.GetPT(p, t);
                    }
                    //if the transition cannot be satisfied by test that is stronger than state equation, 
                    //we consider it non-fireable:
                    if (!LpSolveTool.TransitionUsabilityTest(netMatrix, reachParams.InitialMarking, cons))
                    {
                        //set a PredicateConstraint that corresponds to !pre(x[t] > 0)
                        ConsoleHandler.Instance.WriteLine("Transition " + t + " is dead.", 3);
                        any = true;
                        // Example: with 3 transitions and t=1, the coefficients are [0,1,0] with
                        // EQ 0.
                        int[] coefs = new int[netMatrix.TransitionCount];
                        for (int i = 0; i < netMatrix.TransitionCount; i++)
                        {
                            if (i == t)
                            {
                                coefs[i] = 1;
                            }
                            else
                            {
                                coefs[i] = 0;
                            }
                        }
                        var pred = new PredicateConstraint(coefs, lpsolve.lpsolve_constr_types.EQ, 0);
                        predConstraints.Add(pred);
                    }
                }
            }
            if(!any)
                ConsoleHandler.Instance.WriteLine("No dead transitions found.", 3);
            ConsoleHandler.Instance.WriteLine("", 3);
        }

        private void ReportResult(ReachabilityResult.ResultType result, PartialSolution solution = null)
        {
            stopwatch.Stop();

            // A stop by the user overrides whatever verdict was passed in.
            if (stopped)
            {
                ConsoleHandler.Instance.WriteLine("Stopped by the user.", 0);
                result = ReachabilityResult.ResultType.Stopped;
            }
            else
            {
                switch (result)
                {
                    case ReachabilityResult.ResultType.Reachable:
                        ConsoleHandler.Instance.WriteLine("Full solution found, marking is REACHABLE", 0);
                        // solution is non-null only for Reachable. The other verdicts pass no
                        // solution.
                        ConsoleHandler.Instance.WriteLine("Solution vector: " + solution.StateEqSolution.Solution, 0);
                        var sm = solution.StateEqSolution;
                        ConsoleHandler.Instance.WriteLine("Solution trace:", 2);
                        while (sm != null)
                        {
                            ConsoleHandler.Instance.WriteLine(sm.Solution.ToString(true), 2);
                            sm = sm.Parent;
                        }
                        break;

                    case ReachabilityResult.ResultType.NotReachable:
                        ConsoleHandler.Instance.WriteLine("No full solution found, marking is NOT REACHABLE", 0);
                        break;

                    case ReachabilityResult.ResultType.FilteredSolutions:
                        ConsoleHandler.Instance.WriteLine("No full solution found, but some were filtered, the problem CANNOT BE DECIDED", 0);
                        break;

                    case ReachabilityResult.ResultType.PossibleBadGuess:
                        ConsoleHandler.Instance.WriteLine("No full solution found, but bad guesses could occur, the problem CANNOT BE DECIDED", 0);
                        break;
                }
            }

            float ms = (float)stopwatch.ElapsedMilliseconds;
            string scale = " ms";
            // Runs longer than 10000 ms are shown in seconds. For example, 12500 ms prints as 12.5
            // s.
            if (ms > 10000)
            {
                ms /= 1000;
                scale = " s";
            }
            ConsoleHandler.Instance.WriteLine("Runtime: " + ms + scale, 0);
            ConsoleHandler.Instance.WriteLine(string.Format("SV found/processed: {0}/{1}", sv_found, sv_processed), 0);
            ConsoleHandler.Instance.WriteLine(string.Format("PS found/processed: {0}/{1}", ps_found, ps_processed), 0);
            // The callback runs for every outcome, including a stop.
            form.ReachabilityFinishedCallback(new ReachabilityResult(result, reachParams.InitialMarking, solution));
        }
    }
}
