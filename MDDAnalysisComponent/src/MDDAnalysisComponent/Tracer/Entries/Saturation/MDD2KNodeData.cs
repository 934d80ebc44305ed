/*
 * Trace entry for an MDD2K node: the text is the node's string form, or "null". GraphViz draws a
 * checked-in node, which for a node not yet checked in is a copy of its edges made at
 * construction. Assigning GraphViz throws.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using PetriNetBase;

namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    public class MDD2KNodeData : Data
    {
        public MDD2KNodeData(String name, MDD2KNode node)
            : base()
        {
            this.Name = name;
            this.Text = node == null ? "null" : node.ToString();

            // Text is taken from the original before copying. The copy, not the caller's node,
            // goes through CheckInKill, and its result is what gets stored.
            if (node != null && !node.IsCheckedIn)
            {
                this.node = node.ContainerNative.NewNode();
                for (int i = 0; i < node.EdgeCount; i++)
                {
                    this.node[i] = node[i];
                }
                this.node = node.ContainerNative.CheckInKill(this.node);
            }
            else
            {
                this.node = node;
            }
        }

        private MDD2KNode node;

        public override string GraphViz
        {
            get
            {
                if (this.node == null)
                {
                    return null;
                }
                return this.node.GraphVizRepresentation;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }
    }
}
