/*
 * A dashed, weightless edge that joins a Place (held as Source) to a CoarseTransition (held as
 * Target) and is tied to a reference place. SetDirection decides which ends get arrowheads. Draw
 * renders the dashed polyline with those arrows and, when the edge is selected, its waypoint
 * handles. Kill removes the edge from its net and then kills the reference place. The edge writes
 * nothing to PNML and never counts as an inhibitor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.ComponentModel;

namespace PetriNetBase
{
    [Serializable]
    public class VisualEdge : Edge
    {
        public enum VisualEdgeDirection { dirForward, dirReverse, dirBiDirectional, dirUnknown };

        private VisualEdgeDirection direction;
        private Place referencePlace;

        [Browsable(false)]
        public VisualEdgeDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>
        /// Output only gives dirForward, input only gives dirReverse, both give dirBiDirectional
        /// and neither gives dirUnknown; the new value is also returned.
        /// </summary>
        public VisualEdgeDirection SetDirection(bool hasInput, bool hasOutput)
        {
            if (!hasInput && !hasOutput)
                direction = VisualEdgeDirection.dirUnknown;
            else if (!hasInput && hasOutput == true)
                direction = VisualEdgeDirection.dirForward;
            else if (hasInput == true && !hasOutput)
                direction = VisualEdgeDirection.dirReverse;
            else if (hasInput == true && hasOutput == true)
                direction = VisualEdgeDirection.dirBiDirectional;

            return direction;
        }

        [Browsable(false)]
        public Place ReferencePlace
        {
            get { return referencePlace; }
            set { referencePlace = value; }
        }

        [Browsable(false)]
        public Place PlaceEnd
        {
            get { return Source as Place; }
            set { base.Source = value; }
        }
        [Browsable(false)]
        public CoarseTransition CoarseTransitionEnd
        {
            get { return Target as CoarseTransition; }
            set { base.Target = value; }
        }

        /// <summary>
        /// Read-only views that hide the base setters, so the ends are assigned through PlaceEnd
        /// and CoarseTransitionEnd.
        /// </summary>
        public new Node Source => base.Source;

        public new Node Target => base.Target;

        [Browsable(false)]
        public override bool Inhibitor => false;

        public VisualEdge(PetriNet containingNet, Place referencePlace)
            : base(containingNet)
        {
            ContainingNet = containingNet;
            base.Weight = 0;
            direction = VisualEdgeDirection.dirUnknown;
            this.referencePlace = referencePlace;
        }

        public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
        {
            Color selectionColor;
            if (Selected)
                selectionColor = Color.SeaGreen;
            else
                selectionColor = (Highlighted) ? Color.Blue : Color.Black;
            SolidBrush fillBrush = new SolidBrush(selectionColor);
            Pen edgeP = new Pen(fillBrush);
            // 4 pixels drawn, then 3 skipped, which sets this edge apart from solid arcs.
            edgeP.DashPattern = new float[] { 4, 3 };

            List<Point> wayPoints = GetPointsForDrawing();
            //Draw edge sections
            for (int i = 0; i < (wayPoints.Count - 1); i++)
            {
                g.DrawLine(edgeP, wayPoints[i], wayPoints[i + 1]);

                if (direction != VisualEdgeDirection.dirUnknown)
                {
                    // Forward arrows point toward the later waypoint; unless every section gets
                    // one, only the last section (i == Count - 2) has one, at the target end.
                    if (direction != VisualEdgeDirection.dirReverse)
                        if(VisualizeSettings.DrawEdgeSectionsArrowCap || i == wayPoints.Count - 2)
                            DrawEndArrow(g, edgeP, wayPoints[i], wayPoints[i+1]);

                    // Reverse arrows point back toward the earlier waypoint; unless every section
                    // gets one, only the first section has one.
                    if (direction != VisualEdgeDirection.dirForward)
                        if (VisualizeSettings.DrawEdgeSectionsArrowCap || i == 0)
                            DrawEndArrow(g, edgeP, wayPoints[i + 1], wayPoints[i]);
                }
            }

            if (Selected)
            {
                SolidBrush waypointFill = new SolidBrush(Color.White);
                SolidBrush waypointBound = new SolidBrush(selectionColor);
                Pen waypointPen = new Pen(waypointBound);
                // The endpoints are skipped; each interior waypoint gets a white 8×8 square with a
                // border in the selection colour, centred on the point.
                for (int i = 1; i < (wayPoints.Count - 1); i++)
                {
                    Point t = new Point(wayPoints[i].X, wayPoints[i].Y);
                    g.FillRectangle(waypointFill, t.X - 4, t.Y - 4, 8, 8);
                    g.DrawRectangle(waypointPen, t.X - 4, t.Y - 4, 8, 8);
                }

                waypointPen.Dispose();
                waypointBound.Dispose();
                waypointFill.Dispose();
            }

            wayPoints.Clear();

            edgeP.Dispose();
            fillBrush.Dispose();
        }

        public override void Kill()
        {
            // The reference place is killed only if this edge was actually in the net's elements,
            // so a second Kill does nothing more.
            bool removed = ContainingNet.Elements.Remove(this);
            if (removed)
                this.referencePlace.Kill();
        }

        /// <summary>
        /// Hides the base Weight and reads 0 through this type; code that holds an Edge reference
        /// sees the base property, which the constructor also sets to 0.
        /// </summary>
        [Browsable(false)]
        public int Weight
        {
            get { return 0; }
        }

        public override void WritePNML(XmlWriter writer)
        { }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
