/*
 * Writes edge-valued decision diagrams as Graphviz DOT text and shows event traces in a message
 * box. EDDWriter starts from a root edge and recurses through WriteEDDNode, which shares two id
 * sets across the whole walk so each node is handled once. WriteEDD and WriteEDDCiardoStyle
 * instead go level by level from 0 upward over the diagram's nodes. Each writer opens a
 * StreamWriter, writes a digraph header, then nodes and labelled edges, closes the file, and
 * passes the file name to GraphVizHelper for conversion. The ShowInMboxTrace overloads list a
 * trace's transition names one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriTool.Helper;
using MDDAnalysisComponent.Common;
using System.IO;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Garvevex.Events;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using PetriNetBase;

namespace MDDAnalysisComponent.DecDiagPackage.EDDPackage
{
	public static class EDDHelper
	{
		/// <summary>
		/// Post-order walk: children are visited first, so writtenNodes already says which children
		/// were kept before this node is judged. A node is kept if it is a non-zero level 0 node,
		/// or if at least one non-null, non-zero child was kept; otherwise its id goes into
		/// notWrittenNodes and later visits skip it. For example, a level 1 node whose edges are
		/// all null or lead to the zero node leaves anyChild false, so neither it nor any edge into
		/// it appears.
		/// </summary>
		static void WriteEDDNode(EDDEdge edge, TextWriter twriter, HashSet<int> writtenNodes, HashSet<int> notWrittenNodes, bool isRoot)
		{
			//initialization
			EDDNode node = edge.Node;
			bool anyChild = false;

			//recursive calls
			for (int i = 0; i < node.EdgeCount; i++)
			{
				EDDEdge childEdge = node[i];
				if (childEdge.IsNull)
					continue;
				if (childEdge.Node.IsZeroNode)
					continue;
				if (!writtenNodes.Contains(childEdge.Node.Id) && !notWrittenNodes.Contains(childEdge.Node.Id))
					WriteEDDNode(childEdge, twriter, writtenNodes, notWrittenNodes, false);
				// Counts children that were written earlier through another path as well as those
				// written by the call just made.
				anyChild |= writtenNodes.Contains(childEdge.Node.Id);
			}

			//starting here: nodes to write
			if (node.LevelNumber == 0 && !node.IsZeroNode || anyChild)
			{
				if (node.LevelNumber == 0 && !node.IsZeroNode)
					twriter.WriteLine("node [shape = box];");
				else
					twriter.WriteLine("node [shape = circle];");
				string extra = "";
				if (isRoot)
					extra = " \\nroot, w-" + edge.Label;
				twriter.WriteLine("{0} [ label = \"{1}\" , color={2}];", node.Id, node.Id + "\\nL:" + node.LevelNumber + extra, "black");

				writtenNodes.Add(node.Id);

				for (int i = 0; i < node.EdgeCount; i++)
				{
					EDDEdge childEdge = node[i];
					if (childEdge.IsNull)
						continue;
					if (childEdge.Node.IsZeroNode)
						continue;
					// Only edges to kept children are emitted, so edges into pruned subgraphs
					// vanish from the output.
					if (writtenNodes.Contains(childEdge.Node.Id) && !notWrittenNodes.Contains(childEdge.Node.Id))
					{
						int lab = childEdge.Label;
						// Labels within 10 of int.MaxValue print as ∞. For example, int.MaxValue -
						// 3 prints ∞, while int.MaxValue - 11 prints as a number.
						string labString = lab >= int.MaxValue - 10 ? "∞" : lab.ToString();
						// The edge label shows the edge index and the weight, separated by a DOT
						// newline escape.
						twriter.WriteLine("{0} -> {1} [ label = \"i-{2}{3}w-{4}\" ];", node.ToString(), childEdge.Node.ToString(), i, "\\n", labString);
					}
				}
			}
			else
			{
				notWrittenNodes.Add(node.Id);
			}
		}

		/// <summary>
		/// Writes an EDD to file from an EDDEdge (has not been checked in) with recursive algorithm discarding non-written zero node depended edges.
		/// </summary>
		/// <param name="filename">Output file name.</param>
		/// <param name="root">The checked out root of the EDD.</param>
		/// <param name="deleteDotIfSucceeded">Delete .DOT file if convertion to PNG is succeeded</param>
		public static void EDDWriter(string filename, EDDEdge root, bool deleteDotIfSucceeded = false)
		{
			// A root edge with no node produces no file at all.
			if (root.Node == null)
				return;
			HashSet<int> written = new HashSet<int>();
			HashSet<int> notWritten = new HashSet<int>();
			// Truncation applies to the whole given string, directory part included, and happens
			// before the extension is added. The extension is skipped when ".dot" appears anywhere
			// in the name.
			if (filename.Length > 60)
				filename = filename.Substring(0, 60);
			if (!filename.Contains(".dot"))
				filename += ".dot";
			TextWriter outputFileWriter = new StreamWriter(filename);
			outputFileWriter.WriteLine("digraph mygraph {\nrankdir=TD;\n");
			WriteEDDNode(root, outputFileWriter, written, notWritten, true);
			outputFileWriter.WriteLine("}");
			outputFileWriter.Close();
			GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, deleteDotIfSucceeded);
		}

		const bool conversionEnabled = true;

		/// <summary>
		/// Non-recursive EDD dump using shown term ids.
		/// </summary>
		/// <param name="filename">Output file name.</param>
		/// <param name="edd">The EDD to dump.</param>
		/// <param name="hideZeros">Hide irrelevant zero nodes.</param>
		public static void WriteEDD(string filename, EDD edd, bool hideZeros)
		{
			// Children sit on lower levels and are processed first, so this one set decides both
			// whether a node is shown and which edges are drawn.
			HashSet<int> writtenNodes = new HashSet<int>();
			var comparer = new NodeReferenceEqualityComparer<EDDNode>();
			if (!filename.Contains(".dot"))
				filename += ".dot";
			TextWriter outputFileWriter = new StreamWriter(filename);
			outputFileWriter.WriteLine("digraph mygraph {\nrankdir=TD;\n");

			for (int level = 0; level < edd.LevelsDescriptor.LevelCount; level++)
			{
				//struct gráf készítése
				if (level == 0)
					outputFileWriter.WriteLine("node [shape = box];");
				else
					outputFileWriter.WriteLine("node [shape = circle];");

				foreach (var node in edd.NodesOnLevel(level))
				{
					if (hideZeros)
					{
						// With hideZeros, each level's zero node is left out.
						if (node == edd.ZeroNode(level))
							continue;
					}
					bool mehetAFilebaNode = false;
					//ha nullabe akarjuk rakni, akkor kell keresni, hogy letezik-e az eredabcd	mostani node-ra mutató él
					if (hideZeros)
					{
						// A non-terminal node is shown only if one of its children was already
						// shown. Level 0 nodes that are not the zero node are always shown.
						if (level != 0)
						{
							for (int i = 0; i < node.EdgeCount; i++)
							{
								if (writtenNodes.Contains(node[i].Node.Id))
								{
									mehetAFilebaNode = true;
									break;
								}
							}
						}
						//root or terminal , nem mindegy
						else
						{
							mehetAFilebaNode = true;
						}
					}
					// Without hideZeros every node is written, and nodes that are their
					// container's zero node are coloured red.
					if (mehetAFilebaNode || !hideZeros)
					{
						string extra = "";
						// Only the root's label carries the diagram's dangling edge weight.
						if (node == edd.Root)
							extra = " \\nroot, d.e.w: " + edd.DanglingEdgeWeight;
						string NEWLINE = "\\n";
						outputFileWriter.WriteLine("{0} [ label = \"{1}\" , color={2}];", node.ToString(),
								  node.ToString() + NEWLINE + "level: " + node.LevelNumber + NEWLINE
							 	+ "ref: " + node.References + extra, !hideZeros && node.ContainerNative.ZeroNode == node ? "red" : "black");

						writtenNodes.Add(node.Id);

						for (int i = 0; i < node.EdgeCount; i++)
						{
							// Edges are drawn only to nodes already written, which keeps them from
							// pointing at hidden zero nodes.
							if (writtenNodes.Contains(node[i].Node.Id))
							{
								//eddnode -> writtenNodes osszerakni
								EDDEdge edge = node[i];
								EDDNode child = edge.Node;
								var label = edge.Label;
								string labString = label >= int.MaxValue - 10 ? "∞" : label.ToString();
								outputFileWriter.WriteLine("{0} -> {1} [ label = \"#{2},{4}label: {3}\" ];", node.ToString(),
									child.ToString(), i, labString, NEWLINE);
							}
						}
					}
				}
			}
			outputFileWriter.WriteLine("}");
			outputFileWriter.Close();

			GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, false);
		}

		/// <summary>
		/// Writes an EDD to file non-recursively in Ciardo-proposal visualization.
		/// </summary>
		/// <param name="filename">Output file name.</param>
		/// <param name="edd">The EDD to dump.</param>
		public static void WriteEDDCiardoStyle(string filename, EDD edd)
		{
			if (!filename.Contains(".dot"))
				filename += ".dot";
			TextWriter outputFileWriter = new StreamWriter(filename);
			outputFileWriter.WriteLine("digraph mygraph {\nrankdir=TD;\n");


			// Levels above 0 become record shapes: the first field shows the id and reference
			// count, and there is one field per edge holding its label.
			for (int level = 0; level < edd.LevelsDescriptor.LevelCount; level++)
			{
				//struct gráf készítése
				if (level == 0)
					outputFileWriter.WriteLine("node [shape = circle];");
				else
					outputFileWriter.WriteLine("node [shape = record];");

				foreach (var node in edd.NodesOnLevel(level))
				{
					//internal node structure
					if (node.IsZeroNode)
						continue;
					string lab = string.Format("<ch0> {0} ref:{1}", node.Id, node.References);
					// The field count comes from the level descriptor's edge count for that level,
					// not from the node itself.
					if (level > 0) for (int i = 0; i < edd.LevelsDescriptor.GetEdgeCount(level); i++)
						{
							lab += "|"; //elválasztó
							lab += string.Format("<ch{0}> {1}", i + 1, node[i].IsInfinityLabelled ? "∞" : node[i].Label.ToString());
						}
					else
						lab = node == edd.ZeroNode(0) ? "1" : "0";
					outputFileWriter.WriteLine("{0} [ label = \"{1}\" , color={2}];", node.ToString(), lab,
						node.ContainerNative.ZeroNode == node ? "red" : "black");
					for (int i = 0; i < edd.LevelsDescriptor.GetEdgeCount(level); i++)
					{
						EDDEdge edge = node[i];
						// Infinity-labelled edges get no arrow; their field shows ∞ instead. Each
						// arrow leaves from port chN, which matches edge N-1.
						if (!edge.IsInfinityLabelled)
							outputFileWriter.WriteLine("\"{0}\":ch{1} -> \"{2}\" [ label = \"{3}\"];"
								, node.ToString(), i + 1, node[i].Node.ToString(), node[i].Node.Id + " r:" + node[i].Node.References);
					}
				}
			}
			outputFileWriter.WriteLine("}");
			outputFileWriter.Close();

			GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, false);
		}

		/// <summary>
		/// The shown distance is the array length. Each transition is cast to PetriNetBase.Node to
		/// read its Name. Any exception for one entry appends &lt;&lt;ERROR&gt;&gt;, without a line
		/// break, and the loop continues.
		/// </summary>
		public static void ShowInMboxTrace(IUnColouredEvent[] eventTrace)
		{
			string traceText = string.Format("Trace generated. Distance: {0}{1}Transitions: ", eventTrace.Length, Environment.NewLine);
			for (int i = 0; i < eventTrace.Length; i++)
			{
				try
				{
					traceText += string.Format("{0}  {1}", Environment.NewLine, ((PetriNetBase.Node)eventTrace[i].Transition).Name);                    
				}
				catch
				{
					traceText = traceText + "<<ERROR>>";
				}
			}
			System.Windows.Forms.MessageBox.Show(traceText);
		}

		/// <summary>
		/// Adds each step's binding variable values in parentheses after the transition name. A
		/// null trace yields a fixed failure text.
		/// </summary>
		public static void ShowInMboxTrace(Tuple<IColouredEvent, GlobalBinding>[] eventTrace, bool fileOutput = true)
		{
			string traceText;
			if (eventTrace != null)
			{
				traceText = string.Format("Trace generated. Distance: {0}{1}Transitions: ", eventTrace.Length, Environment.NewLine);
				for (int i = 0; i < eventTrace.Length; i++)
				{
					try
					{
						traceText += string.Format("{0}  {1} ({2})", Environment.NewLine, ((PetriNetBase.Node)eventTrace[i].Item1.ColouredTransition).Name, eventTrace[i].Item2.VariableValueString);
					}
					catch
					{
						traceText = traceText + "<<ERROR>>";
					}
				}
			}
			else
			{
				traceText = "Unable to find trace.";
			}
			if (fileOutput)
			{
				// When fileOutput is set, the text overwrites last_trace.txt in the application's
				// startup folder before the message box is shown.
				string report = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "last_trace.txt");
				System.IO.File.WriteAllText(report, traceText);
				Console.WriteLine("Trace is written to {0}.", report);
			}
			System.Windows.Forms.MessageBox.Show(traceText);
		}
	}
}
