/*
 * Models a coloured Petri net place with three token multisets. These are the initial marking, the
 * current marking, and an unlocked copy of the current marking. LockToken removes tokens from the
 * unlocked copy and reports false once a token is no longer in it. The initial marking is held
 * both as a multiset and as text: the text setter parses into the multiset, the multiset setter
 * prints back to text, and Reset re-parses the text before copying the initial marking into the
 * current and unlocked sets. Changing TokenType empties all three sets and resets the connected
 * edges. The place reads and writes its type reference and initial marking as PNML, and draws
 * itself with dots or a token count.
 */
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System;
using PetriNetBase.CPN.Binding;
using System.ComponentModel;
using PetriNetBase.PNException;

using Linq=System.Linq;
using System.Drawing.Design;

namespace PetriNetBase.CPN
{
    [Serializable]
    public class ColouredPlace : PlaceNode
    {
        /// <summary>
        /// Signature of TokenSetChanged handlers; the argument is the place whose current marking
        /// was replaced.
        /// </summary>
        public delegate void TokenSetChangedHandler(ColouredPlace place);

        private MultiSet<ColouredDescartesToken> initialTokens = new MultiSet<ColouredDescartesToken>();
        private MultiSet<ColouredDescartesToken> tokens = new MultiSet<ColouredDescartesToken>();
        /// <summary>
        /// Tokens of the current marking not yet taken by LockToken; ClearTokenLocks rebuilds it
        /// from the current marking and ResetTokens from the initial marking.
        /// </summary>
        protected MultiSet<ColouredDescartesToken> unlockedTokens = new MultiSet<ColouredDescartesToken>();
        private ColouredDescartesTokenType tokenType = null;
        /// <summary>
        /// Text form of the initial marking; null until a marking is set, and put back to null
        /// whenever TokenType changes.
        /// </summary>
        private string initialTokensString;

        /// <summary>
        /// Marked NonSerialized, so subscribers are not serialized and the field is null in a
        /// deserialized place; only the Tokens setter invokes it.
        /// </summary>
        [NonSerialized]
        private TokenSetChangedHandler ChangedMarking = null;

        #region Attributes
        [TypeConverter(typeof(ColouredTokenTypeTypeConverter))]
        [Category("Coloured net"), DisplayName("Coloured set"),
            ReadOnly(false),
            Description("Coloured set.")]
        public ColouredDescartesTokenType TokenType
        {
            get { return this.tokenType; }
            set
            {
                // Assigning the type the place already has does nothing; any other value empties
                // the initial, current and unlocked sets and the marking text, so no token of the
                // old type stays on the place.
                if (this.tokenType != value)
                {
                    this.tokens.Clear();
                    this.initialTokens.Clear();
                    this.unlockedTokens.Clear();
                    initialTokensString = null;
                    tokenType = value;
                    // Runs after the new type is stored, so edges being reset see the new type.
                    ResetConnectedEdges();
                }
            }
        }
        /// <summary>
        /// Resets every input and output edge; an exception from one edge is swallowed so the
        /// remaining edges are still reset.
        /// </summary>
        private void ResetConnectedEdges()
        {
            foreach (Edge edge in InputEdges)
            {
                try
                {
                    edge.Reset();
                }
                catch
                {
                }
            }
            foreach (Edge edge in OutputEdges)
            {
                try
                {
                    edge.Reset();
                }
                catch
                {
                }
            }
        }

        [Browsable(true), MergableProperty(false)]
        [Editor(typeof(ColouredTokensOnAPlaceEditor), typeof(UITypeEditor))]
        [Category("Coloured net"), DisplayName("Initial tokens"),
            Description("Initial tokens")]
        public string InitialTokensString
        {
            get { return initialTokensString; }
            set 
            {
                // The parser needs the colour set, which is why the XML constructor and Clone
                // assign TokenType before this property.
                if (TokenType == null)
                {
                    throw new PNInvalidArgumentException(-1,"Please set coloured set first!");
                }
                // A null value is ignored, so neither the text nor the multiset can be cleared
                // through this setter.
                if (value != null)
                {
                    // The string is stored only after it parses, so the stored text always matches
                    // the initial tokens.
                    this.initialTokens = Parser.ParseInitialTokens(this.TokenType, value);
                    initialTokensString = value;
                }
            }
        }

