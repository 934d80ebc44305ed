using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System;

namespace PetriNetBase
{
    /// <summary>
    /// This class is representing Petri Net elements called naturally transitions. It includes all its graphical logic (definition
    /// of drawing, intersection test etc. as well as its mathematical functionality (definition of fire method etc.).
    /// </summary>
    [Serializable]
    public class Transition : TransitionNode
    {
        #region Transition special attributes

        private string condition; //uses pseudocode not code in source language of program
        private Distribution distribution; //defined distribution probability of transition
        /// <summary>
        /// int.MaxValue serves as the "no tau scheduled" sentinel; IsTauSet and DeleteTau compare
        /// against and restore exactly this value, so any other sentinel must be changed in all
        /// three places together.
        /// </summary>
        private double tau = int.MaxValue; //logic time when the transition will be fireable

        #endregion Transition special attributes

        #region Transition constructors

        public Transition(PetriNet containingNet)
            : base(containingNet)
        {
            // Untimed transitions default to priority 100; a negative priority is used by Distrib
            // to mark a timed transition, so this must stay positive.
            priority = 100;
        }

        /// <summary>
        /// Reads a Transition from ethier XML or GreatSPN file, by calling the appropriate constructor method.
        /// </summary>
        /// <param name="containingNet">Petri Net object containing the Transition object</param>
        /// <param name="xmlnode">XmlNode object specifying the xml file section to read network element from</param>
        public Transition(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            // Only a toolspecific block written by this tool at this version or earlier is read;
            // for foreign files every attribute below keeps its default.
            XmlNode ton = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
            if (ton != null)
            {
                // Priority is set before Distrib further down because the Priority setter clears
                // the distribution; the reverse order would drop a distribution that was just
                // loaded.
                if (ton["priority"] != null)
                    Priority = int.Parse(ton["priority"].InnerText);
                else
                    Priority = 100;
                if (ton["condition"] != null)
                    Condition = ton["condition"].InnerText;
                if (ton["distribution"] != null)
                {
                    // A distribution element without a "type" attribute throws here, and an
                    // unknown type name makes Enum.Parse throw, so loading the net fails rather
                    // than guessing.
                    string typeString = ton["distribution"].Attributes["type"].InnerText;
                    Distribution.DistributionType type = (Distribution.DistributionType)Enum.Parse(typeof(Distribution.DistributionType), typeString);
                    string param1String = null, param2String = null;
                    if (ton["distribution"]["param1"] != null)
                        param1String = ton["distribution"]["param1"].InnerText;
                    if (ton["distribution"]["param2"] != null)
                        param2String = ton["distribution"]["param2"].InnerText;

                    // Commas are turned into dots so that files saved under a comma-decimal
                    // culture still parse with the en-US ParseCulture, e.g. "0,5" becomes 0.5.
                    if (param1String != null)
                        param1String = param1String.Replace(",", ".");
                    if (param2String != null)
                        param2String = param2String.Replace(",", ".");

                    double param1 = 0;
                    double param2 = 0;
                    if (param1String != null)
                        param1 = Double.Parse(param1String, XmlHelper.ParseCulture);
                    if (param2String != null)
                        param2 = Double.Parse(param2String, XmlHelper.ParseCulture);

                    // paramNumber counts parameters only from the front: param2 without param1
                    // still counts as 0, which then fails the GetParamNumber check below.
                    int paramNumber = 0;
                    if (param1String != null)
                        paramNumber = 1;
                    if (param1String != null && param2String != null)
                        paramNumber = 2;

                    // The number of parameters present must match exactly what the distribution
                    // type expects; both too few and too many raise the ArgumentException.
                    if (Distribution.GetParamNumber(type) == paramNumber)
                    {
                        switch (paramNumber)
                        {
                            case 0:
                                this.Distrib = new Distribution(type);
                                break;
                            case 1:
                                this.Distrib = new Distribution(type, param1);
                                break;
                            case 2:
                                this.Distrib = new Distribution(type, param1, param2);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                        throw new ArgumentException("Distribution parameter error.");

                    // The rate function is applied after Distrib is assigned, so it goes onto the
                    // stored distribution object; this line relies on the switch above having set
                    // Distrib.
                    if (Distrib.Type == Distribution.DistributionType.Exponential && ton["distribution"]["rate-function"] != null)
                        Distrib.RateLinearCombination = ton["distribution"]["rate-function"].InnerText;
                }
            }
        }

        #endregion Transition constructors

        #region Transition CRUD methods

        /// <summary>
        /// Creates a transition which is an exact copy of itself
        /// </summary>
        /// <param name="containingNet">Petri Net object of containing Transition object</param>
        /// <returns>Cloned Transition object</returns>
        public override Element Clone(PetriNet containingNet)
        {
            // Priority is set in the initializer before Distrib, so the copied distribution
            // survives; swapping the two lines would let the Priority setter clear it.
            return new Transition(containingNet)
            {
                Coordinate = this.Coordinate,
                Condition = this.Condition,
                Command = this.Command,
                FillColor = this.FillColor,
                Name = this.Name,
                Orientation = this.Orientation,
                Priority = this.Priority,
                ReferenceParent = this.ReferenceParent,
                Distrib = this.Distrib == null ? null : this.Distrib.Copy(),
            };
        }

        #endregion Transition CRUD methods

        #region Petri Net simulation methods

        /// <summary>
        /// This method says if the Transition object is enabled, i.e. if the process of firing can be initiated. Every
        /// Transition object has two enabled-states which can be tested independetly by two methods. First check if Transition
        /// meets defined conditions by calling 'ConditionEnabled' method and then if also Transition has enough tokens to fire
        /// by checking 'ConnectedEdgesEnabled'.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool ConnectedEdgesEnabled
        {
            // Enabling is checked in three stages, and each runs only while every earlier one has
            // passed: inhibitor edges, then the input token counts, then the output capacities.
            get
            {
                bool cee = true;

                //Iterate through input edges and test all of them if all enough tokens
                foreach (Edge e in this.InputEdges)
                    if (e.Inhibitor && (e.Source as Place).TokenCount >= e.Weight)
                        cee = false;

                //Create a dictionary with values being sum of input places tokens from different edges as the key and place(s) as the value
                Dictionary<Place, int> dic = new Dictionary<Place, int>();
                if (cee)
                {
                    foreach (Edge e in this.InputEdges)
                    {
                        if (!e.Inhibitor)
                        {
                            System.Diagnostics.Debug.Assert(e.Source is Place);
                            Place p = e.Source as Place;
                            if (dic.ContainsKey(p))
                                dic[p] += e.Weight;
                            else
                               dic.Add(p, e.Weight);
                        }
                    }
                    foreach (KeyValuePair<Place, int> kvp in dic)
                    {
                        // A single input place that is short of tokens is enough to disable the
                        // transition.
                        if (kvp.Key.TokenCount < kvp.Value) //It is enough if only one Input place of this Transition is not fulfilled condition to have enough tokens
                            cee = false;
                    }
                }

                //Now check if transition can put tokens to all output places due to capacities of places. Do this test only if everything above is ok.
                if (cee)
                {
                    //Create a dictionary with values being sum of output places tokens from different edges as the key and place(s) as the value
                    Dictionary<Place, int> odic = new Dictionary<Place, int>();
                    foreach (Edge e in this.OutputEdges)
                    {
                        if (!e.Inhibitor)
                        {
                            System.Diagnostics.Debug.Assert(e.Target is Place);
                            Place p = e.Target as Place;
                            if (odic.ContainsKey(p))
                            {
                                // Summing is done with remove and re-add; the effect is the same
                                // as dic[p] += e.Weight above.
                                int i = 0;
                                odic.TryGetValue(p, out i);
                                odic.Remove(p);
                                odic.Add(p, i + e.Weight);
                            }
                            else
                                odic.Add(p, e.Weight);
                        }
                    }
                    foreach (KeyValuePair<Place, int> kvp in odic)
                    {
                        if (!kvp.Key.Capacity.IsUnlimited) //Check only places not assigned to have unlimited number of tokens
                        {
                            int i = 0;
                            // For a place that is both input and output, the tokens consumed are
                            // subtracted before the capacity check. Example: capacity 3, 3 tokens,
                            // input weight 1 and output weight 1 gives 3+1-1 = 3, which is
                            // allowed. A missing key leaves i at 0.
                            dic.TryGetValue(kvp.Key, out i);
                            // Places whose capacity is unlimited are skipped by the check above,
                            // so only finite capacities can disable the transition here.
                            if (kvp.Key.TokenCount + kvp.Value - i > kvp.Key.Capacity.Value)
                                cee = false;
                        }
                    }
                }

                return cee;
            }
        }

        /// <summary>
        /// Performs the firing process of the Transition object.
        /// </summary>
        public override void Fire()
        {
            // After the base firing has moved tokens, a timed transition is rescheduled if it is
            // still enabled; otherwise its tau is cleared so it does not fire at a time that is
            // out of date.
            base.Fire();
            if (this.IsTimed)
            {
                if (this.ConnectedEdgesEnabled)
                    this.SetNewTau();
                else
                    this.DeleteTau();
            }
        }

        #endregion Petri Net simulation methods

        #region Transition Properties

        [System.ComponentModel.Description("Priority of transition.")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Category("Operation")]
        public override int Priority
        {
            get { return this.priority; } //returns priority of this transition
            // Values of zero or below are ignored without notice. Setting a positive priority
            // makes the transition untimed, because it also drops the distribution.
            set //set priority to this transitions if value is >0 (no negative values allowed) and set distribution to null (eliminate distribution)
            {
                if (value > 0)
                {
                    this.priority = value;
                    // The backing field is cleared directly, without going through Distrib, so the
                    // priority just set is not reset to 100.
                    this.distribution = null;
                }
            }
        }

        [System.ComponentModel.Description("Condition assigned to the transition.")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Operation")]
        public string Condition
        {
            get { return this.condition; }
            set { this.condition = value; }
        }

        [System.ComponentModel.Category("Operation")]
        [System.ComponentModel.DisplayName("Distribution")]
        [System.ComponentModel.Description("Probability distribution assigned to the transition.")]
        [System.ComponentModel.Editor(typeof(DistributionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Distribution Distrib
        {
            get { return this.distribution; } //returns the probability distribution of this transition
            set
            {
                this.distribution = value;
                // Assigning a distribution marks the transition as timed with priority -1 and at
                // once draws a new tau from the net's current LogicTime.
                if (value != null) //if value is not empty set priority to -1 and calculate new tau
                {
                    this.priority = -1;
                    this.SetNewTau();
                }
                else
                    if (this.priority < 0) //otherwise set priority to 100
                        this.priority = 100;
            }
        }

        #endregion Transition Properties

        #region Transition other methods

        /// <summary>
        /// Copy required attrubites from the given transition
        /// </summary>
        /// <param name="t">Transition to copy from</param>
        public void CopyAttributesFromOtherTransition(Transition t)
        {
            this.CopyAttributesFromOtherNode(t);
            this.Command = t.Command;
            this.Condition = t.Condition;
            // When the source is untimed, the current distribution is left as it is, but the
            // Priority assignment below then clears it because t.Priority is positive.
            if (t.Distrib != null)
                this.Distrib = t.Distrib.Copy();
            // This runs after Distrib. A positive priority from t erases the distribution that was
            // just copied, while -1 from a timed t is ignored by the setter.
            this.Priority = t.Priority;
        }

        [System.ComponentModel.Category("Operation")]
        [System.ComponentModel.DisplayName("Tau")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("The logic time when the transition will be fireable.")]
        public double Tau
        {
            get
            {
                if (this.IsTimed)
                    return this.tau;
                // Untimed transitions always report tau 0, whatever the field holds.
                return 0;
            }
        }

        public void SetNewTau()
        {
            if (this.IsTimed)
                this.tau = this.ContainingNet.LogicTime + this.distribution.GenerateValue();
        }

        public void DeleteTau()
        {
            if (this.IsTimed)
                this.tau = int.MaxValue;
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsTauSet
        {
            get
            {
                // Tau counts as set only for timed transitions whose tau is below the int.MaxValue
                // sentinel.
                return this.tau < int.MaxValue && this.IsTimed;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsTimed
        {
            get
            {
                return !(this.distribution == null);
            }
        }
        #endregion

        #region Transition graphic methods

        public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
        {
            VisualPack vp = this.customVP == null ? this.ownVP : this.customVP; //If customVP is assigned to this object use it, else use ownVP
            // A transition is drawn as a 10x20 rectangle for Vertical orientation and as 20x10
            // otherwise.
            int halfLength = orientation == TransitionOrientation.Vertical ? 5 : 10;
            int halfWidth = orientation == TransitionOrientation.Vertical ? 10 : 5;
            // Enabled transitions get a red hatched fill and a 2px red border instead of their
            // normal colours.
            if (!EnabledTransitions.Contains(this))
            {
                using (SolidBrush fillBrush = new SolidBrush(vp.FillColor))
                    g.FillRectangle(fillBrush, Coordinate.X - halfLength, Coordinate.Y - halfWidth, halfLength * 2, halfWidth * 2);
            }
            else
            {
                //Create a brush to fill the enabled Transition
                HatchBrush hb = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Red, vp.FillColor);
                try
                {
                    g.FillRectangle(hb, Coordinate.X - halfLength, Coordinate.Y - halfWidth, halfLength * 2, halfWidth * 2);
                }
                finally
                {
                    if (hb != null)
                        hb.Dispose();
                }
            }
            // Selection takes precedence over highlight, and highlight over the plain border
            // colour.
            Color c = vp.Selected ? vp.SelectionColor : (vp.Highlighted ? vp.HighlightColor : vp.BorderColor);
            if (!EnabledTransitions.Contains(this))
            {
                using (SolidBrush solid = new SolidBrush(c))
                using (Pen p = new Pen(solid, 1.0f))
                    g.DrawRectangle(p, Coordinate.X - halfLength, Coordinate.Y - halfWidth, halfLength * 2, halfWidth * 2);
            }
            else
            {
                using (SolidBrush solid = new SolidBrush(Color.Red))
                using (Pen p = new Pen(solid, 2.0f))
                    g.DrawRectangle(p, Coordinate.X - halfLength, Coordinate.Y - halfWidth, halfLength * 2, halfWidth * 2);
            }

            if (this.IsTimed)
            {
                using (SolidBrush solid = new SolidBrush(c))
                using (Pen p = new Pen(solid, 1.0f))
                {
                    // A small T-shaped mark in the centre shows that the transition is timed.
                    int halfcross = 2;
                    int x = this.Coordinate.X;
                    int y = this.Coordinate.Y - halfcross + 1;
                    g.DrawLine(p, new Point(x - halfcross, y), new Point(x + halfcross, y));
                    g.DrawLine(p, new Point(x, y), new Point(x, y + 2 * halfcross));
                }
            }
            if (PetriNetBase.VisualizeSettings.ShowNames && this.NameVisible)
                this.DrawName(g);
            if (PetriNetBase.VisualizeSettings.ShowTransitionCommands)
            {
                this.DrawCommand(g);
                this.DrawCondition(g);
            }
            // The semi-transparent selection square is drawn last, so it lies over everything
            // drawn before it.
            if (vp.Selected && vp.MoreVisibleSelection)
            {
                using (SolidBrush b = new SolidBrush(vp.SelectionBackgroundColor))
                {
                    g.FillRectangle(b, Coordinate.X - 15, Coordinate.Y - 15, 30, 30);
                }
            }
        }

        private void DrawCondition(GraphicsAdapter g)
        {
            if (this.Condition == null || this.Condition.Length == 0)
                return;
            using (Font drawFont = new Font("Courier", 7.0f, FontStyle.Italic))
            using (SolidBrush solidBrush = new SolidBrush(Color.DarkGreen))
            {
                // The condition text is moved down by 15 for each label drawn above it (name and
                // command), so the labels do not overlap.
                int offset = 10;
                if (PetriNetBase.VisualizeSettings.ShowNames)
                    offset = offset + 15;
                if (PetriNetBase.VisualizeSettings.ShowTransitionCommands && Command != null)
                    offset = offset + 15;
                PointF textPoint = new Point(this.Coordinate.X + 1, this.Coordinate.Y + offset);
                RectangleF rect = new RectangleF(textPoint.X - 40,textPoint.Y, 80, 20);
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Near;
                g.DrawString("[" + this.Condition + "]", drawFont, solidBrush, rect, stringFormat);
            }
        }
        #endregion

        #region Transition other non-CRUD methods

        public override string GetDescription()
        {
            if (this.distribution == null)
                return "Transition ; " + Name;
            // The description shows the time left until firing, tau minus LogicTime, and the
            // absolute tau after "@".
            return "Transition ; " + Name + ", fireable in " + (this.tau - this.ContainingNet.LogicTime) + " @" + this.tau;
        }

        public List<Place> GetInputPlaces()
        {
            List<Place> lp = new List<Place>();
            // RealSource and RealTarget are used here instead of Source and Target; edges whose
            // real end is not a Place are skipped.
            foreach (Edge e in InputEdges)
                if (e.RealSource is Place)
                    lp.Add(e.RealSource as Place);
            return lp;
        }

        public List<Place> GetOutputPlaces()
        {
            List<Place> lp = new List<Place>();
            foreach (Edge e in OutputEdges)
                if (e.RealTarget is Place)
                    lp.Add(e.RealTarget as Place);
            return lp;
        }

        public override void WritePNML(XmlWriter writer)
        {
            writer.WriteStartElement("transition");
            writer.WriteAttributeString("id", this.Id);

            writer.WriteStartElement("name");
            writer.WriteElementString("text", this.Name);
            writer.WriteEndElement();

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
            writer.WriteEndElement();

            writer.WriteStartElement("toolspecific");
            writer.WriteAttributeString("tool", XmlHelper.ToolName);
            writer.WriteAttributeString("version", XmlHelper.ToolVersion.ToString());
            writer.WriteElementString("orientation", this.Orientation.ToString());
            // Priority is written even for timed transitions, where it is -1. On reading, the
            // setter ignores -1 and the distribution is then loaded after it.
            writer.WriteElementString("priority", this.Priority.ToString());
            this.WritePNMLTextAlign(writer);
            writer.WriteElementString("important", this.Important.ToString());
            writer.WriteElementString("abnormal", this.Abnormal.ToString());
            if (this.distribution != null)
            {
                writer.WriteStartElement("distribution");
                writer.WriteAttributeString("type", this.distribution.Type.ToString());
                if (distribution.GetParamName(1) != null)
                {
                    double d = distribution.GetParam(1);
                    // Parameters are written with ParseCulture so that they always use a dot
                    // decimal and read back with the same culture.
                    string s = d.ToString(XmlHelper.ParseCulture);
                    writer.WriteElementString("param1", s);
                }
                if (distribution.GetParamName(2) != null)
                {
                    double d = distribution.GetParam(2);
                    string s = d.ToString(XmlHelper.ParseCulture);
                    writer.WriteElementString("param2", s);
                }
                if (this.distribution.Type == Distribution.DistributionType.Exponential)
                {
                    writer.WriteElementString("rate-function", distribution.RateLinearCombination);
                }
                writer.WriteEndElement();
            }
            writer.WriteElementString("condition", this.Condition);
            writer.WriteElementString("command", Command);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        #endregion Transition other non-CRUD methods

        public override void Reset()
        {
            // A reset draws a new tau from the current LogicTime; this does nothing for untimed
            // transitions.
            this.SetNewTau();
        }
    }

    /// <summary>
    /// These are process-wide static settings shared by every net and node; VisualPack reads some
    /// of them live whenever default visuals are used.
    /// </summary>
    public static class VisualizeSettings
    {
        static bool showNames = false;
        static bool drawEdgeSectionsArrowCap = false;
        static float edgeArrowSize = 5;
        static Color coarsePlaceFillColor = Color.LightSteelBlue;
        /// <summary>
        /// Alpha 100 keeps the selection background semi-transparent, so the node stays visible
        /// underneath it.
        /// </summary>
        static Color selectionBackgroundColor = Color.FromArgb(100, Color.LightSteelBlue);
        static Color edgeWeightBackColor = Color.Yellow;
        static Color selectionColor = Color.SeaGreen;
        static Color highlightColor = Color.Blue;
        static Color errorColor = Color.Red;
        static Color guardTextColor = Color.DarkGreen;
        static Color colouredNodeDefaultColor = Color.PaleGreen;

        /// <summary>
        /// Geter and setter for default color of node colour
        /// </summary>
        public static Color ColouredNodeDefaultColor
        {
            get { return VisualizeSettings.colouredNodeDefaultColor; }
            set { VisualizeSettings.colouredNodeDefaultColor = value; }
        }

        /// <summary>
        /// Geter and setter for the background color of error
        /// </summary>
        public static Color ErrorColor
        {
            get { return VisualizeSettings.errorColor; }
            set { VisualizeSettings.errorColor = value; }
        }

        /// <summary>
        /// Geter and setter for the color of guard text
        /// </summary>
        public static Color GuardTextColor
        {
            get { return VisualizeSettings.guardTextColor; }
            set { VisualizeSettings.guardTextColor = value; }
        }

        /// <summary>
        /// Geter and setter for the highlight color
        /// </summary>
        public static Color HighlightColor
        {
            get { return VisualizeSettings.highlightColor; }
            set { VisualizeSettings.highlightColor = value; }
        }

        /// <summary>
        /// Geter and setter for the background color of the edge weight
        /// </summary>
        public static Color EdgeWeightBackColor
        {
            get { return VisualizeSettings.edgeWeightBackColor; }
            set { VisualizeSettings.edgeWeightBackColor = value; }
        }

        static bool showTransitionCommands = true;

        /// <summary>
        /// Geter and setter for boolean value which indicate if transition command is to be shown
        /// </summary>
        public static bool ShowTransitionCommands
        {
            get { return showTransitionCommands; }
            set { showTransitionCommands = value; }
        }

        /// <summary>
        /// Geter and setter for boolean value which indicate if all names of nodes are to be shown
        /// </summary>
        public static bool ShowNames
        {
            get { return VisualizeSettings.showNames; }
            set { VisualizeSettings.showNames = value; }
        }

        /// <summary>
        /// Geter and setter for boolean value which indicate if edge sections are to be drawn with capped arrow edge
        /// </summary>
        public static bool DrawEdgeSectionsArrowCap
        {
            get { return VisualizeSettings.drawEdgeSectionsArrowCap; }
            set { VisualizeSettings.drawEdgeSectionsArrowCap = value; }
        }

        /// <summary>
        /// Geter and setter for the size of edge arrow
        /// </summary>
        public static float EdgeArrowSize
        {
            get { return VisualizeSettings.edgeArrowSize; }
            set { VisualizeSettings.edgeArrowSize = value; }
        }

        /// <summary>
        /// Geter and setter for the color of fill color of coarse place
        /// </summary>
        public static Color CoarsePlaceFillColor
        {
            get { return VisualizeSettings.coarsePlaceFillColor; }
            set { VisualizeSettings.coarsePlaceFillColor = value; }
        }

        /// <summary>
        /// Geter and setter for boolean value which indicate if node should maintain visiblity after selection
        /// </summary>
        public static bool MoreVisibleSelection { get; set; }

        /// <summary>
        /// Geter and setter for color representing background of node when selected
        /// </summary>
        public static Color SelectionBackgroundColor
        {
            get { return VisualizeSettings.selectionBackgroundColor; }
            set { VisualizeSettings.selectionBackgroundColor = value; }
        }

        /// <summary>
        /// Geter and setter for selection color of node
        /// </summary>
        public static Color SelectionColor
        {
            get { return VisualizeSettings.selectionColor; }
            set { VisualizeSettings.selectionColor = value; }
        }
    }
}
