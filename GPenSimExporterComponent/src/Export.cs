/*
 * Writes a Petri net as MATLAB .m files for the GPenSim toolbox: a net definition, a main
 * simulation script and one stub function per transition. Each node gets a name of at most 10
 * characters, assigned on first use and cached, so every file refers to a node by the same name.
 * CreateFiles is the entry point, and it writes the net definition first, so place and transition
 * names are fixed there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using PetriNetBase;

namespace GPenSimExporterComponent
{
    class Export
    {
        /// <summary>
        /// Maps Nodes to their new names
        /// </summary>
        Dictionary<Node, String> nodeNames = new Dictionary<Node, string>();
        /// <summary>
        /// Every name handed out so far, including suffixed ones, shared by places and transitions
        /// so no two nodes of any kind get the same name.
        /// </summary>
        HashSet<String> usedNames = new HashSet<string>();

        /// <summary>
        /// The root of the net's hierarchy, not necessarily the net passed to the constructor.
        /// </summary>
        PetriNet pn;

        public Export(PetriNet pn)
        {            
            this.pn = pn.GetRootNet();
        }

        /// <summary>
        /// Computes a node's name only on its first request and caches it, so later calls for the
        /// same node return the same string and use up no further names.
        /// </summary>
        private String GetUniqueName(Node node)
        {
            if (!nodeNames.ContainsKey(node))
            {
                nodeNames.Add(node, Make10Unique(node.Name));
            }
            return nodeNames[node];
        }

        /// <summary>
        /// Replaces each listed character with an underscore and cuts the result to 10 characters.
        /// The name is kept if it is unused, otherwise the suffix overload is tried. For example,
        /// 'Transition_A' becomes 'Transition'; a later 'Transition_B' also cuts to 'Transition',
        /// collides, and goes on to the suffix path.
        /// </summary>
        private String Make10Unique(String name)
        {
            name = name.Replace('-', '_');
            name = name.Replace('/', '_');
            name = name.Replace('\\', '_');
            name = name.Replace('?', '_');
            name = name.Replace('%', '_');
            name = name.Replace('*', '_');
            name = name.Replace(':', '_');
            name = name.Replace('|', '_');
            name = name.Replace('<', '_');
            name = name.Replace('>', '_');
            name = name.Replace('"', '_');
            if (name.Length > 10)
            {
                name = name.Remove(10);
            }
            if (!usedNames.Contains(name))
            {
                usedNames.Add(name);
                return name;
            }

            return Make10Unique(name, 1);
        }

        /// <summary>
        /// Frees uniqueIdLength characters at the end and tries every suffix of that many digits in
        /// ascending order: length 1 tries 1 to 9, length 2 tries 10 to 99. Continuing the example,
        /// 'Transition' is cut to 'Transitio' and becomes 'Transitio1'. When every suffix of a
        /// length is taken, it recurses with one more digit, and it throws once more than 10 digits
        /// would be needed.
        /// </summary>
        private String Make10Unique(String name, int uniqueIdLength)
        {
            if (uniqueIdLength > 10)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (name.Length > 10 - uniqueIdLength)
            {
                name = name.Remove(10 - uniqueIdLength);
            }

            for (int postFix = (int)Math.Pow(10.0, uniqueIdLength-1);
                postFix < (int)Math.Pow(10.0, uniqueIdLength); ++postFix)
            {
                String newName = name + postFix.ToString();
                if (!usedNames.Contains(newName))
                {
                    usedNames.Add(newName);
                    return newName;
                }
            }

            return Make10Unique(name, uniqueIdLength + 1);        
        }

        /// <summary>
        /// Writes pn_def.m, mainsim.m and one &lt;name&gt;_def.m per transition into the directory,
        /// replacing files of the same name; StreamWriter throws if the directory does not exist.
        /// </summary>
        public void CreateFiles(string directory)
        {
            CreatePetriNetDefinition(directory);
            CreateMainSimulationDefinition(directory);
            foreach (Transition t in pn.GetTransitions())
            {
                CreateTransitionDefinition(directory, t);
            }
        }

        private void CreateTransitionDefinition(String directory, Transition t)
        {
            String tName = GetUniqueName(t);
            using (TextWriter tw2 = new StreamWriter(Path.Combine(directory, tName + "_def.m"), false, Encoding.UTF8))
            {
                tw2.WriteLine("%% Transition definition file for {0}", tName);
                tw2.WriteLine("%% Exported from PetriDotNet");
                tw2.WriteLine();

                // The generated function contains only its signature and a placeholder comment, so
                // the firing conditions have to be written in MATLAB afterwards.
                tw2.WriteLine("function [fire, new_color,override,selected_tokens,global_info] = {0}_def(PN, new_color,override,selected_tokens,global_info)", tName);
                tw2.WriteLine();
                tw2.WriteLine("%% Place for user-defined firing conditions");
            }
        }

        private void CreatePetriNetDefinition(String directory)
        {
            using (TextWriter tw2 = new StreamWriter(Path.Combine(directory, "pn_def.m"), false, Encoding.UTF8))
            {
                tw2.WriteLine("%% Petri net definition file");
                tw2.WriteLine("%% Exported from PetriDotNet");
                tw2.WriteLine();

                tw2.WriteLine("function [PN_name, set_of_places, set_of_trans, set_of_arcs] = pn_def(global_info)");
                tw2.WriteLine();
                tw2.WriteLine("PN_name = '{0}';", pn.Name);
                // Doubled braces are literal in the format string, so each list is wrapped in a
                // MATLAB cell array, for example set_of_places = {'p1','p2'};.
                tw2.WriteLine("set_of_places = {{{0}}};", PlaceList());
                tw2.WriteLine("set_of_trans = {{{0}}};", TransitionList());
                tw2.WriteLine("set_of_arcs = {{{0}}};", ArcList());
            }
        }

        private String PlaceList()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Place p in pn.GetNonVisualPlaces())
            {
                sb.AppendFormat("'{0}',", GetUniqueName(p));
            }

            // Drops the trailing comma; with no places the list is empty and the output is {}.
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        private String TransitionList()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Transition t in pn.GetTransitions())
            {
                // Transitions with a parent reference are left out of this list, though
                // CreateFiles still writes a definition file for each of them.
                if (!t.HasParentReference())
                {
                    sb.AppendFormat("'{0}',", GetUniqueName(t));
                }
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        private String ArcList()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Edge e in pn.GetNonVisualEdges())
            {
                // Null edges and edges whose weight is zero or below are skipped. Each remaining
                // arc adds a flat source, target, weight triple built from its real endpoints, for
                // example 'p1', 't1', 2.
                if (e != null && e.Weight > 0)
                {
                    sb.AppendFormat("'{0}', '{1}', {2},", GetUniqueName(e.RealSource), GetUniqueName(e.RealTarget), e.Weight);
                }
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();       
        }

        private void CreateMainSimulationDefinition(String directory)
        {
            using (TextWriter tw2 = new StreamWriter(Path.Combine(directory, "mainsim.m"), false, Encoding.UTF8))
            {
                tw2.WriteLine("%% Main simulation definition file");
                tw2.WriteLine("%% Exported from PetriDotNet");
                tw2.WriteLine();
                tw2.WriteLine("png = petrinetgraph('pn_def');");
                tw2.WriteLine();
                // Initial markings are name and token-count pairs from InitialMarkings, in the
                // same cell-array form.
                tw2.WriteLine("dynamic_info.initial_markings = {{{0}}};", InitialMarkings());
                tw2.WriteLine("Sim_Results = gpensim(png, dynamic_info);");
            }
        }

        private String InitialMarkings()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Place p in pn.GetNonVisualPlaces())
            {
                // Every non-visual place is listed, including those with zero tokens, for example
                // 'p1',3,'p2',0.
                sb.AppendFormat("'{0}',{1},", GetUniqueName(p), p.InitialTokenCount);
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        private String FiringTimes()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Transition t in pn.GetTransitions())
            {
                sb.AppendFormat("'{0}', {1},", "not supported yet");
            }

            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();       
        }
    }
}
