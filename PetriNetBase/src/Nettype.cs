/*
 * Records which features a Petri net uses by scanning the elements of its root net and,
 * recursively, of every subnet. The constructor clears all flags, moves to the root net and calls
 * SetOnNet, which only ever sets flags to true.
 */
using System;

namespace PetriNetBase
{
    [Serializable]
    public class NetType
    {
        public bool HasInhibitorArc { get; internal set; }

        public bool HasCapacity { get; internal set; }

        public bool HasPriority { get; internal set; }

        public bool HasTimedTransition { get; internal set; }

        public bool HasHierarchy { get; internal set; }

        public bool HasColouredNode { get; internal set; }

        public NetType(PetriNet pn)
        {
            HasInhibitorArc = HasCapacity = HasPriority = HasTimedTransition = HasHierarchy = HasColouredNode = false;
            // Moving to the root makes the flags describe the whole net, whichever subnet is
            // passed in.
            pn = pn.GetRootNet();
            SetOnNet(pn);
        }

        private void SetOnNet(PetriNet pn)
        {
            // Holds the first transition's priority; any later transition with another value sets
            // HasPriority. It is local to each call, so transitions in different subnets are never
            // compared.
            int pri = 0;
            bool priInit = false;
            foreach (var element in pn.Elements)
            {
                if (element is Edge)
                {
                    if ((element as Edge).Inhibitor)
                        HasInhibitorArc = true;
                }
                else if (element is CPN.ColouredTransition || element is CPN.ColouredPlace)
                {
                    // Coloured nodes stop here, so they are never checked for timing, priority or
                    // capacity.
                    HasColouredNode = true;
                }
                else if (element is Transition)
                {
                    var trans = element as Transition;
                    if (trans.IsTimed)
                        HasTimedTransition = true;
                    if (!priInit)
                    {
                        pri = trans.Priority;
                        priInit = true;
                    }
                    else if (trans.Priority != pri)
                        HasPriority = true;
                }
                else if (element is Place && !(element as Place).Capacity.IsUnlimited)
                {
                    HasCapacity = true;
                }
            }
            foreach (var net in pn.Subnets)
            {
                // Any subnet marks the net as hierarchical, and each subnet is then scanned by the
                // same rules.
                HasHierarchy = true;
                SetOnNet(net);
            }
        }
    }
}
