/*
 * Reads a line-based .net text file into a fresh Petri net. Import asks for a file, gets a new net
 * from the host, parses the file and reports either the element count or the exception message.
 * Parsing goes line by line: a net line sets the name, a pl line adds a place and records it by
 * name, and a tr line adds a transition with its edges. Edges look places up in that dictionary,
 * so places must appear before any transition that uses them.
 */
using System.Collections.Generic;
using PetriNetBase;

namespace ExportImportComponent.Import
{
    public class FromNetFile
    {
        private PetriNet pn;
        private string filename;
        /// <summary>
        /// Counts every line read, blank ones included, so error messages give the file's real line
        /// number.
        /// </summary>
        private int linecount = 0;
        /// <summary>
        /// A duplicate place name makes Add throw, which ends the import with an error.
        /// </summary>
        private Dictionary<string, Place> placeDict = new Dictionary<string,Place>();

        public FromNetFile(PetriNet pn, string filename)
        {
            this.pn = pn;
            this.filename = filename;
        }

        /// <summary>
        /// Event-handler signature for the menu item; sender and arguments are ignored.
        /// </summary>
        public static void Import(object sender, System.EventArgs e)
        {
            Import();
        }

        public static void Import()
        {
            try
            {
                string filename = ImportHelper.AskForFilename(".net file", "net");
                // Null means the dialog was cancelled, so no net is created.
                if (filename != null)
                {
                    var pn = ImportHelper.NewNet();
                    var fImport = new FromNetFile(pn, filename);
                    fImport.ImportFromFile();
                    System.Windows.Forms.MessageBox.Show(
                        "Import of " + pn.Name + " net (" + System.IO.Path.GetFileName(filename) + ") was successful. " +
                    "Total elements loaded: " + pn.Elements.Count + ".");
                }
            }
            catch (System.Exception e)
            {
                // Any parse error thrown below ends here; the new net keeps whatever was added
                // before the failure.
                System.Windows.Forms.MessageBox.Show("Error: " + e.Message);
            }
        }

        public void ImportFromFile()
        {
            using (System.IO.StreamReader stream = new System.IO.StreamReader(filename))
            {
                while (!stream.EndOfStream)
                {
                    string line = stream.ReadLine().Trim();
                    linecount++;
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        // Prefix checks are case-sensitive and need no following space, so any
                        // line starting with these letters matches.
                        if (line.StartsWith("net"))
                        {
                            pn.Name = line.Substring(3).Trim();
                        }
                        else if (line.StartsWith("pl"))
                        {
                            var place = new Place(pn);
                            // For "pl p1(3)", removing "pl " gives "p1(3)" and splitting on
                            // parentheses gives ["p1","3",""], so the name is p1 and the count is
                            // 3.
                            var nameTokSplit = line.Replace("pl ", "").Split(new char[] { '(', ')' });
                            place.Name = nameTokSplit[0];
                            // Without parentheses the split has one item, so index 1 throws and
                            // the count falls back to 0, as it also does for a non-numeric count.
                            try { place.InitialTokenCount = int.Parse(nameTokSplit[1]); }
                            catch { place.InitialTokenCount = 0; }
                            pn.AddPlace(place);
                            placeDict.Add(place.Name, place);
                        }
                        else if (line.StartsWith("tr"))
                        {
                            HandleTransition(line);
                        }
                        else
                        {
                            throw new System.Exception("Unknown command at line " + linecount + ": " + line);
                        }
                    }
                }
            }
        }

        private Place GetFromDict(string placename)
        {
            if (placeDict.ContainsKey(placename))
            {
                return placeDict[placename];
            }
            else
            {
                throw new System.Exception("Unknown place: " + placename + " at line " + linecount + ".");
            }
        }

        private void HandleTransition(string line)
        {
            // For "tr t1 p1 p2?-1 p3?1 -> p4": p1 gives p1→t1, p2 gives an inhibitor p2→t1, p3
            // gives p3→t1 plus t1→p3, and p4 gives t1→p4.
            line = line.Substring(2).Trim();
            // Repeated spaces yield empty tokens, which the whitespace check below skips.
            var parts = line.Split(new char[] { ' ' });
            var trans = new Transition(pn);
            trans.Name = parts[0];
            // The transition is added before its edges, so an unknown place leaves it in the net
            // with only some edges.
            pn.AddTransition(trans);
            bool source = true;
            foreach (string name in System.Linq.Enumerable.Skip(parts, 1))
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    if (name == "->")
                    {
                        source = false;
                        continue;
                    }
                    else
                    {
                        Edge edge = new Edge(pn);
                        if (source)
                        {
                            edge.Target = trans;
                            // Tokens before "->" are input places; the ?-1 suffix marks an
                            // inhibitor arc, and the suffix is removed to get the place name.
                            if (name.EndsWith("?-1"))
                            {
                                edge.Source = GetFromDict(name.Replace("?-1", ""));
                                edge.Inhibitor = true;
                            }
                            else if (name.EndsWith("?1"))
                            {
                                // The ?1 suffix adds a second edge from the transition back to the
                                // same place.
                                edge.Source = GetFromDict(name.Replace("?1", ""));
                                var edge2 = new Edge(pn);
                                edge2.Target = edge.Source;
                                edge2.Source = edge.Target;
                                pn.AddEdge(edge2);
                            }
                            else
                            {
                                edge.Source = GetFromDict(name);
                            }
                        }
                        else
                        {
                            edge.Source = trans;
                            edge.Target = GetFromDict(name);
                        }

                        pn.AddEdge(edge);
                    }
                }
            }
        }
    }
}
