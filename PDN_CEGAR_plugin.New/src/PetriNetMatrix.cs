using System.Collections.Generic;
using PetriNetBase;

namespace PDN_CEGAR_plugin
{
    /// <summary>
    /// Matrix form of a place/transition net: rows are the places (without reference places),
    /// columns the transitions. Holds the input (pre) and output (post) arc weights, the incidence
    /// W = post - pre and the inhibitor arc weights, which take no part in W.
    /// </summary>
    public class PetriNetMatrix
    {
        private int[,] pre;
        private int[,] post;
        private int[,] inhibitor;

        public int PlaceCount { get; private set; }
        public int TransitionCount { get; private set; }
        public string[] PlaceNames { get; private set; }
        public string[] TransitionNames { get; private set; }
        public Vector InitialMarking { get; private set; }
        public bool HasInhibitor { get; private set; }

        public PetriNetMatrix(PetriNet net)
        {
            List<Place> places = net.GetNonVisualPlaces();
            List<Transition> transitions = net.GetTransitions();
            PlaceCount = places.Count;
            TransitionCount = transitions.Count;

            var placeIndex = new Dictionary<Node, int>();
            PlaceNames = new string[PlaceCount];
            InitialMarking = new Vector(PlaceCount);
            for (int p = 0; p < PlaceCount; p++)
            {
                placeIndex[places[p]] = p;
                PlaceNames[p] = places[p].Name;
                InitialMarking[p] = places[p].InitialTokenCount;
            }
            var transitionIndex = new Dictionary<Node, int>();
            TransitionNames = new string[TransitionCount];
            for (int t = 0; t < TransitionCount; t++)
            {
                transitionIndex[transitions[t]] = t;
                TransitionNames[t] = transitions[t].Name;
            }

            pre = new int[PlaceCount, TransitionCount];
            post = new int[PlaceCount, TransitionCount];
            inhibitor = new int[PlaceCount, TransitionCount];
            foreach (Edge edge in net.GetNonVisualEdges())
            {
                int p, t;
                if (placeIndex.TryGetValue(edge.RealSource, out p) && transitionIndex.TryGetValue(edge.RealTarget, out t))
                {
                    if (edge.Inhibitor)
                    {
                        inhibitor[p, t] += edge.Weight;
                        HasInhibitor = true;
                    }
                    else
                    {
                        pre[p, t] += edge.Weight;
                    }
                }
                else if (transitionIndex.TryGetValue(edge.RealSource, out t) && placeIndex.TryGetValue(edge.RealTarget, out p))
                {
                    post[p, t] += edge.Weight;
                }
            }
        }

        /// <summary>
        /// Incidence W[p,t] = post - pre.
        /// </summary>
        public int this[int p, int t]
        {
            get { return post[p, t] - pre[p, t]; }
        }

        /// <summary>
        /// Weight of the input arc p -> t.
        /// </summary>
        public int GetPT(int p, int t)
        {
            return pre[p, t];
        }

        /// <summary>
        /// Weight of the output arc t -> p.
        /// </summary>
        public int GetTP(int p, int t)
        {
            return post[p, t];
        }

        public bool GetInhibitor(int p, int t)
        {
            return inhibitor[p, t] > 0;
        }

        public bool IsDisabledByArc(Vector m, int t)
        {
            for (int p = 0; p < PlaceCount; p++)
            {
                if (m[p] < pre[p, t])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// As in the editor, an inhibitor arc disables its transition once the place holds at least
        /// the arc weight.
        /// </summary>
        public bool IsDisabledByInhibitor(Vector m, int t)
        {
            for (int p = 0; p < PlaceCount; p++)
            {
                if (inhibitor[p, t] > 0 && m[p] >= inhibitor[p, t])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The marking after t fires in m; m is left unchanged. Enabling is not checked.
        /// </summary>
        public Vector FireTransition(Vector m, int t)
        {
            Vector next = new Vector(m);
            for (int p = 0; p < PlaceCount; p++)
            {
                next[p] += post[p, t] - pre[p, t];
            }
            return next;
        }

        /// <summary>
        /// Fires the transitions of seq (transition indices) in order.
        /// </summary>
        public Vector FireSequence(Vector m, Vector seq)
        {
            Vector next = new Vector(m);
            for (int i = 0; i < seq.Length; i++)
            {
                next = FireTransition(next, seq[i]);
            }
            return next;
        }
    }
}
