/*
 * Tracks call nesting depth and maps it onto the Debug listener indent, with per-method call
 * counts kept in a dictionary. Every public method carries Conditional("TRACE"), so calls to it
 * are dropped from callers compiled without TRACE. Call and CallEnd must be paired, because each
 * Call raises level by one and each CallEnd lowers it; Reset returns depth, indent and counts to
 * zero.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace MDDAnalysisComponent.Common
{
    public static class DebugHelper
    {
        /// <summary>
        /// The indent is 2 spaces per level, so after two unmatched Call invocations Debug output
        /// is indented by 4 spaces.
        /// </summary>
        static DebugHelper()
        {
            level = 0;
            callStat = new Dictionary<string, int>();
            Debug.IndentSize = INDENT;
        }

        [Conditional("TRACE")]
        public static void Reset()
        {
            level = 0;
            Debug.IndentLevel = 0;
            callStat.Clear();
        }

        [Conditional("TRACE")]
        public static void PrintMessage(string msg)
        {
            Debug.IndentLevel = 0;
            Debug.IndentLevel = level;
        }

        [Conditional("TRACE")]
        public static void Call(string method, string parameters = "")
        {
            parameters = "";
            level++;
            Debug.IndentLevel = level;
        }

        [Conditional("TRACE")]
        private static void IncStat(string method)
        {
            if (!callStat.ContainsKey(method))
            {
                callStat.Add(method, 1);
            }
            else
            {
                callStat[method] = callStat[method] + 1;
            }
        }

        [Conditional("TRACE")]
        public static void CallEnd()
        {
            level--;
            Debug.IndentLevel = level;
        }

        /// <summary>
        /// Drops the indent to 0 for the statistics block, then restores it to the current depth so
        /// later output lines up again.
        /// </summary>
        [Conditional("TRACE")]
        public static void PrintStatistics()
        {
            var stats = callStat.ToList();

            int total = callStat.Values.Sum();
            Debug.IndentLevel = 0;
            
            foreach (var kv in stats)
            {
            }

            Debug.IndentLevel = level;
        }

        private const int INDENT = 2;
        private const bool SHOW_CALL_END = false;
        private const bool HIDE_PARAMS = true;
        private static int level;
        private static Dictionary<string, int> callStat;
    }
}
