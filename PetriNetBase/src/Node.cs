/*
 * Provides the shared base for net nodes: a validated name, a position, name-display settings and
 * the lists of edges entering and leaving the node. A node can be a reference to another node. A
 * node built with a reference parent reads its name from that parent and sends edge additions and
 * removals to the parent's lists. The parent keeps a list of its children and copies new names
 * into their name fields. The XML constructor reads the name, position and tool-specific text
 * settings, and the WritePNML helpers write the same elements back. Edge lists are either updated
 * one edge at a time, skipping VisualEdge, or rebuilt by MaintainIOEdges from the containing net.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using System.Text.RegularExpressions;
using PetriNetBase.PNException;

namespace PetriNetBase
{
    [DefaultProperty("Name")]
    [Serializable()]
    public abstract class Node : Element
    {
        /// <summary>
        /// Backing field for Name. On a reference child the Name getter ignores it and reads the
        /// parent instead, while the parent's setter overwrites it directly.
        /// </summary>
        protected string name;
        private Point coordinate;
        /// <summary>
        /// Holds the nodes that reference this one. It is null on nodes built with the
        /// reference-parent constructor, so the child-list methods return false on them instead of
        /// failing.
        /// </summary>
        protected List<Node> childReferences;
        protected Node referenceParent;

        public abstract Point GetIntersection(Point coord);

        /// <summary>
        /// The whole string must match the pattern, and the pattern needs at least one character,
        /// so an empty name fails.
        /// </summary>
        public static bool CheckNodeName(string name)
        {
            return nodeNameRegex.IsMatch(name);
        }

        /// <summary>
        /// Tests each character on its own and replaces every character that fails with '_'.
        /// String.Replace changes all copies of that character at once, so "a b c" becomes "a_b_c"
        /// on the first space. An empty string skips the loop and then fails the final check, which
        /// throws.
        /// </summary>
        public static string RepairNodeName(string name)
        {
            for (int i = 0; i < name.Length; i++)
            {
                if (!nodeNameRegex.IsMatch(name[i].ToString()))
                    name = name.Replace(name[i], '_');
            }
            if (CheckNodeName(name) == false)
                throw new PNSyntaxErrorException(-1, "Unable to repair the following node name: " + name);
            return name;
        }

        #region Network information

        protected bool nameVisible = true;
        protected Directions textAlign = Directions.Bottom;

        /// <summary>
        /// Edges whose target is this node. On a reference child the Add and Remove methods send
        /// edges to the parent's list instead, but MaintainIOEdges fills this one.
        /// </summary>
        private List<Edge> inputEdges = new List<Edge>();
        private List<Edge> outputEdges = new List<Edge>();

        #endregion

        #region Constructors

        /// <summary>
        /// The name field is assigned directly because the Name setter rejects an empty string.
        /// </summary>
        public Node(PetriNet containingNet)
            : base(containingNet)
        {
            name = "";
            coordinate = new Point(0, 0);
            childReferences = new List<Node>();
            referenceParent = null;
        }

        public Node(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            childReferences = new List<Node>();
            referenceParent = null;

            // Name
            if (xmlnode["name"] != null)
                name = Node.RepairNodeName(XmlHelper.GetTextOrValue(xmlnode["name"]));
            else
                name = "N/A_in_EPNML";

            // Coordinate
            XmlNode graphicsNode;
            int coordX;
            int coordY;
            // Any failure here, such as a missing position element, a missing x or y attribute, or
            // text that is not a number, leaves the node at the origin. Values are parsed as
            // doubles and rounded, so "12.6" becomes 13, and Math.Round sends halves to the even
            // neighbour, so "12.5" becomes 12.
            try
            {
                graphicsNode = xmlnode["graphics"];
                if (graphicsNode != null)
                {
                    coordX = (int)Math.Round(double.Parse(graphicsNode["position"].Attributes["x"].InnerText, XmlHelper.ParseCulture));
                    coordY = (int)Math.Round(double.Parse(graphicsNode["position"].Attributes["y"].InnerText, XmlHelper.ParseCulture));
                    Coordinate = new Point(coordX, coordY);
                }
                else
                {
                    Coordinate = new Point(0, 0);
                }
            }
            catch
            {
                Coordinate = new Point(0, 0);
            }
            // With no tool-specific element, TextAlign and NameVisible keep their field defaults,
            // Bottom and true.
            XmlNode tool = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
            if (tool != null)
            {
                // textAlign
                if (tool["textalign"] != null)
                {
                    try
                    {
                        // Setting TextAlign can switch NameVisible back on through its setter.
                        // Reading textvisible afterwards lets the stored visibility have the final
                        // say.
                        TextAlign = (Directions)Enum.Parse(typeof(Directions), tool["textalign"].InnerText);
                    }
                    catch
                    {
                        TextAlign = Directions.Bottom;
                    }
                }
                else
                {
                    TextAlign = Directions.Bottom;
                }

                // textVisible
                if (tool["textvisible"] != null)
                {
                    try
                    {
                        // Only the exact text "false" hides the name. Any other value, including a
                        // missing attribute, leaves it visible.
                        var textVisibleVal = tool["textvisible"].GetAttribute("visible");
                        if (textVisibleVal == "false")
                        {
                            NameVisible = false;
                        }
                        else
                        {
                            NameVisible = true;
                        }
                    }
                    catch { }
                }
                else
                {
                    NameVisible = true;
                }
            }
        } // End of Constructor

        /// <summary>
        /// Builds a reference node. Its name field stays empty because Name reads the parent.
        /// childReferences is null, so this node cannot take children of its own.
        /// </summary>
        public Node(PetriNet containingNet, Node referenceParent)
            : base(containingNet)
        {
            name = "";
            coordinate = new Point(0, 0);
            childReferences = null;
            this.referenceParent = referenceParent;
        }

        #endregion

        #region Properties

        [Description("Name of the element."), Category("Identity"), MergableProperty(false)]
        public string Name
        {
            get
            {
                if (HasParentReference())
                    return referenceParent.Name;
                else
                    return name;
            }
            // A name that fails CheckNodeName is dropped silently. An accepted name always makes
            // the name visible. A reference child passes the value up to its parent, and the
            // parent writes it into every child's field without going through their setters.
            set
            {
                if (CheckNodeName(value) == false)
                    return;
                NameVisible = true;
                if (HasParentReference())
                    referenceParent.Name = value;
                else if (HasChildReferences())
                {
                    name = value;
                    foreach (Node n in childReferences)
                        n.name = value;
                }
                else
                    name = value;
            }
        }

        [Browsable(true)]
        public string HierarchicalName
        {
            get
            {
                // Joins the net name and the node name, for example "Main" and "P1" give
                // "Main.P1". A null net name gives ".P1".
                return (ContainingNet.Name ?? "") + "." + Name;
            }
        }

        [MergableProperty(true), DisplayName("Text align"), Description("Align of text (name, etc.)"), Category("Design")]
        public Directions TextAlign
        {
            get { return textAlign; }
            set
            {
                // Choosing a different alignment shows a hidden name again. Setting the same value
                // leaves visibility alone.
                if (value != textAlign && NameVisible == false)
                    NameVisible = true;
                textAlign = value;
            }
        }

        [Description("Coordinate of the element."), MergableProperty(false), Category("Design")]
        public Point Coordinate
        {
            get { return coordinate; }
            set { coordinate = value; }
        }

        [Browsable(false)]
        public Node ReferenceParent
        {
            get { return referenceParent; }
            set { referenceParent = value; }
        }

        [Description("Determines if the name is visible or not."), Browsable(true), Category("Design"), DisplayName("Name visible")]
        public bool NameVisible
        {
            get { return nameVisible; }
            set { nameVisible = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does not check for duplicates, so adding the same node twice lists it twice.
        /// </summary>
        public bool AddChildReference(Node node)
        {
            if (childReferences == null)
                return false;
            childReferences.Add(node);
            return true;
        }

        public bool DeleteChildReference(Node node)
        {
            if (childReferences == null)
                return false;
            return childReferences.Remove(node);
        }

        public bool DeleteChildReferences()
        {
            if (childReferences == null)
                return false;
            childReferences.Clear();
            return true;
        }

        /// <summary>
        /// Returns the live list, not a copy, and null for reference nodes.
        /// </summary>
        public List<Node> GetReferences()
        {
            return childReferences;
        }

        public bool HasReference()
        {
            return (HasChildReferences() || HasParentReference());
        }

        public bool HasChildReferences()
        {
            return (childReferences != null && childReferences.Count != 0);
        }

        public bool HasParentReference()
        {
            return (referenceParent != null);
        }

        /// <summary>
        /// Tests an inclusive square around the node's centre. For example, with margin 30 at
        /// (100,100), x and y must each lie in 70..130.
        /// </summary>
        protected bool InDrawingArea(Point coord, int margin)
        {
            bool onArea1 = coord.X >= coordinate.X - margin && coord.X <= coordinate.X + margin;
            bool onArea2 = coord.Y >= coordinate.Y - margin && coord.Y <= coordinate.Y + margin;
            if (onArea1 == true && onArea2 == true)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Because x2 and y2 are reduced by 5 and then by 10 again, the centre must sit at least 10
        /// pixels inside the left and top edges and 15 inside the right and bottom ones. A 100x100
        /// rectangle at the origin accepts x and y in 10..85.
        /// </summary>
        public override bool InRectangle(Rectangle rect)
        {
            int x1 = rect.Location.X;
            int y1 = rect.Location.Y;
            int x2 = rect.Location.X - 5 + rect.Width;
            int y2 = rect.Location.Y - 5 + rect.Height;

            return (coordinate.X >= x1 + 10 && coordinate.X <= x2 - 10 &&
                    coordinate.Y >= y1 + 10 && coordinate.Y <= y2 - 10);
        }

        /// <summary>
        /// Changes the backing field in place, bypassing the Coordinate setter.
        /// </summary>
        public sealed override void Move(Point diff)
        {
            coordinate.X += diff.X;
            coordinate.Y += diff.Y;
        }

        /// <summary>
        /// Outpuit the name of the node.
        /// </summary>
        /// <returns>Node's name.</returns>
		public override string ToString()
		{
			return Name;
		}

        public override void Kill()
        {
            base.Kill();
            Name += " (deleted)";
        }

        /// <summary>
        /// Builds the text format that DrawName pairs with an anchor point offset from the node.
        /// Left gives Far and Right gives Near horizontal alignment, both centred vertically. Top,
        /// and the default for Bottom or any other value, centre horizontally with Near or Far line
        /// alignment.
        /// </summary>
        protected StringFormat NameStringFormat()
        {
            StringFormat format = new StringFormat();
            switch (TextAlign)
            {
                case Directions.Left:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Center;
                    break;
                case Directions.Right:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    break;
                case Directions.Top:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;
                    break;
                default:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Far;
                    break;
            }
            return format;
        }

        /// <summary>
        /// Writes the textalign and textvisible elements that the XML constructor reads back from
        /// the tool-specific element.
        /// </summary>
        protected void WritePNMLTextAlign(XmlWriter writer)
        {
            writer.WriteElementString("textalign", TextAlign.ToString());
            //텍스트 보이지 않는 것
            writer.WriteStartElement("textvisible");
            writer.WriteAttributeString("visible", (NameVisible ? "true" : "false"));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes integer coordinates, which the XML constructor reads back as doubles, along with
        /// fill and line colours as HTML colour strings.
        /// </summary>
        protected void WritePNMLPositionAndColor(XmlWriter writer)
        {
            writer.WriteStartElement("graphics");
            writer.WriteStartElement("position");
            writer.WriteAttributeString("x", Coordinate.X.ToString());
            writer.WriteAttributeString("y", Coordinate.Y.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("fill");
            writer.WriteAttributeString("color", System.Drawing.ColorTranslator.ToHtml(FillColor));
            writer.WriteEndElement();

            writer.WriteStartElement("line");
            writer.WriteAttributeString("color", System.Drawing.ColorTranslator.ToHtml(BorderColor));
            writer.WriteEndElement();
            writer.WriteEndElement(); // Graphics
        }

        protected void WritePNMLName(XmlWriter writer)
        {
            writer.WriteStartElement("name");
            writer.WriteElementString("text", Name);
            writer.WriteEndElement(); // End of name
        }

        /// <summary>
        /// The order matters. Setting Name or TextAlign can force NameVisible to true, so copying
        /// NameVisible last keeps the source node's value.
        /// </summary>
        public void CopyAttributesFromOtherNode(Node n)
        {
            CopyAttributesFromOtherElement(n);
            Name = n.Name;
            TextAlign = n.TextAlign;
            NameVisible = n.NameVisible;
        }

        #endregion

        [Browsable(false)]
        public virtual List<Edge> InputEdges { get { return inputEdges; } }

        [Browsable(false)]
        public virtual List<Edge> OutputEdges { get { return outputEdges; } }

        /// <summary>
        /// Has no duplicate check. A reference child adds to its parent's list, so every reference
        /// shares the parent's edges.
        /// </summary>
        public void AddInputEdge(Edge edge)
        {
            // virtual edges are, well, virtual...
            if (edge is VisualEdge)
                return;

            if (HasParentReference())
                referenceParent.inputEdges.Add(edge);
            else
                inputEdges.Add(edge);
        }

        public void AddOutputEdge(Edge edge)
        {
            // virtual edges are, well, virtual...
            if (edge is VisualEdge)
                return;

            if (HasParentReference())
                referenceParent.outputEdges.Add(edge);
            else
                outputEdges.Add(edge);
        }

        public void RemoveInputEdge(Edge edge)
        {
            // virtual edges are, well, virtual...
            if (edge is VisualEdge)
                return;

            if (HasParentReference())
                referenceParent.inputEdges.Remove(edge);
            else
                inputEdges.Remove(edge);
        }

        public void RemoveOutputEdge(Edge edge)
        {
            // virtual edges are, well, virtual...
            if (edge is VisualEdge)
                return;

            if (HasParentReference())
                referenceParent.outputEdges.Remove(edge);
            else
                outputEdges.Remove(edge);
        }

        /// <summary>
        /// Rebuilds this node's own lists from every non-visual edge in the net. Only edges whose
        /// Source or Target is this exact object are counted, and a self-loop lands in both lists.
        /// Unlike the Add methods, it never redirects to a reference parent.
        /// </summary>
        public void MaintainIOEdges()
        {
            inputEdges.Clear();
            outputEdges.Clear();
            Edge e;
            foreach (Element elem in ContainingNet.Elements)
            {
                if (elem is Edge)
                {
                    if (elem is VisualEdge)
                        continue;
                    e = elem as Edge;
                    if (e.Target == this)
                        inputEdges.Add(e);
                    if (e.Source == this)
                        outputEdges.Add(e);
                }
            }
        }

        /// <summary>
        /// The allowed set includes Unicode word characters but leaves out whitespace and
        /// parentheses, so any name containing a space fails.
        /// </summary>
        private static Regex nodeNameRegex = new Regex(@"^[\d\w_\-.?/\\%{}""\$'*+,:;@`~]+$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

    } // End of class

} // End of namespace
