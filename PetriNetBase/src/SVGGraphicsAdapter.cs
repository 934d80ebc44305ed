/*
 * Implements GraphicsAdapter by writing each drawing call as SVG markup into a file instead of
 * painting pixels. The constructor opens the file and starts the svg root element. Each draw
 * method writes complete child elements. Dispose closes the root and the file, so it must come
 * last and no draw call may follow it. Every number is formatted with an en-US culture, pens
 * become stroke styles and brushes become fill colors.
 */
using System;
using System.Text;
using System.Drawing;
using System.Xml;
using System.Globalization;

namespace PetriNetBase
{
    public class SVGGraphicsAdapter : GraphicsAdapter, IDisposable
    {
        private XmlTextWriter writer;
        /// <summary>
        /// Numbers pass through this culture so that 1.5 is written "1.5" rather than "1,5" on
        /// machines whose decimal separator is a comma; SVG only accepts the dot form.
        /// </summary>
        private CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

        public SVGGraphicsAdapter(string filename)
        {
            writer = new XmlTextWriter(filename, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 5;
            
            // The svg root stays open until Dispose, so every element written by the draw methods
            // becomes its child; xmlns:xlink is declared here because DrawString's use element
            // needs it.
            writer.WriteStartElement("svg");
            writer.WriteAttributeString("version", "1.1");
            writer.WriteAttributeString("xmlns", "http://www.w3.org/2000/svg");
            writer.WriteAttributeString("xmlns:svg", "http://www.w3.org/2000/svg");
            writer.WriteAttributeString("xmlns:xlink", "http://www.w3.org/1999/xlink");            
        }

        #region IDisposable Members

        /// <summary>
        /// Ends the svg root opened in the constructor and closes the file; without this call the
        /// document is left unterminated.
        /// </summary>
        public void Dispose()
        {
            writer.WriteEndElement();
            writer.Close();
        }

        #endregion

        /// <summary>
        /// Only a SolidBrush carries a single color to map; any other brush type falls back to a
        /// fixed color. ColorTranslator.ToHtml yields a name for known colors, such as "Red", and
        /// otherwise a hex form such as "#FF0000".
        /// </summary>
        private string DetermineBrushColor(Brush brush)
        {
            SolidBrush b = brush as SolidBrush; 
            if (b == null) return "#6495ED"; else return ColorTranslator.ToHtml(b.Color);
        }
        
        #region GraphicsAdapter Members

        /// <summary>
        /// Widens the integer coordinates to float and forwards them to the private overload.
        /// </summary>
        public void DrawLine(System.Drawing.Pen pen, System.Drawing.Point p1, System.Drawing.Point p2)
        {
            DrawLine(pen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);            
        }

        /// <summary>
        /// A straight segment becomes an unfilled path: "M" moves to the start and "L" draws to the
        /// end, so (0,0) to (10,5) gives d="M 0,0 L 10,5".
        /// </summary>
        private void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            writer.WriteStartElement("path");
            writer.WriteAttributeString("style", string.Format("fill:none;stroke:{0};stroke-width:{1}px", ColorTranslator.ToHtml(pen.Color), pen.Width.ToString(culture)));
            writer.WriteAttributeString("d", string.Format("M {0},{1} L {2},{3}", x1.ToString(culture), y1.ToString(culture), x2.ToString(culture), y2.ToString(culture)));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds one path through all points. In SVG path data, coordinate pairs after an M are
        /// implicit line-tos, so points (0,0),(10,0),(10,10) give "M 0,0 10,0 10,10 " and draw two
        /// joined segments. An empty array gives just "M ".
        /// </summary>
        public void DrawLines(Pen pen, PointF[] points)
        {
            string p = "M ";
            for (int i = 0; i <= points.Length - 1; i++)
            {
                p += string.Format("{0},{1} ", points[i].X.ToString(culture), points[i].Y.ToString(culture));
            }

            writer.WriteStartElement("path");
            writer.WriteAttributeString("style", string.Format("fill:none;stroke:{0};stroke-width:{1}px", ColorTranslator.ToHtml(pen.Color), pen.Width.ToString(culture)));
            writer.WriteAttributeString("d", p);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Integer-point version of the overload above, producing the same path text.
        /// </summary>
        public void DrawLines(Pen pen, Point[] points)
        {
            string p = "M ";
            for (int i = 0; i <= points.Length - 1; i++)
            {
                p += string.Format("{0},{1} ", points[i].X.ToString(culture), points[i].Y.ToString(culture));
            }

            writer.WriteStartElement("path");
            writer.WriteAttributeString("style", string.Format("fill:none;stroke:{0};stroke-width:{1}px", ColorTranslator.ToHtml(pen.Color), pen.Width.ToString(culture)));
            writer.WriteAttributeString("d", p);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Outline-only rectangle whose x,y is the top-left corner, which matches GDI+ rectangle
        /// coordinates.
        /// </summary>
        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            writer.WriteStartElement("rect");
            writer.WriteAttributeString("style", string.Format("fill:none;stroke:{0};stroke-width:{1}px", ColorTranslator.ToHtml(pen.Color), pen.Width.ToString(culture)));
            writer.WriteAttributeString("width", width.ToString(culture));
            writer.WriteAttributeString("height", height.ToString(culture));
            writer.WriteAttributeString("x", x.ToString(culture));
            writer.WriteAttributeString("y", y.ToString(culture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Same output as the float overload; only the x and y parameter types differ.
        /// </summary>
        public void DrawRectangle(Pen pen, int x, int y, float width, float height)
        {
            writer.WriteStartElement("rect");
            writer.WriteAttributeString("style", string.Format("fill:none;stroke:{0};stroke-width:{1}px", ColorTranslator.ToHtml(pen.Color), pen.Width.ToString(culture)));
            writer.WriteAttributeString("width", width.ToString(culture));
            writer.WriteAttributeString("height", height.ToString(culture));
            writer.WriteAttributeString("x", x.ToString(culture));
            writer.WriteAttributeString("y", y.ToString(culture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Filled rectangle with no outline; the fill color comes from DetermineBrushColor.
        /// </summary>
        public void FillRectangle(Brush brush, float x, float y, float width, float height)
        {
            writer.WriteStartElement("rect");
            writer.WriteAttributeString("style", string.Format("fill:{0};stroke:none", DetermineBrushColor(brush)));
            writer.WriteAttributeString("width", width.ToString(culture));
            writer.WriteAttributeString("height", height.ToString(culture));
            writer.WriteAttributeString("x", x.ToString(culture));
            writer.WriteAttributeString("y", y.ToString(culture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes single-line text at point. Horizontal alignment maps to text-anchor: Center uses
        /// middle, Far uses end, and Near keeps the default start.
        /// </summary>
        public void DrawString(string str, Font font, Brush brush, PointF point, StringFormat stringFormat)
        {
            string xtextalign = "text-align:left";
            switch (stringFormat.Alignment)
            {
                case StringAlignment.Near: break;
                case StringAlignment.Center: xtextalign = "text-align:center;text-anchor:middle"; break;
                case StringAlignment.Far: xtextalign = "text-align:right;text-anchor:end"; break;
            }

            // Vertical alignment is approximated by shifting the baseline with dy. For a 12pt
            // font, Near gives dy="12pt", pushing the text below point.Y. Far gives "-6pt" and
            // Center gives "3pt". The "0" start value is always overwritten.
            string ytextbase = "alignment-baseline:top";
            string ytextalign = "0";
            if (stringFormat.LineAlignment == StringAlignment.Near) ytextalign = string.Format("{0}pt", font.SizeInPoints.ToString(culture));
            else if (stringFormat.LineAlignment == StringAlignment.Far) ytextalign = string.Format("-{0}pt", (font.SizeInPoints / 2).ToString(culture));
            else ytextalign = string.Format("{0}pt", (font.SizeInPoints / 4).ToString(culture));

            writer.WriteStartElement("text");
            writer.WriteAttributeString("style", string.Format("font-family:{0};font-size:{1}pt;{2};{3};line-height:100%", font.FontFamily.Name, font.SizeInPoints.ToString(culture), xtextalign, ytextbase));
            writer.WriteAttributeString("x", point.X.ToString(culture));
            writer.WriteAttributeString("y", point.Y.ToString(culture));
            writer.WriteAttributeString("dy", ytextalign);
            // WriteString escapes characters such as < and & so arbitrary text keeps the XML well
            // formed.
            writer.WriteString(str);
            writer.WriteEndElement();            
        }

        /// <summary>
        /// Writes wrapped text bounded by rect. An invisible rectangle defines the region, a
        /// flowRoot references it through flowRegion/use, and flowPara holds the text.
        /// </summary>
        public void DrawString(string str, Font font, Brush brush, RectangleF rect, StringFormat stringFormat)
        {
            string xtextalign = "text-align:left";
            switch (stringFormat.Alignment)
            {
                case StringAlignment.Near: break;
                case StringAlignment.Center: xtextalign = "text-align:center;text-anchor:middle"; break;
                case StringAlignment.Far: xtextalign = "text-align:right;text-anchor:end"; break;
            }

            // A fresh hyphen-free GUID gives this call's region rectangle a unique id, so several
            // text blocks in one file never point at each other's region.
            string currentGUID = Guid.NewGuid().ToString().Replace("-", "");

            // The region is rect grown by 10 on every side, with x moved one more unit left and y
            // one unit back down. For example, rect (100,50,80,20) becomes x=89, y=41, width 100,
            // height 40. The style makes it invisible.
            writer.WriteStartElement("rect");
            writer.WriteAttributeString("width", (rect.Width + 20).ToString(culture));
            writer.WriteAttributeString("height", (rect.Height + 20).ToString(culture));
            writer.WriteAttributeString("x", (rect.X - 10 - 1).ToString(culture));
            writer.WriteAttributeString("y", (rect.Y - 10 + 1).ToString(culture));
            writer.WriteAttributeString("style", "fill:none;stroke:none;");
            writer.WriteAttributeString("id", currentGUID);
            writer.WriteEndElement();

            writer.WriteStartElement("flowRoot");
            // Keeps runs of spaces in the text as written instead of collapsing them.
            writer.WriteAttributeString("xml:space", "preserve");
            writer.WriteAttributeString("style", string.Format("font-family:{0};font-size:{1}pt;{2}", font.FontFamily.Name, font.SizeInPoints.ToString(culture), xtextalign));
          
            writer.WriteStartElement("flowRegion");
            // Pulls the invisible rectangle in as the flow region by linking to its id with "#"
            // prepended.
            writer.WriteStartElement("use");
            writer.WriteAttributeString("x", "0");
            writer.WriteAttributeString("y", "0");
            writer.WriteAttributeString("xlink:href", "#"+currentGUID);
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("flowPara");
            // WriteValue writes the string as escaped element content.
            writer.WriteValue(str);
            writer.WriteEndElement();

            // Closes flowRoot; flowRegion and use were closed just above, and flowPara right
            // before.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Converts the GDI+ bounding box (top-left corner plus size) into an SVG center and radii.
        /// For example, box (10,20,40,30) gives cx=30, cy=35, rx=20, ry=15.
        /// </summary>
        public void FillEllipse(Brush brush, float x, float y, float width, float height)
        {
            writer.WriteStartElement("ellipse");
            writer.WriteAttributeString("style", string.Format("fill:{0};stroke:none", DetermineBrushColor(brush)));
            writer.WriteAttributeString("cx", (x + (width / 2)).ToString(culture));
            writer.WriteAttributeString("cy", (y + (height / 2)).ToString(culture));
            writer.WriteAttributeString("rx", (width / 2).ToString(culture));
            writer.WriteAttributeString("ry", (height / 2).ToString(culture));
            writer.WriteEndElement();                
        }

        /// <summary>
        /// Same geometry as FillEllipse, but drawn as an outline with the pen's color and width and
        /// no fill.
        /// </summary>
        public void DrawEllipse(Pen pen, float x, float y, float width, float height)
        {
            writer.WriteStartElement("ellipse");
            writer.WriteAttributeString("style", string.Format("fill:none;stroke:{0};stroke-width:{1}px", ColorTranslator.ToHtml(pen.Color), pen.Width.ToString(culture)));
            writer.WriteAttributeString("cx", (x + (width / 2)).ToString(culture));
            writer.WriteAttributeString("cy", (y + (height / 2)).ToString(culture));
            writer.WriteAttributeString("rx", (width / 2).ToString(culture));
            writer.WriteAttributeString("ry", (height / 2).ToString(culture));
            writer.WriteEndElement(); 
        }

        #endregion
    }
}
