/*
 * Shows a modal list of places, which the caller fills with AddPlace before showing the form, and
 * returns the one picked through SelectedPlace. OK stays disabled until a row is selected, and a
 * double-click on a selected row also closes the dialog with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using PetriNetBase;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Asks which of several places matching a name in an expression is meant. The places are
    /// listed by hierarchical name and id.
    /// </summary>
    public class FormMultipleMatch : Form
    {
        private ListBox lbPlaces;
        private Button btnOK;

        public FormMultipleMatch(string name)
        {
            Label lbCaption = new Label();
            lbCaption.Text = "Several places match \"" + name + "\". Please choose one:";
            lbCaption.AutoSize = true;
            lbCaption.Location = new Point(12, 9);
            lbPlaces = new ListBox();
            lbPlaces.Location = new Point(12, 30);
            lbPlaces.Size = new Size(316, 150);
            lbPlaces.FormattingEnabled = true;
            // Each row shows the hierarchical name followed by the id in parentheses. The items
            // stay PlaceNode objects, so SelectedItem can be cast back.
            lbPlaces.Format += (s, e) => e.Value = ((PlaceNode)e.ListItem).HierarchicalName + " (" + ((PlaceNode)e.ListItem).Id + ")";
            lbPlaces.SelectedIndexChanged += (s, e) => btnOK.Enabled = lbPlaces.SelectedIndex >= 0;
            // Setting DialogResult on a modal form closes it, so a double-click on a row acts like
            // OK. A double-click with nothing selected does nothing.
            lbPlaces.DoubleClick += (s, e) => { if (lbPlaces.SelectedIndex >= 0) DialogResult = DialogResult.OK; };

            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Enabled = false;
            btnOK.Location = new Point(172, 190);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(253, 190);

            this.Text = "Multiple matches";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(340, 225);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lbCaption, lbPlaces, btnOK, btnCancel });
        }

        public void AddPlace(PlaceNode place)
        {
            // Places appear in the order they are added, and duplicates are not checked.
            lbPlaces.Items.Add(place);
        }

        /// <summary>
        /// The chosen place, null when none is selected.
        /// </summary>
        public PlaceNode SelectedPlace
        {
            get { return (PlaceNode)lbPlaces.SelectedItem; }
        }
    }
}
