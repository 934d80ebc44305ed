using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    /// <summary>
    /// The levels of a net for 2K saturation: cuts the net into groups (one state level each, 1 is
    /// the lowest), holds the 2K diagram of the events' relations (group level L on 2K levels 2L
    /// and 2L-1) and the events filed under their top level.
    /// </summary>
    public abstract class MDD2KGroups : IGroups
    {
        protected MDD2K mdd2K;

        protected List<List<PlaceNode>> leveling;

        /// <summary>
        /// events[L] holds the events whose top level is L.
        /// </summary>
        protected List<HashSet<Abstract2KEvent>> events = new List<HashSet<Abstract2KEvent>>();

        private IEdgeCount levelDescriptor;

        public abstract int GroupCount { get; }

        public abstract int TopGroupNumber { get; }

        public abstract IGroup GetAbstractGroup(int groupNumber);

        public abstract MDD2KGroup GetMDD2KGroup(int groupNumber);

        /// <summary>
        /// Local state 'state' of level 'levelNumber' is reached: the events of the level learn
        /// the firings from it.
        /// </summary>
        public abstract void Confirm(int levelNumber, int state);

        public abstract void CreateEvents();

        /// <summary>
        /// Creates the groups of the uncoloured groups; the coloured groups create their own.
        /// </summary>
        public IGroupFactory GroupFactory { get; set; }

        /// <summary>
        /// Creates the coloured groups and events of the chosen saturation variant.
        /// </summary>
        public IMDD2KColouredSaturationFactory Factory { get; set; }

        public virtual MDD2K Mdd2K
        {
            get { return mdd2K; }
            set { mdd2K = value; }
        }

        /// <summary>
        /// The places of each level, lowest level first.
        /// </summary>
        public virtual List<List<PlaceNode>> Leveling
        {
            get { return leveling; }
            set { leveling = value; }
        }

        /// <summary>
        /// Edge counts of the state levels; the groups write their local state counts here.
        /// </summary>
        public virtual IEdgeCount LevelDescriptor
        {
            get { return levelDescriptor; }
            set { levelDescriptor = value; }
        }

        #region Level decomposition

        public void CreateGroups(PetriNet pn, LevelDecompositionMode mode)
        {
            CreateGroups(pn, mode, null);
        }

        public void CreateGroups(PetriNet pn, LevelDecompositionMode mode, string decompositionFilePath)
        {
            switch (mode)
            {
                case LevelDecompositionMode.Manual:
                    CustomCreateLevels(pn);
                    break;
                case LevelDecompositionMode.PInvariants:
                    CreateLevels(pn);
                    break;
                case LevelDecompositionMode.Heuristic:
                    CreateLevelsHeuristic2(pn);
                    break;
                case LevelDecompositionMode.Every1:
                    CustomEveryNLevels(pn, 1);
                    break;
                case LevelDecompositionMode.Every2:
                    CustomEveryNLevels(pn, 2);
                    break;
                case LevelDecompositionMode.Every3:
                    CustomEveryNLevels(pn, 3);
                    break;
                case LevelDecompositionMode.Every4:
                    CustomEveryNLevels(pn, 4);
                    break;
                case LevelDecompositionMode.FromFile:
                    CreateLevelsFromFile(pn, decompositionFilePath);
                    break;
                case LevelDecompositionMode.FromCode:
                    FromCode(pn);
                    break;
                default:
                    throw new NotSupportedException("Level decomposition mode: " + mode);
            }
        }

        internal abstract void CreateLevels(PetriNet pn);

        internal abstract void CreateLevelsHeuristic2(PetriNet pn);

        internal abstract void CustomCreateLevels(PetriNet pn);

        internal abstract void CustomEveryNLevels(PetriNet pn, int n);

        /// <summary>
        /// Builds the groups from Leveling.
        /// </summary>
        internal abstract void FromCode(PetriNet pn);

        internal abstract void CreateLevelsFromFile(PetriNet pn, string decompositionFilePath);

        #endregion

        /// <summary>
        /// Creates the 2K diagram over the levels of the groups and captures the current marking
        /// (the initial one) as local state 0 of every group.
        /// </summary>
        public virtual void InitialMDD2Ks(IEdgeCount levelsDescriptor)
        {
            MDD2KLevelsDescriptor descriptor = new MDD2KLevelsDescriptor(2 * GroupCount - 1, levelsDescriptor);
            mdd2K = new MDD2K(descriptor);
            for (int i = 1; i < GroupCount; i++)
            {
                GetAbstractGroup(i).GetCurrentStateId();
            }
        }

        #region Events

        /// <summary>
        /// Every event, lowest level first.
        /// </summary>
        public List<Abstract2KEvent> Events
        {
            get { return events.SelectMany(x => x).ToList(); }
        }

        public void AddEvent(int level, Abstract2KEvent e)
        {
            GetEvents(level).Add(e);
        }

        public HashSet<Abstract2KEvent> GetEvents(int level)
        {
            while (events.Count <= Math.Max(level, GroupCount - 1))
            {
                events.Add(new HashSet<Abstract2KEvent>());
            }
            return events[level];
        }

        public void ClearEvents()
        {
            events.Clear();
            GetEvents(0);
        }

        #endregion

        #region Fire caches

        public MDDNode GetFromCacheFire(int level, MDDNode Np, AbstractNode N)
        {
            return GetMDD2KGroup(level).GetFromCacheFire(Np, N);
        }

        public void PutInCacheFIRE(int level, MDDNode Np, AbstractNode N, MDDNode Ns)
        {
            GetMDD2KGroup(level).PutInCacheFIRE(Np, N, Ns);
        }

        public void DeleteFireCahce(int level)
        {
            GetMDD2KGroup(level).ClearFireCache();
        }

        #endregion

        /// <summary>
        /// The local states I of level k to fire from: Np[I] is not empty and the relation N has
        /// steps from I (every I when N skips the level).
        /// </summary>
        public DisposableList<int> FillScriptL(int k, MDDNode Np, MDD2KNode N)
        {
            DisposableList<int> script = DisposableList<int>.GetInstance();
            bool skipped = N.LevelNumber < 2 * k;
            for (int i = 0; i < Np.EdgeCount; i++)
            {
                if (!Np[i].IsZeroNode && (skipped || !N[i].IsZeroNode))
                {
                    script.Add(i);
                }
            }
            return script;
        }

        /// <summary>
        /// Adds the firing oldState -> current local states to the event group's relation: for
        /// each affected level L (lowest first) a node on 2L-1 with the new local state and one on
        /// 2L with the old one.
        /// </summary>
        protected virtual void AddANewStateTo2KMDD(AbstractEventGroup eventGroup, IList<LevelStateIDPair> oldState)
        {
            MDD2KNode addedOutIn = this.mdd2K.LevelsDescriptor.TerminalONE;
            foreach (LevelStateIDPair levelStatePair in oldState)
            {
                MDD2KNode nodeStates = this.mdd2K.NewNode((levelStatePair.Level * 2) - 1);
                nodeStates[GetAbstractGroup(levelStatePair.Level).GetCurrentStateId()] = addedOutIn;
                addedOutIn = nodeStates.ContainerNative.CheckIn(nodeStates);

                MDD2KNode nodeStateChange = this.mdd2K.NewNode(levelStatePair.Level * 2);
                nodeStateChange[levelStatePair.LocalStateID] = addedOutIn;
                addedOutIn = nodeStateChange.ContainerNative.CheckIn(nodeStateChange);
            }
            eventGroup.Root = mdd2K.UnionNodeLocal(eventGroup.Root, addedOutIn);
        }
    }
}
