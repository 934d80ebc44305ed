// Stand-in for the editor's GraphViz helper: asks for a .dot path and converts .dot files with
// the "dot" program (Debian package graphviz) when it is installed.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PetriTool.Helper
{
    public static class GraphVizHelper
    {
        /// <summary>Asks where to save a .dot file; null on cancel.</summary>
        public static string AskUserForDotPath(string defaultFileName)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "GraphViz files (*.dot)|*.dot";
                dialog.FileName = defaultFileName;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        public static bool ConvertDOTtoJPGifEnabledGUI(string dotFile, bool deleteDotIfSucceeded)
        {
            return Convert(dotFile, "jpg", deleteDotIfSucceeded);
        }

        public static bool ConvertDOTtoPDFifEnabledGUI(string dotFile, bool deleteDotIfSucceeded)
        {
            return Convert(dotFile, "pdf", deleteDotIfSucceeded);
        }

        public static bool ConvertDOTtoPNGifEnabledGUI(string dotFile, bool deleteDotIfSucceeded)
        {
            return Convert(dotFile, "png", deleteDotIfSucceeded);
        }

        /// <summary>Runs "dot -T<format>"; the image is written beside the .dot file.</summary>
        private static bool Convert(string dotFile, string format, bool deleteDotIfSucceeded)
        {
            string output = Path.ChangeExtension(dotFile, format);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("dot", string.Format("-T{0} -o \"{1}\" \"{2}\"", format, output, dotFile))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };
                using (Process process = Process.Start(info))
                {
                    string errors = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        Console.Error.WriteLine("dot: " + errors);
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GraphViz is not available: " + e.Message);
                return false;
            }
            if (deleteDotIfSucceeded)
                File.Delete(dotFile);
            return true;
        }
    }
}
