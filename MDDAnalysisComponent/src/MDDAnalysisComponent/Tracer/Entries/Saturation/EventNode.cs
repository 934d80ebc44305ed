/*
 * Trace entry for a 2K event. It keeps the event's Root node so GraphViz can draw it, and its text
 * names the transition behind the event. A null event gives null text and no drawing.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation;

namespace MDDAnalysisComponent.Tracer.Entries.Saturation
{
    public class EventNode : Data
    {
        private MDD2KNode node;

        public EventNode(String name, Abstract2KEvent e) : base()
        {
            this.Name = name;
            if (e == null)
                this.Text = null;
            else
            {
                this.node = e.Root;
                this.Text = "Event corresponding to transition: ";
                // LTL2KEvent wrappers are unwrapped through InnderEvent to reach the coloured or
                // uncoloured event. An event of none of the four checked types keeps only the
                // prefix text.
                if (e is LTL2KEvent<Coloured2KEvent>)
                {
                    Coloured2KEvent concreteEvent = (e as LTL2KEvent<Coloured2KEvent>).InnderEvent as Coloured2KEvent;
                    this.Text += concreteEvent.ColouredTransition.Name;
                }
                else if (e is LTL2KEvent<UnColoured2KEvent>)
                {
                    UnColoured2KEvent concreteEvent = (e as LTL2KEvent<UnColoured2KEvent>).InnderEvent as UnColoured2KEvent;
                    this.Text += concreteEvent.Transition.Name;
                }
                else if (e is Coloured2KEvent)
                {
                    Coloured2KEvent concreteEvent = e as Coloured2KEvent;
                    this.Text += concreteEvent.ColouredTransition.Name;
                }
                else if (e is UnColoured2KEvent)
                {
                    UnColoured2KEvent concreteEvent = e as UnColoured2KEvent;
                    this.Text += concreteEvent.Transition.Name;
                }
            }
        }

        /// <summary>
        /// Only the getter is overridden, so the drawing always comes from the stored node and
        /// never from a value assigned to GraphViz.
        /// </summary>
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
        }
    }
}
