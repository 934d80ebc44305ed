/*
 * Implements a place that mirrors another place through a visual edge. It takes its counts and
 * attributes from the referenced place, keeps the edge's arrow direction in line with the arcs
 * attached to it, and saves itself as a referencePlace element that points at the edge's place
 * end.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;

namespace PetriNetBase
{
    [Serializable]
    public class ReferencePlace : Place
    {
        /// <summary>
        /// Edge drawn between this place and the place it mirrors; RefreshVisualEdgeDirection, Kill
        /// and WritePNML all use it without a null check.
        /// </summary>
        private VisualEdge visualedge;
        public VisualEdge VisualEdge
        {
            get
            {
                return visualedge;
            }
            set
            {
                visualedge = value;
            }
        }

        #region Constructors
        /// <summary>
        /// The base constructor copies the referenced place's counts, and
        /// CopyAttributesFromOtherPlace then copies its node attributes and capacity as well.
        /// </summary>
        public ReferencePlace(PetriNet containingNet, Place referencePlace)
            : base(containingNet, referencePlace)
        {
            CopyAttributesFromOtherPlace(referencePlace);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a new reference place on the same referenced place in the target net.
        /// </summary>
        public override Element Clone(PetriNet containingNet)
        {
            ReferencePlace pr = new ReferencePlace(containingNet, (Place)ReferenceParent);
            pr.DeleteChildReference(this);
            return pr;
        }

        /// <summary>
        /// Scans every element of the containing net for edges touching this place. The first flag
        /// passed to SetDirection is set when some edge ends here, the second when some edge starts
        /// here.
        /// </summary>
        public void RefreshVisualEdgeDirection()
        {
            bool inputplace=false;
            bool outputtransition = false;
            foreach (Element e in ContainingNet.Elements)
            {
                if (e is Edge)
                {
                    if (((Edge)e).Source == this)
                        outputtransition = true;
                    else if (((Edge)e).Target == this)
                        inputplace = true;
                }
            }
            VisualEdge.SetDirection(inputplace, outputtransition);
        }


        /// <summary>
        /// Removes the visual edge and every edge that starts or ends at this place. It iterates
        /// over a snapshot of the element list so the loop is not affected if killing an edge
        /// changes that list.
        /// </summary>
        public override void Kill()
        {
            base.Kill();
            visualedge.Kill();
            List<Element> list = new List<Element>();
            list.AddRange(ContainingNet.Elements);

            foreach (Element e in list)
            {
                if (e is Edge)
                    if ((((Edge)e).Source == this) || (((Edge)e).Target == this))
                        e.Kill();
            }
        }

        /// <summary>
        /// Reads only position and text alignment. Coordinates are parsed as doubles in
        /// XmlHelper.ParseCulture and rounded, so "12.6" becomes 13; any failure puts the place at
        /// (0, 0).
        /// </summary>
        public void LoadPropertiesFromPNML(XmlNode xmlnode)
        {
            try
            {
                XmlNode graphics = xmlnode["graphics"];
                int x = (int)Math.Round(double.Parse(graphics["position"].Attributes["x"].InnerText, XmlHelper.ParseCulture));
                int y = (int)Math.Round(double.Parse(graphics["position"].Attributes["y"].InnerText, XmlHelper.ParseCulture));
                Coordinate = new Point(x, y);
            }
            catch
            {
                Coordinate = new Point(0, 0);
            }
            XmlNode toolspecific = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);

            // A missing or unparsable textalign falls back to Bottom. When there is no
            // toolspecific node at all, TextAlign is left as it was.
            if (toolspecific != null)
                if (toolspecific["textalign"] != null)
                {
                    try
                    {
                        TextAlign = (Directions)Enum.Parse(typeof(Directions), toolspecific["textalign"].InnerText);
                    }
                    catch
                    {
                        TextAlign = Directions.Bottom;
                    }
                }
                else
                    TextAlign = Directions.Bottom;
        }

        #region Virtual functions implementation
        /// <summary>
        /// Writes no name, marking or capacity of its own, only the id, the id of the visual edge's
        /// place end, the position, the text alignment and the edge's bend points.
        /// </summary>
        public override void WritePNML(XmlWriter writer)
        {
            writer.WriteStartElement("referencePlace");
            writer.WriteAttributeString("id", this.Id);
            String refid = this.VisualEdge.PlaceEnd.Id;
            writer.WriteAttributeString("refid", refid);

            writer.WriteStartElement("graphics");
            writer.WriteStartElement("position");
            writer.WriteAttributeString("x", this.Coordinate.X.ToString());
            writer.WriteAttributeString("y", this.Coordinate.Y.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("toolspecific");
            writer.WriteAttributeString("tool", XmlHelper.ToolName);
            writer.WriteAttributeString("version", XmlHelper.ToolVersion.ToString());
            this.WritePNMLTextAlign(writer);
            writer.WriteStartElement("visualedge");
            // With no bend points, an empty visualedge element is still written.
            if (this.VisualEdge.Points.Count > 0)
            {
                foreach (Point P in this.VisualEdge.Points)
                {
                    writer.WriteStartElement("position");
                    writer.WriteAttributeString("x", P.X.ToString());
                    writer.WriteAttributeString("y", P.Y.ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
        #endregion
    }
}
