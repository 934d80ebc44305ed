/*
 * Holds three integer sets: S for place numbers, T for transition numbers and X for transitions
 * leaving a component, as GetSourceSCCs fills them. ToString prints them like "[ S={1 2 } T={0 }
 * X={} ]".
 */
using System.Collections.Generic;

namespace PDN_CEGAR_plugin.New
{
    class STXtuple
    {
        public HashSet<int> S { get; set; }

        public HashSet<int> T { get; set; }

        public HashSet<int> X { get; set; }

        public STXtuple()
        {
            S = new HashSet<int>();
            T = new HashSet<int>();
            X = new HashSet<int>();
        }

        public override string ToString()
        {
            string ret = "[ S={";
            foreach (int s in S)
            {
                ret += s + " ";
            }
            ret += "} T={";
            foreach (int t in T)
            {
                ret += t + " ";
            }
            ret += "} X={";
            foreach (int x in X)
            {
                ret += x + " ";
            }
            ret += "} ]";
            return ret;
        }
    }
}
