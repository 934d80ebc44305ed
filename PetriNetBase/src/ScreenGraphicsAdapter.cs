/*
 * Implements GraphicsAdapter by passing each drawing call unchanged to a System.Drawing.Graphics,
 * so element drawing code such as VisualEdge.Draw can render to that surface. The caller supplies
 * the Graphics and keeps ownership of it; the adapter never disposes it.
 */
using System.Drawing;

namespace PetriNetBase
{
    public class ScreenGraphicsAdapter : GraphicsAdapter
    {
        Graphics g;

        public ScreenGraphicsAdapter(Graphics g)
        {
            this.g = g;
        }

        public void DrawLine(Pen pen, Point p1, Point p2) => g.DrawLine(pen, p1, p2);
        public void DrawLines(Pen pen, PointF[] points) => g.DrawLines(pen, points);
        public void DrawLines(Pen pen, Point[] points) => g.DrawLines(pen, points);
        public void DrawRectangle(Pen pen, float x, float y, float width, float height) => g.DrawRectangle(pen, x, y, width, height);
        /// <summary>
        /// Converts the integer position to float to reach Graphics.DrawRectangle's float overload,
        /// because width and height are already float.
        /// </summary>
        public void DrawRectangle(Pen pen, int x, int y, float width, float height) => g.DrawRectangle(pen, (float)x, (float)y, width, height);
        public void FillRectangle(Brush brush, float x, float y, float width, float height) => g.FillRectangle(brush, x, y, width, height);
        public void DrawString(string str, Font font, Brush brush, PointF centerPoint, StringFormat stringFormat) => g.DrawString(str, font, brush, centerPoint, stringFormat);
        public void DrawString(string str, Font font, Brush brush, RectangleF rect, StringFormat stringFormat) => g.DrawString(str, font, brush, rect, stringFormat);
        public void FillEllipse(Brush brush, float x, float y, float width, float height) => g.FillEllipse(brush, x, y, width, height);
        public void DrawEllipse(Pen pen, float x, float y, float width, float height) => g.DrawEllipse(pen, x, y, width, height);
    }
}
