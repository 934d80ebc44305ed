/*
 * Answers CTL operators over a state-space MDD, using per-level relations from MDD2K groups. EX
 * takes one FireBack step through every event. EG repeats that step intersected with P until the
 * root stops changing. EF and EU use constrained saturation, where ConsSaturate and ConsRelProd
 * call each other recursively, memoized in a ConsSatMCCache keyed by node ids. EX, EF, EG and EU
 * clear that cache first, and EX, EF and EU intersect their arguments with the state space in
 * place, changing the caller's MDDs. The bool variants test whether the initial state is in the
 * result, except EFbool, which only tests for a non-empty intersection.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using PetriNetBase;
using Expression = MDDAnalysisComponent.CTLExpression.Expression;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking
{
    /// <summary>
    /// Constraint saturation based model checking.
    /// </summary>
    public class ConsSatModelChecking : IModelChecking
    {
        protected PetriNet petriNet;
        protected MDD2KGroups groups;

        private MDD stateSpace;

        /// <summary>
        /// When true, EF constrains saturation with the state-space root instead of running
        /// unconstrained; either way the result is intersected with the state space.
        /// </summary>
        public bool UseStateSpaceConstraintAlways { get; set; }

        private ConsSatMCCache cache = new ConsSatMCCache();

        public ConsSatModelChecking(MDD2KGroups groups, MDD stateSpace, PetriNet petriNet)
        {
            this.petriNet = petriNet;
            this.groups = groups;
            this.stateSpace = stateSpace;

            this.UseStateSpaceConstraintAlways = false;
        }


        /// <summary>
        /// Q is copied into a fresh MDD that shares the state space's levels, because ConsSaturate
        /// requires the saturated node to live in the result MDD. P stays where it is as the
        /// constraint, which ConsRelProd accepts because both share one levels descriptor. The
        /// result is cut to the state space and maintained.
        /// </summary>
        private MDD EUconsSat(MDD P, MDD Q)
        {
            this.cache.ClearCaches();
            var resultMdd = new MDD(stateSpace.LevelsDescriptor);

            var q = Q.CopyTo(resultMdd);

            resultMdd.Root = resultMdd.GetContainerNative(this.stateSpace.LevelsDescriptor.TopLevelNumber).ZeroNode;

            resultMdd.Root = ConsSaturate(resultMdd, P.Root, q);

            resultMdd.Intersect(stateSpace);

            resultMdd.MaintainNodes();

            return resultMdd;
        }

        private MDD EFconsSat(MDD Q)
        {
            this.cache.ClearCaches();
            var resultMdd = new MDD(stateSpace.LevelsDescriptor);

            var q = Q.CopyTo(resultMdd);

            resultMdd.Root =
                UseStateSpaceConstraintAlways ?
                ConsSaturate(resultMdd, this.stateSpace.Root, q) :
                ConsSaturate(resultMdd, null, q);

            resultMdd.Intersect(stateSpace);

            resultMdd.MaintainNodes();

            return resultMdd;
        }


        /// <summary>
        /// IF constraint == null then P will calculated, else P AND constraint will calculated.
        /// </summary>
        /// <param name="resultMdd">A result MDD must given if the toBeSaturated node not in the result mdd!</param>
        /// <param name="constraint"></param>
        /// <param name="toBeSaturated"></param>
        /// <returns></returns>
        private MDDNode ConsSaturate(MDD resultMdd, MDDNode constraint, MDDNode toBeSaturated)
        {
            // The constraint and the node must be on the same level, and a terminal-level
            // constraint is refused. The node must belong to resultMdd because the new node is
            // created there and the cache keys on its id.
            if (constraint != null && constraint.LevelNumber != toBeSaturated.LevelNumber)
                throw new Exception();

            if (constraint != null && constraint.LevelNumber == 0)
                throw new InvalidOperationException("ConsSaturate is not valid on terminal level.");

            if (toBeSaturated.ContainerNative.ParentDecDiagNative != resultMdd)
                throw new ArgumentException("The toBeSaturated MDD node must be in the result MDD!");

            // A missing constraint is keyed as -1.
            MDDNode cachedNode = cache.GetFromCacheCONSSAT(constraint == null ? -1 : constraint.Id, toBeSaturated.Id);
            if (cachedNode != null) return cachedNode;

            MDDNode x = constraint;
            MDDNode s = toBeSaturated;

            int lvl = s.LevelNumber;

            MDDNode result = resultMdd.GetContainerNative(s.LevelNumber).NewNode();

            var subgroups = this.groups.GetMDD2KGroup(lvl).Events;

            // Each non-zero child is saturated first. Without a constraint, every child above
            // level 1 is recursed into, since level 1 children are terminals. With a constraint,
            // only children whose constraint child is non-zero and non-terminal are recursed into.
            // Other children are copied unchanged.
            foreach (var i in this.groups.GetAbstractGroup(lvl).GloballyReachableStates)
            {
                if (!s[i].IsZeroNode)
                {
                    if ((constraint == null && result.LevelNumber > 1) ||
                        (constraint != null && !x[i].IsZeroNode && x[i].LevelNumber > 0))
                    {
                        result[i] = ConsSaturate(resultMdd, constraint == null ? null : x[i], s[i]);
                    }
                    else
                    {
                        result[i] = s[i];
                    }
                }
            }

            // Fixpoint over this level's events. For each pair, the product of result[j] with the
            // event's (i, j) child, limited by constraint child x[i], is unioned into result[i].
            // Passes repeat until one changes no child; changes are detected by reference
            // comparison.
            bool saturated;
            do
            {
                saturated = false;

                foreach (var ke in subgroups)
                {
                    foreach (var cej in ke.Root.GetAllPossibleReachableTransitions(lvl, this.groups.GetAbstractGroup(lvl)))
                    {
                        int j = cej.J; //Source
                        int i = cej.I; // Destination

                        // A pair listed as reachable must have a non-zero relation child; a zero
                        // child makes the method throw.
                        if (ke.Root.GetChildren(lvl, i, j).IsZeroNode) throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");

                        if (constraint == null || !x[i].IsZeroNode)
                        {
                            var NAtIJKE = ConsRelProd(resultMdd,
                                constraint == null ? null : x[i],
                                result[j],
                                ke.Root.GetChildren(lvl, i, j),
                                true);

                            NAtIJKE = resultMdd.UnionNodeLocal(result[i], NAtIJKE);

                            if (result[i] != NAtIJKE)
                            {
                                result[i] = NAtIJKE;

                                saturated = true;
                            }
                        }
                    }
                }
            } while (saturated);

            // Check-in comes before caching, so the cache stores the node CheckInKill returns.
            result = result.ContainerNative.CheckInKill(result);

            cache.PutInCacheCONSSAT(constraint == null ? -1 : constraint.Id, toBeSaturated.Id, result);

            return result;
        }

        /// <summary>
        /// Product of toBeSaturated through relation node rnode, limited by the constraint and
        /// built by recursion on children. With recursiveSaturationEnabled, each result is
        /// saturated again under the same constraint before it is cached and returned.
        /// </summary>
        private MDDNode ConsRelProd(
            MDD resultMdd,
            MDDNode constraint,
            MDDNode toBeSaturated,
            MDD2KNode rnode,
            bool recursiveSaturationEnabled = true)
        {
            if (constraint != null && constraint.LevelNumber != toBeSaturated.LevelNumber)
                throw new Exception();

            if (constraint != null && 
                constraint.LevelNumber > 0 &&
                constraint.ContainerNative.ParentDecDiag.LevelsDescriptor != toBeSaturated.ContainerNative.ParentDecDiag.LevelsDescriptor)
                throw new Exception();

            if (rnode.LevelNumber > 0 && rnode.ContainerNative.ParentDecDiagNative != this.groups.Mdd2K)
                throw new Exception();

            int lvl = toBeSaturated.LevelNumber;

            // A zero source or zero constraint gives this level's zero node. A terminal-ONE source
            // with an absent or terminal-ONE constraint gives ONE. Reaching level 0 past these
            // cases throws.
            if ((constraint != null && constraint.IsZeroNode) ||
                toBeSaturated.IsZeroNode)
            {
                return resultMdd.ZeroNode(lvl);
            }

            var terminalOne = resultMdd.LevelsDescriptor.TerminalONE;
            if (constraint == terminalOne || constraint == null)
                if (toBeSaturated == terminalOne)
                    return terminalOne;

            if (lvl == 0)
                throw new InvalidOperationException();

            int rnodeLevel = rnode.LevelNumber;
            MDDNode cachedNode = cache.GetFromCacheCONSRELPROD(constraint == null ? -1 : constraint.Id, toBeSaturated.Id, rnode.Id);
            if (cachedNode != null) return cachedNode;

            // Starts as the zero node and becomes a new node only when a child product is
            // non-zero, so an empty image allocates nothing.
            MDDNode result = resultMdd.ZeroNode(lvl);

            foreach (var cej in
                rnode.GetAllPossibleReachableTransitions(lvl, this.groups.GetAbstractGroup(lvl)))
            {
                int j = cej.J; //Source
                int i = cej.I; // Destination

                if (rnode.GetChildren(lvl, i, j).IsZeroNode) throw new Exception("Ilyen csomópontot nem szabadna visszakapni.");

                if (constraint == null || !constraint[i].IsZeroNode)
                {
                    var NAtIJKE = ConsRelProd(resultMdd,
                        constraint == null ? null : constraint[i],
                        toBeSaturated[j],
                        rnode.GetChildren(lvl, i, j),
                        recursiveSaturationEnabled);

                    if (!NAtIJKE.IsZeroNode)
                    {
                        if (result.IsZeroNode)
                            result = resultMdd.GetContainerNative(lvl).NewNode();

                        // Several pairs can share destination i, so contributions are unioned
                        // rather than assigned.
                        result[i] = resultMdd.UnionNodeLocal(result[i], NAtIJKE);
                    }
                }
            }

            result = result.ContainerNative.CheckInKill(result);

            if (recursiveSaturationEnabled)
                result = ConsSaturate(resultMdd, constraint, result);

            // Cached after saturation under the constraint id or -1, the source id and the
            // relation node id.
            cache.PutInCacheCONSRELPROD(constraint == null ? -1 : constraint.Id, toBeSaturated.Id, rnode.Id, result);

            return result;
        }

        /// <summary>
        /// Unions the FireBack of X's root through each event's relation. With no events it returns
        /// the zero node of the top level, LevelCount - 1.
        /// </summary>
        private MDDNode NinverseLocal(ICollection<Abstract2KEvent> events, MDD X)
        {
            MDDNode result = null;

            foreach (var e in events)
            {
                var eInvNX = FireBack(X, X.Root, e.Root);

                if (result == null)
                    result = eInvNX;
                else
                {
                    result = X.UnionNodeLocal(result, eInvNX);
                }
            }

            if (result == null)
                result = X.ZeroNode(X.LevelsDescriptor.LevelCount - 1);

            return result;
        }

        /// <summary>
        /// Collects the events of groups 1 to GroupCount - 1 and takes the FireBack union over all
        /// of them.
        /// </summary>
        private MDDNode NinverseLocal(MDD X)
        {
            var allKrogs = new List<Abstract2KEvent>();
            for (int i = 1; i < this.groups.GroupCount; ++i)
                allKrogs.AddRange(this.groups.GetMDD2KGroup(i).Events);

            return NinverseLocal(allKrogs, X);
        }

        /// <summary>
        /// A plain product with no constraint and saturation off, so each call takes exactly one
        /// step.
        /// </summary>
        private MDDNode FireBack(MDD resultMdd, MDDNode Xroot, MDD2KNode rnode)
        {
            return ConsRelProd(resultMdd, null, Xroot, rnode, false);
        }

        public IGroups Groups
        {
            get { return this.groups; }
        }

        public LevelsDescriptor<MDDNode, MDDFactory> LevelsDescriptor
        {
            get { return this.stateSpace.LevelsDescriptor; }
        }

        public MDD StateSpace
        {
            get { return this.stateSpace; }
        }

        public virtual Expression BuildCtlExpressionTree(string expr)
        {
            return CTLExpressionBuilder.Build(expr, this.petriNet, this, false);
        }


         /// <summary>
         /// Greatest fixpoint: starting from a clone of P, the root is replaced by the FireBack
         /// union intersected with P's original root until it stays the same node. X keeps an extra
         /// reference to that original root for the loop and releases it afterwards. One dictionary
         /// created here is passed to every IntersectNodeLocal call.
         /// </summary>
         private MDD EGtrad(MDD P)
         {
             var emptySet = new Dictionary<SortedIdIdPair, MDDNode>();

             var result = P.CloneMDD();
 
             result.MaintainNodes();
 
             MDDNode root = null;
             var X = result.Root;
             X.IncRef();
 
             do
             {
                 root = result.Root;
                 var inverse = NinverseLocal(result);
                 result.Root = result.IntersectNodeLocal(inverse, X, emptySet);
             }
             while (root != result.Root);
 
             X.DecRef();
 
 
             return result;
         }
 
        /// <summary>
        /// P itself is modified and returned: it is intersected with the state space, replaced by
        /// the FireBack union over all events, then intersected again.
        /// </summary>
        public MDD EX(MDD P)
        {
            this.cache.ClearCaches();
            P.Intersect(stateSpace);
            P.Root = NinverseLocal(P);
            P.Intersect(stateSpace);
            return P;
        }

        public MDD EF(MDD P)
        {
            this.cache.ClearCaches();
            P.Intersect(stateSpace);
            return EFconsSat(P);
        }

        /// <summary>
        /// Unlike EX, EF and EU, P is neither intersected with the state space nor modified,
        /// because EGtrad works on a clone.
        /// </summary>
        public MDD EG(MDD P)
        {
            this.cache.ClearCaches();
            return EGtrad(P);
         }

        public MDD EU(MDD P, MDD Q)
        {
            this.cache.ClearCaches();
            P.Intersect(stateSpace);

            return EUconsSat(P, Q);
        }

        /// <summary>
        /// affectedPlaces is ignored, and the result equals the two-argument EU.
        /// </summary>
        public MDD EU(MDD P, MDD Q, ICollection<Place> affectedPlaces)
        {
            return this.EU(P, Q);
        }

        /// <summary>
        /// Does not compute EF. It intersects P with the state space in place and reports whether
        /// any state remains.
        /// </summary>
        public bool EFbool(MDD P)
        {
            P.Intersect(stateSpace);
            return !P.Root.IsZeroNode;
        }

        /// <summary>
        /// Runs the full operator, then asks ModelCheckingHelper whether the initial state is in
        /// the result.
        /// </summary>
        public bool EGbool(MDD P)
        {
            return ModelCheckingHelper.ContainsInitialState(EG(P));
        }

        public bool EXbool(MDD P)
        {
            return ModelCheckingHelper.ContainsInitialState(EX(P));
        }

        public bool EUbool(MDD P, MDD Q)
        {
            return ModelCheckingHelper.ContainsInitialState(EU(P, Q));
        }
    }
}
