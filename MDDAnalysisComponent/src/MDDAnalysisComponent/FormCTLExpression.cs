using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PetriNetBase;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Dialog for entering a CTL expression, hosting the CTLExpressionEditor. The places of the
    /// given net (plain and coloured, with subnets) are offered in the editor's place list.
    /// </summary>
    public class FormCTLExpression : Form
    {
        private CTLExpressionEditor editor;
        private Button btnOK;
        private Button btnCancel;

        public FormCTLExpression()
        {
            editor = new CTLExpressionEditor();
            editor.Dock = DockStyle.Fill;

            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;

            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 35;
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);

            this.Text = "CTL Expression";
            this.ClientSize = new Size(Math.Max(editor.Width, 520), editor.Height + buttons.Height);
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.Add(editor);
            this.Controls.Add(buttons);
        }

        /// <summary>
        /// The net whose places the editor offers.
        /// </summary>
        public PetriNet PetriNet
        {
            set
            {
                List<PlaceNode> places = new List<PlaceNode>();
                if (value != null)
                {
                    places.AddRange(value.GetPlaces());
                    places.AddRange(value.GetColouredPlaces());
                }
                editor.Places = places;
            }
        }

        /// <summary>
        /// The CTL expression of the editor.
        /// </summary>
        public string Expression
        {
            get { return editor.Expression; }
            set { editor.Expression = value; }
        }
    }
}