        [Browsable(false), MergableProperty(false)]
        [TypeConverter(typeof(TokenMultisetConverter))]
        [Editor(typeof(ColouredTokensOnAPlaceEditor), typeof(UITypeEditor))]
        [Category("Coloured net"), DisplayName("Initial tokens"),
            Description("Initial tokens")]
        public virtual MultiSet<ColouredDescartesToken> InitialTokens
        {
            // Returns the live multiset; editing it in place does not update InitialTokensString
            // until OnInitialTokensMofification is called.
            get { return this.initialTokens; }
            set 
            {
                if (value == null)
                {
                    throw new PNInvalidArgumentException(-1,"Initial tokens can not be null.");
                }
                initialTokens = value;
                // The text is regenerated from the multiset, keeping the two forms in step in this
                // direction as well.
                initialTokensString = PetriNetBase.CPN.Binding.Parser.TokensToString(initialTokens);
            }
        }

        [Browsable(false)]
        public virtual MultiSet<ColouredDescartesToken> Tokens
        {
            get { return this.tokens; }
            // Replaces the current marking, rebuilds the unlocked set from it, and only then
            // notifies subscribers, so handlers see no stale locks.
            set
            {
                this.tokens = value;
                this.ClearTokenLocks();
                if (ChangedMarking != null)
                    ChangedMarking(this);
            }
        }
#endregion Attributes

		public ColouredPlace(PetriNet containingNet)
			: base(containingNet)
		{
            // New places start with the default fill colour for coloured nodes.
            this.FillColor = VisualizeSettings.ColouredNodeDefaultColor;
        }

        public ColouredPlace(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            #region colourset
            // Without a type structure, the type is left null and the initial marking is not read.
            // This matches WritePNML, which writes an empty type element when TokenType is null.
            if (xmlnode.SelectSingleNode("type/structure") == null)
            {
                this.TokenType = null;
                return;
            }
            try
            {
                // A missing usersort node, a missing declaration attribute or an unknown short
                // name all end in the same exception naming the place.
                string tokenTypeName = xmlnode.SelectSingleNode("type/structure/usersort").Attributes["declaration"].InnerText;
                this.TokenType = ContainingNet.ColouredNetData.GetComplexTokenTypeByShortName(tokenTypeName);
            }
            catch
            {
                throw new PNInvalidArgumentException(-1,"Unknown type in PNML file at " + Name);
            }
            #endregion
            #region Inicializace pocatecniho znaceni
            try
            {
                // A missing hlinitialMarking/text node and text the parser rejects are both
                // reported by the one exception below.
                this.InitialTokensString = xmlnode.SelectSingleNode("hlinitialMarking/text").InnerText;
            }
            catch
            {
                throw new PNInvalidArgumentException(-1, string.Format("Unable to parse initial tokens of {0}.", Name));
            }
            #endregion
        }

        // Event

        public event TokenSetChangedHandler TokenSetChanged
        {
            // The combined delegate is published only if ChangedMarking still holds the value it
            // was built from. Otherwise the loop retries with the newer value, so concurrent add
            // and remove calls keep each other's handlers.
            add
            {
                TokenSetChangedHandler tmp = this.ChangedMarking;
                TokenSetChangedHandler comparand;
                do
                {
                    comparand = tmp;
                    TokenSetChangedHandler combined =
                        (TokenSetChangedHandler)System.Delegate.Combine(comparand, value);
                    tmp = System.Threading.Interlocked.CompareExchange<TokenSetChangedHandler>
                        (ref this.ChangedMarking, combined, comparand);
                } while (tmp != comparand);
            }
            // Same retry loop as add, built with Delegate.Remove instead of Delegate.Combine.
            remove
            {
                TokenSetChangedHandler tmp = this.ChangedMarking;
                TokenSetChangedHandler comparand;
                do
                {
                    comparand = tmp;
                    TokenSetChangedHandler removed =
                        (TokenSetChangedHandler)System.Delegate.Remove(comparand, value);
                    tmp = System.Threading.Interlocked.CompareExchange<TokenSetChangedHandler>
                        (ref this.ChangedMarking, removed, comparand);
                } while (tmp != comparand);
            }
        }

