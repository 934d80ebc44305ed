using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PetriNetBase;
using PetriTool;

namespace AdjacencyAnalysisModule
{
    /// <summary>
    /// Lists the invariants of a run; the selected one is highlighted on the net window. It is
    /// filled on the analysis' worker thread, so nothing here creates a window handle before Show.
    /// </summary>
    public class ShowInvariants : Form
    {
        private List<List<Node>> invariants = new List<List<Node>>();

        private ListBox lbInvariants;

        public PetriNet PetriNet
        {
            get;
            set;
        }

        /// <summary>
        /// The net window that is repainted after the highlight changed; may be null.
        /// </summary>
        public FormChild NetOwner
        {
            get;
            set;
        }

        public ShowInvariants()
        {
            InitializeComponent();
        }

        public void AddInvariant(List<Node> nodes, string text)
        {
            invariants.Add(nodes);
            lbInvariants.Items.Add(text);
        }

        private void ClearHighlight(PetriNet pn)
        {
            foreach (Element e in pn.Elements)
                e.Highlighted = false;
            foreach (PetriNet subnet in pn.Subnets)
                ClearHighlight(subnet);
        }

        private void lbInvariants_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PetriNet != null)
                ClearHighlight(PetriNet);
            if (lbInvariants.SelectedIndex >= 0)
            {
                foreach (Node node in invariants[lbInvariants.SelectedIndex])
                    node.Highlighted = true;
            }
            if (NetOwner != null)
                NetOwner.SignalPetriNetChanged();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The highlight belongs to this window, so it goes with it.
            if (PetriNet != null)
                ClearHighlight(PetriNet);
            if (NetOwner != null)
                NetOwner.SignalPetriNetChanged();
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.lbInvariants = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lbInvariants
            // 
            this.lbInvariants.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbInvariants.IntegralHeight = false;
            this.lbInvariants.Name = "lbInvariants";
            this.lbInvariants.SelectedIndexChanged += new System.EventHandler(this.lbInvariants_SelectedIndexChanged);
            // 
            // ShowInvariants
            // 
            this.ClientSize = new System.Drawing.Size(360, 240);
            this.Controls.Add(this.lbInvariants);
            this.Name = "ShowInvariants";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Invariants (select one to highlight it)";
            this.ResumeLayout(false);
        }
    }
}
