/*
 * Adds two entries to the host's plug-in menu for the current coloured net. One entry builds its
 * reachability graph, reports the node count, whether there is a deadlock and the elapsed time,
 * and can save the graph as a DOT file. The other entry goes to CPNUnfolding. Initialize has to
 * run before either handler, because both use the descriptor it stores.
 */
using System;
using PetriNetBase;
using PetriTool;
using System.Windows.Forms;
using CPNAnalysisComponent.Unfolding;


namespace CPNAnalysisComponent
{
    [MenuItemName("CPN analysis plug-in"),
    AddinAuthor("Jane Doe")]
    public class CPNAnalysis : PetriTool.IPDNPlugin
    {
        private PDNAppDescriptor appDescriptor;
        CPNUnfolding cpnUnfolding;
    
        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            this.appDescriptor = appDescriptor;
            // The unfolder is built once and keeps the descriptor, so each click reads whichever
            // net is current at that moment.
            cpnUnfolding = new CPNUnfolding(appDescriptor);
            appDescriptor.AddPluginMenuItem("CPN\\Reachability graph", new EventHandler(CPNReachability));
            appDescriptor.AddPluginMenuItem("CPN\\Unfolding", cpnUnfolding.CreateUnfoldedNet);
        }

        void CPNReachability(object sender, EventArgs e)
        {
            // The elapsed time is taken while the message arguments are evaluated, before the
            // dialog opens, so it covers graph construction and not the wait on the user.
            var starttime = DateTime.Now;
            var rg = new CReachabilityGraph(appDescriptor.CurrentPetriNet);
            // This has to come first, because NodeCount and HasDeadlock read the node list that
            // this call fills.
            rg.CreateReachabilityGraph();

            MessageBox.Show(
                string.Format("Reachability graph created.{0}Nodes: {1}{0}Has deadlock? {2}{0}Elapsed time: {3}",
                Environment.NewLine, rg.NodeCount, rg.HasDeadlock, DateTime.Now - starttime
                ));

            //ask user about filename
            var filename = PetriTool.Helper.GraphVizHelper.AskUserForDotPath("cpn_reach.dot");
            // A null path skips both the save and all three conversions.
            if (filename != null)
            {
                rg.SaveReachabilityGraph(filename);

                //GraphViz conversion
                PetriTool.Helper.GraphVizHelper.ConvertDOTtoJPGifEnabledGUI(filename, false);
                PetriTool.Helper.GraphVizHelper.ConvertDOTtoPDFifEnabledGUI(filename, false);
                PetriTool.Helper.GraphVizHelper.ConvertDOTtoPNGifEnabledGUI(filename, false);
            }
        }
    }
}
