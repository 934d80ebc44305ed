/*
 * Extends the node base with transition behaviour: orientation, priority, an optional command, two
 * flags, firing events, and rectangle geometry. Fire raises TransitionFiring, moves tokens along
 * the non-inhibitor edges, then raises TransitionFired. The rectangle is 10 by 20 when vertical
 * and 20 by 10 when horizontal. Selection hit tests, edge endpoint intersections and the placement
 * of drawn labels all work from that shape. The XML constructor runs the node base first, then
 * reads orientation, command and flags from the tool-specific element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.ComponentModel;

namespace PetriNetBase
{
    [Serializable()]
    public abstract class TransitionNode : Node
    {
        public delegate void TransitionFiringHandler(TransitionNode transitionNode);

        /// <summary>
        /// The backing delegates are excluded from serialization, so subscribers are not saved with
        /// the net.
        /// </summary>
        [field: NonSerializedAttribute()]
        private event TransitionFiringHandler transitionFired;
        [field: NonSerializedAttribute()]
        private event TransitionFiringHandler transitionFiring;

        private string command;

        protected const int DEFAULT_PRIORITY = 100;

        public event TransitionFiringHandler TransitionFired
        {
            add { transitionFired += value; }
            remove { transitionFired -= value; }
        }

        public event TransitionFiringHandler TransitionFiring
        {
            add { transitionFiring += value; }
            remove { transitionFiring -= value; }
        }

        #region Network information

        protected TransitionOrientation orientation;
        protected int priority = DEFAULT_PRIORITY;

        #endregion


        #region Constructors

        protected TransitionNode(PetriNet containingNet) : base(containingNet)
        {
            orientation = TransitionOrientation.Vertical;
        }

        protected TransitionNode(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            XmlNode n = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
            if (n != null)
            {
                if (n["orientation"] != null)
                {
                    // Only the exact text "Horizontal" gives a horizontal transition. Anything
                    // else is vertical.
                    if (n["orientation"].InnerText == "Horizontal")
                        Orientation = TransitionOrientation.Horizontal;
                    else
                        Orientation = TransitionOrientation.Vertical;
                }
                else
                    Orientation = TransitionOrientation.Vertical;

                if (n["command"] != null)
                    Command = n["command"].InnerText;
                if (n["important"] != null)
                {
                    // Matching "rue" accepts both "true" and "True", so "True" sets the flag and
                    // "false" clears it.
                    Important = n["important"].InnerText.Contains("rue");
                }
                if (n["abnormal"] != null)
                {
                    Abnormal = n["abnormal"].InnerText.Contains("rue");
                }
            }
        }

        #endregion

        #region Methods

        protected void FireTransitionFiring()
        {
            if (transitionFiring != null)
                transitionFiring(this);
        }

        protected void FireTransitionFired()
        {
            if (transitionFired != null)
                transitionFired(this);
        }

        /// <summary>
        /// Does not check whether the transition is enabled. Each non-inhibitor input edge takes
        /// its weight from its source place, and each non-inhibitor output edge adds its weight to
        /// its target place. For example, a weight-2 input from a place holding 3 tokens leaves 1.
        /// Inhibitor edges move no tokens. It reads the virtual InputEdges and OutputEdges
        /// properties, so a subclass can change which edges are used.
        /// </summary>
        public virtual void Fire()
        {
            FireTransitionFiring();

            // decrementing tokens
            foreach (Edge e in InputEdges)
            {
                if (e.Inhibitor == false)
                    (e.Source as Place).TokenCount -= e.Weight;
            }

            // incrementing tokens
            foreach (Edge e in OutputEdges)
            {
                if (e.Inhibitor == false)
                    (e.Target as Place).TokenCount += e.Weight;
            }

            FireTransitionFired();
        }

        #endregion


        #region Properties

		[Description("Orientation of transition."), Category("Design")]
		public TransitionOrientation Orientation
		{
			get { return orientation; }
			set { orientation = value; }
		}

        [ReadOnlyAttribute(false), Description("Priority of transition."), Category("Operation")]
        public virtual int Priority
        {
            get { return priority; }
            // Zero and negative values are ignored silently, so priority stays positive.
            set
            {
                if (value > 0)
                    priority = value;
            }
        }

        [Category("Operation"), Browsable(false), Description("Command assigned to the transition.")]
        public string Command
        {
            // An empty string is reported as null, so callers need to test only for null.
            get 
            {
                if (command == null || command == "")
                    return null;
                else
                    return command;
            }
            set { command = value; }
        }

        [Category("Operation"), Browsable(true), Description("Flag that indicates if the transition is important or not."), DisplayName("Test input transition")]
        public bool Important { get; set; }

        [Description("Flag that indicates if the transition is abnormal or not."), Browsable(true), Category("Operation"), DisplayName("Abnormal transition")]
        public bool Abnormal { get; set; }

        [Browsable(false)]
        public abstract bool ConnectedEdgesEnabled { get; }

        #endregion


        /// <summary>
        /// Places the anchor 12 pixels left or right of the centre, or 25 pixels above or below it.
        /// NameStringFormat then sets which side of that anchor the text lies on.
        /// </summary>
        protected void DrawName(GraphicsAdapter g)
        {
            using (Font font = new Font("Arial", 8))
            {
                using (SolidBrush brush = new SolidBrush(Color.Black))
                {
                    PointF point;
                    switch (TextAlign)
                    {
                        case Directions.Left:
                            point = new Point(Coordinate.X - 12, Coordinate.Y);
                            break;
                        case Directions.Right:
                            point = new Point(Coordinate.X + 12, Coordinate.Y);
                            break;
                        case Directions.Top:
                            point = new Point(Coordinate.X + 1, Coordinate.Y - 25);
                            break;
                        default:
                            point = new Point(Coordinate.X + 1, Coordinate.Y + 25);
                            break;
                    }

                    StringFormat format = NameStringFormat();
                    g.DrawString(Name, font, brush, point, format);
                }
            }
        }

        protected void DrawCommand(GraphicsAdapter g)
        {
            if (Command == null ||
                Command.Length == 0)
                return;

            using (Font font = new Font("Courier", 7))
            {
                using (SolidBrush brush = new SolidBrush(Color.DarkBlue))
                {
                    // The 80 by 20 box is centred under the node. It starts 25 pixels down when
                    // names are shown, below where DrawName puts a bottom name, and 10 pixels down
                    // otherwise.
                    var point = new Point(Coordinate.X + 1, Coordinate.Y + (VisualizeSettings.ShowNames ? 25 : 10));
                    
                    RectangleF rect = new RectangleF(
                        new PointF(point.X - 40, point.Y),
                        new SizeF(80, 20));

                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;

                    g.DrawString(Command, font, brush, rect, format);
                }
            }
        }

        /// <summary>
        /// Uses the same half-widths as GetRectPoints. A vertical transition at (100,100) accepts x
        /// in 95..105 and y in 90..110.
        /// </summary>
        public override bool InSelectionArea(Point coord)
        {
            int widthMargin = (orientation == TransitionOrientation.Vertical) ? 5 : 10;
            int heightMargin = (orientation == TransitionOrientation.Vertical) ? 10 : 5;

            bool onArea1 = coord.X >= Coordinate.X - widthMargin && coord.X <= Coordinate.X + widthMargin;
            bool onArea2 = coord.Y >= Coordinate.Y - heightMargin && coord.Y <= Coordinate.Y + heightMargin;
            if (onArea1 && onArea2)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns 4 points of rectangle corners.
        /// </summary>
        /// <returns>4 points</returns>
        protected List<Point> GetRectPoints()
        {
            List<Point> points = new List<Point>();

            int widthMargin = (orientation == TransitionOrientation.Vertical) ? 5 : 10;
            int heightMargin = (orientation == TransitionOrientation.Vertical) ? 10 : 5;

            points.Add(new Point(Coordinate.X - widthMargin, Coordinate.Y - heightMargin));
            points.Add(new Point(Coordinate.X + widthMargin, Coordinate.Y - heightMargin));
            points.Add(new Point(Coordinate.X + widthMargin, Coordinate.Y + heightMargin));
            points.Add(new Point(Coordinate.X - widthMargin, Coordinate.Y + heightMargin));

            return points;
        }

        /// <summary>
        /// Adds the first corner again to close the rectangle. It then intersects the line from
        /// coord to the centre with each of the four sides and keeps the hit nearest the centre. If
        /// the int.MaxValue starting point was never replaced, it returns the centre itself.
        /// </summary>
        public override Point GetIntersection(Point coord)
        {
            Point target = new Point(int.MaxValue, int.MaxValue);
            Point temp = new Point(int.MaxValue, int.MaxValue);

            List<Point> points = GetRectPoints();
            points.Add(points[0]);

            for (int i = 0; i < 4; i++)
            {
                temp = GeometryHelper.Intersection(coord, Coordinate, points[i], points[i + 1]);

                if (GeometryHelper.Distance(temp, Coordinate) < GeometryHelper.Distance(target, Coordinate))
                    target = temp;
            }

            //If target has not been changed
            if (target.X == int.MaxValue)
                return Coordinate;
            return target;
        }

        public void ChangeOrientation()
        {
            orientation = (orientation == TransitionOrientation.Horizontal) ? TransitionOrientation.Vertical : TransitionOrientation.Horizontal;
        }

        /// <summary>
        /// Uses a 30-pixel square, wider than the selection rectangle.
        /// </summary>
        public override bool InDrawingArea(Point coord)
        {
            return InDrawingArea(coord, 30);
        }

    } // End of class

} // End of namespace
