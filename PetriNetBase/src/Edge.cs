using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using PetriNetBase.PNException;

namespace PetriNetBase
{
	[Serializable]
    public class Edge : Element
    {
        /// <summary>
        /// Remembers a Yes answer for the whole process, so the question is asked at most until the
        /// user first agrees to skip.
        /// </summary>
        static private bool skipEdgesWithUnknownEnd;
		/// <summary>
		/// This is the source end of the edge. Cannot be set directly.
		/// </summary>
		private Node source;
		/// <summary>
		/// This is the target end of the edge. Cannot be set directly. 
		/// </summary>
		private Node target;
		/// <summary>
		/// The weight (multiplicity) of the edge. The default value is 1.
		/// </summary>
		private int weight;
		/// <summary>
		/// Indicates whether the arc is inhibitor or not. The default value is false.
		/// </summary>
		private bool inhibitor;
		/// <summary>
		/// List of all intermediate points.
		/// </summary>
		private List<Point> points;
		
		protected virtual int lineWidth
		{
			get { return 1; }
		}
		
		/// <summary>
		/// Constructor of the Edge for running editor.
		/// </summary>
		/// <param name="containingNet">The Petri net containing of the edge.</param>
		public Edge(PetriNet containingNet) : base(containingNet)
		{
			source = null;
			target = null;
			weight = 1;
			inhibitor = false;
			points = new List<Point>();
		}

