/*
 * Small shared helpers: one static stopwatch, a set comparer for hashed collections of int sets,
 * and fixed-width array formatting.
 */
using System;
using System.Collections.Generic;

namespace AdjacencyAnalysisModule
{
    class AnalysisComponentHelper
    {
        public const bool DEBUG = false;

        /// <summary>
        /// Shared by every caller, so overlapping timings overwrite each other; EndRuntimeTimer
        /// reports the time since the latest start, e.g. "12.35 ms".
        /// </summary>
        static DateTime startTime;

        public static void StartRuntimeTimer()
        {
            startTime = DateTime.Now;
        }

        public static string EndRuntimeTimer()
        {
            double tick = (DateTime.Now - startTime).TotalMilliseconds;
            return String.Format("{0:0.00} ms", tick);
        }

        public class HashSetEqualityComparer : IEqualityComparer<HashSet<int>>
        {
            public bool Equals(HashSet<int> x, HashSet<int> y)
            {
                return x.SetEquals(y);
            }

            /// <summary>
            /// Order-independent hash codes put equal sets into the same bucket, so hashed
            /// collections find matching sets.
            /// </summary>
            public int GetHashCode(HashSet<int> obj)
            {
                int hash = 0;
                foreach (int i in obj)
                {
                    // XOR ignores order: {1,2} and {2,1} both hash to 3, and an empty set hashes
                    // to 0.
                    hash ^= i.GetHashCode();
                }
                return hash;
            }
        }

        public static string WriteArray(short[] array)
        {
            string s = "";

            for (int i = 0; i < array.Length; i++)
            {
                // Each value is right-aligned in two characters plus a space: {1,-3,10} gives " 1
                // -3 10 ".
                s += String.Format("{0,2} ",array[i]);
            }
            return s;
        }


    }

}
