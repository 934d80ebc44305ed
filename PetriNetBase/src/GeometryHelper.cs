/*
 * Integer 2D geometry used for drawing and hit-testing: distance between points, midpoints, the
 * distance from a point to a segment, and the crossing point of two lines. Dot and Cross are
 * private building blocks for LinePointDistance.
 */
using System;
using System.Linq;
using System.Drawing;

namespace PetriNetBase
{
    public static class GeometryHelper
    {
        //Calculate the distance between two points;
        public static double Distance(Point A, Point B) =>
            Math.Sqrt(((A.X - B.X) * (A.X - B.X)) + ((A.Y - B.Y) * (A.Y - B.Y)));

        //Calculate the point half fo the section.
        public static PointF HalfOfSection(PointF A, PointF B) =>
            new PointF((A.X + B.X) / 2, (A.Y + B.Y) / 2);

        /// <summary>
        /// Dot product of AB and BC; it is positive when C lies beyond B in the direction from A to
        /// B.
        /// </summary>
        static int Dot(Point A, Point B, Point C)
        {
            Point AB = new Point();
            Point BC = new Point();
            AB.X = B.X - A.X;
            AB.Y = B.Y - A.Y;
            BC.X = C.X - B.X;
            BC.Y = C.Y - B.Y;
            int dot = AB.X * BC.X + AB.Y * BC.Y;

            return dot;
        }

        /// <summary>
        /// The z component of AB × AC, which is twice the signed area of triangle ABC; dividing it
        /// by |AB| gives the distance from C to the infinite line AB.
        /// </summary>
        static int Cross(Point A, Point B, Point C)
        {
            Point AB = new Point();
            Point AC = new Point();
            AB.X = B.X - A.X;
            AB.Y = B.Y - A.Y;
            AC.X = C.X - A.X;
            AC.Y = C.Y - A.Y;
            int cross = AB.X * AC.Y - AB.Y * AC.X;

            return cross;
        }

        /// <summary>
        /// Distance from C to segment AB: when C lies beyond either end, the nearest endpoint is
        /// used, otherwise the perpendicular distance. For A(0,0), B(10,0), C(5,3) both dot tests
        /// give -50, the cross product is 30, |AB| is 10, and the result is 3.
        /// </summary>
        public static double LinePointDistance(Point A, Point B, Point C)
        {
            //Check on which side of the edge is the point
            double dist = Cross(A, B, C) / Distance(A, B);

            if (Dot(A, B, C) > 0)   //C to the right of A
                return Distance(B, C);
            if (Dot(B, A, C) > 0)   //C to the left of B
                return Distance(A, C);

            return Math.Abs(dist);
        }

        const int MaxValueX = int.MaxValue;
        const int MaxValueY = int.MaxValue;

        //Calculate intersection point of two lines
        public static Point Intersection(Point p1, Point p2, Point p3, Point p4)
        {
            // (int.MaxValue, int.MaxValue) means no intersection; it is returned for parallel
            // lines and when the crossing lies outside the box of p1–p2.
            Point result = new Point(MaxValueX, MaxValueY);

            double A1 = p2.Y - p1.Y;
            double B1 = p1.X - p2.X;
            double C1 = A1 * p1.X + B1 * p1.Y;

            double A2 = p4.Y - p3.Y;
            double B2 = p3.X - p4.X;
            double C2 = A2 * p3.X + B2 * p3.Y;

            double det = A1 * B2 - A2 * B1;
            if (det == 0)
            {
                //Lines are parallel
                return result;
            }
            else
            {
                double x = (B2 * C1 - B1 * C2) / det;
                double y = (A1 * C2 - A2 * C1) / det;

                // Only the bounding box of the first pair p1–p2 is checked; p3–p4 is treated as an
                // unbounded line.
                if (Math.Min(p1.X, p2.X) <= x && x <= Math.Max(p1.X, p2.X)
                    && Math.Min(p1.Y, p2.Y) <= y && y <= Math.Max(p1.Y, p2.Y))
                {
                    result.X = (int)Math.Round(x);
                    result.Y = (int)Math.Round(y);
                    return result;
                }
            }
            return result;
        }
    }
}
