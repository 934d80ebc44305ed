/*
 * Writes an expression tree as a Graphviz DOT digraph for debugging. WriteExpressionGraph emits
 * the header and box node style, then lets the root call WriteNode and WriteEdge recursively
 * through DrawDebugHierarchy, and finally closes the graph, with the using block disposing the
 * file writer.
 */
using System.IO;

namespace MDDAnalysisComponent.CTLExpression
{
	class DrawHelper
	{
		internal static void WriteNode(TextWriter twriter, string id, string label)
		{
			twriter.WriteLine("{0} [ label = \"{1}\"];", id, label);
		}

		internal static void WriteEdge(TextWriter twriter, string id_from, string id_to)
		{
			twriter.WriteLine("{0} -> {1};", id_from, id_to);
		}

		public static void WriteExpressionGraph(string filename, Expression root)
		{
			TextWriter twriter = new StreamWriter(filename);
			using (twriter)
			{
				twriter.WriteLine("digraph mygraph {\n" +
				"rankdir=TD;\n");
				twriter.WriteLine("node [shape = box];");

				root.DrawDebugHierarchy(twriter);

				twriter.WriteLine("}");
			}
		}
	}
}
