/*
 * Add-in entry point that opens a FormCodeGenerator modally over owner, after handing it the net
 * to generate from.
 */
using System;
using System.Windows.Forms;
using PetriNetBase;


namespace CodeGeneratorComponent
{
    [ToolVersion("1.0")]
    [AddinAuthor("John Sample")]
    [MenuItemName("CodeGenerator")]
    public class CodeGenerator : IPetriNetAnalyzer
    {
        public void Analyze(PetriNet pn, System.Windows.Forms.IWin32Window owner)
        {
            try
            {
                FormCodeGenerator form = new FormCodeGenerator();
                form.PNet = pn;
                form.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                // Errors here are shown to the user and not passed back to the host.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
