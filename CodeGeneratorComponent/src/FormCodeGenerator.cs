/*
 * Turns the net set through PNet into an ANSI C file when OK is clicked. The click collects
 * transitions and places, GenerateCode builds #define lines, a marking array, flattened input and
 * output weight arrays and switch cases from each transition's condition and command, and
 * CreateFile splices these into a template at tagged lines. PNet must be set before OK, since
 * every step reads pn.Elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;

namespace CodeGeneratorComponent
{
    public partial class FormCodeGenerator : System.Windows.Forms.Form
    {
        PetriNet pn;

        /// <summary>
        /// Write-only, and nothing here checks it for null.
        /// </summary>
        public PetriNet PNet
        {
            set { pn = value; }
        }

        /// <summary>
        /// Replaced on every OK click, so their order, which is pn.Elements order, fixes each
        /// transition's case number and each array index.
        /// </summary>
        List<Transition> transitionList = new List<Transition>();
        List<Place> placeList = new List<Place>();

        public FormCodeGenerator()
        {
            InitializeComponent();
            LoadLanguages();
        }

        /// <summary>
        /// With plus false it subtracts the weights of edges from place to transition, which the
        /// caller negates; with plus true it adds the weights of edges from transition to place.
        /// Parallel edges accumulate, so weights 2 and 3 give -5 or 5.
        /// </summary>
        private int EdgeWeightsSum(Place place, Transition transition, bool plus)
        {
            int sum = 0;
            foreach (Element element in pn.Elements)
                if (element is Edge)
                {
                    Edge edge = element as Edge;
                    if (!plus)
                        if (edge.Source == place && edge.Target == transition)
                            sum -= edge.Weight;
                    if (plus)
                        if (edge.Target == place && edge.Source == transition)
                            sum += edge.Weight;
                }
            return sum;
        }

        private void LoadLanguages()
        {
            // Only choice and preselected, so SelectedItem is set when OK is pressed.
            cbLanguage.Items.Add("ANSI C");
            cbLanguage.SelectedIndex = 0;
        }

        private List<Transition> CreateTransitionList()
        {
            List<Transition> transitionList = new List<Transition>();
            foreach (Element element in pn.Elements)
                if (element is Transition)
                    transitionList.Add(element as Transition);
            return transitionList;
        }

        private List<Place> CreatePlaceList()
        {
            List<Place> placeList = new List<Place>();
            foreach (Element element in pn.Elements)
                if (element is Place)
                    placeList.Add(element as Place);
            return placeList;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            transitionList = CreateTransitionList();
            placeList = CreatePlaceList();
            try
            {
                GenerateCode(cbLanguage.SelectedItem.ToString());
                MessageBox.Show(@"Generation was successful!");
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error occured during code generation. " + ex.Message);
            }
        }

        private void GenerateCode(string lang)
        {
            if (lang == "ANSI C")
            {
                // define generation
                string s_definition_transition, s_definition_place;
                s_definition_transition = String.Format("#define TRANSITIONS {0}", transitionList.Count);
                s_definition_place = String.Format("#define PLACES {0}", placeList.Count);
                // initalization according to the token count of places
                string s_init_places = "int M[] = {";
                foreach (Place place in placeList)
                    s_init_places += place.InitialTokenCount + ",";
                // The loop leaves a trailing comma, and the extra one makes ",,", which becomes
                // "};", so markings 1 and 0 give "int M[] = {1,0};".
                s_init_places += ",";
                s_init_places = s_init_places.Replace(",,", "};");
                // Weights
                string s_weight_minus = "int Wminus[] = {", s_weight_plus = "int Wplus[] = {";
                // Transition-major layout: transition t and place p land at index t*PLACES+p, so 2
                // transitions and 3 places give 6 entries.
                foreach (Transition transition in transitionList)
                    foreach (Place place in placeList)
                    {
                        s_weight_minus += -EdgeWeightsSum(place, transition, false) + ",";
                        s_weight_plus += EdgeWeightsSum(place, transition, true) + ",";
                    }
                s_weight_minus += ",";
                s_weight_minus = s_weight_minus.Replace(",,", "};");
                s_weight_plus += ",";
                s_weight_plus = s_weight_plus.Replace(",,", "};");
                // Create the definition string
                string definition = s_definition_transition + '\n' + s_definition_place + '\n' + s_init_places + '\n' + s_weight_minus + '\n' + s_weight_plus;

                // preconditions tag PetriCode:condition
                string condition="";
                // commands tag PetriCode:command
                string command="";
                // for all transitions create condition and command
                int i=0;
                foreach (Transition t in transitionList)
                {
                    // Transitions with an empty command or condition get no case, but i still
                    // advances so labels match list positions.
                    if (t.Command != null && t.Command.Length > 0)
                        command += String.Format("        case {0}: {1} break;\n", i, t.Command);
                    if (t.Condition != null && t.Condition.Length > 0)
                        condition += String.Format("       case {0}: istrue=({1}); break;\n", i, t.Condition);
                    i++;
                }

                // global code tag PetriCode:globalcode
                string globalcode = pn.GlobalCode;
                
                // Create the file
                CreateFile("C_V2.c.sch", pn.Name+".c", definition, condition, command, globalcode);
            }
            // Skipped when generation throws, which keeps the dialog open.
            Close();
        }

        /// <summary>
        /// Template and output paths are relative, so both resolve against the current directory;
        /// an existing output file is overwritten.
        /// </summary>
        private void CreateFile(string schema, string output, string definition, string condition, string command, string globalcode)
        {
            try
            {
                System.IO.StreamReader sr=null;
                sr = new System.IO.StreamReader(schema);
                System.IO.StreamWriter sw=null;
                sw = new System.IO.StreamWriter(output, false);
                string s = "";
                while (!sr.EndOfStream)
                {
                    s = sr.ReadLine();

                    // definition
                    if (s.Contains("PetriCode:definition"))
                    {
                        sw.WriteLine(definition);
                        continue;
                    }
                    // codition
                    if (s.Contains("PetriCode:condition"))
                    {
                        sw.WriteLine(condition);
                        continue;
                    }
                    // command
                    if (s.Contains("PetriCode:command"))
                    {
                        sw.WriteLine(command);
                        continue;
                    }
                    // global variables
                    if (s.Contains("PetriCode:globalcode"))
                    {
                        sw.WriteLine(globalcode);
                        continue;
                    }
                    sw.WriteLine(s);
                }
                sr.Close();
                sw.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured during file reading/writing. " + ex.Message);
                // Rethrowing lets bOK_Click show a second message and skip Close.
                throw ex;
            }
        }
    }
}
