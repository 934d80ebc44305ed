using System;
using System.Collections.Generic;

namespace AdjacencyAnalysisModule
{
    class AnalysisComponentHelper
    {
        public const bool DEBUG = false;

        /// <summary>
        /// One shared start time, so timers started at overlapping times overwrite each other.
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
            /// Reference-based hash codes put equal sets into different buckets, so hashed
            /// collections mostly fail to find matching sets.
            /// </summary>
            public int GetHashCode(HashSet<int> obj)
            {
                return obj.GetHashCode(); //Everytime return NOT EQUAL
            }
        }

        public static string WriteArray(short[] array)
        {
            string s = "";

            for (int i = 0; i < array.Length; i++)
            {
                s += String.Format("{0,2} ",array[i]);
            }
            return s;
        }


    }

}
