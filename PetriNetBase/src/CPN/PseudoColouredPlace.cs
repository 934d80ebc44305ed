using System;
using System.Collections.Generic;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// One colour of a coloured place, seen as a place of its own (the decision-diagram leveling
    /// puts each colour on its own level). It holds no tokens: its marking is the parent's tokens
    /// of that colour, and setting it changes only those. It shares the parent's arcs and is not
    /// part of the net.
    /// </summary>
    [Serializable]
    public class PseudoColouredPlace : ColouredPlace
    {
        private ColouredPlace parent;
        private ColouredDescartesToken colour;

        public PseudoColouredPlace(ColouredPlace parent, ColouredDescartesToken colour)
            : base(parent.ContainingNet)
        {
            this.parent = parent;
            this.colour = colour;
            this.Name = RepairNodeName(parent.Name + "_" + colour);
        }

        public override MultiSet<ColouredDescartesToken> Tokens
        {
            get
            {
                MultiSet<ColouredDescartesToken> tokens = new MultiSet<ColouredDescartesToken>();
                tokens.AddMultipleElement(colour, parent.Tokens.GetCountOf(colour));
                return tokens;
            }
            set
            {
                MultiSet<ColouredDescartesToken> tokens = parent.Tokens.MakeCopy();
                tokens.AddMultipleElement(colour, value.GetCountOf(colour) - tokens.GetCountOf(colour));
                parent.Tokens = tokens;
            }
        }

        public override List<Edge> InputEdges
        {
            get { return parent.InputEdges; }
        }

        public override List<Edge> OutputEdges
        {
            get { return parent.OutputEdges; }
        }
    }
}
