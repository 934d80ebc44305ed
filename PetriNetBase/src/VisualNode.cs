using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace PetriNetBase
{
    public enum AppMode { DesignMode, TokenGameSimulationMode }; //Defines two states of the program

    public enum DesignerGridStyle { Lines, Dots };
    
    /// <summary>
    /// This class is representing the summary of Petri Net elements called place, transition and coarse transition. It includes all its graphical logic (definition
    /// of drawing, intersection test etc. as well as its mathematical functionality (definition of fire method etc.).
    /// </summary>
    [Serializable]
    public abstract class VisualNode : Node
    {
        /// <summary>
        /// Static method that returns a name of the class
        /// </summary>
        /// <returns></returns>
        public static new string ElementName()
        {
            return "VisualNode";
        }
        /// <summary>
        /// Constructor for visual node
        /// </summary>
        /// <param name="containingNet"></param>
        public VisualNode(PetriNet containingNet)
            : base(containingNet)
        { }
    }
    
    /// <summary>
    /// This class is representing Petri Net elements called coarse transitions (rectangles with double edges). It includes all its graphical logic (definition
    /// of drawing, intersection test etc. as well as its mathematical functionality (definition of fire method etc.).
    /// </summary>
    [Serializable]
    public class CoarseTransition : VisualNode
    {
        /// <summary>
        /// This the main part of CoarseTransition. It edajcent to itself with a subnet and thus creates hierarchy of nets
        /// </summary>
        private PetriNet attachedNet; //Contains the net that causes that this transition is somehow connected to it

        /// <summary>
        /// Static method returning name of the class
        /// </summary>
        /// <returns></returns>
        public static new string ElementName()
        {
            return "Coarse transition";
        }
        public CoarseTransition(PetriNet containingNet, PetriNet attachedNet)
            : base(containingNet)
        {
            // This assignment repeats the one already made by the base constructor.
            this.ContainingNet = containingNet;
            this.attachedNet = attachedNet;
        }

        public override Element Clone(PetriNet containingNet)
        {
            // The copy gets a new empty subnet of its own.
            CoarseTransition ct = new CoarseTransition(containingNet, containingNet.AddSubnet()) { Coordinate = Coordinate };
            ct.CopyAttributesFromOtherElement(this);
            return ct;
        }

        /// <summary>
        /// Geter for attached network
        /// </summary>
        public PetriNet AttachedNet
        {
            get { return attachedNet; }
        }

        /// <summary>
        /// Name of the Node.
        /// </summary>
        public new string Name
        {
            // The name is stored on the attached subnet, so renaming the node renames the subnet;
            // attachedNet must not be null.
            get { return attachedNet.Name; }
            set { attachedNet.Name = value; }
        }

        /// <summary>
        /// Kills node and removes the attached network
        /// </summary>
        public override void Kill()
        {
            base.Kill();
            // The attached net is removed from its parent's subnet list, which needs
            // attachedNet.Parent to be set.
            this.attachedNet.Parent.Subnets.Remove(attachedNet); //Remove us from subnets of parent
        }

        #region Drawing methods (getting sizes, intersections etc.)

        /// <summary>
        /// Draws the node on a screen.
        /// </summary>
        /// <param name="g">Graphic component on which the node is drawn</param>
        /// <param name="appMode">Mode of application for visualising nodes differently depending on mode</param>
        /// <param name="EnabledTransitions">Enabled transitions at the moment</param>
        public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
        {
            VisualPack vp = this.customVP == null ? this.ownVP : this.customVP; //If customVP is assigned to this object use it, else use ownVP
            Color c = vp.Selected ? vp.SelectionColor : (vp.Highlighted ? vp.HighlightColor : vp.BorderColor);
            SolidBrush sb = new SolidBrush(c);
            Pen p = new Pen(sb, 1f);
            SolidBrush b = new SolidBrush(FillColor);
            // The fill is drawn before both borders so it does not cover them; the outer and inner
            // squares together give the double outline.
            g.FillRectangle(b, Coordinate.X - halfSizeOuter, Coordinate.Y - halfSizeOuter, halfSizeOuter * 2, halfSizeOuter * 2);
            g.DrawRectangle(p, Coordinate.X - halfSizeOuter, Coordinate.Y - halfSizeOuter, halfSizeOuter * 2, halfSizeOuter * 2);
            g.DrawRectangle(p, Coordinate.X - halfSizeInner, Coordinate.Y - halfSizeInner, halfSizeInner * 2, halfSizeInner * 2);
            sb.Dispose();
            p.Dispose();
            b.Dispose();
            if (VisualizeSettings.ShowNames && this.NameVisible)
                this.DrawName(g);//Draw name of transition
            if (vp.Selected && vp.MoreVisibleSelection)
            {
                // This brush is never disposed.
                SolidBrush brush = new SolidBrush(vp.SelectionBackgroundColor);
                g.FillRectangle(brush, Coordinate.X - 15, Coordinate.Y - 15, 30, 30);
            }                
        }

        /// <summary>
        /// Draws the node name on the given location
        /// </summary>
        /// <param name="g">GrpahicsAdapter to draw upon</param>
        private void DrawName(GraphicsAdapter g)
        {
            Font drawFont = new Font("Arial", 8);
            SolidBrush drawBrush = new SolidBrush(Color.Black);
            PointF textPoint;
            switch (this.TextAlign)
            {
                case Directions.Left:
                    // Each label offset is measured from the node centre, with 12 px to the side
                    // or 25 px above or below.
                    textPoint = new Point(this.Coordinate.X - 12, this.Coordinate.Y);
                    break;
                case Directions.Right:
                    textPoint = new Point(this.Coordinate.X + 12, this.Coordinate.Y);
                    //In this orientation text should be written outside the transition
                    break;
                case Directions.Top:
                    textPoint = new Point(this.Coordinate.X + 1, this.Coordinate.Y - 25);
                    break;
                default: //Bottom is default
                    textPoint = new Point(this.Coordinate.X + 1, this.Coordinate.Y + 25);
                    break;
            }
            StringFormat stringFormat = this.NameStringFormat();
            g.DrawString(this.Name, drawFont, drawBrush, textPoint, stringFormat);
        }

        /// <summary>
        /// Checks where is the given point located in relation to the coarse transition
        /// </summary>
        /// <param name="coord">Point to be examined</param>
        /// <returns>True if on coarse transition or false if out of it</returns>
        public override bool InSelectionArea(Point coord)
        {
            //currently I am using the same area for determination of selection as such for drawing - This might be changed in future
            bool up = coord.X >= (Coordinate.X - halfSizeOuter) && coord.X <= (Coordinate.X + halfSizeOuter);
            bool down = coord.Y >= (Coordinate.Y - halfSizeOuter) && coord.Y <= (Coordinate.Y + halfSizeOuter);
            return (up && down);
        }

        /// <summary>
        /// Checks where is the given point located in relation to the coarse transition
        /// </summary>
        /// <param name="coord">Point to be examined</param>
        /// <returns>True if on transition or false if out of transition</returns>
        public override bool InDrawingArea(Point coord)
        {
            // The drawing area is a fixed 60x60 square, larger than the 20x20 square used for
            // selection.
            bool up = coord.X >= (Coordinate.X - 30) && coord.X <= (Coordinate.X + 30);
            bool down = coord.Y >= (Coordinate.Y - 30) && coord.Y <= (Coordinate.Y + 30);
            return (up && down);
        }

        #endregion Drawing methods (getting sizes, intersections etc.)

        #region Operational methods

        /// <summary>
        /// Getter for short description of the TransitionNode
        /// </summary>
        /// <returns></returns>
        public override string GetDescription()
        {
            return "Coarse Transition ; " + Name;
        }

        #endregion Operational methods

        #region Coarse transition drawing methods

        /// <summary>
        /// Half size of the outer rectangle
        /// </summary>
        private static int halfSizeOuter = 10;
        /// <summary>
        /// Half size of the inner rectangle
        /// </summary>
        private static int halfSizeInner = 8;

        /// <summary>
        /// Regular rect method
        /// </summary>
        /// <returns>List of sorted points</returns>
        protected List<Point> GetRectPoints()
        {
            return new List<Point>()
            {
                new Point(this.Coordinate.X -    halfSizeOuter, this.Coordinate.Y - halfSizeOuter),
                new Point(this.Coordinate.X  +  halfSizeOuter, this.Coordinate.Y - halfSizeOuter),
                new Point(this.Coordinate.X +  halfSizeOuter, this.Coordinate.Y +  halfSizeOuter),
                new Point(this.Coordinate.X - halfSizeOuter, this.Coordinate.Y + halfSizeOuter),
            };
        }

        /// <summary>
        /// Finds a intersection for border of node and given line (usually input or output edge) which in ends in 'coord'
        /// </summary>
        /// <param name="coord">Other end of line from which we are trying to find intersection</param>
        /// <returns>Coordinates of intersection</returns>
        public override Point GetIntersection(Point coord)
        {
            // The int.MaxValue point acts as "no intersection yet"; any real hit is closer to the
            // centre and replaces it.
            Point p = new Point(int.MaxValue, int.MaxValue);
            Point q = new Point(int.MaxValue, int.MaxValue);
            List<Point> h = GetRectPoints();
            h.Add(h[0]); //Because we want to loop through all points with indices i, (i+1) and because we have 4 points in list (0, 1, 2, 3) we need complete last edge (3 -> 0)
            for (int i = 0; i < 4; i++)
            {
                q = GeometryHelper.Intersection(coord, this.Coordinate, h[i], h[i + 1]); ;
                if (GeometryHelper.Distance(q, this.Coordinate) < GeometryHelper.Distance(p, this.Coordinate)) //Return closer point to be colliding
                    p = q;
            }
            // When no side is crossed, for example when coord lies at the centre, the centre
            // itself is returned.
            if (p.X == int.MaxValue) //No intersection found
                return Coordinate;
            return p;
        }

        #endregion Coarse transition drawing methods

        #region Loading/storing methods (PNML format)

        /// <summary>
        /// Write the complete information of node in PNML format out of the XML file
        /// </summary>
        /// <param name="writer">XML writer to write text with</param>
        public override void WritePNML(XmlWriter writer)
        {
            writer.WriteStartElement("coarsetransition");
            writer.WriteAttributeString("id", this.Id);

            writer.WriteStartElement("name");
            writer.WriteElementString("text", this.Name);
            writer.WriteEndElement();

            writer.WriteStartElement("graphics");
            writer.WriteStartElement("position");
            writer.WriteAttributeString("x", this.Coordinate.X.ToString());
            writer.WriteAttributeString("y", this.Coordinate.Y.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("fill");
            writer.WriteAttributeString("color", System.Drawing.ColorTranslator.ToHtml(this.FillColor));
            writer.WriteEndElement();
            writer.WriteStartElement("line");
            writer.WriteAttributeString("color", System.Drawing.ColorTranslator.ToHtml(this.BorderColor));
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Unlike Transition, text alignment is written outside any toolspecific element here.
            this.WritePNMLTextAlign(writer);

            writer.WriteEndElement();
        }

        #endregion Loading/storing methods (PNML format)
    }

    #region NodeVisualizeProperties
    /// <summary>
    /// Contains basic settings for visualizing nodes
    /// </summary>
    [Serializable]
    public class VisualPack
    {
        /// <summary>
        /// Selection and highlight are runtime state only and are left out of binary serialization.
        /// </summary>
        [NonSerialized]
        private bool selected; //Is this object selected

        [NonSerialized]
        private bool highlighted; //Is this object highlighted

        /// <summary>
        /// Default color for highlightig of nodes
        /// </summary>
        private Color highlightcolor;

        /// <summary>
        /// Default color for selecting of nodes
        /// </summary>
        private Color selectioncolor;

        /// <summary>
        /// Default background color for selecting of nodes
        /// </summary>
        private Color selectionbgcolor;

        /// <summary>
        /// Default background color of node
        /// </summary>
        private Color fillcolor = Color.White;

        /// <summary>
        /// Default border color of node
        /// </summary>
        private Color bordercolor = Color.Black;

        /// <summary>
        /// Default boolean value if node should be colored with brighter color after selection
        /// </summary>
        private bool morevisibleselection = true;

        /// <summary>
        /// Boolean value which indicates if default visualization settings are to be used or custom ones
        /// </summary>
        private bool defaultVP = true;

        /// <summary>
        /// Constructor method for visual pack
        /// </summary>
        /// <param name="defaultVP">Indicates if default or custom settings should be used</param>
        public VisualPack(bool defaultVP)
        {
            this.defaultVP = defaultVP;
        }

        /// <summary>
        /// Getter and Setter indicating if node is selected
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Getter and Setter indicating if node is highlighted
        /// </summary>
        public bool Highlighted
        {
            get { return highlighted; }
            set { highlighted = value; }
        }

        /// <summary>
        /// Getter and Setter for color
        /// </summary>
        public Color FillColor
        {
            get { return fillcolor; }
            set
            {
                fillcolor = value;
            }
        }

        /// <summary>
        /// Getter and Setter for color
        /// </summary>
        public Color BorderColor
        {
            get { return bordercolor; }
            set
            {
                bordercolor = value;
            }
        }

        /// <summary>
        /// Getter and Setter for highlight color
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                // When defaultVP is true, these colour getters ignore the stored values and return
                // the global VisualizeSettings, so the setters only take effect for custom packs.
                return this.defaultVP ? VisualizeSettings.HighlightColor : this.highlightcolor;
            }
            set
            {
                highlightcolor = value; 
            }
        }

        /// <summary>
        /// Getter and Setter for selection color
        /// </summary>
        public Color SelectionColor
        {
            get 
            {
                return this.defaultVP ? VisualizeSettings.SelectionColor : this.selectioncolor;
            }
            set 
            {
                selectioncolor = value; 
            }
        }

        /// <summary>
        /// Getter and Setter for selection background color
        /// </summary>
        public Color SelectionBackgroundColor
        {
            get
            {
                return this.defaultVP ? VisualizeSettings.SelectionBackgroundColor : this.selectionbgcolor;
            } 
            set 
            { 
                selectionbgcolor = value;
            }
        }

        /// <summary>
        /// Getter and Setter for boolean value which indicates if node should be colored with brighter color after selection
        /// </summary>
        public bool MoreVisibleSelection
        {
            get
            {
                return this.defaultVP ? VisualizeSettings.MoreVisibleSelection : this.morevisibleselection;
            }
            set 
            {
                this.morevisibleselection = value; 
            }
        }
    }
    #endregion NodeVisualizeProperties
}
