/*
 * Searches for a firing sequence of the net that satisfies the constraints taken from reachParams,
 * and reports Reachable, NotReachable, an undecided outcome or Stopped. LpSolveTool.Solve gives a
 * solution vector of the state equation, and GetPartialSolutions fires it from the initial
 * marking. Each partial solution left over is either filtered by T-invariants or turned into
 * increment constraints that yield new vectors. IsReachable drives this through
 * solutionSpaceStack, while ProcessStateEqSolution and ProcessPartialSolution add siblings to the
 * top level or push new levels. The counters and the badGuess and filteredSolution flags are
 * shared by these methods and reset at the start of each IsReachable call; the result reaches the
 * ICaller through ReportResult.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;

using lpsolve_constr_types = lpsolve55.lpsolve.lpsolve_constr_types;

namespace PDN_CEGAR_plugin.New
{
    public class Reachability
    {
        private PetriNetMatrix netMatrix;
        private ICaller form;
        /// <summary>
        /// Constraints passed to every LP solve: reachParams' constraints and transition
        /// conditions, plus, when Config.FilterDeadTransitions is set, one zero-count equation per
        /// dead transition, added at the start of IsReachable.
        /// </summary>
        private List<PredicateConstraint> predConstraints;
        private ReachabilityParams reachParams;
        private IncrementBuilder incrementBuilder;

        /// <summary>
        /// Depth-first work stack. Each level holds state equation solutions and partial solutions
        /// still to be processed, the top level is always worked on first, and a level is popped
        /// only when both of its lists are empty.
        /// </summary>
        private Stack<SolSpaceLevel> solutionSpaceStack;
        /// <summary>
        /// Partial solutions already met in this run. GetPartialSolutions skips these when
        /// Config.StorePartialSolutions is set, and the catalog is passed on to
        /// GetIntermediateSolutions.
        /// </summary>
        private PartialSolutionCatalog psCatalog;

        /// <summary>
        /// badGuess is set when the increment builder reports a bad guess, and filteredSolution
        /// when any partial solution is filtered by T-invariants. If no full solution turns up,
        /// filteredSolution takes precedence over badGuess in the verdict, and with neither flag
        /// set the answer is NotReachable.
        /// </summary>
        private bool badGuess;
        private bool filteredSolution;

        private Stopwatch stopwatch;
        /// <summary>
        /// Volatile so that a Stop call from another thread is seen by the main loop and by
        /// GetPartialSolutions. IsReachable never clears it, so after Stop every later call on this
        /// instance reports Stopped.
        /// </summary>
        private volatile bool stopped;

        /// <summary>
        /// Counters for the final report: solution vectors (SV) and partial solutions (PS), each
        /// counted as found and as processed.
        /// </summary>
        private int ps_found;
        private int ps_processed;
        private int sv_found;
        private int sv_processed;

        public void Stop()
        {
            stopped = true;
        }

        public Reachability(PetriNetMatrix net, ICaller caller, ReachabilityParams reachParams)
        {
            netMatrix = net;
            form = caller;
            this.reachParams = reachParams;
            incrementBuilder = new IncrementBuilder(netMatrix, reachParams.InitialMarking, null);

            predConstraints = reachParams.GetConstraints(netMatrix);
            foreach (PredicateConstraint p in reachParams.TransitionConditions)
            {
                predConstraints.Add(p);
            }
        }

        /// <summary>
        /// Resets all per-run state, solves the state equation once with no extra constraints to
        /// get the root solution, then works the stack until a full solution is found, the stack
        /// empties or Stop is called. Returns true only for a full solution, and every ending
        /// reports through ReportResult.
        /// </summary>
        public bool IsReachable()
        {
            // ConsoleHandler is a shared instance, so its form is set again on every run.
            ConsoleHandler.Instance.Form = form;
            solutionSpaceStack = new Stack<SolSpaceLevel>();
            psCatalog = new PartialSolutionCatalog();
            badGuess = false;
            filteredSolution = false;

            ps_found = ps_processed = sv_found = sv_processed = 0;

            stopwatch = new Stopwatch();
            stopwatch.Start();

            // init
            ConsoleHandler.Instance.WriteStartingInfo(netMatrix, reachParams);
            if (Config.GenerateStateSpaceGraph)
            {
                GraphViz.Instance.OpenStream("statespace.dot");
            }

            // add predicates for dead transitions
            if (Config.FilterDeadTransitions)
            {
                // This has to run before the root solve so that the dead-transition equations
                // constrain every solution vector.
                CreatePredicatesForDeadTransitions();
            }

            // find out minimal solution (root state)
            Vector sol = LpSolveTool.Solve(netMatrix, predConstraints, null, reachParams.OptimizedFunction);
            // With no LP solution the stack stays empty and the loop is skipped; since neither
            // flag can be set yet, the result is NotReachable, or Stopped after a Stop call.
            if (sol != null)
            {
                SolSpaceLevel level = new SolSpaceLevel();
                level.StateEqSolutions.Add(new StEqSolution(new ConstrList(), sol, null, false));
                solutionSpaceStack.Push(level);
                ++sv_found;
                if (Config.GenerateStateSpaceGraph)
                {
                    GraphViz.Instance.MinimalSolutionFound(level.StateEqSolutions.First());
                }
            }

            // main loop of the algorithm
            while (solutionSpaceStack.Count > 0 && !stopped)
            {
                // unwind current StEqSolution
                SolSpaceLevel actSSLevel = solutionSpaceStack.Peek();

                // process remaining partial solutions
                if (actSSLevel.PartialSolutions.Count > 0)
                {
                    // A level's partial solutions are taken before its state equation solutions.
                    // Each pass peeks at the top again, so anything pushed while processing is
                    // explored before the rest of this level.
                    ProcessPartialSolution(actSSLevel.PopLatestPartialSolution());
                    continue;
                }

                // process new solution vector
                if (actSSLevel.StateEqSolutions.Count > 0)
                {
                    // A non-null result is a full solution; the search ends there, and the rest of
                    // the stack is left unexplored.
                    PartialSolution ps = ProcessStateEqSolution(actSSLevel.PopLatestStEqSolution());
                    if (ps != null)
                    {
                        ReportResult(ReachabilityResult.ResultType.Reachable, ps);
                        if (Config.GenerateStateSpaceGraph)
                        {
                            GraphViz.Instance.CloseStream();
                        }
                        return true;
                    }
                    continue;
                }

                // remove current solution from stack
                solutionSpaceStack.Pop();
            }

            // if no PS1 found
            if (filteredSolution)
            {
                ReportResult(ReachabilityResult.ResultType.FilteredSolutions);
            }
            else
            {
                if (badGuess)
                {
                    ReportResult(ReachabilityResult.ResultType.PossibleBadGuess);
                }
                else
                {
                    ReportResult(ReachabilityResult.ResultType.NotReachable);
                }
            }
            
            if (Config.GenerateStateSpaceGraph)
            {
                GraphViz.Instance.CloseStream();
            }
            return false;
        }

        /// <summary>
        /// Either drops a partial solution because T-invariants show that a similar one already
        /// covers it, or derives increment constraints from it and solves the state equation once
        /// per constraint. New solutions are pushed as one new level, so they are explored before
        /// the siblings of actPs.
        /// </summary>
        private void ProcessPartialSolution(PartialSolution actPs)
        {
            ++ps_processed;
            ConsoleHandler.Instance.WriteLine("\r\nProcessing partial solution: " + actPs.ToString(), 2);

            List<StEqSolution> newSols = new List<StEqSolution>();
            PartialSolution familiarPS = null;

            // T-invariant filter
            int filter = 0;
            if (Config.FilterByTinvariants)
            {
                // A positive criterion means the partial solution is filtered and sets familiarPS,
                // which the lines below then use.
                filter = actPs.CanBeFilteredByTinvariants(netMatrix, out familiarPS);
            }
            if (filter > 0)
            {
                filteredSolution = true;
                ConsoleHandler.Instance.WriteLine("\tThis partial solution can be filtered by T-invarinats.", 2);
                ConsoleHandler.Instance.WriteLine("\t\tSimilar PS: " + familiarPS.ToString(), 2);
                if (Config.GenerateStateSpaceGraph)
                {
                    GraphViz.Instance.PartialSolutionSkipped(actPs, familiarPS);
                }
                
                ConsoleHandler.Instance.WriteLine("\t\tFiltering criterion: " + filter, 2);
                // Only criterion 1 on a non-intermediate partial solution starts the search for
                // intermediate partial solutions. These go both onto the current top level, which
                // is still the level actPs came from, and into the list of actPs's state equation
                // solution.
                if (!actPs.IsIntermediate && filter == 1)
                {
                    ConsoleHandler.Instance.WriteLine("\t\tFinding better intermediate PSs:", 2);
                    List<PartialSolution> psols = actPs.GetIntermediateSolutions(netMatrix, reachParams.InitialMarking, psCatalog);
                    ConsoleHandler.Instance.WriteLine("\t\tFound " + psols.Count + ":", 2);
                    foreach (PartialSolution p in psols)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\t" + p.ToString(), 2);
                    }
                    if (Config.GenerateStateSpaceGraph)
                    {
                        GraphViz.Instance.BetterStatesFound(actPs, psols);
                    }
                    solutionSpaceStack.Peek().PartialSolutions.AddRange(psols);
                    actPs.StateEqSolution.PartialSolutions.AddRange(psols);
                    ps_found += psols.Count;

                    // Skipped for nets with inhibitor arcs. A solution found here is pushed alone
                    // as a new level, and the method returns at once.
                    if (Config.TryToPutTokensOnFilteredInvariant && !netMatrix.HasInhibitor)
                    {
                        ConsoleHandler.Instance.WriteLine("\t\tTrying to involve distant invarinats:", 2);
                        StEqSolution newSol = InvolveDistantInvariants(actPs, familiarPS, psols.Count);
                        if (newSol != null)
                        {
                            ConsoleHandler.Instance.WriteLine("\t\tFound new solution vector: " + newSol.Solution.ToString(true), 2);
                            if (Config.GenerateStateSpaceGraph)
                            {
                                GraphViz.Instance.SolutionFoundWithDistantInvariants(actPs, newSol);
                            }
                            SolSpaceLevel ss = new SolSpaceLevel();
                            ss.StateEqSolutions.Add(newSol);
                            solutionSpaceStack.Push(ss);
                            ++sv_found;
                            return;
                        }
                        else
                        {
                            ConsoleHandler.Instance.WriteLine("\t\tNo new solution vector was found", 2);
                        }
                    }
                }
            }
            else
            // marking increment constraint creation
            {
                bool bad;
                // bad only raises badGuess; the returned constraints are still used.
                ConstrList constrs = incrementBuilder.GetIncrementConstraints(actPs, out bad);
                if (bad)
                {
                    badGuess = true;
                }

                // A null or empty list ends this branch: nothing is pushed, and the partial
                // solution is simply dropped.
                if (constrs == null || constrs.Count == 0)
                {
                    ConsoleHandler.Instance.WriteLine("\tNo increment constraints were found for this PS.", 2);
                    if (Config.GenerateStateSpaceGraph)
                    {
                        GraphViz.Instance.NoConstraintFound(actPs);
                    }
                    return;
                }
                ConsoleHandler.Instance.WriteLine("\tFound " + constrs.Count + " increment constraint(s).", 2);

                for (int c = 0; c < constrs.Count; ++c)
                {
                    ConsoleHandler.Instance.WriteLine("\tProcessing constraint" + (c + 1) + ":", 2);

                    // creating new constraint list for state equation solving
                    ConstrList newList = actPs.StateEqSolution.Constraints.CreateCopy();
                    // Each constraint is added to its own copy of the parent solution's
                    // constraints, so the branches stay independent. For example, three
                    // constraints cost three LP solves and give up to three sibling solutions.
                    IConstraint c_and = constrs[c];
                    ConsoleHandler.Instance.WriteLine("\t\t- " + c_and, 3);
                    newList.Add(c_and);

                    Vector sol = LpSolveTool.Solve(netMatrix, predConstraints, newList, reachParams.OptimizedFunction);
                    if (sol != null)
                    {
                        ConsoleHandler.Instance.WriteLine("\tFound new solution vector: " + sol.ToString(true), 2);
                        // The new solution becomes a child of the partial solution's state
                        // equation solution and inherits its intermediate flag.
                        newSols.Add(new StEqSolution(newList, sol, actPs.StateEqSolution, actPs.IsIntermediate));
                    }
                    else
                    {
                        ConsoleHandler.Instance.WriteLine("\tNo new solution vector was found.", 2);
                    }
                }

                // A level is pushed only when at least one solution exists, since an empty level
                // would just be popped.
                if (newSols.Count > 0)
                {
                    SolSpaceLevel level = new SolSpaceLevel();
                    level.StateEqSolutions.AddRange(newSols);
                    solutionSpaceStack.Push(level);
                    sv_found += newSols.Count;
                }
                if (Config.GenerateStateSpaceGraph)
                {
                    GraphViz.Instance.SolutionsFoundWithIncrement(actPs, newSols);
                }
            }
        }

        /// <summary>
        /// Turns one solution vector into further work: first sibling vectors with jumps, then the
        /// partial solutions reached by firing the vector from the initial marking. Returns the
        /// full solution if one is found, and null otherwise.
        /// </summary>
        private PartialSolution ProcessStateEqSolution(StEqSolution steqsol)
        {
            ConsoleHandler.Instance.WriteLine("\r\nProcessing state equation solution: " + steqsol.Solution.ToString(true), 1);
            ++sv_processed;

            // jumps
            List<StEqSolution> jumps = GetSolutionsWithJumps(steqsol);
            if (jumps.Count > 0)
            {
                // Jump solutions join the current level as siblings. Because IsReachable takes
                // partial solutions first, this vector's partial solutions are handled before
                // them.
                solutionSpaceStack.Peek().StateEqSolutions.AddRange(jumps);
                sv_found += jumps.Count;

                ConsoleHandler.Instance.WriteLine("\tFound " + jumps.Count + " new solution(s) with jumps.", 1);
                foreach (StEqSolution s in jumps)
                {
                    ConsoleHandler.Instance.WriteLine("\t\t- " + s.Solution.ToString(true), 2);
                }
                if (Config.GenerateStateSpaceGraph)
                {
                    GraphViz.Instance.SolutionsFoundWithJumps(steqsol, jumps);
                }
            }

            // The jump solutions copied the constraint list above, before this transformation, so
            // they are not affected by it.
            steqsol.Constraints.TransformJumps(steqsol.Solution);

            // removing redundant constraints and constraints with jumps
            int redundant_removed = steqsol.Constraints.RemoveRedundancy();
            if (redundant_removed > 0)
            {
                ConsoleHandler.Instance.WriteLine("\tRemoved " + redundant_removed + " redundant constraints", 4);
            }

            List<PartialSolution> newPSols = GetPartialSolutions(steqsol);
            ps_found += newPSols.Count;

            // GetPartialSolutions returns a one-element list whenever it meets a full solution, so
            // this test catches that case.
            if (newPSols.Count == 1 && newPSols[0].IsFullSolution)
            {
                if (Config.GenerateStateSpaceGraph)
                {
                    GraphViz.Instance.FullSolutionFound(steqsol, newPSols[0]);
                }
                return newPSols[0];
            }

            // add new conditions
            solutionSpaceStack.Peek().PartialSolutions.AddRange(newPSols);
            // The list on steqsol is kept only when T-invariant filtering is on.
            if (Config.FilterByTinvariants)
            {
                steqsol.PartialSolutions.AddRange(newPSols);
            }

            ConsoleHandler.Instance.WriteLine("\tFound " + newPSols.Count + " partial solution(s).", 1);
            if (Config.LogToConsole >= 2)
            {
                foreach (PartialSolution p in newPSols)
                {
                    ConsoleHandler.Instance.WriteLine("\t\t" + p.ToString(), 2);
                }
            }
            if (Config.GenerateStateSpaceGraph)
            {
                GraphViz.Instance.PartialSolutionsFound(steqsol, newPSols);
            }

            return null;
        }

        // implementation of SubtreeOmission
        private List<PartialSolution> GetPartialSolutions(StEqSolution steqsol)
        {
            // Explores firing sequences depth first from the initial marking. Each node carries
            // its marking and the remainder of the solution vector still to be fired, and path
            // holds the node that each entry in transitions was fired from, so the two lists
            // always have the same length. Each leaf becomes a partial solution, and a full one
            // ends the search at once and is returned alone. With subtree omission, a
            // marking/remainder pair reached before is not expanded again within this call.
            List<PartialSolution> psols = new List<PartialSolution>();
            HashSet<MarkingRemainderPair> stored_markings = new HashSet<MarkingRemainderPair>();

            List<MarkingTreeNode> path = new List<MarkingTreeNode>();
            List<int> transitions = new List<int>();

            MarkingTreeNode actual = new MarkingTreeNode(reachParams.InitialMarking, steqsol.Solution, netMatrix);

            while (true)
            {
                if (stopped) break;

                // is there any transition to fire?
                if (actual.TransitionsToFire.Count > 0)
                {
                    // select and remove one transition from list
                    int t = actual.TransitionsToFire[0];
                    actual.TransitionsToFire.RemoveAt(0);

                    // remember the fired transition
                    transitions.Add(t);
                    path.Add(actual);

                    // fire the selected transition, creare next marking and marking remainder
                    Vector nextMarking = netMatrix.FireTransition(actual.Marking, t);
                    Vector remainder = new Vector(actual.Remaining);
                    // The remainder loses one firing of t; for example, (1,2) after firing t1
                    // becomes (1,1).
                    --remainder[t];

                    // create marking/rem pair
                    MarkingRemainderPair pair = new MarkingRemainderPair(nextMarking, remainder);

                    // test if the pair was visited before
                    if (Config.UseSubtreeOmission && stored_markings.Contains(pair))
                    {
                        // remove last transitions and markings from the path (depth first search)
                        transitions.RemoveAt(transitions.Count - 1);
                        // The entries pushed above are undone and actual is kept, so the next pass
                        // tries actual's next transition instead.
                        path.RemoveAt(path.Count - 1);
                    }
                    else
                    {
                        // we found a new marking state
                        MarkingTreeNode newMarkingNode = new MarkingTreeNode(nextMarking, remainder, netMatrix);

                        actual = newMarkingNode;

                        if (Config.UseSubtreeOmission)
                        {
                            // Only pairs that were expanded are stored, and the set is local to
                            // this call, so nothing is shared between solution vectors.
                            stored_markings.Add(pair);
                        }
                    }
                }                
                // no transitions to process
                else
                {
                    // we've got a new ps
                    if (actual.IsLeaf)
                    {
                        PartialSolution ps = new PartialSolution(steqsol, new Vector(transitions), actual.Marking);
                        if (ps.IsFullSolution)
                        {
                            // Partial solutions collected earlier in this call are discarded when
                            // a full one turns up.
                            List<PartialSolution> psl = new List<PartialSolution>();
                            psl.Add(ps);
                            return psl;
                        }
                        // When storing is on, a partial solution already in psCatalog, from this
                        // or any earlier solution vector, is skipped.
                        if ((!Config.StorePartialSolutions || !psCatalog.Contains(ps))) 
                        {
                            psols.Add(ps);

                            if (Config.StorePartialSolutions)
                            {
                                psCatalog.Add(ps);
                            }
                        }
                    }

                    // path is empty => hole algorithm provedure is done
                    if (path.Count == 0)
                    {
                        // Backtracking past the root leaves path empty, which ends the search.
                        break;
                    }
                    // Backtrack: restore the parent node and drop the transition fired from it.
                    // The parent keeps its remaining TransitionsToFire, so its next branch is
                    // tried.
                    actual = path[path.Count - 1];
                    path.RemoveAt(path.Count - 1);
                    transitions.RemoveAt(transitions.Count - 1);
                }
            }

            return psols;
        }

        /// <summary>
        /// Solves the state equation once per transition with an extra JumpConstraint whose bound
        /// is one less than that transition's count in the current vector; for the vector (2,0,1)
        /// the bounds are 1, -1 and 0. Vectors already produced in this call are skipped, and the
        /// rest become siblings of steqsol that share its parent.
        /// </summary>
        private List<StEqSolution> GetSolutionsWithJumps(StEqSolution steqsol)
        {
            List<StEqSolution> list = new List<StEqSolution>();
            HashSet<Vector> vectors = new HashSet<Vector>();
            
            // for all transitions create a constraint, that decreases the value on the i-th position
            for (int i = 0; i < netMatrix.TransitionCount; ++i)
            {
                ConstrList newconstrs = steqsol.Constraints.CreateCopy();
                newconstrs.Add(new JumpConstraint(i, netMatrix.TransitionCount, steqsol.Solution[i]-1));

                Vector newSol = LpSolveTool.Solve(netMatrix, predConstraints, newconstrs, reachParams.OptimizedFunction);
                if (newSol != null && !vectors.Contains(newSol))
                {
                    vectors.Add(newSol);
                    list.Add(new StEqSolution(newconstrs, newSol, steqsol.Parent, false));
                }
            }
        
            return list;
        }

        /// <summary>
        /// For a filtered partial solution, tries to add increment constraints that ask for one
        /// more token on the places of each T-invariant in a chain. It succeeds only if every
        /// invariant yields a constraint and the extended LP is solvable. The result is an
        /// intermediate child of actPs's state equation solution, or null.
        /// </summary>
        private StEqSolution InvolveDistantInvariants(PartialSolution actPs, PartialSolution familiarPS, int betterStateCount)
        {
            HashSet<int> diffTrans = PartialSolution.GetDifferenceTransitions(actPs, familiarPS, netMatrix);
            TinvChain tinvChain = null;
            // do we need to find new T-invariant chain?
            if (familiarPS.IsFiltered && betterStateCount > 0)
            {
                // The familiar solution's chain is reused when that solution was itself filtered
                // and better intermediate states were found.
                actPs.DistantInvariants = tinvChain = familiarPS.DistantInvariants;
            }
            else
            {
                bool needNew = false;
                // do some transitions appear on another invariant?
                foreach (int t in diffTrans)
                {
                    if (familiarPS.DistantInvariants.GetLargestInv() == null ||
                        !familiarPS.DistantInvariants.GetLargestInv().Contains(t))
                    {
                        needNew = true;
                        break;
                    }
                }
                // A new chain is built only when some differing transition lies outside the
                // largest invariant of the familiar chain, or when that chain has no largest
                // invariant. actPs stores the familiar chain plus the merged set, while the chain
                // tried here holds only the merged set. If no new chain is needed, tinvChain stays
                // null and null is returned.
                if (needNew)
                {
                    HashSet<int> diff = new HashSet<int>();
                    if (familiarPS.DistantInvariants.GetLargestInv() != null)
                    {
                        foreach (int t in familiarPS.DistantInvariants.GetLargestInv())
                        {
                            diff.Add(t);
                        }
                    }
                    foreach (int t in diffTrans)
                    {
                        diff.Add(t);
                    }
                    actPs.DistantInvariants = familiarPS.DistantInvariants.CloneAndAdd(diff);
                    tinvChain = new TinvChain();
                    tinvChain.Add(diff);
                }
            }

            if (tinvChain != null)
            {
                // try if it's possible to find some increment constraints on the chain
                List<IConstraint> newConstrs = new List<IConstraint>();
                foreach (HashSet<int> inv in tinvChain)
                {
                    ConsoleHandler.Instance.Write("\t\t\tT-invariant: ", 2);
                    foreach (int t in inv)
                    {
                        ConsoleHandler.Instance.Write("t" + t + " ", 2);
                    }
                    ConsoleHandler.Instance.WriteLine(2);

                    // find constraints on places from the invariant
                    HashSet<int> places = PartialSolution.GetPlacesForTransitions(inv, netMatrix);
                    ConsoleHandler.Instance.Write("\t\t\t\tPlace(s) to put tokens on: ", 3);
                    foreach (int p in places)
                    {
                        ConsoleHandler.Instance.Write("p" + p + " ", 3);
                    }
                    ConsoleHandler.Instance.WriteLine(3);
                    STXtuple tupl = new STXtuple();
                    tupl.S = places;

                    // increase marking on places from the invariant, because we will need one more token
                    foreach (int t in inv)
                    {
                        // What is raised by one is the remaining firing count of each of the
                        // invariant's transitions, and only for the constraint calculation; the
                        // decrement below must happen before actPs.Remainder is used anywhere
                        // else.
                        ++actPs.Remainder[t];
                    }
                    
                    // create marking increment constraint - check, if we can get one more token
                    IncrementConstraint newInc = incrementBuilder.CalculateIncrementConstraint(tupl, 1, actPs);
                    
                    // decrease marking on places from the invariant , inc constraint is calculated in context of prev. markings
                    foreach (int t in inv)
                    {
                        --actPs.Remainder[t];
                    }

                    // it's not found => this t-invariar chain can't produce one more token to mirror the PS 
                    if (newInc != null)
                    {
                        newConstrs.Add(newInc);
                        ConsoleHandler.Instance.WriteLine("\t\t\t\tConstraint: " + newInc.ToString(), 4);
                    }
                    else
                    {
                        ConsoleHandler.Instance.WriteLine("\t\t\t\tNo constraint was found for this invariant", 4);
                        // A single invariant without a constraint abandons the whole chain.
                        newConstrs = null;
                        break;
                    }
                }

                // if found new constraints, create new state vectoor equation solution
                if (newConstrs != null)
                {
                    ConstrList newConstList = actPs.StateEqSolution.Constraints.CreateCopy();
                    foreach (IConstraint c in newConstrs)
                    {
                        newConstList.Add(c);
                    }
                    Vector newSol = LpSolveTool.Solve(netMatrix, predConstraints, newConstList, reachParams.OptimizedFunction);
                    if (newSol != null)
                    {
                        return new StEqSolution(newConstList, newSol, actPs.StateEqSolution, true);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tests only transitions that are disabled by an arc at the initial marking. Each one
        /// found dead gets an equation x_i = 0 over firing counts in predConstraints, so every
        /// later LP fixes its count at 0; for transition 2 of four, the row is {0,0,1,0}, printed
        /// as t[2] = 0.
        /// </summary>
        private void CreatePredicatesForDeadTransitions()
        {
            // Reused for every transition; each entry is overwritten with GetPT(j, i) for place j
            // before each test.
            Vector t = new Vector(netMatrix.PlaceCount);
            bool found = false;
            for (int i = 0; i < netMatrix.TransitionCount; ++i)
            {
                if (netMatrix.IsDisabledByArc(reachParams.InitialMarking, i))
                {
                    for (int j = 0; j < netMatrix.PlaceCount; ++j)
                    {
                        t[j] = (int) netMatrix.GetPT(j, i);
                    }
                    if (!LpSolveTool.TransitionUsabilityTest(netMatrix, reachParams.InitialMarking, t))
                    {
                        ConsoleHandler.Instance.WriteLine("Transition " + i + " is dead.", 3);
                        found = true;
                        int[] newLine = new int[netMatrix.TransitionCount];
                        for (int j = 0; j < netMatrix.TransitionCount; ++j)
                        {
                            if (j == i)
                                newLine[j] = 1;
                            else
                                newLine[j] = 0;
                        }
                        PredicateConstraint newPred = new PredicateConstraint(newLine, lpsolve_constr_types.EQ, 0);
                        predConstraints.Add(newPred);
                    }
                }
            }
            if (!found)
            {
                ConsoleHandler.Instance.WriteLine("No dead transitions found.", 3);                                                
            }
            ConsoleHandler.Instance.WriteLine("", 3);
        }

        /// <summary>
        /// Stops the clock, prints the verdict and statistics, and hands the result to the caller;
        /// a Stop call replaces any result with Stopped. solution is set only for Reachable, whose
        /// message dereferences it.
        /// </summary>
        private void ReportResult(ReachabilityResult.ResultType result, PartialSolution solution = null)
        {
            stopwatch.Stop();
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
                        ConsoleHandler.Instance.WriteLine("Solution vector: " + solution.StateEqSolution.Solution, 0);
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

            float time = stopwatch.ElapsedMilliseconds;
            string unit = " ms";
            // Runtimes above 10 s are shown in seconds, so 12345 ms prints as 12.345 s.
            if (time > 10000)
            {
                time /= 1000;
                unit = " s";
            }
            ConsoleHandler.Instance.WriteLine("Runtime: " + time + unit, 0);
            ConsoleHandler.Instance.WriteLine(string.Format("SV found/processed: {0}/{1}", sv_found, sv_processed), 0);
            ConsoleHandler.Instance.WriteLine(string.Format("PS found/processed: {0}/{1}", ps_found, ps_processed), 0);
            form.ReachabilityFinishedCallback(new ReachabilityResult(result, reachParams.InitialMarking, solution));
        }
    }
}
