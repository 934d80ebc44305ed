using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Garvevex.Groups;
using PetriNetBase;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Group
{
    // inherits from GroupWithPlaces
    public class KMGroup : GroupWithPlaces, IUncolouredGroup, IEdgeCountObserver
    {
        /// <summary>
        /// Owner of the level descriptor; RefreshEdgeCounts and SetEdgeCount both write the edge
        /// count of this level there.
        /// </summary>
        private KMGroups parent;

        /// <summary>
        /// The constructor attaches to the descriptor and then classifies transitions.
        /// FindTransitions reads Places through statesDescriptorNative, so that field must be set
        /// before it runs.
        /// </summary>
        public KMGroup(int levelNumber, UncolouredStatesDescriptor statesDescriptor, KMGroups parent)
            : base(levelNumber, statesDescriptor)
        {
            this.parent = parent;
            this.statesDescriptorNative = statesDescriptor;
            // Attach observer pattern to provide that state descriptor knows about the Kronecker group
            statesDescriptor.Attach(this);
            // This is called here, so the places must already be coded in the descriptor when the
            // group is built.
            FindTransitions();
        }

        /// <summary>
        /// MDD node cache
        /// </summary>
        protected Dictionary<EventNodePair, MDDNode> fireCache = new Dictionary<EventNodePair, MDDNode>();
        /// <summary>
        /// KM for inside transitions
        /// </summary>
        private Dictionary<Transition, KroeneckerMatrix> insideTransitions = new Dictionary<Transition, KroeneckerMatrix>();
        /// <summary>
        /// KM for outside transitions
        /// </summary>
        private Dictionary<Transition, KroeneckerMatrix> outsideTransitions = new Dictionary<Transition, KroeneckerMatrix>();
        /// <summary>
        /// cache for all transitions
        /// </summary>        
        protected HashSet<Transition> transitionsCache;
        /// <summary>
        /// KM for inside transitions
        /// </summary>
        private Dictionary<Transition, KroeneckerMatrix> InsideTransitions { get { return insideTransitions; } }
        /// <summary>
        /// KM for outside transitions
        /// </summary>
        private Dictionary<Transition, KroeneckerMatrix> OutsideTransitions { get { return outsideTransitions; } }
        /// <summary>
        /// events that are independent from the global part are entered to this collection
        /// do not use additional processing to compute them, only store in this group
        /// </summary>
        public ICollection<Transition> InsideTransitionsCollection { get { return InsideTransitions.Keys; } }
        public ICollection<Transition> OutsideTransitionsCollection { get { return OutsideTransitions.Keys; } }

        /// <summary>
        /// state descriptor (native)
        /// </summary>        
        private UncolouredStatesDescriptor statesDescriptorNative;
        /// <summary>
        /// Hit and miss counters are only read by WriteCacheData.
        /// </summary>
        private int fireCacheHit = 0;
        private int fireCacheMiss = 0;

        /// <summary>
        /// The set is built lazily as the union of inside and outside keys. Any change to either
        /// dictionary must set transitionsCache to null, as FindTransitions does, or the stale set
        /// stays.
        /// </summary>
        public HashSet<Transition> Transitions
        {
            get
            {
                if (transitionsCache == null)
                {
                    transitionsCache = new HashSet<Transition>();
                    transitionsCache.UnionWith(InsideTransitions.Keys);
                    transitionsCache.UnionWith(OutsideTransitions.Keys);
                }                
                return transitionsCache;
            }
        }
        #region debug
        internal void WriteStates()
        {
            Console.WriteLine("STATES ON LEVEL {0}", LevelNumber);
            statesDescriptorNative.WriteStates();
        }
        internal void WriteStates(System.IO.TextWriter twriter)
        {
            twriter.WriteLine("STATES ON LEVEL {0}", LevelNumber);
            statesDescriptorNative.WriteStates(twriter);
        }
        internal void WriteCacheData()
        {
            Console.Write("Level: {2}    Fire cache hit: {0}    miss: {1}", fireCacheHit, fireCacheMiss, LevelNumber);
        }
        #endregion
        /// <summary>
        /// report the current state count of this group as its edge count
        /// </summary>
        public void RefreshEdgeCounts()
        {
            // The number of states on this level is reported as the edge count, so the level's
            // edge count follows the local state count.
            parent.LevelDescriptor.SetEdgeCount(LevelNumber, StatesCount);
        }
        /// <summary>
        /// organize transitions per places (transitions belonging to the place p)
        /// </summary>
        /// <param name="p"></param>
        protected void FindTransitionsOf(Place p)
        {
            // output edges
            foreach (Edge e in p.OutputEdges)
            {
                // Only edges leading to a transition are considered; other targets are skipped.
                if (e.Target is Transition)
                {
                    Transition t = e.Target as Transition;
                    // A transition is inside only if every input and every output place lies in
                    // this group. One outside place on any edge makes it an outside transition.
                    bool isInsideTransition = true;
                    // if all input places of the transition are in the group then the transition is an inside transition
                    foreach (Edge inputEdge in t.InputEdges)
                    {
                        // An edge source that is not a Place gives null here, and that is tested
                        // against Places as well.
                        if (!Places.Contains(inputEdge.Source as Place))
                            isInsideTransition = false;
                    }
                    // if all output places of the transition are in the group then the transition is an inside transition
                    foreach (Edge outputEdge in t.OutputEdges)
                    {
                        if (!Places.Contains(outputEdge.Target as Place))
                            isInsideTransition = false;
                    }

                    // add transition to this group if it is not in
                    if (isInsideTransition)
                    {
                        // One transition can be met through several places of the group, so the
                        // key is checked first; Dictionary.Add would throw on a duplicate.
                        if (!insideTransitions.ContainsKey(t))
                            insideTransitions.Add(t, new KroeneckerMatrix());
                    }
                    else
                    {
                        if (!outsideTransitions.ContainsKey(t))
                            outsideTransitions.Add(t, new KroeneckerMatrix());
                    }
                }
            }
            // input edges
            foreach (Edge e in p.InputEdges)
            {
                // This is the same classification for transitions that put tokens into p. A
                // transition touching p in both directions is reached twice, and the ContainsKey
                // guards absorb that.
                if (e.Source is Transition)
                {
                    Transition t = e.Source as Transition;
                    bool isInsideTransition = true;
                    // if all input places of the transition are in the group then the transition is an inside transition
                    foreach (Edge inputEdge in t.InputEdges)
                    {
                        if (!Places.Contains(inputEdge.Source as Place))
                            isInsideTransition = false;
                    }
                    // if all output places of the transition are in the group then the transition is an inside transition
                    foreach (Edge outputEdge in t.OutputEdges)
                    {
                        if (!Places.Contains(outputEdge.Target as Place))
                            isInsideTransition = false;
                    }
                    // add transition to this group if it is not in
                    if (isInsideTransition)
                    {
                        if (!insideTransitions.ContainsKey(t))
                            insideTransitions.Add(t, new KroeneckerMatrix());
                    }
                    else
                    {
                        if (!outsideTransitions.ContainsKey(t))
                            outsideTransitions.Add(t, new KroeneckerMatrix());
                    }
                }
            }
        }
        /// <summary>
        /// remove all those items from KM which originated from a state which is not globally reachable
        /// </summary>
        internal void test_DeleteUnconfirmedKroeneckerItems()
        {
            // Only inside matrices are pruned; outside matrices keep entries from unreached
            // states. Each list is fetched before deleting, so the loop does not walk a collection
            // while it changes.
            foreach (var kronecker in insideTransitions.Values)
            {
                List<int> possibleFromStates = kronecker.GetPossibleFromStates();
                foreach (int state in possibleFromStates)
                    if (!GloballyReachableStates.Contains(state))
                        kronecker.DeleteFrom(state);
                List<int> possibleToStates = kronecker.GetPossibleToStates();
                foreach (int state in possibleToStates)
                    if (!GloballyReachableStates.Contains(state))
                        kronecker.DeleteTo(state);
            }
        }
        /// <summary>
        /// acquire the Kroenecker matrix belonging to the specified event (event is not checked against the enabling)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public KroeneckerMatrix GetKroeneckerMatrix(IUnColouredEvent e)
        {
            // Returns null for a transition that is not related to this level; callers treat that
            // as identity.
            return GetKroeneckerMatrix(e.Transition);
        }
        /// <summary>
        /// acquire the Kroenecker matrix belonging to the specified transition (transition is not checked against the enabling)
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public KroeneckerMatrix GetKroeneckerMatrix(Transition t)
        {
            KroeneckerMatrix result;
            // Inside is checked before outside. FindTransitionsOf never puts a transition in both,
            // so the order only decides the lookup cost.
            if (insideTransitions.ContainsKey(t))
            {
                result = insideTransitions[t];
            }
            else if (outsideTransitions.ContainsKey(t))
            {
                result = outsideTransitions[t];
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// true if the event has no transition placed on the vertical edge
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool IsKroeneckerMatrixIdentity(IUnColouredEvent e)
        {
            return IsKroeneckerMatrixIdentity(e.Transition);
        }
        /// <summary>
        /// true if the transition is not on the vertical edge
        /// </summary>
        public bool IsKroeneckerMatrixIdentity(Transition t)
        {
            // A transition with no matrix on this level leaves the local state unchanged, so it
            // behaves as an identity matrix.
            return !insideTransitions.ContainsKey(t) && !outsideTransitions.ContainsKey(t);
        }
        /// <summary>
        /// collect all (from, to) state pairs of the Kroenecker matrix belonging to the event
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public ICollection<IJPair> GetAllTransitionsFromKM(IUnColouredEvent e)
        {
            // In the identity case every globally reachable state maps to itself. For example,
            // with reachable states {0, 2} the result is {(0,0), (2,2)}.
            HashSet<IJPair> result = new HashSet<IJPair>();
            if (IsKroeneckerMatrixIdentity(e))
            {
                foreach (var x in GloballyReachableStates)
                {
                    result.Add(new IJPair(x, x));
                }
            }
            else
            {
                var KM = GetKroeneckerMatrix(e);
                // The to side holds the source state (see Confirm), so each pair is (GetToItem(i), i).
                foreach (int i in KM.GetPossibleFromStates())
                    result.Add(new IJPair(KM.GetToItem(i), i));
            }
            return result;
        }
        /// <summary>
        /// confirms, which kroenecker items are present. tries to fire all the events from the state i; those events which
        /// can be really fired are stated to KM
        /// </summary>
        /// <param name="i">id of the state from which the events should be tried to fire</param>
        public void Confirm(int i)
        {
            // Every transition is tried from the same starting state i. The state is restored
            // before each attempt because Fire changes the marking.
            int firedToItem = -1;
            KroeneckerMatrix kronecker;
            foreach (Transition item in Transitions) // all events
            {
                RestoreState(i);
                if (IsTransitionEnabled(item))
                {
                    item.Fire(); // attempt to fire the event
                    firedToItem = GetCurrentStateId();
                    kronecker = GetKroeneckerMatrix(item);
                    // Transitions is the union of both matrix maps, so a null here means the map
                    // changed after transitionsCache was built.
                    if (kronecker == null)
                        throw new Exception("Indentity Kroenecker @ level:" + LevelNumber.ToString() + ", event: " + item.Name);
                    // Records the local step i -> firedToItem for this transition. The matrix is read
                    // with its to side as the source (FillScriptL, GetJItem), so i goes there.
                    kronecker.AddItem(firedToItem, i);  // save information about new kroenecker item
                }
            }
            // i is marked reachable only after all its outgoing items are recorded.
            GloballyReachableStates.Add(i);
        }
        /// <summary>
        /// acquire the destination state of the specified event from the specified state
        /// </summary>        
        /// <param name="α"></param>
        /// <param name="i"></param>
        /// <param name="transposedKroenecker"></param>
        /// <returns></returns>
        public int GetJItem(IUnColouredEvent α, int i, Transposed transposedKroenecker)
        {
            // A transition not present on this level leaves the local state index as it is.
            if (IsKroeneckerMatrixIdentity(α))
            {
                return i;   // identity matrix
            }
            KroeneckerMatrix αKM = GetKroeneckerMatrix(α);
            // NORMAL uses GetFromItem, and the transposed direction uses GetToItem.
            if (transposedKroenecker == Transposed.No)
            {
                return αKM.GetFromItem(i);
            }
            else
            {
                return αKM.GetToItem(i);
            }            
        }
        /// <summary>
        /// compute the set of target states accessible by the event, starting from the specified set of states
        /// </summary>
        /// <param name="α"></param>
        /// <param name="Np"></param>
        /// <param name="transposedKroenecker"></param>
        /// <returns></returns>
        public HashSet<int> FillScriptL(KMEvent α, MDDNode Np, Transposed transposedKroenecker)                        
        {
            // The result holds the local states whose child in Np is non-zero and that the matrix
            // can reach in the given direction.
            HashSet<int> result = new HashSet<int>(); // result (script L)
            KroeneckerMatrix αKM = GetKroeneckerMatrix(α);
            // The identity case uses every globally reachable state, because each of them maps
            // onto itself.
            if (IsKroeneckerMatrixIdentity(α))
            {
                foreach (int i in GloballyReachableStates)
                {                    
                    if(!Np[i].IsZeroNode) result.Add(i);                    
                }
            }
            else if (αKM != null)
            {
                if (transposedKroenecker == Transposed.No)  // forward
                {
                    foreach (int i in αKM.GetPossibleToStates())
                    {
                        if (!Np[i].IsZeroNode) result.Add(i);
                    }
                }
                else  // reverse - from c to c'
                {
                    foreach (int i in αKM.GetPossibleFromStates())
                    {
                        if (!Np[i].IsZeroNode) result.Add(i);
                    }
                }
            }            
            return result;
        }
        #region cache
        internal MDDNode GetFromCacheFire(AbstractEvent alfa, MDDNode Nq)
        {
            EventNodePair key = new EventNodePair(alfa, Nq);
            MDDNode result;
            // A null return means a miss. Callers must not store null as a result, or a hit would
            // look like a miss.
            if (fireCache.TryGetValue(key, out result))
            {
                fireCacheHit++;
                return result;
            }
            else
            {
                fireCacheMiss++;
            }
            return null;
        }
        internal void PutInCacheFIRE(AbstractEvent alfa, MDDNode Nq, MDDNode Ns)
        {
            // Dictionary.Add throws if the same (event, node) pair is stored twice, so callers
            // must look the pair up first.
            fireCache.Add(new EventNodePair(alfa, Nq), Ns);
        }
        /// <summary>
        /// FIRE cache is context sensitive, we need to clean cache each time context is changed
        /// </summary>
        internal void ClearCacheFIRE()
        {
            // Entries depend on context outside the key, so after a context change old results
            // would be wrong.
            fireCache.Clear();
        }
        #endregion
        #region delegate members of the state descriptor
        public ICollection<Place> Places { get { return statesDescriptorNative.Places; } }
        /// <summary>
        /// binding when trying to acquire the token count in a state from outside the class
        /// </summary>
        /// <param name="stateID"></param>
        /// <param name="place"></param>
        /// <returns></returns>
        public int GetTokenCount(int stateID, Place place)
        {
            return statesDescriptorNative.GetTokenCount(stateID, place);
        }
        #endregion
        /// <summary>
        /// enlist superimposed transitions; execute this method just after the last state codification method was called
        /// </summary>
        protected override void FindTransitions()
        {
            foreach (Place p in Places)
            {
                FindTransitionsOf(p);
            }
            // This runs after the dictionaries are filled, so the next read of Transitions
            // rebuilds the set.
            transitionsCache = null;    // invalidate transition cache
        }
        #region properties
        public StateDescriptor.UncolouredStatesDescriptor UncolouredStatesDescriptor
        {
            get { return statesDescriptorNative; }
        }
        #endregion

        #region IEdgeCountObserver Members

        /// <summary>
        /// This is the observer callback from the descriptor. It forwards the count to the parent
        /// under this level's number.
        /// </summary>
        public void SetEdgeCount(int edgeCount)
        {
            parent.LevelDescriptor.SetEdgeCount(LevelNumber, edgeCount);
        }
        #endregion
    }
}
