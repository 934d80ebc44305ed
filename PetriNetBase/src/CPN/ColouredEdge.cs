/*
 * Represents a coloured Petri net arc whose textual arc expression is parsed into a list of
 * MultiValue tuples, one for each "++"-separated alternative. Assigning ArcExpression, whether
 * from the PNML constructor or the editor, and calling Reset both run ParseArcExpressionValues.
 * That parse reads the token type of the coloured place at the edge's real source or target, and
 * it looks up variables in the containing net's ColouredNetData. GetPresenceConstraints turns the
 * parsed tuples into constraints on the source place. The hasError flag set by parsing decides the
 * inscription colour in Draw. Weight is fixed at 1 and Inhibitor at false, and PNML output stores
 * the raw expression under hlinscription instead of a weight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using PetriNetBase;
using PetriNetBase.CPN.Binding;
using PetriNetBase.PNException;

namespace PetriNetBase.CPN
{
    [Serializable]
    public class ColouredEdge : Edge
    {
        /// <summary>
        /// Coloured arcs are drawn two pixels wide, while the base Edge uses one.
        /// </summary>
        protected override int lineWidth
        {
            get
            {
                return 2;
            }
        }

        static readonly string[] arcExpressionDelimiters = new string[] { "++" };

        /// <summary>
        /// Set to true just before each parse failure is thrown and reset to false only after a
        /// whole expression parses, so it reflects the latest parse attempt.
        /// </summary>
        private bool hasError;
        public bool HasError { get { return hasError; } }
        private string arcExpression;
        /// <summary>
        /// Cleared at the start of each parse, so a failure keeps only the alternatives parsed
        /// before it; for "(a,b) ++ (c,q)" with q unknown, one tuple remains.
        /// </summary>
        private List<MultiValue> arcExpressionValues = new List<MultiValue>();

        public ColouredEdge(PetriNet containingNet) : base(containingNet)
        {
        }

        /// <summary>
        /// The base constructor assigns Source and Target before this body runs, which the parse
        /// needs to find the place's token type.
        /// </summary>
        public ColouredEdge(PetriNet containingNet, XmlNode xmlnode, Dictionary<string, Node> idDict)
            : base(containingNet, xmlnode, idDict)
        {
            // Only the component-count mismatch (PNResetException) is absorbed here; unknown
            // types, variables or variable type mismatches still propagate out of loading.
            try
            {
                // Reads the same hlinscription/text path that WritePNML writes.
                this.ArcExpression = xmlnode.SelectSingleNode("hlinscription/text").InnerText;
            }
            catch (PNResetException)
            {
                hasError = true;
            }
        }

        [DisplayName("Arc expression")]
        public string ArcExpression
        {
            get { return arcExpression; }
            set
            {
                arcExpression = value;
                // The field is assigned before parsing, so the new text is kept even when parsing
                // throws.
                ParseArcExpressionValues();
            }
        }

        /// <summary>
        /// Removes user marking.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Parses again after the base reset, so variable lookups reflect the net's current
            // variables.
            ParseArcExpressionValues();
        }

        private void ParseArcExpressionValues()
        {
            arcExpressionValues.Clear();
            // An empty or null expression yields no tuples and leaves hasError unchanged.
            if (ArcExpression == null || ArcExpression == "")
            {
                return;
            }

            // The place's token type tells the type of the arc expression.
            ColouredDescartesTokenType tokenType = null;
            // The source is checked first, so a place-to-transition arc uses the source place's
            // type and a transition-to-place arc uses the target's.
            if (this.RealSource is ColouredPlace)
            {
                tokenType = (this.RealSource as ColouredPlace).TokenType;
            }
            else if (this.RealTarget is ColouredPlace)
            {
                tokenType = (this.RealTarget as ColouredPlace).TokenType;
            }
            if (tokenType == null)
            {
                hasError = true;
                throw new PNInvalidArgumentException(
                    161,
                    string.Format("Unknown type on edge {0}. Please set colour sets correctly on places!",
                                  this.Id));
            }

            // Split along ++ which act as a logical or.
            string[] orExpressions = ArcExpression.Split(Parser.arcExpressionDelimiters, StringSplitOptions.None);
            // Each alternative becomes exactly one MultiValue, so "(x,y) ++ (1,z)" yields two
            // tuples in written order.
            foreach (string orExpression in orExpressions)
            {
                // Remove bracket
                var expr = Parser.RemoveDescartesBrackets(orExpression);

                MultiValue actualMultiValue = new MultiValue(tokenType);
                int counter = 0;
                // With a token type of dimension 2, "(a,b,c)" splits into three parts and fails
                // the check below.
                string[] parts = expr.Split(Parser.descartesSeparator);
                if (parts.Length != tokenType.Dimension)
                {
                    hasError = true;
                    throw new PNResetException()
                    {
                        ErrorMessage = string.Format(
                            "Wrong arc expression on arc {0} (source: {1}, target: {2}). The \"{3}\" expression  is not suitable for the {4} token type.",
                            Id,
                            RealSource.Name,
                            RealTarget.Name,
                            orExpression,
                            tokenType.LongName)
                    };
                }
                foreach (string part in parts)
                {
                    // Each part is first looked up as a variable of the net and only then as a
                    // constant of the matching component type.
                    actualMultiValue[counter] = Parser.FindVariableByName(part, this.ContainingNet.ColouredNetData.Variables);
                    if (actualMultiValue[counter] == null)
                    {
                        actualMultiValue[counter] = Parser.FindConstantValue(part, tokenType[counter]);
                        if (actualMultiValue[counter] == null)
                        {
                            hasError = true;
                            throw new PNInvalidArgumentException(-1, "Unable to find variable: " + part);
                        }
                    }
                    else if (!(actualMultiValue[counter] as Variable).Type.Equals(tokenType[counter]))
                    {
                        hasError = true;
                        throw new PNInvalidArgumentException(
                            -1,
                            string.Format("Invalid variable type on {0} edge. The type of the variable {1} is {2} but {3} was expected.",
                                          Id,
                                          (actualMultiValue[counter] as Variable).Name,
                                          (actualMultiValue[counter] as Variable).Type.LongName,
                                          tokenType[counter]));
                    }
                    counter++;
                }
                // The tuple is added only after every component resolved, so the list never holds
                // partially filled tuples.
                arcExpressionValues.Add(actualMultiValue);
            }
            hasError = false;
        }

        /// <summary>
        /// Gets presence constraints for the first place of this edge.
        /// Null if the first place of this edge is not a Place.
        /// </summary>
        internal List<PresenceConstraint> GetPresenceConstraints()
        {
            // Only arcs leaving a coloured place yield constraints; arcs into a place return null
            // rather than an empty list.
            if (!(this.RealSource is ColouredPlace))
            {
                return null;
            }
            
            ColouredPlace place = this.RealSource as ColouredPlace;
            
            List<PresenceConstraint> result = new List<PresenceConstraint>();
            foreach (MultiValue actualMultiValue in ArcExpressionValues)
            {
                // Each alternative becomes its own constraint on the same place.
                result.Add(new PresenceConstraint(actualMultiValue, place));
            }
            return result;
        }

        /// <summary>
        /// OR expressions of arc expressions.
        /// e.g. (a,b) ++ (c,d)
        /// </summary>
        public List<MultiValue> ArcExpressionValues
        {
            get { return arcExpressionValues; }
        }

        public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
        {
            // The base draws the line and arrow; since Weight is always 1, it never draws its
            // weight label, leaving the midpoint free for the expression.
            base.Draw(g, appMode, EnabledTransitions);

            using (Font inscriptionFont = new Font("Arial", 10, FontStyle.Italic))
            using (SolidBrush brush = new SolidBrush((this.HasError) ? VisualizeSettings.ErrorColor : Color.Black))
            using (SolidBrush brushBackColor = new SolidBrush(VisualizeSettings.EdgeWeightBackColor))
            {
                List<Point> Points = GetPointsForDrawing();
                // The base Draw throws when an end is missing, so at this point there are at least
                // two points.
                PointF pointAtFirstSegment = GeometryHelper.HalfOfSection(Points[0], Points[1]);

                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                // Near alignment starts the text at the midpoint; the leading spaces push it away
                // from the line.
                String test = "   " + ArcExpression;
                g.DrawString(test, inscriptionFont, brush, pointAtFirstSegment, format);
            }
        }

        /// <summary>
        /// Inhibitor flag is always false
        /// </summary>
        [Browsable(false)]
        public override bool Inhibitor
        {
            get
            {
                return false;
            }
            // The value is ignored, so the base setter's place-to-transition check and message box
            // never run for coloured arcs.
            set
            {
            }
        }

        /// <summary>
        /// Multiplicity should be always 1 
        /// </summary>
        [Browsable(false)]
        public override int Weight
        {
            get
            {
                return 1;
            }
            // The value is ignored, which also makes the zero-weight dashed drawing in the base
            // class unreachable here.
            set
            {
            }
        }

        /// <summary>
        /// Writes the edge in a PNML compatible XML format.
        /// </summary>
        /// <param name="writer">The XmlWriter object.</param>
        public override void WritePNML(XmlWriter writer)
        {
            // Mirrors the base PNML layout except that the hlinscription element replaces the
            // tool-specific weight element.
            writer.WriteStartElement("arc");
            writer.WriteAttributeString("id", Id);
            writer.WriteAttributeString("source", Source.Id);
            writer.WriteAttributeString("target", Target.Id);
            writer.WriteStartElement("graphics");
            if (Points.Count > 0)
            {
                foreach (Point point in Points)
                {
                    writer.WriteStartElement("position");
                    writer.WriteAttributeString("x", point.X.ToString());
                    writer.WriteAttributeString("y", point.Y.ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteStartElement("fill");
            writer.WriteAttributeString("color", ColorTranslator.ToHtml(this.FillColor));
            writer.WriteEndElement();
            writer.WriteStartElement("line");
            writer.WriteAttributeString("color", ColorTranslator.ToHtml(this.BorderColor));
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Store inhibitor as graphical type.
            if (this.Inhibitor)
            {
                writer.WriteStartElement("type");
                writer.WriteElementString("text", "inhibitor");
                writer.WriteEndElement();
            }

            writer.WriteStartElement("hlinscription");
            writer.WriteElementString("text", this.ArcExpression);
            writer.WriteComment("TODO: write parsed arc expression");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the tooltip text.
        /// </summary>
        /// <returns>Tooltip text for a coloured edge.</returns>
        public override string ToolTipText
        {
            get
            {
                return string.Format("Arc expression: {1}", Environment.NewLine, ArcExpression);
            }
        }
    }
}