        #region Binding

        /// <summary>
        /// Rebuilds the initial multiset from the stored text, replacing any in-place edits not
        /// written back through OnInitialTokensMofification; with no stored text the multiset is
        /// kept.
        /// </summary>
        protected void ParseInitialTokensString()
        {
            if (this.InitialTokensString != null)
            {            
                this.initialTokens = Parser.ParseInitialTokens(this.TokenType, this.InitialTokensString);
            }
        }
        #endregion

        /// <summary>
        /// Hides the base class's ElementName with the label for this element kind.
        /// </summary>
        public static new string ElementName
        {
            get { return "Coloured place"; }
        }

        public override string GetDescription()
        {
            return "Coloured place ; " + this.Name;
        }

        public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
        {
            // A custom visual pack, when present, overrides the place's own colours and selection
            // state.
            VisualPack vp = (this.customVP == null)
                ? this.ownVP
                : this.customVP;
            using (SolidBrush fillBrush = new SolidBrush(vp.FillColor))
            {
                g.FillEllipse(fillBrush, this.Coordinate.X - 10, this.Coordinate.Y - 10, 20, 20);
            }
            // Border colour priority is selected, then highlighted, then the normal border; a
            // place without a type always gets the error colour instead.
            Color epColor;
            if (vp.Selected)
            {
                epColor = vp.SelectionColor;
            }
            else if (vp.Highlighted)
            {
                epColor = vp.HighlightColor;
            }
            else
            {
                epColor = vp.BorderColor;
            }
            if (this.TokenType == null)
            {
                epColor = VisualizeSettings.ErrorColor;
            }
            using (SolidBrush borderBrush = new SolidBrush(epColor))                
                using (Pen borderPen = new Pen(borderBrush, 2))
                    g.DrawEllipse(borderPen, this.Coordinate.X - 10, this.Coordinate.Y - 10, 20, 20);
            // Tokens are drawn in the colour set's colour, or in the error colour when there is no
            // type.
            Color tokenColor = (this.TokenType == null)
                ? epColor
                : this.TokenType.Color;
            this.DrawTokens(g, tokenColor, appMode);
            if (VisualizeSettings.ShowNames && this.NameVisible)
            {
                this.DrawName(g);
            }
            // The type label is drawn only when a type is set, since DrawTokenType reads
            // TokenType.ShortName.
            if (this.TokenType != null)
                this.DrawTokenType(g);
            // The selection background is drawn last, as a 30x30 square around the 20x20 place
            // circle.
            if (vp.Selected && vp.MoreVisibleSelection)
            {
                using (SolidBrush Background = new SolidBrush(vp.SelectionBackgroundColor))
                    g.FillRectangle(Background, this.Coordinate.X - 15, this.Coordinate.Y - 15, 30, 30);
            }
        }

