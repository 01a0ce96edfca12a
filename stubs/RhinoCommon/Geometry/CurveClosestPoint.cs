// Stand-in for the Rhino host (RhinoCommon): the closest point on a curve, measured on its vertices' polyline.
namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        /// <summary>
        /// The parameter of the point on the curve closest to the test point; false when that point is farther than
        /// maximumDistance (0 or less: no limit).
        /// </summary>
        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            double best = double.MaxValue, bestLength = 0, length = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                Vector3d span = Points[i] - Points[i - 1];
                double l = span.Length;
                double s = l > 0 ? System.Math.Max(0, System.Math.Min(l, (testPoint - Points[i - 1]) * span / l)) : 0;
                double d = testPoint.DistanceTo(l > 0 ? Points[i - 1] + span * (s / l) : Points[i - 1]);
                if (d < best) { best = d; bestLength = length + s; }
                length += l;
            }
            t = ParameterAtLength(bestLength);
            return maximumDistance <= 0 || best <= maximumDistance;
        }
    }
}
