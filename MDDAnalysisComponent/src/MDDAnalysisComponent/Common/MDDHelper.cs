using System;
using System.Collections.Generic;
using System.Linq;
using PetriTool.Helper;
using System.Diagnostics;
using PetriNetBase;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using System.IO;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Helper methods, some of them are from the DecDiag package and some of them are my roles.
    /// </summary>
    public class MDDHelper
    {
        #region Constants and fields

        internal const bool DEBUG = false;
        /// <summary>
        /// Keeps the time in moments of tiimings measures.
        /// </summary>
        private static DateTime startTime;
        #endregion

        #region Helper methods for the DecDiag package
        /// <summary>
        /// Return the next node id and increment the next item id
        /// </summary>
        /// <param name="type">The type of the MDD node</param>
        /// <returns>the new id</returns>
        //Id Helper
        public static int GetNextNodeID(NodeType type)
        {
            switch (type)
            {
                // Post-increment: returns the current value, then advances the counter. Each node
                // type has its own counter starting at 100.
                case NodeType.MDD: return MDDHelper.nextMDDNodeID++;
                case NodeType.MDD2K: return MDDHelper.nextMDD2KNodeID++;
                case NodeType.EDD:
                default: return MDDHelper.nextEDDNodeID++;
            }
        }

        /// <summary>
        /// Return the next node id but not increment it
        /// </summary>
        /// <param name="type">The type of the MDD node</param>
        /// <returns>the actual id</returns>
        //Id Helper
        public static int GetNodeID(NodeType type)
        {
            switch (type)
            {
                case NodeType.MDD: return MDDHelper.nextMDDNodeID;
                case NodeType.MDD2K: return MDDHelper.nextMDD2KNodeID;
                case NodeType.EDD:
                default: return MDDHelper.nextEDDNodeID;
            }
        }

        /// <summary>
        /// Combines the ids of two nodes to one (long) value. It is used for efficient caching.
        /// </summary>
        /// <param name="node1">Node whose id is the first number in the new long.</param>
        /// <param name="node2">Node whose id is the second number in the new long.</param>
        /// <returns>The combined value.</returns>
        public static long CombineTwoIdToOneValue(AbstractNode node1, AbstractNode node2)
        {
            // A null node counts as id 0, so null and a node whose id is 0 give the same key.
            int id1 = node1 == null ? 0 : node1.Id;
            int id2 = node2 == null ? 0 : node2.Id;

            // id2 is sign-extended before the OR, so a negative id2 sets all high bits and wipes
            // out id1. Ids handed out from 100 upward stay non-negative. Example: ids 3 and 5 give
            // 0x0000000300000005.
            return ((long)id1 << 32) | id2;
        }

        /// <summary>
        /// Makes node usable in a hashset because Node could be null! This method return 0 if node is null, otherwise ID. 
        /// </summary>
        /// <param name="node">The MDD node.</param>
        /// <returns>0 if node is null, otherwise ID.</returns>
        public static int NodeIdIfNotZero(MDDNode node)
        {
            if (node == null)
            {
                return 0;
            }
            else
            {
                return node.IdIfNotZeroNode;
            }
        }
        #endregion 

        #region Runtime timings
        /// <summary>
        /// Starts a timer with storing it in an internal (MDDHelper) variable.
        /// </summary>
        internal static void StartRuntimeTimer()
        {
            StartRuntimeTimer(ref startTime);
        }

        /// <summary>
        /// Starts a timer.
        /// </summary>
        /// <param name="timer">The timer itself.</param>
        internal static void StartRuntimeTimer(ref DateTime timer)
        {
            timer = DateTime.Now; //starting timer
        }

        internal static DateTime CreateRuntimeTimer()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Ends a timer stored internally and returns the timing as a string.
        /// </summary>
        internal static string EndRuntimeTimer()
        {
            return EndRuntimeTimer(ref startTime);
        }

        internal static TimeSpan EndRuntimeTimerTS(DateTime timer)
        {
            return DateTime.Now - timer;
        }

        /// <summary>
        /// Ends a timer and returns the timing as a string.
        /// </summary>
        /// <param name="timer">The timer itself.</param>
        internal static string EndRuntimeTimer(ref DateTime timer)
        {
            TimeSpan ts = DateTime.Now - timer;
            return ElapsedTimeToString(ts);
        }

        /// <summary>
        /// Returns a user-friendly string of the timespan
        /// </summary>
        /// <param name="ts">A timespan.</param>
        /// <returns>A user-friendly string of the timespan.</returns>
        internal static string ElapsedTimeToString(TimeSpan ts)
        {
            // Two decimals in seconds, e.g. 1.2345 s is written as "1.23 s".
            return string.Format("{0:0.00} s", ts.TotalSeconds);
        }
        #endregion

        #region Logging and debugging helpers
        /// <summary>
        /// Writes a log entry to the Windows Event Log.
        /// </summary>
        /// <param name="id">A unique identifier for this timing period.</param>
        /// <param name="msg">Message explaining the context.</param>
        internal static void WriteEventLogEntry(int id, string msg)
        {
            try
            {
                // Creating an event source needs administrative rights. Any failure here, or in
                // writing the entry, is swallowed so logging can never stop an analysis run.
                if (!EventLog.SourceExists("PetriDotNet"))
                {
                    EventLog.CreateEventSource("PetriDotNet", "PetriDotNet");
                }
                EventLog.WriteEntry("PetriDotNet", msg, EventLogEntryType.Information, id);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forces the GarbageCollector to run (expensive) and free memory.
        /// </summary>
        /// <param name="threshold">Memory limit in bytes above which collection is forced; 0 means the default limit.</param>
        internal static void SmartManualGC(long threshold)
        {
            // Zero selects the default of 100000000 bytes (about 100 MB).
            if(threshold == 0)
            {
                threshold = 100000000;
            }
            if (GC.GetTotalMemory(false) > threshold)
            {
                // Passing true forces a full collection before measuring; the measured value
                // itself is not used.
                GC.GetTotalMemory(true);
            }
        }

        internal static string StateWriter(int[] state, Dictionary<Place, int> placeMap)
        {
            string t = "";
            foreach (Place p in placeMap.Keys)
            {
                // Entries are concatenated with no separator, in the dictionary's key order.
                t += p + "=" + state[placeMap[p]];
            }
            return t;
        }

        internal static string CollectionWriter<T>(ICollection<T> collection, string collectionname)
        {
            string s = ((collectionname != null) ? collectionname + " = " : "");
            foreach (var p in collection)
            {
                s += p + ", ";
            }
            s += ".#";
            return s;
        }
        #endregion

        #region Drawing helper methods

        /// <summary>
        /// Writes the MDD into a DOT file and converts it to a graphic.
        /// Experimental.
        /// </summary>
        /// <param name="filename">A graphical filename.</param>
        public static void SmartGraphicWriter(string filename, MDD mdd, bool hideZeros)
        {
            HashSet<int> writtenNodes = new HashSet<int>();

            var v = new MDDNodeReferenceEqualityComparer();

            // Any name containing ".dot" anywhere is left as is; otherwise ".dot" is appended.
            if (!filename.Contains(".dot"))
            {
                filename += ".dot";
            }
            TextWriter twriter = new StreamWriter(filename);
            twriter.WriteLine("digraph mygraph {\n" + "rankdir=TD;\n");

            // Nodes and edges are written level by level from 0 upward. An edge is written only
            // when its child was already written on a lower level.
            for (int i = 0; i < mdd.LevelsDescriptor.LevelCount; ++i)
            {
                if (i == 0)
                {
                    twriter.WriteLine("node [shape = box];");
                }
                else
                {
                    twriter.WriteLine("node [shape = circle];");
                }

                foreach (MDDNode node in mdd.NodesOnLevel(i))
                {
                    if (hideZeros && node == mdd.ZeroNode(i))
                        continue;

                    bool mustWrite = false;
                    if (hideZeros)
                    {
                        // With zeros hidden, a node above level 0 is drawn only if at least one
                        // child was drawn, so branches leading only to zero are pruned.
                        if (i != 0)
                        {
                            for (int j = 0; j < node.EdgeCount; ++j)
                            {
                                if (node[j] != null && writtenNodes.Contains(node[j].Id))
                                {
                                    mustWrite = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            mustWrite = true;
                        }
                    }
                    if (mustWrite || !hideZeros)
                    {
                        string isroot = "";
                        if (node == mdd.Root) isroot = "\\nroot";
                        twriter.WriteLine("{0} [ label = \"{1}\" , color={2}];", node
                            , node + "\\n level: " + node.LevelNumber + isroot
                            , ((!hideZeros && node.ContainerNative.ZeroNode == node) ? "red" : "black")); //ha nem rejtunk el 0-kat es 0 (OO-ban nincsenek OO.zero-k!)
                        writtenNodes.Add(node.Id);
                        for (int j = 0; j < node.EdgeCount; ++j)
                        {
                            if (node[j] != null)
                            {
                                if (writtenNodes.Contains(node[j].Id))
                                {
                                    MDDNode node2 = node[j];
                                    twriter.WriteLine("{0} -> {1} [ label = \"{2}\" ];", node, node2, j);
                                }
                            }
                        }
                    }
                }
            }

            twriter.WriteLine("}");
            twriter.Close();
            PetriTool.Helper.GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, false);
        }
        #endregion

        #region MDD2K helper methods
        public static void MDD2KWriter(string filename, MDD2KNode root, bool deleteDotIfSucceeded = false)
        {
            if (root == null)
            {
                return;
            }

            HashSet<int> writtenNodes = new HashSet<int>();
            HashSet<int> notWrittenNodes = new HashSet<int>();

            // The name is cut to 60 characters before ".dot" is added.
            if (filename.Length > 60) filename = filename.Substring(0, 60);
            if (!filename.Contains(".dot"))
            {
                filename += ".dot";
            }
            TextWriter twriter = new StreamWriter(filename);
            twriter.WriteLine("digraph mygraph {\n" + "rankdir=TD;\n");

            WriteMDD2KNode(root, twriter, writtenNodes, notWrittenNodes);

            twriter.WriteLine("}");
            twriter.Close();
            PetriTool.Helper.GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, deleteDotIfSucceeded);
        }

        public static string MDD2KWriter(MDD2KNode root)
        {
            if (root == null)
            {
                return null;
            }

            HashSet<int> writtenNodes = new HashSet<int>();
            HashSet<int> notWrittenNodes = new HashSet<int>();

            TextWriter twriter = new StringWriter();
            twriter.WriteLine("digraph mygraph {\n" + "rankdir=TD;\n");

            WriteMDD2KNode(root, twriter, writtenNodes, notWrittenNodes);

            twriter.WriteLine("}");
            twriter.Close();

            return twriter.ToString();
        }

        /// <summary>
        /// Post-order walk: children are handled first so that the edge test can see whether each
        /// child was drawn. notWrittenNodes marks pruned subgraphs so they are not visited twice.
        /// </summary>
        private static void WriteMDD2KNode(MDD2KNode node, TextWriter twriter, HashSet<int> writtenNodes, HashSet<int> notWrittenNodes)
        {
            var statescount = node.ContainerNative.StatesCount;

            //first write the children
            bool writechildedges = false;
            for (int i = 0; i < node.EdgeCount; ++i)
            {
                MDD2KNode child = (MDD2KNode)node[i];
                if (child != null && !child.IsZeroNode)
                {
                    if (!writtenNodes.Contains(child.Id) && !notWrittenNodes.Contains(child.Id))
                    {
                        WriteMDD2KNode(child, twriter, writtenNodes, notWrittenNodes);
                    }
                    writechildedges |= writtenNodes.Contains(child.Id);
                }
            }

            // Non-zero terminal nodes are always drawn. An inner node is drawn only if some
            // non-zero child was drawn, which hides paths ending only in zero.
            if ((node.LevelNumber == 0 && !node.IsZeroNode) || writechildedges)
            {
                if (node.LevelNumber == 0 && !node.IsZeroNode)
                {
                    twriter.WriteLine("node [shape = box];");
                }
                else
                {
                    twriter.WriteLine("node [shape = circle];");
                }
                twriter.WriteLine("{0} [ label = \"{1}\" , color={2}];", node.Id, node.Id + "\\nL:" + node.LevelNumber, "black");
                writtenNodes.Add(node.Id);
                for (int i = 0; i < node.EdgeCount; ++i)
                {
                    MDD2KNode child = (MDD2KNode)node[i];
                    if (child != null && !child.IsZeroNode && writtenNodes.Contains(child.Id) && !notWrittenNodes.Contains(child.Id))
                    {
                        twriter.WriteLine("{0} -> {1} [ label = \"{2}\" ];", node.Id, child.Id, i);
                    }
                }
            }
            else
            {
                notWrittenNodes.Add(node.Id);
            }
        }
        #endregion

        #region MDD helper methods
        public static void MDDWriter(string filename, MDDNode root, bool deleteDotIfSucceeded = false)
        {
            if (root == null)
            {
                return;
            }

            HashSet<int> writtenNodes = new HashSet<int>();
            HashSet<int> notWrittenNodes = new HashSet<int>();

            if (!filename.Contains(".dot"))
            {
                filename += ".dot";
            }
            TextWriter twriter = new StreamWriter(filename);
            twriter.WriteLine("digraph mygraph {\n" + "rankdir=TD;\n");

            WriteMDDNode(root, twriter, writtenNodes, notWrittenNodes);

            twriter.WriteLine("}");
            twriter.Close();
            PetriTool.Helper.GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, deleteDotIfSucceeded);
        }

        public static string MDDWriter(MDDNode root)
        {
            if (root == null)
            {
                return null;
            }

            HashSet<int> writtenNodes = new HashSet<int>();
            HashSet<int> notWrittenNodes = new HashSet<int>();

            TextWriter twriter = new StringWriter();
            twriter.WriteLine("digraph mygraph {\n" + "rankdir=TD;\n");

            WriteMDDNode(root, twriter, writtenNodes, notWrittenNodes);
            
            twriter.WriteLine("}");
            twriter.Close();
            
            return twriter.ToString();
        }

        private static void WriteMDDNode(MDDNode node, TextWriter twriter, HashSet<int> writtenNodes, HashSet<int> notWrittenNodes)
        {
            //first write the children
            bool writechildedges = false;
            for (int i = 0; i < node.EdgeCount; ++i)
            {
                MDDNode child = (MDDNode)node[i];
                if (child != null && !child.IsZeroNode)
                {
                    if (!writtenNodes.Contains(child.Id) && !notWrittenNodes.Contains(child.Id))
                    {
                        WriteMDDNode(child, twriter, writtenNodes, notWrittenNodes);
                    }
                    writechildedges |= writtenNodes.Contains(child.Id);
                }
            }

            if ((node.LevelNumber == 0 && !node.IsZeroNode) || writechildedges)
            {
                if (node.LevelNumber == 0 && !node.IsZeroNode)
                {
                    twriter.WriteLine("node [shape = box];");
                }
                else
                {
                    twriter.WriteLine("node [shape = circle];");
                }
                // HybridMDDNode<MDD2KNode> instances are drawn in red.
                twriter.WriteLine("{0} [ label = \"{1}\" , color={2}];", node.Id, node.Id + "\\nlevel:" + node.LevelNumber, node is HybridMDDNode<MDD2KNode> ? "red" : "black");
                writtenNodes.Add(node.Id);
                for (int i = 0; i < node.EdgeCount; ++i)
                {
                    MDDNode child = (MDDNode)node[i];
                    if (child != null && !child.IsZeroNode && writtenNodes.Contains(child.Id) && !notWrittenNodes.Contains(child.Id))
                    {
                        twriter.WriteLine("{0} -> {1} [ label = \"{2}\" ];", node.Id, child.Id, i);
                    }
                }
            }
            else
            {
                notWrittenNodes.Add(node.Id);
            }

            return;
        }
        #endregion


        /// <summary>
        /// Internal class used for referencing nodes with actual references.
        /// </summary>
        internal class MDDNodeReferenceEqualityComparer : IEqualityComparer<MDDNode>
        {
            /// <summary>
            /// Compares by reference, ignoring any overridden equality on MDDNode.
            /// </summary>
            public bool Equals(MDDNode x, MDDNode y)
            {
                return x == y;
            }

            public int GetHashCode(MDDNode obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Internal id counter for MDD nodes.
        /// </summary>
        static int nextMDDNodeID = 100;
        /// <summary>
        /// Internal id counter for MDD2K nodes.
        /// </summary>
        static int nextMDD2KNodeID = 100;
        /// <summary>
        /// Internal id counter for EDD nodes.
        /// </summary>
        static int nextEDDNodeID = 100;

        internal static ulong PhilSolCount(int n)
        {
            double sqrt5 = Math.Sqrt(5);
            double signum = Math.Pow((1 + sqrt5) / 2, n);
            double signun = Math.Pow((1 - sqrt5) / 2, n);
            // Adds the n-th powers of the golden ratio and its conjugate, which gives the Lucas
            // numbers; e.g. n=3 gives 4. The double result is truncated, so large n can lose
            // precision.
            return (ulong)(signum + signun);
        }

        public enum NodeType
        {
            MDD,
            MDD2K,
            EDD
        }

        internal static void WriteCompilationDirectives()
        {
            Console.WriteLine("Current compilation directives:");
            Console.Write("SAFEMODE: ");
            Console.WriteLine("on");
            Console.Write("LEVELSWAPPING_HEURISTIC_ENABLED: ");
            Console.WriteLine("off");
            Console.Write("MANUAL_GC_ENABLED: ");
            Console.WriteLine("on");
            Console.Write("DEBUG: ");
            Console.WriteLine("off");
            Console.Write("DEBUG_COMPILE: ");
            Console.WriteLine("off");
            Console.Write("MEASUREMENT_MODE: ");
            Console.WriteLine("on");
        }
    }
}
