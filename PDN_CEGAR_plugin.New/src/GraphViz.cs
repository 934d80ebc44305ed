using System.Collections.Generic;
using System.IO;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// Writes the search as a Graphviz DOT graph: state equation solutions are boxes, partial
    /// solutions ellipses (green: full solution, grey: filtered, red: no way on), edges tell how a
    /// node was found.
    /// </summary>
    class GraphViz
    {
        private static readonly GraphViz instance = new GraphViz();

        public static GraphViz Instance
        {
            get { return instance; }
        }

        private StreamWriter writer;

        public void OpenStream(string file)
        {
            writer = new StreamWriter(file);
            writer.WriteLine("digraph statespace {");
        }

        public void CloseStream()
        {
            if (writer == null)
                return;
            writer.WriteLine("}");
            writer.Close();
            writer = null;
        }

        public void MinimalSolutionFound(StEqSolution sol)
        {
            Node(sol);
        }

        public void FullSolutionFound(StEqSolution sol, PartialSolution ps)
        {
            Node(ps, "style=filled, fillcolor=green");
            Edge(sol.GvId, ps.GvId, null, null);
        }

        public void PartialSolutionsFound(StEqSolution sol, List<PartialSolution> psols)
        {
            foreach (PartialSolution ps in psols)
            {
                Node(ps, null);
                Edge(sol.GvId, ps.GvId, null, null);
            }
        }

        public void SolutionsFoundWithJumps(StEqSolution sol, List<StEqSolution> sols)
        {
            foreach (StEqSolution s in sols)
            {
                Node(s);
                Edge(sol.GvId, s.GvId, "jump", "style=dashed");
            }
        }

        public void SolutionsFoundWithIncrement(PartialSolution ps, List<StEqSolution> sols)
        {
            foreach (StEqSolution s in sols)
            {
                Node(s);
                Edge(ps.GvId, s.GvId, "increment", null);
            }
        }

        public void SolutionFoundWithIncrement(PartialSolution ps, StEqSolution sol, IConstraint constraint)
        {
            Node(sol);
            Edge(ps.GvId, sol.GvId, constraint.ToString(), null);
        }

        public void NoSolutionFoundWithIncrement(PartialSolution ps)
        {
            Node(ps, "color=red");
        }

        public void SolutionFoundWithDistantInvariants(PartialSolution ps, StEqSolution sol)
        {
            Node(sol);
            Edge(ps.GvId, sol.GvId, "distant T-invariants", null);
        }

        public void PartialSolutionSkipped(PartialSolution ps, PartialSolution similar)
        {
            Node(ps, "style=filled, fillcolor=grey");
            Edge(ps.GvId, similar.GvId, "filtered", "style=dotted");
        }

        public void BetterStatesFound(PartialSolution ps, List<PartialSolution> psols)
        {
            foreach (PartialSolution p in psols)
            {
                Node(p, "shape=diamond");
                Edge(ps.GvId, p.GvId, "intermediate", null);
            }
        }

        public void NoConstraintFound(PartialSolution ps)
        {
            Node(ps, "color=red");
        }

        private void Node(StEqSolution sol)
        {
            Write(string.Format("{0} [shape=box, label=\"{1}\"];", sol.GvId, Escape(sol.Solution.ToString(true))));
        }

        private void Node(PartialSolution ps, string attributes)
        {
            Write(string.Format("{0} [label=\"{1}\"{2}];", ps.GvId, Escape(ps.ToString()), attributes == null ? "" : ", " + attributes));
        }

        private void Edge(string from, string to, string label, string attributes)
        {
            string attr = label == null ? "" : "label=\"" + Escape(label) + "\"";
            if (attributes != null)
                attr += (attr.Length > 0 ? ", " : "") + attributes;
            Write(string.Format("{0} -> {1}{2};", from, to, attr.Length > 0 ? " [" + attr + "]" : ""));
        }

        private void Write(string line)
        {
            if (writer != null)
                writer.WriteLine("\t" + line);
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
