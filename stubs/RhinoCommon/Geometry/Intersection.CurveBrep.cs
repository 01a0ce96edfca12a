// Stand-in for the Rhino host (RhinoCommon): a polyline curve against a brep whose single face is a flat quadrilateral.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection
    {
        /// <summary>
        /// The stretches of the curve that lie on the face, within the tolerance of its plane and of its outline, as overlap
        /// curves, and the points where the curve passes through the face. A face without area meets nothing.
        /// </summary>
        public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
        {
            var overlaps = new List<Curve>();
            var points = new List<Point3d>();
            overlapCurves = new Curve[0];
            intersectionPoints = new Point3d[0];
            Surface face = brep.Face;
            Interval u = face.Domain(0), v = face.Domain(1);
            var corners = new List<Point3d> { face.PointAt(u.T0, v.T0), face.PointAt(u.T1, v.T0), face.PointAt(u.T1, v.T1), face.PointAt(u.T0, v.T1) };
            var normal = Vector3d.Zero;
            for (int i = 0; i < 4; i++)
            {
                Point3d a = corners[i], b = corners[(i + 1) % 4];
                normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (!normal.Unitize()) return true;
            var plane = new Plane(corners[0], normal);
            if (corners.Any(c => Math.Abs(plane.Local(c).Z) > Math.Max(tolerance, RhinoMath.ZeroTolerance)))
                throw new NotSupportedException("The stand-in meets curves with flat faces only.");
            var outline = corners.Select(plane.Local).ToList();

            var run = new List<Point3d>();
            void EndRun()
            {
                if (run.Count > 1) overlaps.Add(new PolylineCurve(run));
                run = new List<Point3d>();
            }
            IList<Point3d> vertices = curve.Points;
            for (int i = 1; i < vertices.Count; i++)
            {
                Point3d a = vertices[i - 1], b = vertices[i];
                double da = plane.Local(a).Z, db = plane.Local(b).Z;
                if (Math.Abs(da) <= tolerance && Math.Abs(db) <= tolerance && ClipToOutline(outline, plane.Local(a), plane.Local(b), tolerance, out double t0, out double t1) && t1 > t0)
                {
                    Point3d from = a + (b - a) * t0, to = a + (b - a) * t1;
                    if (run.Count == 0 || run[run.Count - 1].DistanceTo(from) > RhinoMath.ZeroTolerance) { EndRun(); run.Add(from); }
                    run.Add(to);
                    continue;
                }
                EndRun();
                if ((da < -tolerance && db > tolerance) || (da > tolerance && db < -tolerance))
                {
                    Point3d p = a + (b - a) * (da / (da - db));
                    if (Curve.PolygonContains(outline, plane.Local(p), tolerance) != PointContainment.Outside) points.Add(p);
                }
            }
            EndRun();
            overlapCurves = overlaps.ToArray();
            intersectionPoints = points.ToArray();
            return true;
        }

        /// <summary>
        /// The part [t0, t1] of the segment from a to b (plane coordinates) within the convex outline grown by the tolerance;
        /// false when none is.
        /// </summary>
        static bool ClipToOutline(IList<Point3d> outline, Point3d a, Point3d b, double tolerance, out double t0, out double t1)
        {
            t0 = 0; t1 = 1;
            double area = 0;
            for (int i = 0; i < outline.Count; i++)
            {
                Point3d p = outline[i], q = outline[(i + 1) % outline.Count];
                area += p.X * q.Y - q.X * p.Y;
            }
            for (int i = 0; i < outline.Count; i++)
            {
                Point3d p = outline[i], q = outline[(i + 1) % outline.Count];
                double nx = p.Y - q.Y, ny = q.X - p.X;
                if (area < 0) { nx = -nx; ny = -ny; }
                double inside = nx * (a.X - p.X) + ny * (a.Y - p.Y) + tolerance * Math.Sqrt(nx * nx + ny * ny);
                double along = nx * (b.X - a.X) + ny * (b.Y - a.Y);
                if (along == 0)
                {
                    if (inside < 0) return false;
                    continue;
                }
                double t = -inside / along;
                if (along > 0) t0 = Math.Max(t0, t);
                else t1 = Math.Min(t1, t);
                if (t0 > t1) return false;
            }
            return true;
        }
    }
}