        /// <summary>
        /// Draws one 4x4 dot centred on (x, y), outlined and filled in the same colour.
        /// </summary>
        private void DrawToken(GraphicsAdapter g, int x, int y, Color color)
        {
            using (SolidBrush br = new SolidBrush(color))
            using (Pen outline = new Pen(br,1))
            {
                g.DrawEllipse(outline, x-2, y-2, 4, 4);
                g.FillEllipse(br, x-2, y-2, 4, 4);
            }
        }
        private void DrawTokens(GraphicsAdapter g, Color color, AppMode appMode)
        {
            // Design mode shows the initial marking and every other mode the current marking. For
            // example, 3 tokens give a triangle of dots and 7 tokens give the text "7".
            int tokenCount = (appMode == AppMode.DesignMode) ? this.initialTokens.ElementCount : this.tokens.ElementCount;
            switch (tokenCount)
            {
                case 0:
                    //draw nothing
                    break;
                case 1:
                    DrawToken(g, this.Coordinate.X, this.Coordinate.Y, color);
                    break;
                case 2:
                    DrawToken(g, this.Coordinate.X - 4, this.Coordinate.Y, color);
                    DrawToken(g, this.Coordinate.X + 4, this.Coordinate.Y, color);
                    break;
                case 3:
                    DrawToken(g, this.Coordinate.X - 4, this.Coordinate.Y - 2, color);
                    DrawToken(g, this.Coordinate.X + 4, this.Coordinate.Y - 2, color);
                    DrawToken(g, this.Coordinate.X, this.Coordinate.Y + 4, color);
                    break;
                case 4:
                    DrawToken(g, this.Coordinate.X - 4, this.Coordinate.Y - 3, color);
                    DrawToken(g, this.Coordinate.X + 4, this.Coordinate.Y - 3, color);
                    DrawToken(g, this.Coordinate.X - 4, this.Coordinate.Y + 3, color);
                    DrawToken(g, this.Coordinate.X + 4, this.Coordinate.Y + 3, color);
                    break;
                // From five tokens on, the count is written as text, centred in a 20x20 box placed
                // at the place's centre.
                default:
                    using (Font fnt = new Font("Arial", 8))
                    using (SolidBrush blackBr = new SolidBrush(color))
                    {
                        RectangleF rWmetka = new RectangleF(this.Coordinate.X - 9, this.Coordinate.Y - 9, 20, 20);
                        StringFormat sfWmetka = new StringFormat();
                        sfWmetka.Alignment = StringAlignment.Center;
                        sfWmetka.LineAlignment = StringAlignment.Center;

                        int x = tokenCount;

                        g.DrawString(x.ToString(), fnt, blackBr, rWmetka, sfWmetka);
                    }
                    break;
            }
        }

        private void DrawTokenType(GraphicsAdapter g)
        {
            using (Font font = new Font("Arial", 8, FontStyle.Underline))
            {
                using (SolidBrush brush = new SolidBrush(Color.Black))
                {
                    // The label is anchored 12 pixels right of and above the centre; LineAlignment
                    // Far puts the text above that point, and Center centres it horizontally on
                    // it.
                    PointF p = new Point(this.Coordinate.X + 12, this.Coordinate.Y - 12);
                    StringFormat sf = new StringFormat {Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far};
                    g.DrawString(this.TokenType.ShortName, font, brush, p, sf);
                }
            }
        }

        public virtual void AddInitialToken(ColouredDescartesToken colouredToken)
        {
            // If the token's type differs from the place's, the TokenType setter first clears all
            // sets, so earlier tokens are dropped. InitialTokensString is not updated here; call
            // OnInitialTokensMofification afterwards.
            this.TokenType = colouredToken.TokenType;
            this.initialTokens.AddElement(colouredToken);
        }

        public virtual void AddToken(ColouredDescartesToken colouredToken)
        {
            this.TokenType = colouredToken.TokenType;
            // The token goes into both the current and unlocked sets, so it can be locked at once;
            // no TokenSetChanged notification is raised.
            this.tokens.AddElement(colouredToken);
            this.unlockedTokens.AddElement(colouredToken);
        }

        public virtual void CopyTokensFrom(MultiSet<ColouredDescartesToken> source)
        {
            // After copying, the unlocked set is rebuilt from the current marking; unlike the
            // Tokens setter, no notification is raised.
            source.CopyTo(this.tokens);
            this.ClearTokenLocks();
        }

        public virtual void RemoveInitialToken(ColouredDescartesToken colouredToken)
        {
            this.initialTokens.RemoveElement(colouredToken);
        }

        public virtual void RemoveToken(ColouredDescartesToken colouredToken)
        {
            // Removed from the unlocked set as well, so LockToken can no longer claim it.
            this.tokens.RemoveElement(colouredToken);
            this.unlockedTokens.RemoveElement(colouredToken);
        }

        /// <summary>
        /// Returns false without changing anything when the token is not in the unlocked set;
        /// otherwise removes it from that set and returns true.
        /// </summary>
        public virtual bool LockToken(ColouredDescartesToken colouredToken)
        {
            if (!this.unlockedTokens.HasElement(colouredToken))
                return false;
            this.unlockedTokens.RemoveElement(colouredToken);
            return true;
        }

        public virtual void ClearTokenLocks()
        {
            this.unlockedTokens.Clear();
            this.tokens.CopyTo(this.unlockedTokens);
        }

