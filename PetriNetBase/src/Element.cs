using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace PetriNetBase
{
    /// <summary>
    /// An abstract element of a Petri net.
    /// </summary>
    [Serializable]
    public abstract class Element : IPNMLWriteable
    {
        #region Members
        protected const bool debug = false;

        /// <summary>
        /// The id of this element. To assign a new one, use GetNewID.
        /// </summary>
        protected string id;

        private PetriNet containingNet;
        protected VisualPack customVP; // tato verze z programu - umožňuje to vkládat vlastní zvýraznění do PN
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new Element and TRIES to create a unique ID.
        /// </summary>
        /// <param name="containingNet">The containing net.</param>
        public Element (PetriNet containingNet)
        {
            this.containingNet = containingNet;
            // Throws if containingNet is null, since a fresh id comes from the net.
            GetNewID ();
        }
        /// <summary>
        /// Initializes a new Element.
        /// </summary>
        /// <param name="containingNet">The containing net.</param>
        /// <param name="xmlnode">The XML node representing the element.</param>
        public Element (PetriNet containingNet, XmlNode xmlnode)
        {
            this.containingNet = containingNet;
            // The id is taken from the file as is, with no uniqueness check against the net.
            id = xmlnode.Attributes["id"].InnerText;
            // An unparsable fill colour falls back to white; a missing one keeps the ownVP
            // default. ownVP is initialised before this body runs, so the setters can be used
            // here.
            try
            {
                XmlNode graphics = xmlnode["graphics"];
                if (graphics != null)
                {
                    XmlNode fill = graphics["fill"];
                    if (fill != null)
                    {
                        XmlAttribute att = fill.Attributes["color"];
                        if (att != null)
                        {
                            this.FillColor = System.Drawing.ColorTranslator.FromHtml (att.InnerText);
                        }
                    }
                }
            }
            catch
            {
                FillColor = Color.White;
            }

            // An unparsable line colour falls back to black.
            try
            {
                XmlNode graphics = xmlnode["graphics"];
                if (graphics != null)
                {
                    XmlNode fill = graphics["line"];
                    if (fill != null)
                    {
                        XmlAttribute att = fill.Attributes["color"];
                        if (att != null)
                        {
                            this.BorderColor = System.Drawing.ColorTranslator.FromHtml (att.InnerText);
                        }
                    }
                }
            }
            catch (Exception)
            {
                BorderColor = Color.Black;
            }
        }
        #endregion

        #region Visualization
        /// <summary>
        /// The visual pack for drawing this element.
        /// </summary>
        protected VisualPack ownVP = new VisualPack (true);

        /// <summary>
        /// Determines whether this element is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        [Browsable (false)]
        public bool Selected
        {
            get
            {
                return ownVP.Selected;
            }
            set
            {
                ownVP.Selected = value;
            }
        }

        /// <summary>
        /// Determines whether marking of graph objects are done by flashing of transitions and places
        /// </summary>
        /// <value>
        /// <c>true</c> if objects are marked by flashing; otherwise, <c>false</c>.
        /// </value>
        [Browsable (false)]
        public bool Highlighted
        {
            get
            {
                return ownVP.Highlighted;
            }
            set
            {
                ownVP.Highlighted = value;
            }
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [Description ("Id of the element.")]
        [ReadOnly (true)]
        [MergableProperty (false)]
        [Category ("Identity")]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets or sets the fill colour.
        /// </summary>
        /// <value>The fill colour.</value>
        [MergableProperty (true)]
        [Category ("Design"), Description ("Fill color.")]
        public Color FillColor
        {
            get
            {
                return ownVP.FillColor;
            }
            set
            {
                ownVP.FillColor = value;
            }
        }


        /// <summary>
        /// Gets or sets the border colour.
        /// </summary>
        /// <value>The border colour.</value>
        [Description ("Border color.")]
        [MergableProperty (true)]
        [Category ("Design")]
        public Color BorderColor
        {
            get
            {
                return ownVP.BorderColor;
            }
            set
            {
                ownVP.BorderColor = value;
            }
        }
        #endregion

        [Browsable (false)]
        public PetriNet ContainingNet
        {
            get
            {
                return containingNet;
            }
            set
            {
                containingNet = value;
            }
        }

        /// <summary>
        /// Possiblity to define user's visual pack
        /// </summary>
        [Browsable (false)]
        public VisualPack CustomVisualPack
        {
            get
            {
                return customVP;
            }
            set
            {
                customVP = value;
            }
        }

        public void ClearCustomVisualPack ()
        {
            customVP = null;
        }

        /// <summary>
        /// Draws this instance.
        /// </summary>
        /// <param name="g">The graphics used for drawing.</param>
        /// <param name="appMode">The application mode.</param>
        /// <param name="EnabledTransitions">List of the enabled transitions (needed for mode Playing &gt; other).</param>
        public abstract void Draw (GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions);

        /// <summary>
        /// Indicates whether the point is in this element's selection area.
        /// </summary>
        /// <param name="coord">The coorinates of the point to be checked.</param>
        /// <returns><c>true</c> if the point is in this element's selection area; <c>false</c> otherwise.</returns>
        public abstract bool InSelectionArea (Point coord);
        /// <summary>
        /// Indicates whether the point is in this element's draw area.
        /// </summary>
        /// <param name="coord">The coorinates of the point to be checked.</param>
        /// <returns><c>true</c> if the point is in this element's draw area; <c>false</c> otherwise.</returns>
        public abstract bool InDrawingArea (Point coord);
        /// <summary>
        /// Gets the element's description. Typically contains info about the element type and properties.
        /// </summary>
        /// <returns>Description of the element.</returns>
        public abstract String GetDescription ();
        /// <summary>
        /// Determines whether this element is placed in the given rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>
        ///   <c>true</c> if this element is placed in the given rectangle; <c>false</c> otherwise.
        /// </returns>
        public abstract bool InRectangle (Rectangle rect);
        /// <summary>
        /// Moves this element by the given distance.
        /// </summary>
        /// <param name="diff">The point of difference (diff.X = distance in the x axis, diff.Y = distance in the y axis)</param>
        public abstract void Move (Point diff);
        /// <summary>
        /// Clones this element with all references restored.
        /// </summary>
        /// <param name="containingNet">The containing net.</param>
        /// <returns>The new clone</returns>
        public abstract Element Clone (PetriNet containingNet);

        /// <summary>
        /// Gets a new unique ID for this element.
        /// </summary>
        public void GetNewID ()
        {
            if (containingNet != null)
            {
                id = containingNet.GetNextId ();
            }
            else
            {
                throw new InvalidOperationException ("Unknown containing net.");
            }
        }

        /// <summary>
        /// Kills this instance and removes it from the containing net.
        /// </summary>
        public virtual void Kill ()
        {
            if (ContainingNet != null)
            {
                // Only removes the element from the net's Elements; overrides can extend this.
                ContainingNet.Elements.Remove (this);
            }
        }

        /// <summary>
        /// Writes this instance in XML as part of PNML operations.
        /// </summary>
        /// <param name="writer">XmlTextWriter where the XML should be put.</param>
        public virtual void WritePNML (XmlWriter writer)
        {
            // Writes only an XML comment; subclasses add the real content.
            writer.WriteComment ("Element : " + id.ToString ());
        }

        /// <summary>
        /// Copies the attributes from other element.
        /// </summary>
        /// <param name="e">The element.</param>
        public void CopyAttributesFromOtherElement (Element e)
        {
            this.BorderColor = e.BorderColor;
            this.FillColor = e.FillColor;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode ()
        {
            // The hash follows the id, and Id has a public setter. Changing the id while the
            // element is in a hashed collection makes it unreachable there.
            return this.id.GetHashCode ();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public virtual void Reset ()
        {
        }

        [Browsable (false)]
        /// <summary>
        /// Gets the ToolTipText. Virtual, awaits override in TransitionNode and VariableNode
        /// </summary>
        public virtual String ToolTipText
        {
            get
            {
                return null;
            }
        }
    }
}
