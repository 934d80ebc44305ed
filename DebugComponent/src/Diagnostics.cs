/*
 * Registers a "Diagnostics" menu item with the host and shows one shared DiagnosticsForm for a
 * Petri net. Initialize must run before the command handlers, which use the stored descriptor;
 * Analyze and ShowDiagForm both set the form's net and then show it.
 */
using System;
using PetriNetBase;
using PetriTool;
using System.Windows.Forms;

namespace DebugComponent
{
	[AddinAuthor("Petridotnet Research Team"), ToolVersion("1.0"), MenuItemName("Diagnostics")]
    public class Diagnostics : IPDNPlugin, IPetriNetAnalyzer
    {
        private PDNAppDescriptor appDescriptor;
        /// <summary>
        /// One form instance is created with the plugin and reused by every call, so each call
        /// replaces its net.
        /// </summary>
        private DiagnosticsForm dForm = new DiagnosticsForm();
        #region Members of IPDN interface
        public void Analyze(PetriNet pn, IWin32Window owner)
        {
            dForm.PNet = pn;
            dForm.Show();
        }
        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            this.appDescriptor = appDescriptor;
            appDescriptor.AddPluginMenuItem("Diagnostics", new EventHandler(ShowDiagForm));
        }
        #endregion
        #region Plugin methods

        public void AboutBox(object sender, System.EventArgs e)
        {
            appDescriptor.InvokeCommand(Commands.AboutBox);
        }

        public void NewNet(object sender, System.EventArgs e)
        {
            appDescriptor.InvokeCommand(Commands.NewNet);
        }

        public void Otszoroz(object sender, System.EventArgs e)
        {
            appDescriptor.InvokeCommand(Commands.ArcStandardView);
            // After arcs switch to standard view, AutoLayout is invoked five times in a row.
            appDescriptor.InvokeCommand(Commands.AutoLayout);
            appDescriptor.InvokeCommand(Commands.AutoLayout);
            appDescriptor.InvokeCommand(Commands.AutoLayout);
            appDescriptor.InvokeCommand(Commands.AutoLayout);
            appDescriptor.InvokeCommand(Commands.AutoLayout);
        }
        #endregion

        public void ShowDiagForm(object sender, System.EventArgs e)
        {
            dForm.PNet = appDescriptor.CurrentPetriNet;
            // With no open net, only a message box appears and the form stays hidden.
            if (dForm.PNet == null)
            {
                MessageBox.Show("Please open a net first!");
                return;
            }
            dForm.Show();
           
        }
    }
}
