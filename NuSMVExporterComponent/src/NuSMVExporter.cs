/*
 * Writes a Petri net as a NuSMV model file. Analyze asks the user for a target path and hands the
 * root net to SaveToNuSMV. SaveToNuSMV writes a main module that instantiates module m1, then
 * declares one variable per non-reference place, followed by an INIT conjunction of initial token
 * counts and a TRANS section. TRANS is the stuttering conjunction followed by one disjunct per
 * transition; WriteTransition produces each disjunct as an enabling guard conjoined with
 * next-state equations for every place. Reference places never get their own variable, and edges
 * touching them are redirected to the place they reference.
 */
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using PetriNetBase;

namespace NuSMVExporterComponent
{
    [ToolVersion("1.0")]
    [MenuGroupName("Export")]
    [AddinAuthor("Sam Example")]
    [MenuItemName("NuSMV export")]
    public class NuSMVExporter : IPetriNetAnalyzer
    {
        /// <summary>
        /// Exports the root net rather than pn itself, so places from nested nets end up in one
        /// module; a cancelled dialog writes nothing.
        /// </summary>
        public void Analyze(PetriNet pn, IWin32Window owner)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "NuSMV files (*.smv)|*.smv";
            dialog.RestoreDirectory = true;
            DialogResult res = dialog.ShowDialog();
            
            if (res == DialogResult.OK)
            {
                SaveToNuSMV(dialog.FileName, pn.GetRootNet());
            }                        
        }

        private void SaveToNuSMV(string filename, PetriNet petriNet)
        {            
            // Passing false overwrites any existing file instead of appending to it.
            using (TextWriter twriter = new StreamWriter(filename, false, Encoding.ASCII))
            {
                twriter.WriteLine("MODULE main");
                twriter.WriteLine("VAR");
                twriter.WriteLine("  m: m1;");
                twriter.WriteLine("MODULE m1");
                twriter.WriteLine("VAR");
                
                // Reference places are skipped here and in every later loop, because their tokens
                // are counted on the place they reference.
                foreach (Place p in petriNet.GetPlaces())
                {
                    if (!(p is ReferencePlace))
                    {
                        twriter.WriteLine("  {0}: 0..*;", p.Name);
                    }
                }
                twriter.WriteLine("INIT");
                
                bool first = true;
                foreach (Place p in petriNet.GetPlaces())
                {
                    if (!(p is ReferencePlace))
                    {
                        if (!first)
                        {
                            twriter.Write(" & ");
                        }
                        else
                        {
                            first = false;
                        }
                        
                        // For places A with 1 token and B with none, this yields "A=1 & B=0"; the
                        // first flag keeps a separator off the front.
                        twriter.Write("{0}={1}", p.Name, p.InitialTokenCount);
                    }
                }
                twriter.WriteLine();

                twriter.WriteLine("TRANS");
                first = true;
                // The stuttering step keeps every place unchanged; together with the transition
                // disjuncts below, TRANS allows one of these per step.
                foreach (Place p in petriNet.GetPlaces())
                {
                    if (!(p is ReferencePlace))
                    {
                        if (!first)
                        {
                            twriter.WriteLine(" & ");
                        }
                        first = false;
                        twriter.Write("( next({0})={0} )", p.Name);
                    }
                }


                // Each transition becomes one "| ( ... )" line, appended as an alternative to the
                // stuttering conjunction.
                foreach (var trans in petriNet.GetTransitions())
                {                    
                    twriter.Write("| ( ");
                    WriteTransition(trans, twriter);
                    twriter.WriteLine(") ");
                }


                twriter.Close();
            }
        }

        private void WriteTransition(Transition t, TextWriter twriter)
        {
            // Maps each place to the transition's net token change; a place that is both input and
            // output accumulates both weights.
            Dictionary<Place, int> places = new Dictionary<Place, int>();

            string enable = "";
            string next = "";

            bool first = true;
            foreach (Edge e in t.InputEdges)
            {
                if (!first)
                {
                    enable += " & ";
                }
                first = false;
                Place p = e.Source as Place;

                // Redirects to the referenced place so that the guard and the update name a
                // variable that was declared.
                if (p.HasParentReference())
                {
                    p = p.ReferenceParent as Place;
                }

                // Inhibitor edges only add a guard that the place holds fewer tokens than the
                // weight, and they leave its count unchanged.
                if (!e.Inhibitor)
                {
                    enable += "(" + p.Name + ">=" + e.Weight + ")";
                    if (!places.ContainsKey(p))
                    {
                        places.Add(p, -1 * e.Weight);
                    }
                    else
                    {
                        places[p] = places[p] - e.Weight;
                    }
                }
                else
                {
                    enable += "(" + p.Name + "<" + e.Weight + ")";
                }
            }            

            foreach (Edge e in t.OutputEdges)
            {
                Place p = e.Target as Place;

                if (p.HasParentReference())
                {
                    p = p.ReferenceParent as Place;
                }

                if (!places.ContainsKey(p))
                {
                    places.Add(p, e.Weight);
                }
                else
                {
                    places[p] = places[p] + e.Weight;
                }

                // Runs after all input edges are summed, so the guard uses the net gain; a place
                // that consumes and produces equal amounts gets the guard place <= capacity.
                if (!p.Capacity.IsUnlimited)
                {
                    if (enable.Length > 0)
                    {
                        enable += " & ";
                    }
                    // The place must have room before firing: with capacity 5 and a net gain of 2
                    // (consumed tokens subtracted) the guard is place <= 3.
                    enable += string.Format("({0} <= {1})", p.Name, p.Capacity.Value - places[p]);
                }
            }

            // Places that the transition does not touch keep their count.
            foreach (Place p in t.ContainingNet.GetRootNet().GetPlaces())
            {
                // Gives every declared place not yet in the map an explicit "+ 0" update, so its
                // next value is fixed rather than left unconstrained in this disjunct.
                if (!(p is ReferencePlace) && !places.ContainsKey(p))
                {
                    places.Add(p, 0);
                }
            }

            first = true;
            foreach (var kvp in places)
            {
                if (!first)
                {
                    next += " & ";
                }
                first = false;
                // A net change of -2 on place p is written as next(p) = (p - 2); zero and positive
                // changes use the plus form.
                if (kvp.Value < 0)
                {
                    next += string.Format("next({0}) = ({0} - {1})", kvp.Key.Name, -1 * kvp.Value);
                }
                else
                {
                    next += string.Format("next({0}) = ({0} + {1})", kvp.Key.Name, kvp.Value);
                }
            }
            // Writes the shape (guard) & (updates), which the caller then wraps in its own
            // parentheses.
            twriter.Write("({0}) & ({1})", enable, next);
        }

    }
}
