using PetriNetBase;

namespace PntExportComponent
{
    public partial class PntExport
    {
        #region analize
        private void FillTransitions(PetriNet net)
        {
            foreach (var e in net.Elements)
            {
                var t = e as Transition;

                //transition belongs to this PN
                if (t != null)
                {
                    transnrs[t] = nextID++;

                    if (t.Distrib != null)
                    {
                        distributionWarning = true;
                    }

                    // Input edges: the transition is a post-transition of the source place
                    foreach (Edge edge in t.InputEdges)
                    {
                        if (edge.Inhibitor)
                        {
                            inhibitorWarning = true;
                            continue;
                        }
                        var p = (Place)edge.RealSource;
                        // PlaceStruct is a struct, so the modified copy is written back
                        var ps = placenrs[p];
                        ps.POST += " " + ArcText(transnrs[t], edge.Weight);
                        placenrs[p] = ps;
                    }

                    // Output edges: the transition is a pre-transition of the target place
                    foreach (Edge edge in t.OutputEdges)
                    {
                        var p = (Place)edge.RealTarget;
                        var ps = placenrs[p];
                        ps.PRE += " " + ArcText(transnrs[t], edge.Weight);
                        placenrs[p] = ps;
                    }
                }
            }

            // Subnets are numbered after this net's own transitions, like the places.
            foreach (var subnet in net.Subnets)
            {
                FillTransitions(subnet);
            }
        }

        /// <summary>
        /// Transition number, with ":weight" only when the weight is above 1.
        /// </summary>
        private string ArcText(int id, int weight)
        {
            return weight > 1 ? id + ":" + weight : id.ToString();
        }
        #endregion
    }
}
