/*
 * Orders doubles, but reports two values as equal when their difference divided by the smaller
 * magnitude is at most epsilon (1e-10 by default).
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Comparer for double values that considers a relative epsilon difference as equality
    /// </summary>
    public class RealComparer : IComparer<Double>
    {
        public RealComparer(double epsilon)
        {
            this.epsilon = epsilon;
        }

        public RealComparer()
            : this(1e-10)
        { }

        double epsilon;

        #region IComparer<double> Members

        public int Compare(double x, double y)
        {
            if (x == 0 && y == 0)
                return 0;
            // Example: 100 and 100.000000001 give 1e-11 and compare equal; if only one value is
            // zero the divisor is zero, so the ratio is infinite and ordering decides.
            if (Math.Abs(x - y) / Math.Min(Math.Abs(x), Math.Abs(y)) <= epsilon)
                return 0;
            return x < y ? -1 : 1;
        }

        #endregion
    }

}