        /// <summary>
        /// Contructor of the Edge for loading.
        /// </summary>
        /// <param name="containingNet">The Petri net containing of the edge.</param>
        /// <param name="xmlnode">The <pre>&lt;arc&gt;</pre> element of the PNML file.</param>
        /// <param name="idDict">The Dictionary with the reference places. This paramer can be null.</param>
        public Edge(PetriNet containingNet, XmlNode xmlnode, Dictionary<string, Node> idDict)
            : base(containingNet, xmlnode)
        {
            source = null;
            target = null;
            weight = 1;
            inhibitor = false;
            points = new List<Point>();

            #region Read weight

            // Weight is read twice: the tool-specific value first, then the standard inscription,
            // so a readable inscription wins. Each read is wrapped separately so a bad value
            // leaves the earlier weight in place.
            XmlNode toolSpecificNode;
            try
            {
                toolSpecificNode = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
                if (toolSpecificNode != null)
                {
                    Weight = int.Parse(toolSpecificNode["weight"].InnerText);
                }
            }
            catch { }

            try
            {
                XmlElement inscriptionNode = xmlnode["inscription"];
                if (inscriptionNode != null)
                {
                    string val = XmlHelper.GetTextOrValue(inscriptionNode);
                    if (val != null)
                    {
                        // A negative parsed value is ignored by the Weight setter, so the previous
                        // weight stays.
                        Weight = int.Parse(val);
                    }
                }
            }
            catch { }

            #endregion Read weight

            #region Read source

            Node s = null;
            Node t = null;
            string sourceID = xmlnode.Attributes["source"].InnerText;
            if (idDict != null)
            {
                idDict.TryGetValue(sourceID, out s);
            }
            // The id dictionary is tried first; the net lookup is only the fallback when the
            // dictionary is null or has no entry.
            if (s == null && !containingNet.GetNodeById(sourceID, out s))
            {
                // An edge of weight 0 with an unknown end is dropped silently instead of failing
                // the whole load; any other weight throws.
                if (weight != 0)
                {
                    throw new PNInvalidArgumentException(51, string.Format("Unknown source ({0}) at edge {1}", sourceID, this.Id));
                }
                else
                {
                    // Returning here leaves the constructed object without source or target; the
                    // caller must not use it as a live edge.
                    this.Kill();
                    return;
                }
            }

            #endregion Read source

            #region Read target

            string targetID = xmlnode.Attributes["target"].InnerText;
            if (idDict != null)
            {
                idDict.TryGetValue(targetID, out t);
            }
            if (t == null && !containingNet.GetNodeById(targetID, out t))
            {
                if (weight != 0)
                {
                    throw new PNInvalidArgumentException(52, string.Format("Unknown target ({0}) at edge {1}", targetID, this.Id));
                }
                else
                {
                    this.Kill();
                    return;
                }
            }

            #endregion Read target

            // Both ends are assigned only after both lookups succeed, so an edge with one unknown
            // end never registers itself on the other node.
            Source = s;
            Target = t;

            #region points

            try
            {
                XmlElement graphics = xmlnode["graphics"];
                if (graphics != null)
                {
                    foreach (XmlNode point in graphics.ChildNodes)
                    {
                        if (point.LocalName == "position")
                        {
                            this.Points.Add(XmlHelper.GetPointFromNode(point));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion points

            #region type

            XmlNode graphicTypeNode = xmlnode["type"];
            try
            {
                // A missing "text" child throws inside the try and is swallowed, leaving the edge
                // non-inhibitor.
                if (graphicTypeNode != null && graphicTypeNode["text"].InnerText == "inhibitor")
                {
                    // Set through the property so the place-to-transition rule is checked; Source
                    // and Target must already be assigned above for this to succeed.
                    Inhibitor = true;
                }
            }
            catch (Exception)
            {
            }
            #endregion type
        }

        /// <summary>
        /// Shows an Yes/No message box once only to the end user when 
        /// the parsing method catches an edge with unknown source or target.
        /// </summary>
        /// <returns>The user's choice.</returns>
        private bool SkipEdgesWithUnknownEndQuestion()
        {
            if (skipEdgesWithUnknownEnd == false)
            {
                skipEdgesWithUnknownEnd = MessageBox.Show(
                    "An edge has found with unknown source or target. Do you want to skip it?",
                    "Unknown edge end has found",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes;
            }
            return skipEdgesWithUnknownEnd;
        }




		public override Element Clone(PetriNet containingNet)
		{
            // Source and target are not copied, so the clone is detached until its ends are set.
            // Points is copied into a new list, so the clone has its own bend points.
            return new Edge(containingNet)
            {
                FillColor = this.FillColor,
                Points = new List<Point>(this.Points),
                inhibitor = this.Inhibitor
            };
		}

		/// <summary>
		/// The source Node of the edge.
		/// </summary>
		[Browsable(false)]
		public Node Source
		{
			get { return source; }
			// Moving an end first unregisters this edge from the old node, then registers it on
			// the new one, keeping the nodes' edge lists in step with this field.
			set
			{
				if (source != null)
                {
                    source.RemoveOutputEdge(this);
                }
				source = value;
				if (source != null)
                {
                    source.AddOutputEdge(this);
                }
			}
		}
		
		/// <summary>
		/// The real source of the edge (it is the place in the non-reference case, parent place otherwise)
		/// </summary>
		[Browsable(false)]
		public Node RealSource
		{
			// Throws if the source is null; callers need an attached edge.
			get
			{
				if (source.HasParentReference())
				{
					return source.ReferenceParent;
				}
				else
				{
					return source;
				}
			}
		}
		
		/// <summary>
		/// The target Node of the edge.
		/// </summary>
		[Browsable(false)]
		public Node Target
		{
			get { return target; }
			set
			{
				if (target != null)
                {
                    target.RemoveInputEdge(this);
                }
				target = value;
				if (target != null)
                {
                    target.AddInputEdge(this);
                }
			}
		}
		
		/// <summary>
		/// The real target of the edge (it is the place in the non-reference case, parent place otherwise)
		/// </summary>
		[Browsable(false)]
		public Node RealTarget
		{
			get
			{
				if (target.HasParentReference())
				{
					return target.ReferenceParent;
				}
				else
				{
					return target;
				}
			}
		}

		/// <summary>
		/// The multiplicity of the edge.
		/// </summary>
		[Category("Operation"),
		Description("Weight of the edge (multiplicity).")]
		public virtual int Weight
		{
			get { return weight; }
			set
			{
				// Negative weights are rejected silently; zero is allowed and is drawn dashed.
				if (value < 0)
				{
					return;
				}
				weight = value;
			}
		}
		
        public void CopyAttributesFromOtherEdge(Edge e)
        {
            CopyAttributesFromOtherElement(e);
            // Goes through the setters, so a negative weight or an invalid inhibitor pairing is
            // not copied.
            this.Weight = e.Weight;
            this.Inhibitor = e.Inhibitor;
        }

        /// <summary>
        /// Sets the edge inhibitor.
        /// </summary>
        [Category("Operation"),
		Description("Sets whether the edge is inhibitor.")]
		public virtual bool Inhibitor
		{
			get { return inhibitor; }
			set
			{
				// Only a place-to-transition edge may be inhibitor; clearing the flag is always
				// accepted. A rejected value shows a message box and keeps the old flag.
				if (value && !(source is Place && target is Transition))
				{
					MessageBox.Show("Inhibitor edge must start on a place and must end on a transition.",
					                "Error",
					                MessageBoxButtons.OK,
					                MessageBoxIcon.Hand,
					                MessageBoxDefaultButton.Button1);
					return;
				}
				inhibitor = value;
			}
		}

		/// <summary>
		/// Intermediate points of the edge. Maybe empty.
		/// </summary>
		[Category("Design"),
		Description("Intermediate points of the edge."),
		Editor(typeof(PointCollectionEditor), typeof(UITypeEditor)),
		MergableProperty(false)]
		public List<Point> Points
		{
			get { return points; }
			set { points = value; }
		}
		
		/// <summary>
		/// Draws the end arrow of an edge.
		/// </summary>
		/// <param name="g">GraphicsAdapter.</param>
		/// <param name="pen">Pen object.</param>
		/// <param name="linePoint1">The start point of the last line of the edge.</param>
		/// <param name="linePoint2">The end point of the last line of the edge.</param>
		protected void DrawEndArrow(GraphicsAdapter g, Pen pen, Point linePoint1, Point linePoint2)
		{
			float arrowSize = VisualizeSettings.EdgeArrowSize;
			// The half-width is 0.6 of the arrow length, e.g. a size of 10 gives a 20 by 12
			// arrowhead.
			float halfArrowSize = arrowSize * 0.6f;
			
			// Calculate the vertices of the end arrow.
			PointF arrowVertex1 = new PointF(linePoint2.X - arrowSize, linePoint2.Y + halfArrowSize);
			PointF arrowVertex2 = new PointF(linePoint2.X - arrowSize, linePoint2.Y - halfArrowSize);
			PointF[] arrowVertices = {arrowVertex1,linePoint2,arrowVertex2};
			
			// Calculate the slope of the last section
			float slope = (float)(Math.Atan2(linePoint2.Y - linePoint1.Y, linePoint2.X - linePoint1.X) * 180 / Math.PI);
			
			// Create transformation matrix to rotate the arrow: the center of the rotation is the endpoint of the edge.
			Matrix matrixRotated = new Matrix();
			// Rotating about the tip keeps the tip exactly on the end point whatever the angle.
			matrixRotated.RotateAt(slope,linePoint2);

			matrixRotated.TransformPoints(arrowVertices);
			g.DrawLines(pen,arrowVertices);
		}

		/// <summary>
		/// Draws the end circle of an edge. (It is the necessary ending of the inhibitot edges.)
		/// </summary>
		/// <param name="g">GraphicsAdapter.</param>
		/// <param name="pen">Pen object.</param>
		/// <param name="brush">Brush object.</param>
		/// <param name="linePoint1">The start point of the last line of the edge.</param>
		/// <param name="linePoint2">The end point of the last line of the edge.</param>
		protected void DrawEndCircle(GraphicsAdapter g, Pen pen, Brush brush, Point linePoint1, Point linePoint2)
		{
			// The diameter of the transition's ellipse is 8 pixels so we have to move the arrow end to 4+1 pixels away from the end.
			PointF endpoint = new PointF(linePoint2.X - 4 - 1, linePoint2.Y);
			PointF[] center = { endpoint };
			
			// Calculate the slope of the last section
			float slope = (float)(Math.Atan2(linePoint2.Y - linePoint1.Y, linePoint2.X - linePoint1.X) * 180 / Math.PI);
			
			// Create transformation matrix to rotate the circle center.
			Matrix matrixRotated = new Matrix();
			matrixRotated.RotateAt(slope,linePoint2);

			matrixRotated.TransformPoints(center);
			endpoint = center[0];
			
			// Draw the circle
			g.FillEllipse(brush,endpoint.X-4,endpoint.Y-4,8,8);
			g.DrawEllipse(pen,endpoint.X-4,endpoint.Y-4,8,8);
		}

		/// <summary>
		/// Returns the real edge points in local list.
		/// </summary>
		/// <returns>The list of points</returns>
		protected List<Point> GetPointsForDrawing()
		{
			List<Point> ret = new List<Point>();
			
			if (target == null || source == null)
			{
				return ret;
			}
			
			foreach (Point intPoint in points)
			{
				ret.Add(intPoint);
			}
			
			if (ret.Count == 0)
			{
				// With no bend points each end is clipped toward the other node's centre;
				// otherwise each end is clipped toward its nearest bend point.
				ret.Add(source.GetIntersection(target.Coordinate));
				ret.Add(target.GetIntersection(source.Coordinate));
			}
			else
			{
				ret.Insert(0,source.GetIntersection(ret[0]));
				ret.Add(target.GetIntersection(ret[ret.Count - 1]));
			}
			return ret;
		}

		/// <summary>
		/// Draws the edge.
		/// </summary>
		/// <param name="g">GraphicsAdapter</param>
		/// <param name="appMode">The mode of the application.</param>
		/// <param name="EnabledTransitions">List of enabled transitions or null.</param>
		public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
		{
			// Drawing an edge with a missing end kills it and throws, so such an edge never stays
			// on the canvas.
			if (Source == null || Target == null)
			{
				Kill();
				throw new PNGUIException(53, string.Format("Trying to draw edge {0} without end element.", this.Id));
			}
			
			//Define pen and brush to draw the arrow
			VisualPack VP = (customVP == null) ? ownVP : customVP;
			Color penColor;
			if (VP.Selected)
			{
				penColor = VP.SelectionColor;
			}
			else if (VP.Highlighted)
			{
				penColor = VP.HighlightColor;
			}
			else
			{
				penColor = VP.BorderColor;
			}

			// This local shadows the Points property; it holds the clipped drawing points, not the
			// stored bend points.
			List<Point> Points = GetPointsForDrawing();
			
			using (SolidBrush brush = new SolidBrush(penColor))
			using (Pen pen = new Pen(brush, lineWidth))
			{
				if (this.Weight == 0)
				{
					pen.DashPattern = new float[] {1, 2};
				}
				
				// Draws the enge
				using (SolidBrush selectionBrush = new SolidBrush(VP.SelectionBackgroundColor))
				using (Pen selectionPen = new Pen(selectionBrush, 7))
				{
					g.DrawLines(pen, Points.ToArray());
					
					for (int i = 0; i < (Points.Count - 1); i++)
					{
						if (VP.Selected && VP.MoreVisibleSelection)
						{
							g.DrawLine(selectionPen, Points[i], Points[i + 1]);
						}
						// Every segment gets an arrowhead when section caps are enabled and the
						// edge is not inhibitor; otherwise only the last segment gets an arrow or,
						// for an inhibitor edge, a circle.
						if (VisualizeSettings.DrawEdgeSectionsArrowCap && !Inhibitor || i == (Points.Count - 2))
						{
							if (!Inhibitor)
							{
								DrawEndArrow(g, pen, Points[i], Points[i + 1]);
							}
							else
							{
								DrawEndCircle(g, pen, new SolidBrush(Color.White), Points[i], Points[i + 1]);
							}
						}
					}
				}
			}
			
			// Draw weight
			if (this.Weight > 1)
			{
				using (Font font = new Font("Arial", 8.0f))
				using (SolidBrush brush = new SolidBrush(penColor))
				using (SolidBrush brushBackColor = new SolidBrush(VisualizeSettings.EdgeWeightBackColor))
				{
					// The weight label sits at the midpoint of the first segment, inside an 18 by
					// 10 box centred on it.
					PointF halfOfSection = GeometryHelper.HalfOfSection(Points[0], Points[1]);
					StringFormat format = new StringFormat();
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					g.FillRectangle(brushBackColor, halfOfSection.X - 9, halfOfSection.Y - 5, 18, 10);
					g.DrawString(Weight.ToString(), font, brush, halfOfSection, format);
				}
			}
			
			// Draw moveable edges points when selected
			if (VP.Selected)
			{
				using (SolidBrush brushSelected = new SolidBrush(Color.White))
				using (SolidBrush brushBorder = new SolidBrush(penColor))
				using (Pen penBorder = new Pen(brushBorder,1.0f))
				{
					// Handles are drawn only for bend points; index 0 and the last index are the
					// clipped end points.
					for (int i = 1; i < (Points.Count-1); i++)
					{
						Point p = Points[i];
						Point point = new Point(p.X,Points[i].Y);
						g.FillRectangle(brushSelected, point.X - 4, point.Y - 4, 8, 8);
						g.DrawRectangle(penBorder, point.X-4 , point.Y-4 , 8, 8);
					}
				}
			}
			Points.Clear();
		}
		
		public bool InOwnArea(int MovingEdgePointIndex, Point coord)
		{
			// Converts a bend point index to an index in the drawing list, which has the start
			// point inserted at 0. Both segments touching the moving point are skipped, so the
			// edge is not hit by its own dragged point.
			MovingEdgePointIndex++;
			List<Point> EdgePoints = GetPointsForDrawing();
			for (int i = 0; i < MovingEdgePointIndex - 1; i++)
			{
				if (GeometryHelper.LinePointDistance(EdgePoints[i], EdgePoints[i + 1], coord) < 5)
				{
					return true;
				}
			}
			for (int i = MovingEdgePointIndex + 1; i < EdgePoints.Count - 1; i++)
			{
				if (GeometryHelper.LinePointDistance(EdgePoints[i], EdgePoints[i + 1], coord) < 5)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Checks if the given coordinate ist in the selection area.
		/// </summary>
		/// <param name="coord">The coordinate to test.</param>
		/// <returns>True if it is in the selection area, false otherwise.</returns>
		public override bool InSelectionArea(Point coord)
		{
			List<Point> EdgePoints = GetPointsForDrawing();

			// The bounding box plus a 5-pixel margin is a cheap reject before measuring distance
			// to each segment. The maxima start at 0, so for points with negative coordinates the
			// box can be wider than the points.
			int DiffMinX = int.MaxValue;
			int DiffMinY = int.MaxValue;
			int DiffMaxX = 0;
			int DiffMaxY = 0;
			
			for (int i = 0; i < EdgePoints.Count; i++)
			{
				Point p = EdgePoints[i];
				if (p.X < DiffMinX)
				{
					DiffMinX = p.X;
				}
				if (p.Y < DiffMinY)
				{
					DiffMinY = p.Y;
				}
				if (p.X > DiffMaxX)
				{
					DiffMaxX = p.X;
				}
				if (p.Y > DiffMaxY)
				{
					DiffMaxY = p.Y;
				}
			}
			
			if (coord.X < (DiffMinX - 5) || coord.Y < (DiffMinY - 5) || coord.X > (DiffMaxX + 5) || coord.Y > (DiffMaxY + 5))
			{
				return false;
			}

			for (int i = 0; i < EdgePoints.Count - 1; i++)
			{
				if (GeometryHelper.LinePointDistance(EdgePoints[i], EdgePoints[i + 1], coord) < 5)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Tests whether a point is inside the bitmap: inherited version.
		/// </summary>
		/// <param name="coord">The point to test.</param>
		/// <returns>True if it is in the creation bounding box, false otherwise.</returns>
		public override bool InDrawingArea(Point coord)
		{
			return InSelectionArea(coord);
		}
		
		/// <summary>
		/// Returns a string representation of the object.
		/// </summary>
		/// <returns>The string representation of the object.</returns>
		public override string GetDescription()
		{
			return "Edge ; " + Id;
		}
		
		public bool IsEdgePoint(Point coord, out int EdgePointIndex)
		{
			// Returns the first bend point within 4 pixels on both axes, matching the 8 by 8
			// handles drawn when selected; the index refers to the stored bend points, not the
			// drawing points.
			for (int i = 0 ; i < points.Count; i++)
			{
				if (Math.Abs(coord.X - points[i].X) <= 4)
				{
					if (Math.Abs(coord.Y - points[i].Y) <= 4)
					{
						EdgePointIndex = i;
						return true;
					}
				}
			}
			EdgePointIndex = -1;
			return false;
		}

		/// <summary>
		/// Moves one point of the edge.
		/// </summary>
		/// <param name="index">Index of the edge point.</param>
		/// <param name="diff">Difference between old and new coordinates.</param>
		public void MoveEdgePoint(int index, Point diff)
		{
            Point p = points[index];
            p.X += diff.X;
            p.Y += diff.Y;
			points[index] = p;
		}
		
		/// <summary>
		/// Returns the index of the first drawn segment within 5 pixels of the point (the 10-pixel
		/// pen is widened around the line), or -1 when none is hit.
		/// </summary>
		public int GetSegmentIndex(Point coord)
		{
			int ret = -1;
			SolidBrush brush = new SolidBrush(Color.Black);
			Pen pen = new Pen(brush, 10);
			List<Point> Points = GetPointsForDrawing();
			
			for (int i = 0; i < Points.Count - 1; i++)
			{
				GraphicsPath gp = new GraphicsPath();
				gp.AddLine(Points[i], Points[i + 1]);
				gp.Widen(pen);
				if (gp.IsVisible(coord))
				{
					ret = i;
					break;
				}
				gp.Dispose();
			}
			Points.Clear();
			pen.Dispose();
			brush.Dispose();
			return ret;
		}
		
		/// <param name="SegmentIndex">If there isn't point before this, it will be inserted at the top.</param>
		public void InsertEdgePoint(int SegmentIndex, Point coord)
		{
			// Segment i runs from drawing point i to i+1, so inserting at bend index i puts the
			// new point between them.
			if (SegmentIndex < points.Count)
			{
				points.Insert(SegmentIndex, coord);
			}
			else
			{
				points.Add(coord);
			}
		}
		
		public void DeleteEdgePoint(int index)
		{
			Points.RemoveAt(index);
		}

		/// <summary>
		/// Writes the edge in a PNML compatible XML format.
		/// </summary>
		/// <param name="writer">The XmlWriter object.</param>
		public override void WritePNML(XmlWriter writer)
		{
			writer.WriteStartElement("arc");
			writer.WriteAttributeString("id", Id);
			// Both ends must be set; a detached edge throws here.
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

			// The weight is written only in the tool-specific block; on load this value is read
			// first and a standard inscription would override it.
			writer.WriteStartElement("toolspecific");
			writer.WriteAttributeString("tool", XmlHelper.ToolName);
			writer.WriteAttributeString("version", XmlHelper.ToolVersion.ToString());
			writer.WriteElementString("weight", Weight.ToString());
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Tests wether a rectangle is out of the  canvas.
		/// </summary>
		/// <param name="rect">The rectangle to test.</param>
		/// <returns>True if not the creation bounding box is within the rectangle, false otherwise.</returns>
		public override bool InRectangle(Rectangle rect)
		{
			int LeftEdgeX = rect.Location.X;
			int LeftEdgeY = rect.Location.Y;
			// The 5-pixel margin is applied on both sides, so the right and bottom limits sit 10
			// pixels inside the rectangle. For example, x 0 and width 100 accept point X from 5 to
			// 90.
			int RightEdgeX = rect.Location.X - 5 + rect.Width;
			int RightEdgeY = rect.Location.Y - 5 + rect.Height;
			bool result = true;
			List<Point> Points = GetPointsForDrawing();

			for (int i = 0; i < Points.Count; i++)
			{
				Point p = Points[i];
				if (p.X < LeftEdgeX + 5 || p.X > RightEdgeX - 5 || p.Y < LeftEdgeY + 5 || p.Y > RightEdgeY - 5)
				{
					result = false;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Move the edge
		/// </summary>
		/// <param name="diff"></param>
		public override void Move(Point diff)
		{
			// Only bend points move; the end points follow the nodes they are attached to.
			for (int i = 0; i < points.Count; i++)
			{
                Point p = points[i];
                p.X += diff.X;
                p.Y += diff.Y;
                points[i] = p;
			}
		}
		
		public bool InDrawingArea(Point coord, Node node)
		{
			List<Point> edgePoints = GetPointsForDrawing();

			int DiffMinX = int.MaxValue;
			int DiffMinY = int.MaxValue;
			int DiffMaxX = 0;
			int DiffMaxY = 0;
			
			for (int i = 0; i < edgePoints.Count; i++)
			{
				Point p = edgePoints[i];
				if (p.X < DiffMinX)
				{
					DiffMinX = p.X;
				}
				if (p.Y < DiffMinY)
				{
					DiffMinY = p.Y;
				}
				if (p.X > DiffMaxX)
				{
					DiffMaxX = p.X;
				}
				if (p.Y > DiffMaxY)
				{
					DiffMaxY = p.Y;
				}
			}
			
			if (coord.X < (DiffMinX - 5) || coord.Y < (DiffMinY - 5) || coord.X > (DiffMaxX + 5) || coord.Y > (DiffMaxY + 5))
			{
				return false;
			}
			
			int StartIndex = 0;
			int EndIndex = edgePoints.Count - 1;
			
			// Segments touching the given node are left out, so a click near that node's own end
			// of the edge does not count as a hit.
			if (node == source)
			{
				StartIndex = 1;
			}
			if (node == target)
			{
				EndIndex = edgePoints.Count - 2;
			}
			
			for (int i = StartIndex; i < EndIndex; i++)
			{
				if (GeometryHelper.LinePointDistance(edgePoints[i], edgePoints[i + 1], coord) < 5)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Marks the Edge for killing.
		/// </summary>
		public override void Kill()
		{
			base.Kill();
			try
			{
				// Transitions are unregistered explicitly before the Source and Target setters run
				// below; errors here are swallowed so the ends are still cleared.
				if (source != null && source is Transition)
				{
					(source as Transition).RemoveOutputEdge(this);
				}
				if (target != null && target is Transition)
				{
					(target as Transition).RemoveInputEdge(this);
				}
				
				// The reference place is asked to refresh its edge direction while the edge is
				// still attached, before the ends are cleared.
				if (source is ReferencePlace || target is ReferencePlace)
				{
					ReferencePlace rp = null;
					if (source is ReferencePlace)
					{
						rp = source as ReferencePlace;
					}
					else
					{
						rp = target as ReferencePlace;
					}
					rp.RefreshVisualEdgeDirection();
				}
			}
			catch
			{
			}
			// Clearing through the setters unregisters this edge from any remaining nodes.
			Source = Target = null;
		}		
    }
}
