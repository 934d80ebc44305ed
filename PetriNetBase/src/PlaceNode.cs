/*
 * Holds the behaviour shared by place nodes in a Petri net: building them, including reading an
 * interface flag from a PNML toolspecific element, drawing the name label, hit testing around the
 * centre, and finding where an arc meets the place outline. Drawing, PNML writing and reset are
 * left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace PetriNetBase
{
    [Serializable()]
    public abstract class PlaceNode : Node
    {
        #region Konstruktoren

        public PlaceNode(PetriNet containingNet)
            : base(containingNet)
        {
        }

        protected PlaceNode(PetriNet containingNet, Place referenceParent)
            : base(containingNet, referenceParent)
        {
        }

        public PlaceNode(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            XmlNode toolspecific = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
            if ((toolspecific != null) && (toolspecific["interface"] != null))
            {
                // The match is on "rue", so both "true" and "True" set the flag. Any other text
                // leaves it false, and so does a missing element.
                Interface = toolspecific["interface"].InnerText.Contains("rue");
            }
        }

        #endregion

        #region Properties

        [Category("Operation"), DisplayName("Interface"), Browsable(true)]
        [Description("Flag that indicates if the place represents an interface or not.")]
        public bool Interface { get; set; }

        #endregion

        #region Methoden

        public abstract override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions);

        protected void DrawName(GraphicsAdapter g)
        {
            using (Font font2 = new Font("Arial", 8))
            using (SolidBrush solidBrush2 = new SolidBrush(Color.Black))
            {
                Point start;
                // Left and Right shift the label 12 units sideways. Top shifts it 25 units up. Any
                // other value, Bottom included, puts it 25 units below.
                switch (TextAlign)
                {
                    case Directions.Left: start = new Point(Coordinate.X - 12, Coordinate.Y); break;
                    case Directions.Right: start = new Point(Coordinate.X + 12, Coordinate.Y); break;
                    case Directions.Top: start = new Point(Coordinate.X + 1, Coordinate.Y - 25); break;
                    default: start = new Point(Coordinate.X + 1, Coordinate.Y + 25); break;
                }

                StringFormat format = NameStringFormat();
                g.DrawString(Name, font2, solidBrush2, (PointF)start, format);
            }
        }

        public override bool InSelectionArea(Point coord)
        {
            // The hit area is an inclusive 21x21 square centred on the coordinate, not a circle,
            // so the corners count as hits.
            bool x = ((coord.X >= this.Coordinate.X - 10) && (coord.X <= this.Coordinate.X + 10));
            bool y = ((coord.Y >= this.Coordinate.Y - 10) && (coord.Y <= this.Coordinate.Y + 10));

            if (!x || !y)
                return false;

            return true;
        }

        public override bool InDrawingArea(Point coord)
        {
            return this.InDrawingArea(coord, 30);
        }

        public override Point GetIntersection(Point coord)
        {
            // This is the angle from the centre toward coord, projected onto a radius of 10. For
            // example, centre (0,0) and coord (0,50) give phi = pi/2 and the result (0,10). If
            // coord equals the centre, Atan2(0,0) is 0, which gives the point 10 to the right.
            double phi = Math.Atan2(coord.Y - Coordinate.Y, coord.X - Coordinate.X);

            double X = 10 * Math.Cos(phi);
            double Y = 10 * Math.Sin(phi);

            return new Point((int)Math.Round(X) + Coordinate.X, (int)Math.Round(Y) + Coordinate.Y);
        }

        public abstract override void WritePNML(XmlWriter writer);

        public abstract override void Reset();
        #endregion
    }
}
