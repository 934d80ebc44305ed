using System.Collections.Generic;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// A node of the firing-order search over a state equation solution: the marking reached and
    /// the firings still to do. TransitionsToFire holds the transitions still due that are enabled
    /// here; the search takes them out one by one.
    /// </summary>
    class MarkingTreeNode
    {
        public Vector Marking { get; private set; }
        public Vector Remaining { get; private set; }
        public List<int> TransitionsToFire { get; private set; }

        /// <summary>
        /// No transition was to fire when the node was made: the end of a firing sequence.
        /// </summary>
        public bool IsLeaf { get; private set; }

        private PetriNetMatrix netMatrix;

        public MarkingTreeNode(Vector marking, Vector remaining, PetriNetMatrix netMatrix)
        {
            Marking = marking;
            Remaining = remaining;
            this.netMatrix = netMatrix;

            bool[] enabled = new bool[netMatrix.TransitionCount];
            List<int> enabledList = new List<int>();
            for (int t = 0; t < netMatrix.TransitionCount; t++)
            {
                if (remaining[t] > 0 && !netMatrix.IsDisabledByArc(marking, t) && !netMatrix.IsDisabledByInhibitor(marking, t))
                {
                    enabled[t] = true;
                    enabledList.Add(t);
                }
            }

            if (Config.UseStubbornSets && enabledList.Count > 1)
            {
                bool[] stubborn = GetStubbornSet(enabledList[0], enabled);
                TransitionsToFire = enabledList.FindAll(t => stubborn[t]);
            }
            else
            {
                TransitionsToFire = enabledList;
            }
            IsLeaf = TransitionsToFire.Count == 0;
        }

        /// <summary>
        /// A stubborn set over the transitions still due, grown from one enabled transition: an
        /// enabled member brings in every due transition that can disable it or that it can
        /// disable; a disabled member brings in every due transition that can change one place
        /// keeping it disabled. Firing only its enabled members keeps every end state of the
        /// search, so the same partial solutions are found with fewer orders.
        /// </summary>
        private bool[] GetStubbornSet(int key, bool[] enabled)
        {
            int places = netMatrix.PlaceCount;
            int transitions = netMatrix.TransitionCount;
            bool[] inSet = new bool[transitions];
            Queue<int> work = new Queue<int>();
            inSet[key] = true;
            work.Enqueue(key);

            while (work.Count > 0)
            {
                int t = work.Dequeue();
                List<int> add = new List<int>();
                if (enabled[t])
                {
                    for (int p = 0; p < places; p++)
                    {
                        for (int u = 0; u < transitions; u++)
                        {
                            // shared input place, more tokens on an inhibitor place of t, or t
                            // raising an inhibitor place of u
                            if ((netMatrix.GetPT(p, t) > 0 && netMatrix.GetPT(p, u) > 0)
                                || (netMatrix.GetInhibitor(p, t) && netMatrix[p, u] > 0)
                                || (netMatrix.GetInhibitor(p, u) && netMatrix[p, t] > 0))
                            {
                                add.Add(u);
                            }
                        }
                    }
                }
                else
                {
                    int scapegoat = -1;
                    bool byInhibitor = false;
                    for (int p = 0; p < places && scapegoat < 0; p++)
                    {
                        if (Marking[p] < netMatrix.GetPT(p, t))
                            scapegoat = p;
                    }
                    if (scapegoat < 0)
                    {
                        for (int p = 0; p < places && scapegoat < 0; p++)
                        {
                            if (netMatrix.GetInhibitor(p, t) && netMatrix.IsDisabledByInhibitor(SinglePlace(p), t))
                                scapegoat = p;
                        }
                        byInhibitor = true;
                    }
                    for (int u = 0; u < transitions && scapegoat >= 0; u++)
                    {
                        if (byInhibitor ? netMatrix[scapegoat, u] < 0 : netMatrix[scapegoat, u] > 0)
                            add.Add(u);
                    }
                }
                foreach (int u in add)
                {
                    // transitions not due any more cannot fire below this node
                    if (!inSet[u] && Remaining[u] > 0)
                    {
                        inSet[u] = true;
                        work.Enqueue(u);
                    }
                }
            }
            return inSet;
        }

        /// <summary>
        /// The marking with only place p's tokens, to test one inhibitor arc.
        /// </summary>
        private Vector SinglePlace(int p)
        {
            Vector m = new Vector(Marking.Length);
            m[p] = Marking[p];
            return m;
        }
    }
}
