/*
 * Models a Petri net place that holds a token count, an initial marking and a capacity, and draws,
 * loads and saves itself as PNML. Places can be linked through parent and child references.
 * Setting TokenCount or InitialTokenCount on a child forwards the value to its parent, and the
 * parent writes it straight into every child's field, so all linked places share one marking.
 * Capacity limits are checked against the parent's capacity when there is one, otherwise against
 * the place's own. Setting InitialTokenCount also resets TokenCount, and Reset does the same, so
 * the current marking restarts from the initial one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;

namespace PetriNetBase
{
    [Serializable]
    public class Place : PlaceNode
    {
        /// <summary>
        /// Upper bound on tokens unless IsUnlimited; the Capacity setter trims both counts down to
        /// it.
        /// </summary>
        private CapacityInt capacity;

        /// <summary>
        /// Current marking, shown outside design mode; child references get this field written
        /// directly by their parent.
        /// </summary>
        private int tokenCount;
        /// <summary>
        /// Marking restored by Reset and shown in design mode.
        /// </summary>
        private int initialTokenCount;

        /// <summary>
        /// Raised only by the TokenCount setter of the place whose setter ran; children updated by
        /// direct field writes raise nothing.
        /// </summary>
        [field:NonSerialized] //Event is not serializable
        public event TokenCountChangedHandler TokenCountChanged;

        #region Constructor
        public Place(PetriNet containingNet)
            : base(containingNet)
        {
            this.capacity = new CapacityInt();
            this.tokenCount = 0;
            this.initialTokenCount = 0;
        }

        /// <summary>
        /// Starts with a fresh capacity and copies only the two counts from the referenced place.
        /// </summary>
        protected Place(PetriNet containingNet, Place referenceParent)
            : base(containingNet, referenceParent)
        {
            this.capacity = new CapacityInt();
            this.tokenCount = referenceParent.TokenCount;
            this.initialTokenCount = referenceParent.InitialTokenCount;
        }

        /// <summary>
        /// Loads a place from a PNML node; unreadable values fall back to defaults instead of
        /// failing the load.
        /// </summary>
        public Place(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            // A missing or non-numeric initialMarking yields 0 tokens.
            try {
                if (xmlnode["initialMarking"] != null)
                {
                    this.initialTokenCount = Int32.Parse(XmlHelper.GetTextOrValue(xmlnode["initialMarking"]));
                }
                else
                {
                    this.initialTokenCount = 0;
                }
            } catch {
                this.initialTokenCount = 0;
            }
            try
            {
                // Reads the standard capacity element first; only when its text is empty does it
                // fall back to the toolspecific capacity. Empty text or "Unlimited" leaves the
                // default CapacityInt, and any exception replaces it with a fresh one.
                this.capacity = new CapacityInt();
                string s = XmlHelper.GetTextOrValue(xmlnode["capacity"]);
                if (s.Length == 0)
                {
                    XmlNode toolspecific = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
                    if (toolspecific != null)
                        if (toolspecific["capacity"] != null)
                            s = toolspecific["capacity"].InnerText;
                }
                if ((s != null) && (s!="") && (s != "Unlimited"))
                    this.capacity.Value = Int32.Parse(s);
            }
            catch (Exception)
            {
                this.capacity = new CapacityInt();
            }

            // The current marking starts equal to the loaded initial marking.
            this.tokenCount = this.initialTokenCount;
        }
        #endregion

        public override Element Clone(PetriNet containingNet)
        {
            // The copy gets a new identity in the target net and carries over position, fill
            // color, node attributes, capacity and counts.
            Place newPlace = new Place(containingNet);
            newPlace.Coordinate = this.Coordinate;
            newPlace.FillColor = this.FillColor;
            newPlace.CopyAttributesFromOtherPlace(this);
            return newPlace;
        }

        /// <summary>
        /// Capacity is set first so the count setters that follow check against the copied limit.
        /// Because the InitialTokenCount setter ends by assigning TokenCount, the final current
        /// count equals the copied initial count, not p's current count.
        /// </summary>
        public void CopyAttributesFromOtherPlace(Place p)
        {
            this.CopyAttributesFromOtherNode(p);

            this.Capacity = p.capacity;
            this.TokenCount = p.tokenCount;
            this.InitialTokenCount = p.initialTokenCount;
        }

        #region Properties
        [Category("Operation"),
        Description("Capacity of the place."),
        Editor(typeof(CapacityEditor), typeof(UITypeEditor))
        ]
        public CapacityInt Capacity
        {
            get
            {
                return this.capacity;
            }
            set
            {
                this.capacity = value;
                // When the new limit is finite, counts above it are pulled down through the
                // setters; for example, capacity 2 with 5 tokens leaves TokenCount and
                // InitialTokenCount at 2.
                if (!capacity.IsUnlimited)
                {
                    if (TokenCount > capacity.Value)
                        TokenCount = capacity.Value;
                    if (InitialTokenCount > capacity.Value)
                        InitialTokenCount = capacity.Value;
                }
 
            }
        }



        [Browsable(false)]   
        public int TokenCount
        {
            get
            {
                return this.tokenCount;
            }

            set
            {
                // An unchanged value returns early without raising TokenCountChanged.
                if ((value == this.tokenCount))
                    return;
                
                if (value<0)
                    value=0;

                // A value above the limit is dropped silently and the old count stays; with
                // capacity 3, setting 5 changes nothing.
                if ((this.HasParentReference())&&(!((Place)this.ReferenceParent).Capacity.IsUnlimited))
                {
                    if (((Place)this.ReferenceParent).Capacity.Value < value)
                        return;
                }
                else if ((!this.HasParentReference())&&(!Capacity.IsUnlimited))
                {
                    if (Capacity.Value < value)
                        return;
                }

                // A parent stores the value and copies it into each child's field. A child hands
                // the value to its parent's setter, which then writes it back into this place.
                if (this.HasReference())
                {
                    if (this.HasChildReferences())
                    {
                        this.tokenCount = value;
                        foreach (Place p in this.childReferences)
                            p.tokenCount = value;
                    }
                    else if (this.HasParentReference())
                    {
                        ((Place)this.ReferenceParent).TokenCount = value;
                    }
                }
                else
                {
                    this.tokenCount = value;
                }

                // The event fires on this place even when the value was stored through the parent.
                if (TokenCountChanged != null)
                        TokenCountChanged(this);
            }
        }


        [Category("Operation"),
        DisplayName("Tokens"),
        Description("Initial token count.")        
        ]
        public int InitialTokenCount
        {
            get
            {
                return this.initialTokenCount;
            }

            set
            {
                // Unlike TokenCount, an over-capacity value here shows a message box before being
                // rejected.
                if (value<0)
                    value=0;

                if ((HasParentReference()) && (!((Place)ReferenceParent).Capacity.IsUnlimited))
                {
                    if (((Place)ReferenceParent).Capacity.Value < value)
                    {
                        System.Windows.Forms.MessageBox.Show("Too much token in this place!");
                        return;
                    }
                }
                else if ((!HasParentReference()) && (!Capacity.IsUnlimited))
                {
                    if (Capacity.Value < value)
                    {
                        System.Windows.Forms.MessageBox.Show("Too much token in this place!");
                        return;
                    }
                }

                // Propagates the same way as TokenCount: a parent pushes the value to its
                // children, and a child delegates to its parent.
                if (this.HasReference())
                {
                    if (this.HasChildReferences())
                    {
                        this.initialTokenCount = value;
                        foreach (Place p in this.childReferences)
                            p.initialTokenCount = value;
                    }
                    else if (this.HasParentReference())
                    {
                        ((Place)this.ReferenceParent).InitialTokenCount = value;
                    }
                }
                else
                {
                    this.initialTokenCount = value;
                }
                // Resyncs the current marking, so editing the initial marking also resets the live
                // token count.
                TokenCount = InitialTokenCount;
            }
        }
        #endregion

        /// <summary>
        /// Draws one 4-pixel dot centred on (x, y), outlined and filled in the same color.
        /// </summary>
        private void DrawToken(GraphicsAdapter g, int x, int y, Color color)
        {
            SolidBrush sb = new SolidBrush(color);
            Pen p = new Pen(sb,1);
            g.DrawEllipse(p, x-2, y-2, 4, 4);
            g.FillEllipse(sb, x - 2, y - 2, 4, 4);
            sb.Dispose();
        }

        /// <summary>
        /// In design mode it shows the initial marking, otherwise the current one. Zero draws
        /// nothing, one to four tokens draw as dots in fixed patterns, and five or more draw as a
        /// number centred in the place.
        /// </summary>
        private void DrawTokens(GraphicsAdapter g, Color color, AppMode appMode)
        {
            switch ((appMode==AppMode.DesignMode?initialTokenCount:tokenCount))
            {
                case 0:
                    break;
                case 1:
                    DrawToken(g,Coordinate.X,Coordinate.Y,color);
                    break;
                case 2:
                    DrawToken(g, Coordinate.X-4, Coordinate.Y, color);
                    DrawToken(g, Coordinate.X+4, Coordinate.Y, color);
                    break;
                case 3:
                    DrawToken(g, Coordinate.X-4, Coordinate.Y-2, color);
                    DrawToken(g, Coordinate.X+4, Coordinate.Y-2, color);
                    DrawToken(g, Coordinate.X, Coordinate.Y+4, color);
                    break;
                case 4:
                    DrawToken(g, Coordinate.X-4, Coordinate.Y-3, color);
                    DrawToken(g, Coordinate.X+4, Coordinate.Y-3, color);
                    DrawToken(g, Coordinate.X-4, Coordinate.Y+3, color);
                    DrawToken(g, Coordinate.X+4, Coordinate.Y+3, color);
                    break;
                default:
                    Font font = new Font("Arial",8);
                    SolidBrush b = new SolidBrush(color);
                    RectangleF rect= new RectangleF(Coordinate.X-9, Coordinate.Y-9, 20, 20);
                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    g.DrawString((appMode==AppMode.DesignMode?initialTokenCount.ToString():tokenCount.ToString()),
                                  font,b,rect,sf);
                    b.Dispose();
                    break;
            }
        }

        #region Virtual functions implementation

        public override void Draw(GraphicsAdapter g, 
                                  AppMode appMode, 
                                  List<TransitionNode> EnabledTransitions)
        {
            // A custom visual pack, when set, overrides the place's own.
            VisualPack vp = (customVP == null) ? ownVP : customVP;
          
            using (SolidBrush b = new SolidBrush(vp.FillColor))
            {
                g.FillEllipse(b, Coordinate.X - 10,
                                 Coordinate.Y - 10,
                                 20, 20);
            }
 
            // Selection color wins over highlight color, which wins over the normal border color;
            // tokens are drawn in this same color.
            Color BorderColor;
            if (vp.Selected)
                BorderColor = vp.SelectionColor;
            else if (vp.Highlighted)
                BorderColor = vp.HighlightColor;
            else
                BorderColor = vp.BorderColor;

            using (SolidBrush sb = new SolidBrush(BorderColor))
            using (Pen p = new Pen(sb))
            {
                g.DrawEllipse(p, Coordinate.X - 10,
                                 Coordinate.Y - 10,
                                20, 20);
                // A short bar near the top of the circle marks a place with a finite capacity.
                if (!Capacity.IsUnlimited)
                    g.DrawLine(p, 
                        new Point(Coordinate.X-5,Coordinate.Y-8),
                        new Point(Coordinate.X+5,Coordinate.Y-8));
            }

            DrawTokens(g,BorderColor,appMode);
            
            if (VisualizeSettings.ShowNames && NameVisible)
                DrawName(g);

            // The selection background square is drawn after everything else.
            if ((vp.Selected) && (vp.MoreVisibleSelection))
            {
                using (SolidBrush sbe = new SolidBrush(vp.SelectionBackgroundColor))
                {
                    g.FillRectangle(sbe, Coordinate.X - 15,
                                         Coordinate.Y - 15,
                                         30, 30);
                }
            }
        }

        public override string GetDescription()
        {
            return "Place ; "+Name;
        }

        /// <summary>
        /// After the base cleanup the place removes itself from its parent's child list, so the
        /// parent stops pushing counts into it.
        /// </summary>
        public override void Kill()
        {
            base.Kill();
            if (HasParentReference())
                referenceParent.DeleteChildReference(this);
        }

        public override void WritePNML(XmlWriter writer)
        {
            writer.WriteStartElement("place");
            writer.WriteAttributeString("id", this.Id);

            writer.WriteStartElement("name");
            writer.WriteElementString("text", this.Name);
            writer.WriteEndElement();

            writer.WriteStartElement("initialMarking");
            writer.WriteElementString("text",this.InitialTokenCount.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("graphics");
            writer.WriteStartElement("position");
            writer.WriteAttributeString("x", this.Coordinate.X.ToString());
            writer.WriteAttributeString("y", this.Coordinate.Y.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("fill");
            writer.WriteAttributeString("color", ColorTranslator.ToHtml(this.FillColor));
            writer.WriteEndElement();
            writer.WriteStartElement("line");
            writer.WriteAttributeString("color", ColorTranslator.ToHtml(this.BorderColor));
            writer.WriteEndElement();
            writer.WriteEndElement();

            // The standard capacity element is written only for a finite capacity, while
            // toolspecific always records it; the loader reads the standard element first and uses
            // toolspecific only when that is empty.
            if (!Capacity.IsUnlimited)
            {
                writer.WriteStartElement("capacity");
                writer.WriteElementString("text", this.Capacity.ToString());
                writer.WriteEndElement();
            }

            writer.WriteStartElement("toolspecific");
            writer.WriteAttributeString("tool", XmlHelper.ToolName);
            writer.WriteAttributeString("version", XmlHelper.ToolVersion.ToString());
            writer.WriteElementString("capacity", this.Capacity.ToString());
            this.WritePNMLTextAlign(writer);
            writer.WriteElementString("interface", Interface.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the TokenCount setter, so the capacity check, reference propagation and
        /// TokenCountChanged all apply.
        /// </summary>
        public override void Reset()
        {
            TokenCount = InitialTokenCount;
        }
        #endregion

        public delegate void TokenCountChangedHandler(Place place);
    }
}
