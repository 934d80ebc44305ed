/*
 * Writes a Petri net to a SAL model file. Analyze lets the user pick a .sal file and hands the
 * root net to SaveToSAL. SaveToSAL writes the context and module header, declares each
 * non-reference place as an unbounded natural-number LOCAL variable set to its initial token
 * count, then calls WriteTransition once per transition to emit one guarded command. Edges that
 * touch a reference place are redirected to its parent place, which is why reference places
 * themselves are never declared.
 */
using System.Collections.Generic;
using System.Text;
using PetriNetBase;
using System.Windows.Forms;
using System.IO;

namespace SALExporterComponent
{
    [AddinAuthor("Jordan Miller")]
    [ToolVersion("1.0")]
    [MenuGroupName("Export")]
    [MenuItemName("SAL export")]
    [IncludeInPublicRelease(true)]
    public class SALExporter : IPetriNetAnalyzer
    {

        #region IPetriNetAnalyzer Members

        public void Analyze(PetriNet pn, IWin32Window owner)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "SAL files (*.sal)|*.sal";
            dialog.RestoreDirectory = true;
            DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The root net is exported, not necessarily the net passed in.
                SaveToSAL(dialog.FileName, pn.GetRootNet());
            }
        }

        private void SaveToSAL(string filename, PetriNet petriNet)
        {
            // Opening with append set to false overwrites any existing file, and the text is
            // written in ASCII.
            using (System.IO.TextWriter twriter = new StreamWriter(filename, false, Encoding.ASCII))
            {
                string modelnev = Path.GetFileNameWithoutExtension(filename);
                twriter.WriteLine("{0}: CONTEXT = ", modelnev);
                twriter.WriteLine("BEGIN");
                twriter.WriteLine("main: MODULE =");
                twriter.WriteLine("BEGIN");
                // Declarations and initial values are written in two separate passes because SAL
                // expects every LOCAL declaration before the INITIALIZATION section.
                foreach (Place p in petriNet.GetPlaces())
                {
                    if (!(p is ReferencePlace))
                    {
                        twriter.WriteLine("LOCAL {0}: [0..*]", p.Name);
                    }
                }
                twriter.WriteLine("INITIALIZATION");
                foreach (Place p in petriNet.GetPlaces())
                {
                    if (!(p is ReferencePlace))
                    {
                        twriter.WriteLine("    {0} = {1};", p.Name, p.InitialTokenCount);
                    }
                }

                twriter.WriteLine("TRANSITION");
                twriter.WriteLine("[");
                // The flag places the "[]" choice separator between guarded commands, so none
                // appears before the first or after the last.
                bool first = true;
                foreach (Transition t in petriNet.GetTransitions())
                {
                    if (!first)
                    {
                        twriter.WriteLine("    []");
                    }
                    first = false;
                    twriter.WriteLine("    %{0}", t.Name);
                    WriteTransition(t, twriter);

                }
                twriter.WriteLine("]");
                twriter.WriteLine("END;");
                twriter.WriteLine();
                twriter.WriteLine("% kifejezések helye");
                // The sample theorem is written as a comment, so the file contains no active
                // property.
                twriter.WriteLine("%teszt: THEOREM main |- EF(P1s = 25);");
                twriter.WriteLine("END");
                twriter.Close();

            }
        }

        private void WriteTransition(Transition t, TextWriter twriter)
        {
            // Holds the net token change per place, summed over all input and output edges. For
            // example, an input of weight 2 and an output of weight 3 on P give +1.
            Dictionary<Place, int> changes = new Dictionary<Place, int>();
            string condition = "";
            string assignment = "";

            bool firstCond = true;
            foreach (Edge edge in t.InputEdges)
            {
                if (!firstCond)
                {
                    condition += " AND ";
                }
                firstCond = false;

                // Resolving to the reference parent makes guards and updates name the declared
                // variable.
                Place p = edge.Source as Place;
                if (p.HasParentReference())
                {
                    p = p.ReferenceParent as Place;
                }
                // A normal arc requires at least weight tokens and consumes them. An inhibitor arc
                // only requires fewer than weight tokens and leaves the count unchanged.
                if (!edge.Inhibitor)
                {
                    condition += p.Name + ">=" + edge.Weight;
                    if (!changes.ContainsKey(p))
                    {
                        changes.Add(p, -edge.Weight);
                    }
                    else
                    {
                        changes[p] -= edge.Weight;
                    }
                }

                else
                {
                    condition += p.Name + "<" + edge.Weight;
                }
            }

            foreach (Edge edge in t.OutputEdges)
            {
                Place p = edge.Target as Place;
                if (p.HasParentReference())
                {
                    p = p.ReferenceParent as Place;
                }
                if (!changes.ContainsKey(p))
                {
                    changes.Add(p, edge.Weight);
                }
                else
                {
                    changes[p] += edge.Weight;
                }


                // The post-firing count must stay within capacity, so with capacity 5 and a net
                // gain of 2 (consumed tokens subtracted) the guard is "P <= 3".
                if (!p.Capacity.IsUnlimited)
                {
                    // The length is tested here instead of a flag, because a capacity guard may be
                    // the first term when there are no input edges.
                    if (condition.Length > 0)
                    {
                        condition += " AND ";
                    }
                    condition += string.Format("{0} <= {1}", p.Name, p.Capacity.Value - changes[p]);
                }
               
            }

            foreach (KeyValuePair<Place, int> pair in changes)
            {

                // A negative change is written as a subtraction, so a change of -2 on P gives "P'
                // = P - 2;" rather than "P + -2".
                if (pair.Value < 0)
                {
                    assignment += string.Format("{0}' = {0} - {1}; ", pair.Key.Name, -1 * pair.Value);
                }
                else
                {
                    assignment += string.Format("{0}' = {0} + {1}; ", pair.Key.Name, pair.Value);
                }
                
            }

            // Writes the transition as one "guard --> updates" line. With no input edges and no
            // capacity guard, the guard text is empty.
            twriter.WriteLine("    {0} --> {1}", condition, assignment);
        }
        #endregion
    }
}
