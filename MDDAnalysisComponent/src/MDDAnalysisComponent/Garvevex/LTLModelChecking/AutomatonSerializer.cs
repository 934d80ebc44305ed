/*
 * Writes an automaton's DOT text to name.dot, then asks GraphVizHelper to convert that file to
 * PNG, passing on the flag for deleting the DOT file.
 */
using System.IO;
using LtlChecker.Automata;
using PetriTool.Helper;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    public class AutomatonSerializer
    {
        public static void WriteAutomaton(Automaton automaton, string name, bool deleteDotIfSucceeded = false)
        {
            WriteToFile($"{name}.dot", automaton.ToDOT());
            GraphVizHelper.ConvertDOTtoPNGifEnabledGUI($"{name}.dot", deleteDotIfSucceeded);
        }

        private static void WriteToFile(string path, string content)
        {
            // StreamWriter with only a path overwrites any existing file.
            using (var sw = new StreamWriter(path))
            {
                sw.Write(content);
            }
        }
    }
}
