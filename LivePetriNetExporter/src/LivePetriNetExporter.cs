/*
 * Exports the open Petri net as a plain-text LPN file, either through a save dialog or, when run
 * with a command-line switch, with no dialogs and next to the net's own file. Initialize registers
 * a menu item and may trigger a headless export. Export first rejects nets it cannot express
 * (references, inhibitor edges). It then writes the place count and one "name:tokens" line per
 * place, followed by the transition count. Next come the input-arc count with "place transition
 * weight" lines, then the output-arc count with "transition place weight" lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;

namespace LivePetriNetExporter {
    [ToolVersion("1.0")]
    [AddinAuthor("Alex Example")]
    [MenuItemName("LivePN export")]
    [IncludeInPublicRelease(true)]
    public class LivePetriNetExporter : IPDNPlugin {
        /// <summary>
        /// useGui selects message boxes and the save dialog; when false, messages go to the console
        /// and the path is derived from the net's file name.
        /// </summary>
        public void Export(PetriNet pn, bool useGui = true) {
            // check if there is an open petri net first
            if (pn == null) {
                if (useGui) {
                    MessageBox.Show("Please open or create a Petri net first.", "No active Petri net", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            // The reference check runs before the dialog, so the user is not asked for a file name
            // for a net that cannot be exported.
            foreach (var place in pn.GetPlaces())
            {
                if (place.HasReference())
                {
                    if (useGui) {
                        MessageBox.Show("References are currently not supported.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    } else {
                        Console.WriteLine("References are currently not supported.");
                    }
                    return;
                }
            }

            // The dialog object is created in both modes but only configured, shown and read when
            // useGui is true.
            var exportFileDialog = new SaveFileDialog();
            if (useGui) {
                exportFileDialog.Filter = "Live Petri net|*.lpn";
                exportFileDialog.DefaultExt = "lpn";
                exportFileDialog.FileName = pn.FileName;

                if (exportFileDialog.ShowDialog() != DialogResult.OK) {
                    return;
                }
            }
            
            var stb = new StringBuilder();
            // Example: places "P1" with 2 tokens and "a:b" with 0 give "2", "P1:2", "a_b:0" on
            // separate lines.
            stb.AppendLine(pn.GetPlaces().Count.ToString());
            for (var index = 0; index < pn.GetPlaces().Count; index++)
            {
                var place = pn.GetPlaces()[index];
                // The colon is replaced because it separates the name from the token count in the
                // output.
                stb.Append(place.Name.Replace(':', '_'));
                stb.Append(":");
                stb.AppendLine(place.InitialTokenCount.ToString());
            }

            // Transitions are not named in the output; the arc lines refer to them by their
            // position in this list.
            stb.AppendLine(pn.GetTransitions().Count.ToString());

            // The two kinds of arcs are collected in separate buffers because each count must
            // precede its lines and is only known after the loop.
            var trans1 = new StringBuilder();
            var prevs = new StringBuilder();
            var preCount = 0;
            var postCount = 0;
            for (var index = 0; index < pn.GetPlaces().Count; index++)
            {
                var place = pn.GetPlaces()[index];

                foreach (var edge in place.OutputEdges)
                {
                    // Returning here leaves no partial output, since the file is written only at
                    // the end.
                    if (edge.Inhibitor) {
                        if (useGui) {
                            MessageBox.Show("Inhibitor edges are currently not supported in LPN format.");
                        } else {
                            Console.WriteLine("Inhibitor edges are currently not supported in LPN format.");
                        }
                        return;
                    }

                    preCount++;
                    var targetIndex = pn.GetTransitions().IndexOf((Transition)edge.Target);
                    // Example: place 0 with an arc of weight 3 to the transition at index 1 yields
                    // "0 1 3".
                    trans1.AppendFormat("{0} {1} {2}", index, targetIndex, edge.Weight);
                    trans1.AppendLine();
                }

                foreach (var edge in place.InputEdges)
                {
                    if (edge.Inhibitor) {
                        if (useGui) {
                            MessageBox.Show("Inhibitor edges are currently not supported in LPN format.");
                        } else {
                            Console.WriteLine("Inhibitor edges are currently not supported in LPN format.");
                        }
                        return;
                    }

                    postCount++;
                    var sourceIndex = pn.GetTransitions().IndexOf((Transition)edge.Source);
                    // Column order is reversed here: transition index first, then place index.
                    prevs.AppendFormat("{0} {1} {2}", sourceIndex, index, edge.Weight);
                    prevs.AppendLine();
                }
            }

            stb.AppendLine(preCount.ToString());
            stb.Append(trans1.ToString());
            stb.AppendLine(postCount.ToString());
            stb.Append(prevs.ToString());

            if (useGui) {
                // Writing with Encoding.ASCII turns any non-ASCII character in a place name into
                // '?'.
                File.WriteAllText(exportFileDialog.FileName, stb.ToString(), Encoding.ASCII);
                MessageBox.Show("Successfully exported to " + exportFileDialog.FileName);
            } else {
                // Example: "net.pnml" becomes "net.lpn" in the same folder.
                var fn = Path.ChangeExtension(pn.FileName, "lpn");
                File.WriteAllText(fn, stb.ToString(), Encoding.ASCII);
                Console.WriteLine("Successfully exported to " + fn);
            }
        }

        public void Initialize(PDNAppDescriptor appDescriptor) {
            // create menu item
            appDescriptor.AddPluginMenuItem(@"Export\LivePN export",
                (o, e) => Export(appDescriptor.CurrentPetriNet));

            // Headless conversion: export without dialogs, then end the process with exit code 0.
            if (appDescriptor.CommandLineArguments.Contains("plugin:PNML2LPN")) {
                Console.WriteLine("Converting...");
                Export(appDescriptor.CurrentPetriNet, false);
                Environment.Exit(0);
            }
        }
    }
}
