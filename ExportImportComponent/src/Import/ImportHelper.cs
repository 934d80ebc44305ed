/*
 * Keeps the host's app descriptor, set during plugin initialization, and offers two import
 * helpers: a file-open dialog filtered by extension, and a new net made through the host's
 * CreateNew command.
 */
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;

namespace ExportImportComponent.Import
{
    public static class ImportHelper
    {
        private static PDNAppDescriptor appDescriptor;
        
        public static PDNAppDescriptor AppDescriptor
        {
            get { return appDescriptor; }
            set { appDescriptor = value; }
        }

        public static string AskForFilename(string fileDescription, string ext)
        {
            var openDialog = new OpenFileDialog();
            // For (".net file", "net") the filter becomes ".net file|*.net|All files (*.*)|*.*".
            openDialog.Filter = string.Format("{0}|*." + ext + "|All files (*.*)|*.*", fileDescription);
            openDialog.RestoreDirectory = true;
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                return openDialog.FileName;
            }
            return null;
        }

        public static PetriNet NewNet()
        {
            appDescriptor.InvokeCommand(Commands.CreateNew);
            return appDescriptor.CurrentPetriNet;
        }
    }
}
