/*
 * Represents one Petri net marking as a token vector, plus a map from enabled transitions to
 * successor nodes. Equality and hashing depend only on the vector, so nodes can be merged in
 * dictionaries. Values at or above Reachability.constInfinite count as ω and are treated as one
 * value in hashing, equality and printing. Each instance takes a sequential id under a lock, and
 * DOT output uses it for node names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PetriNetBase;

namespace FormalMethodsAnalysisComponent
{
    public class ReachabilityGraphNode
    {
        static long nextId = 1;

        private long id;
        
        static object idLock = new object();

        /// <summary>
        /// Keys are the transitions enabled at this marking; a null value means that successor is
        /// not computed yet, which Completed detects.
        /// </summary>
        internal Dictionary<Transition, ReachabilityGraphNode> nextState = new Dictionary<Transition,ReachabilityGraphNode>();
        /// <summary>
        /// Indexed by the place map built in Reachability.
        /// </summary>
        internal int[] tokens;

        public ReachabilityGraphNode()
        {
            lock (idLock)
            {
                id = nextId;
                nextId++;
            }
        }

        

        public override int GetHashCode()
        {
            int hash = 0;
            for (int i = 0; i < tokens.Length; ++i)
            {
                // Every ω value hashes as constInfinite so ω counts that differ hash alike,
                // matching Equals. Example: tokens (2,3) give ((0+2)·19+3)·19 = 779.
                hash += IsInfinity(tokens[i]) ? Reachability.constInfinite : tokens[i];
                hash *= 19;
            }
            return hash;
        }

        public static bool IsInfinity(int i)
        {
            return i >= Reachability.constInfinite;
        }


        public override bool Equals(object obj)
        {
            ReachabilityGraphNode other = obj as ReachabilityGraphNode;
            if (other == null)
                return false;

            if (other.tokens.Length != tokens.Length)
                return false;

            for (int i = 0; i < tokens.Length; ++i)
            {                
                // Two finite counts that differ make the nodes unequal.
                if (other.tokens[i] != tokens[i] && !IsInfinity(other.tokens[i]) && !IsInfinity(tokens[i]))
                {
                    return false;
                }
                // A ω against a finite count makes them unequal; two ω values match whatever their
                // numbers.
                if ((!IsInfinity(other.tokens[i]) && IsInfinity(tokens[i])) || 
                    (IsInfinity(other.tokens[i]) && !IsInfinity(tokens[i])))
                {
                    return false;
                }
            }
            return true;
        }
        public bool Completed
        {
            get
            {
                foreach (KeyValuePair<Transition, ReachabilityGraphNode> p in nextState)
                {
                    if (p.Value == null)
                        return false;
                }
                return true;
            }
        }
        public override string ToString()
        {
            return ToString("(", ")", " ", true);
        }
        public string ToString(string startString, string endString, string separator, bool replaceInfinite)
        {
            StringBuilder sb = new StringBuilder(startString);
            for (int i = 0; i < tokens.Length; ++i)
            {
                if (replaceInfinite && tokens[i] >= Reachability.constInfinite)
                    sb.Append("ω");
                else
                    sb.Append(tokens[i]);
                if (i != tokens.Length - 1)
                    sb.Append(separator);
            }
            sb.Append(endString);
            return sb.ToString();
        }

        /// <summary>
        /// Unique per instance in creation order, used as the DOT node name.
        /// </summary>
        public string Id
        {
            get
            {
                return string.Format("node{0}", id.ToString());
            }
        }

    }
}