        public virtual void ClearTokens()
        {
            this.tokens.Clear();
        }

        /// <summary>
        /// Throws PNResetException with code 2002 when the place has no colour set. Otherwise the
        /// current and unlocked sets both become copies of the initial marking.
        /// </summary>
        public virtual void ResetTokens()
        {
            if (TokenType == null)
            {
                throw new PNResetException 
                { 
                    ErrorCode = 2002, 
                    ErrorMessage = string.Format("The colour set of the {0} place is unknown.",this.Name) 
                };
            }
            this.tokens.Clear();
            this.initialTokens.CopyTo(this.tokens);
            this.unlockedTokens.Clear();
            this.initialTokens.CopyTo(this.unlockedTokens);
        }

        public override Element Clone(PetriNet containingNet)
        {
            // TokenType is assigned in the initializer so the marking text below can be parsed;
            // current tokens are not copied.
            ColouredPlace newPlace = new ColouredPlace(containingNet) { Coordinate = this.Coordinate, TokenType = this.TokenType };
            newPlace.CopyAttributesFromOtherNode(this);
            // Assigned only with a type, because the InitialTokensString setter throws when
            // TokenType is null.
            if (this.TokenType != null)
                newPlace.InitialTokensString = this.InitialTokensString;
            return newPlace;
        }

        public override void Kill()
        {
            base.Kill();
            // Besides the base cleanup, the place detaches itself from the parent it is a child
            // reference of, if any.
            if (this.HasParentReference())
                this.referenceParent.DeleteChildReference(this);
        }

        private string InitialTokensToString()
        {
            return Parser.TokensToString(this.InitialTokens);
        }

        public override void WritePNML(XmlWriter writer)
        {
            // Writes the type as type/structure/usersort and the marking as hlinitialMarking/text,
            // the same paths the XML constructor reads.
            writer.WriteStartElement("place");
            writer.WriteAttributeString("id", this.Id);
            this.WritePNMLName(writer);
            this.WritePNMLPositionAndColor(writer);
            writer.WriteStartElement("type");
            if (this.TokenType != null)
            {
                writer.WriteElementString("text", this.TokenType.ShortName);
                writer.WriteStartElement("structure");
                this.TokenType.WritePNMLReference(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("hlinitialMarking");
            writer.WriteElementString("text", this.InitialTokensString);
            writer.WriteEndElement();

            XmlHelper.WriteToolspecificStart(writer);
            WritePNMLTextAlign(writer);
            writer.WriteElementString("interface", Interface.ToString());
            XmlHelper.WriteToolspecificEnd(writer);
            writer.WriteEndElement();
        }

        public override void Reset()
        {
            // The text is re-parsed first, so the current and unlocked sets are rebuilt from the
            // stored marking text rather than from in-place edits of the multiset.
            this.ParseInitialTokensString();
            this.ResetTokens();
        }

        /// <summary>
        /// Rewrites the marking text from the initial multiset; call it after AddInitialToken,
        /// RemoveInitialToken or in-place edits so the text and Reset reflect them.
        /// </summary>
        public void OnInitialTokensMofification()
        {
            this.initialTokensString = PetriNetBase.CPN.Binding.Parser.TokensToString(this.initialTokens);
        }

        public override string ToolTipText
        {
            get
            {
                string tokenTypeString = (this.TokenType == null) ? "unknown" : this.TokenType.LongName;
                // The current tokens line is added only when the current marking is non-empty and
                // differs from the initial one.
                if (this.InitialTokens.Equals(this.Tokens) || this.Tokens.ElementCount == 0)
                {
                    return string.Format("Name: {1}{0}Type: {2}{0}Initial tokens: {3}",
                    new object[] { Environment.NewLine, this.Name, tokenTypeString, this.InitialTokensString });
                }
                else
                {
                    return string.Format("Name: {1}{0}Type: {2}{0}Initial tokens: {3}{0}Current tokens: {4}",
                        new object[] { Environment.NewLine, this.Name, tokenTypeString, this.InitialTokensString, PetriNetBase.CPN.Binding.Parser.TokensToString(this.Tokens) });
                }
            }
        }
    }
}
