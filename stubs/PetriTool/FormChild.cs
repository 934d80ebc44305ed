// Stand-in for the editor's net window: shows one net, painted by the net model's own Draw.
using System;
using System.Drawing;
using System.Windows.Forms;
using PetriNetBase;

namespace PetriTool
{
    public class FormChild : Form
    {
        private PetriNet net;

        public FormChild(PetriNet net, string path)
        {
            Size = new Size(700, 500);
            AutoScroll = true;
            DoubleBuffered = true;
            BackColor = Color.White;
            SetNet(net, path);
        }

        /// <summary>The root net shown in this window.</summary>
        public PetriNet CurrentRootPetriNet
        {
            get { return net; }
        }

        /// <summary>The file the net was read from, or null.</summary>
        public string DocumentPath { get; private set; }

        /// <summary>Reads a PNML file and shows it in this window.</summary>
        public void OpenPetriNet(string path)
        {
            SetNet(PnmlReader.Read(path), path);
        }

        internal void SetNet(PetriNet newNet, string path)
        {
            net = newNet;
            DocumentPath = path;
            Text = net == null ? "(no net)" : (net.Name ?? net.Id) + (path == null ? "" : " - " + path);
            SignalPetriNetChanged();
        }

        /// <summary>Repaints after a plug-in changed the net.</summary>
        public void SignalPetriNetChanged()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (net == null)
                return;
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            net.Draw(new ScreenGraphicsAdapter(e.Graphics), AppMode.DesignMode);
        }
    }
}
