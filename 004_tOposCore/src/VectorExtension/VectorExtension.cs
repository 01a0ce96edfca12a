using System;
using Rhino.Geometry;

namespace VectorExtension
{
    /// <summary>
    /// Component-wise minimum and maximum of two points. The first argument is only the variable
    /// the caller assigns the result to; it does not take part in the comparison.
    /// </summary>
    public static class VectorExtension
    {
        public static Point3d Min(Point3d target, Point3d a, Point3d b)
        {
            return new Point3d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
        }

        public static Point3d Max(Point3d target, Point3d a, Point3d b)
        {
            return new Point3d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }
    }
}
