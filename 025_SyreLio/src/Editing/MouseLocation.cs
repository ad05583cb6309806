/*
 * Wraps a System.Drawing point and tests whether another point lies within a tolerance of it on
 * both axes.
 */
using System;
using System.Drawing;

namespace SyreLio.Editing
{
    public class MouseLocation
    {
        #region Instance Variables

        private Point _pt;

        #endregion
        #region Constructors

        public MouseLocation(Point pt)
        {
            _pt = pt;
        }

        #endregion
        #region Instance Properties

        public Point Point
        {
            get { return _pt; }
        }

        #endregion
        #region Instance Methods

        public bool IsSameLocation(int delta, MouseLocation location)
        {
            // Have we been created with enough information yet?
            if (location == null)
                return false;

            if (Point.IsEmpty || location.Point.IsEmpty)
                return false;

            // Absolute values of the coordinates are compared, so (5,3) matches (-5,3). Both
            // differences must be strictly below |delta|: with delta 3, (10,10) against (12,11)
            // gives differences 2 and 1, which is true; with delta 2, it is false because 2 is not
            // below 2. A delta of 0 can never match.
            if (Math.Abs(Math.Abs(Point.X) - Math.Abs(location.Point.X)) < Math.Abs(delta))
                if (Math.Abs(Math.Abs(Point.Y) - Math.Abs(location.Point.Y)) < Math.Abs(delta))
                    return true;

            return false;
        }

        public bool IsSameLocation(int delta, Point point)
        {
            // No null check is needed here because Point is a struct; an empty (0,0) point on
            // either side still returns false.
            if (Point.IsEmpty == true || point.IsEmpty == true)
                return false;

            if (Math.Abs(Math.Abs(Point.X) - Math.Abs(point.X)) < Math.Abs(delta))
                if (Math.Abs(Math.Abs(Point.Y) - Math.Abs(point.Y)) < Math.Abs(delta))
                    return true;

            return false;
        }

        #endregion
    }
}
