/*
 * Declares the drawing calls that net elements paint through, using System.Drawing pens, brushes,
 * fonts and coordinates, so one painting routine can target different surfaces.
 */
using System.Drawing;

namespace PetriNetBase
{
    /// <summary>
    /// Drawing surface of the net elements: the screen (ScreenGraphicsAdapter) or an SVG file
    /// (SVGGraphicsAdapter).
    /// </summary>
    public interface GraphicsAdapter
    {
        void DrawLine(Pen pen, Point p1, Point p2);
        void DrawLines(Pen pen, PointF[] points);
        void DrawLines(Pen pen, Point[] points);
        void DrawRectangle(Pen pen, float x, float y, float width, float height);
        void DrawRectangle(Pen pen, int x, int y, float width, float height);
        void FillRectangle(Brush brush, float x, float y, float width, float height);
        /// <summary>
        /// With a point, the text is anchored there according to stringFormat; with a rectangle,
        /// the overload below lays it out within those bounds.
        /// </summary>
        void DrawString(string str, Font font, Brush brush, PointF point, StringFormat stringFormat);
        void DrawString(string str, Font font, Brush brush, RectangleF rect, StringFormat stringFormat);
        void FillEllipse(Brush brush, float x, float y, float width, float height);
        void DrawEllipse(Pen pen, float x, float y, float width, float height);
    }
}
