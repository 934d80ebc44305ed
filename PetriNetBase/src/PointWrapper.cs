/*
 * Wraps a single Point in a property so the property grid can show and edit it under the "Edge
 * point" category.
 */
using System.Drawing;
using System.ComponentModel;

namespace PetriNetBase
{
    public class PointWrapper
    {
        Point innerPoint = new Point();
        public PointWrapper()
        {
        }

        #region Properties

        [Category("Edge point")]
        public Point Coordinate
        {
            get
            {
                return innerPoint;
            }
            set
            {
                innerPoint = value;
            }
        }
        #endregion
    }
}
