/*
 * Builds the fixed-size OK/Cancel dialog used by the modal property-grid editors. The given
 * controls stack top-down above a row holding OK and Cancel, and the form grows and shrinks to fit
 * its contents.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PetriNetBase
{
    /// <summary>
    /// A small OK/Cancel dialog around the given controls, for the modal property-grid editors.
    /// </summary>
    internal static class EditorDialog
    {
        public static Form Create(string title, params Control[] controls)
        {
            Form form = new Form
            {
                Text = title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            FlowLayoutPanel panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                Padding = new Padding(8)
            };
            panel.Controls.AddRange(controls);
            // Each button's DialogResult closes the form and becomes the result of ShowDialog,
            // which CapacityEditor checks for OK.
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(btnOK);
            buttons.Controls.Add(btnCancel);
            panel.Controls.Add(buttons);
            form.Controls.Add(panel);
            // AcceptButton and CancelButton map Enter and Escape to the two buttons.
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
            // The caller owns the returned form and disposes it, as CapacityEditor does with a
            // using block.
            return form;
        }
    }
}
