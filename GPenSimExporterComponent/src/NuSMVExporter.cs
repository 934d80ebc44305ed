/*
 * Adds a "GPenSIM export" item to the host's Export menu. When chosen, it asks the user for a
 * folder and writes the GPenSim files there, and it remembers the last chosen folder in user
 * settings for the next dialog.
 */
using System;
using System.Windows.Forms;

using PetriNetBase;
using GPenSimExporterComponent.Properties;

namespace GPenSimExporterComponent
{
    [MenuGroupName("Export")]
    [MenuItemName("GPenSIM export")]
    [AddinAuthor("Alex Sample")]
    [ToolVersion("1.0")]
    [IncludeInPublicRelease(true)]
    public class NuSMVExporter : IPetriNetAnalyzer
    {

        #region IPetriNetAnalyzer Members

        public void Analyze(PetriNetBase.PetriNet pn, System.Windows.Forms.IWin32Window owner)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            // A stored path is used as the start folder only if it is longer than one character.
            if (Settings.Default.lastDirectory.Length > 1)
            {
                fbd.SelectedPath = Settings.Default.lastDirectory;
            }

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Export e = new Export(pn);
                    e.CreateFiles(fbd.SelectedPath);
                }
                catch (Exception ex)
                {
                    // An export error is reported, but the folder is still saved and "Finished."
                    // is still shown afterwards.
                    MessageBox.Show("[GPenSIM exporter error] " + ex.Message);
                }

                Settings.Default.lastDirectory = fbd.SelectedPath;
                Settings.Default.Save();

                MessageBox.Show("Finished.");
            }
        }

        #endregion
    }
}
