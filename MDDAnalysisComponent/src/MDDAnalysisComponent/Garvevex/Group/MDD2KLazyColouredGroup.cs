/*
 * Adds lazy next-state discovery to a coloured group. UpdateNextstate walks an MDD node p together
 * with a 2K node EN and an optional 2K node N, group by group down the chain. It collects each
 * level and local state where N has no child. The public overload then calls EGroupConfirm on the
 * group of each collected level. That method enumerates the transition's bindings from the
 * restored local state and fires each one that satisfies the guard and can be locked. Each
 * resulting old-to-new state pair is added into the event group's root. Walk results are cached
 * per node pair and event, and ClearEnabledCache also clears that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase.CPN.Binding;
using PetriNetBase.CPN;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using MDDAnalysisComponent.Common;

namespace MDDAnalysisComponent.Garvevex.Group
{
    public class MDD2KLazyColouredGroup : MDD2KColouredGroup
    {
        public MDD2KLazyColouredGroup(int levelNumber, ColouredStatesDescriptor statesDescriptor, MDD2KColouredGroups parent)
            : base(levelNumber, statesDescriptor, parent)
        {
        }

        /// <summary>
        /// If the lower group is non-null and of another type, this cast throws.
        /// </summary>
        private MDD2KLazyColouredGroup LowerGroupLazyNative
        {
            get
            {
                return (MDD2KLazyColouredGroup)lowerGroupNative;
            }
        }

        public void UpdateNextstate(MDDNode p, MDD2KNode EN, Coloured2KLazyEvent e, MDD2KColouredLazyGroups groups, MDD2KNode N)
        {
            // The set is disposed when the using block ends, so it is only valid inside it.
            using (DisposableSet<LevelStateIDPair> toUpdate = DisposableSet<LevelStateIDPair>.GetInstance())
            {
                this.UpdateNextstate(p, EN, e, groups, N, toUpdate);

                // Each collected pair is confirmed by the group that owns its level, after the
                // whole walk has finished.
                foreach (LevelStateIDPair levState in toUpdate)
                {
                    ((MDD2KLazyColouredGroup)groups.GetColouredGroup(levState.Level)).EGroupConfirm(e, levState.Level, levState.LocalStateID, groups);
                }
            }
        }

        /// <summary>
        /// Maps the combined key of p and EN, together with the event, to the walk's result. N is
        /// not part of the key, so a cached answer is reused whatever N is passed.
        /// </summary>
        protected Dictionary<DisposableLongTuple<Abstract2KEvent>, bool> updateNextstateCache = new Dictionary<DisposableLongTuple<Abstract2KEvent>, bool>();

        public bool UpdateNextstate(MDDNode p, MDD2KNode EN, Abstract2KEvent e, MDD2KColouredGroups groups, MDD2KNode N, HashSet<LevelStateIDPair> toUpdate)
        {
            // A zero N is treated as absent, so the branches for a missing N handle it.
            if (N != null && N.IsZeroNode)
            {
                N = null;
            }

            if (EN == null)
            { return false; }
            // At the terminal level the answer depends only on p being non-zero, as in IsEnabled.
            if (EN.LevelNumber == 0 && !EN.IsZeroNode)
            { return !p.IsZeroNode; }
            if (EN.IsZeroNode || p.IsZeroNode)
            { return false; }

            bool res = false;

            // The lookup tuple is disposed right after the lookup. The cache stores a tuple of its
            // own in PutInUpdateNextstateCache.
            using (DisposableLongTuple<Abstract2KEvent> tpl = DisposableLongTuple<Abstract2KEvent>.GetInstance(MDD2KGroup.CombineNodeAsKeys(p, EN), e))
            {
                if (this.updateNextstateCache.TryGetValue(tpl, out res))
                { return res; }
                res = false;
            }

            // EN skipped this group's levels, so each non-zero child of p is sent down with EN
            // unchanged, together with the matching part of N.
            if (EN.LevelNumber < LevelNumber * 2)
            {
                for (int i = 0; i < p.EdgeCount; i++)
                {
                    if (!p[i].IsZeroNode)
                    {
                        if (N != null)
                        {
                            // N still covers this group, so its child i shows whether local state
                            // i already has next-state entries.
                            if (N.LevelNumber >= LevelNumber * 2)
                            {
                                MDD2KNode childnode = N[i];
                                // State i has no entry here. If the lower groups report a hit, the
                                // pair (LevelNumber, i) is recorded for confirmation.
                                if (childnode == null || childnode.IsZeroNode)
                                {
                                    if (LowerGroupLazyNative.UpdateNextstate(p[i], EN, e, groups, childnode, toUpdate))
                                    {
                                        if (childnode == null || childnode.IsZeroNode)
                                        {
                                            toUpdate.Add(new LevelStateIDPair(this.LevelNumber, i));
                                        }
                                        res = true;
                                    }
                                }
                                else
                                {
                                    // State i already has next-state nodes. Each non-zero one is
                                    // passed down, and no pair is recorded at this level.
                                    for (int j = 0; j < childnode.EdgeCount; j++)
                                    {
                                        if (!childnode[j].IsZeroNode)
                                        {
                                            if (lowerGroupNative == null || LowerGroupLazyNative.UpdateNextstate(p[i], EN, e, groups, childnode[j], toUpdate))
                                            {
                                                res = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // N also lies below this level, so it is passed down unchanged.
                                if (LowerGroupLazyNative.UpdateNextstate(p[i], EN, e, groups, N, toUpdate))
                                { res = true; }
                            }
                        }
                        else
                        {
                            // Without any N, any hit below records (LevelNumber, i). Example: at
                            // level 2, with p[1] non-zero and a hit below, (2, 1) is added.
                            if (LowerGroupLazyNative.UpdateNextstate(p[i], EN, e, groups, null, toUpdate))
                            {
                                toUpdate.Add(new LevelStateIDPair(this.LevelNumber, i));
                                res = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // EN covers this group, so child i of both p and EN must be non-zero. ENi then
                // goes down with the matching part of N.
                for (int i = 0; i < p.EdgeCount; i++)
                {
                    if (!p[i].IsZeroNode)
                    {
                        MDD2KNode ENi = EN[i];
                        if (!ENi.IsZeroNode)
                        {
                            if (N != null)
                            {

                                MDD2KNode Ni = N[i];
                                if (Ni == null || Ni.IsZeroNode)
                                {
                                    // At the lowest group, where lowerGroupNative is null, the
                                    // condition holds without recursion and the pair is recorded
                                    // directly.
                                    if (lowerGroupNative == null || LowerGroupLazyNative.UpdateNextstate(p[i], ENi, e, groups, null, toUpdate))
                                    {
                                        toUpdate.Add(new LevelStateIDPair(this.LevelNumber, i));
                                        res = true;
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < Ni.EdgeCount; j++)
                                    {
                                        if (!Ni[j].IsZeroNode)
                                        {
                                            if (lowerGroupNative == null || LowerGroupLazyNative.UpdateNextstate(p[i], ENi, e, groups, Ni[j], toUpdate))
                                            {
                                                res = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (lowerGroupNative == null || LowerGroupLazyNative.UpdateNextstate(p[i], ENi, e, groups, null, toUpdate))
                                {
                                    toUpdate.Add(new LevelStateIDPair(this.LevelNumber, i));
                                    res = true;
                                }
                            }
                        }
                    }
                }
            }

            // The result is stored only after the full walk, so a later call with the same p, EN
            // and event returns it from the lookup above.
            this.PutInUpdateNextstateCache(p, EN, e, res);

            return res;
        }

        private void PutInUpdateNextstateCache(MDDNode p, MDD2KNode EN, Abstract2KEvent e, bool res)
        {

            DisposableLongTuple<Abstract2KEvent> tpl = DisposableLongTuple<Abstract2KEvent>.GetInstance(MDD2KGroup.CombineNodeAsKeys(p, EN), e);
            // Add throws on a duplicate key. This call runs after a lookup miss for the same key.
            this.updateNextstateCache.Add(tpl, res);
        }

        internal override void ClearEnabledCache()
        {
            base.ClearEnabledCache();
            // Clears the next-state cache whenever the enabled cache is cleared.
            this.updateNextstateCache.Clear();
        }

        /// <summary>
        /// Only the first event group of e that affects this level and has not yet handled the
        /// state is processed. The break stops the loop, so a further group needs another call.
        /// </summary>
        public void EGroupConfirm(Abstract2KEvent e, int levelNumber, int state, MDD2KColouredGroups groups)
        {
            foreach (ColouredEventGroup eventGroup in e.EventGroups)
            {
                if (eventGroup.AffectLevel(levelNumber) && !eventGroup.checkedIn.Contains(state))
                {
                    this.GroupConfirm(eventGroup, new LevelStateIDPair(levelNumber, state), groups);
                    // After the group root has gained new pairs, the event is rebuilt on the 2K
                    // diagram. The state is then marked so that this event group skips it next
                    // time.
                    eventGroup.PNEvent.Build(groups.Mdd2K);
                    eventGroup.checkedIn.Add(state);
                    break;
                }
            }
        }

        private void GroupConfirm(ColouredEventGroup eventGroup, LevelStateIDPair stateTransitions, MDD2KColouredGroups groups)
        {
            // Only coloured transitions have bindings to enumerate, so a non-coloured one is
            // rejected here.
            ColouredTransition t = eventGroup.PNEvent.ColouredTransition;
            if (t == null)
            {
                throw new ArgumentException("The given transition is not coloured.");
            }
            // Restores the local state given by Item2 before any binding is generated.
            this.RestoreState(stateTransitions.Item2);
            t.ContainingNet.ColouredNetData.ResetAllVariables();
            ColouredTransition.PossibleBindingGenerator pbg = t.CreatePossibleBindingGenerator();
            // The guard is cloned so that the visitor below changes only this copy.
            Constraint constraint = t.GuardConstraint.Clone();

            HashSet<ColouredPlace> placesOfItAndUpperLevel = new HashSet<ColouredPlace>();
            foreach (int affectedLevel in eventGroup.AffectedLevels)
                foreach (ColouredPlace p in Places)
                    placesOfItAndUpperLevel.Add(p);

            PlaceEliminatorConstraintVisitor plEVis = new PlaceEliminatorConstraintVisitor(placesOfItAndUpperLevel, eventGroup.Variables);
            constraint.Accept(plEVis);


            // Values that are variables but are not listed for this event group are removed from
            // the generator, so only the group's variables are enumerated. A null variable list
            // keeps them all.
            if (eventGroup.Variables != null)
            {
                var set_rem = new List<PetriNetBase.CPN.Binding.SingleValue>();
                foreach (var value in pbg.Values)
                {
                    if ((value is Variable) && !eventGroup.Variables.Contains(value))
                        set_rem.Add(value);
                }

                foreach (var value in set_rem)
                {
                    pbg.RemoveValueFromPBG(value);
                }
            }

            while (pbg.NextBinding())
            {
                // Only fully defined bindings are tested. Tokens are bound to the variables first,
                // and then the guard copy is evaluated.
                if (pbg.IsFullyDefined)
                {
                    pbg.SetBindendTokensToVariables();
                    if (constraint.Eval() == Constraint.ConstraintSatisfaction.Satisfied)
                    {
                        // A binding is fired only if it can be locked for the collected places.
                        // Bindings that cannot be locked are skipped.
                        bool locked = MDD2KColouredGroups.TryToLockCurrentBinding(t, placesOfItAndUpperLevel);
                        if (locked)
                        {
                            GlobalBinding binding = pbg.CreateGlobalBindingFromCurrent();
                            t.FireWithBinding(binding);
                            this.AddANewStateTo2KMDD(eventGroup, stateTransitions, binding.GetAllBinding(), groups);
                            // The state is restored after each firing, so every binding starts
                            // from the same local state.
                            this.RestoreState(stateTransitions.Item2);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Builds a single-path 2K diagram from the old local state to the state reached after
        /// firing, then unions it into the event group root. Example: with oldState (3, 5) and
        /// current state ID 7, the level 5 node has edge 7 to the terminal one, and the level 6
        /// node has edge 5 to that node.
        /// </summary>
        protected void AddANewStateTo2KMDD(ColouredEventGroup eventGroup, LevelStateIDPair oldState, ValueTokenPair[] vTPA, MDD2KColouredGroups groups)
        {
            MDD2KNode pNode;
            MDD2K Mdd2K = groups.Mdd2K;
            pNode = Mdd2K.LevelsDescriptor.TerminalONE;
            MDD2KNode Node = Mdd2K.NewNode(oldState.Level * 2 - 1);
            Node[this.GetCurrentStateId()] = pNode;
            // CheckInKill returns the node that later edges must point to, so the upper node links
            // to its result and not to Node itself.
            pNode = Node.ContainerNative.CheckInKill(Node);

            Node = null;
            Node = Mdd2K.NewNode(oldState.Level * 2);
            Node[oldState.LocalStateID] = pNode;
            pNode = Node.ContainerNative.CheckInKill(Node);

            eventGroup.Root = Mdd2K.UnionNodeLocal(eventGroup.Root, pNode);
        }
    }
}
