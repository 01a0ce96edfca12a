// Stand-in for the Rhino host (RhinoCommon): intersections. A surface is cut with a flat surface by contouring its signed distance
// to the plane over a fine grid of its parameters (marching squares); the cuts come back as polylines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection
    {
        /// <summary>The model tolerance, used when the caller passes 0.</summary>
        const double DefaultTolerance = 0.001;
        const int SamplesPerSpan = 4;

        /// <summary>The curves where surface A meets surface B, which must be flat; never null.</summary>
        public static bool SurfaceSurface(Surface surfaceA, Surface surfaceB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = CutWithFlat(surfaceA, surfaceB, tolerance > 0 ? tolerance : DefaultTolerance).ToArray();
            intersectionPoints = new Point3d[0];
            return true;
        }

        /// <summary>The curves where the face of the brep meets the surface, which must be flat; never null.</summary>
        public static bool BrepSurface(Brep brep, Surface surface, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
            => SurfaceSurface(brep.Face, surface, tolerance, out intersectionCurves, out intersectionPoints);

        static Point3d[,] Grid(Surface s)
        {
            int nu = s.SpanCount(0) * SamplesPerSpan + 1, nv = s.SpanCount(1) * SamplesPerSpan + 1;
            Interval u = s.Domain(0), v = s.Domain(1);
            var p = new Point3d[nu, nv];
            for (int i = 0; i < nu; i++)
                for (int j = 0; j < nv; j++) p[i, j] = s.PointAt(u.ParameterAt((double)i / (nu - 1)), v.ParameterAt((double)j / (nv - 1)));
            return p;
        }

        static List<Curve> CutWithFlat(Surface surface, Surface flat, double tolerance)
        {
            // The outline of the flat surface, its plane (Newell's normal) and the check that it is flat.
            Point3d[,] f = Grid(flat);
            int fu = f.GetLength(0) - 1, fv = f.GetLength(1) - 1;
            var outline = new List<Point3d>();
            for (int i = 0; i < fu; i++) outline.Add(f[i, 0]);
            for (int j = 0; j < fv; j++) outline.Add(f[fu, j]);
            for (int i = fu; i > 0; i--) outline.Add(f[i, fv]);
            for (int j = fv; j > 0; j--) outline.Add(f[0, j]);
            Point3d origin = outline.Aggregate(Point3d.Origin, (s, p) => s + p) / outline.Count;
            var normal = Vector3d.Zero;
            for (int i = 0; i < outline.Count; i++)
            {
                Point3d a = outline[i], b = outline[(i + 1) % outline.Count];
                normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (!normal.Unitize() || f.Cast<Point3d>().Any(p => Math.Abs((p - origin) * normal) > tolerance))
                throw new NotSupportedException("The stand-in cuts surfaces with flat surfaces only.");
            var plane = new Plane(origin, normal);
            var region = outline.Select(plane.Local).ToList();

            // Marching squares over the signed distances; crossings are keyed by grid edge: 2 (i nv + j) along u, + 1 along v.
            Point3d[,] pts = Grid(surface);
            int nu = pts.GetLength(0), nv = pts.GetLength(1);
            var d = new double[nu, nv];
            for (int i = 0; i < nu; i++)
                for (int j = 0; j < nv; j++) d[i, j] = (pts[i, j] - origin) * normal;
            Point3d Crossing(int edge)
            {
                int i = edge / 2 / nv, j = edge / 2 % nv, i1 = edge % 2 == 0 ? i + 1 : i, j1 = edge % 2 == 0 ? j : j + 1;
                return pts[i, j] + (pts[i1, j1] - pts[i, j]) * (d[i, j] / (d[i, j] - d[i1, j1]));
            }
            var links = new Dictionary<int, List<int>>();
            void Link(int a, int b)
            {
                if (!links.ContainsKey(a)) links[a] = new List<int>();
                if (!links.ContainsKey(b)) links[b] = new List<int>();
                links[a].Add(b); links[b].Add(a);
            }
            for (int i = 0; i < nu - 1; i++)
                for (int j = 0; j < nv - 1; j++)
                {
                    bool a = d[i, j] >= 0, b = d[i + 1, j] >= 0, c = d[i + 1, j + 1] >= 0, e = d[i, j + 1] >= 0;
                    int e0 = 2 * (i * nv + j), e1 = 2 * ((i + 1) * nv + j) + 1, e2 = 2 * (i * nv + j + 1), e3 = 2 * (i * nv + j) + 1;
                    var crossed = new List<int>();
                    if (a != b) crossed.Add(e0);
                    if (b != c) crossed.Add(e1);
                    if (c != e) crossed.Add(e2);
                    if (e != a) crossed.Add(e3);
                    if (crossed.Count == 2) Link(crossed[0], crossed[1]);
                    else if (crossed.Count == 4)
                    {
                        // A saddle: the average of the corners decides which corners the middle joins.
                        if ((d[i, j] + d[i + 1, j] + d[i + 1, j + 1] + d[i, j + 1] >= 0) == a) { Link(e0, e1); Link(e2, e3); }
                        else { Link(e3, e0); Link(e1, e2); }
                    }
                }

            // Chains of crossings: open ones start at the grid border, the rest are loops. Each is kept where it lies within the flat surface.
            var curves = new List<Curve>();
            var done = new HashSet<int>();
            foreach (int start in links.Keys.OrderBy(k => links[k].Count).ToList())
            {
                if (!done.Add(start)) continue;
                var chain = new List<int> { start };
                for (int cur = start; ;)
                {
                    int next = links[cur].Where(n => !done.Contains(n)).DefaultIfEmpty(-1).First();
                    if (next < 0) break;
                    done.Add(next); chain.Add(next); cur = next;
                }
                if (chain.Count > 2 && links[chain[chain.Count - 1]].Contains(start)) chain.Add(start);
                var run = new List<Point3d>();
                foreach (Point3d p in chain.Select(Crossing).Concat(new[] { Point3d.Unset }))
                {
                    if (p.IsValid && Curve.PolygonContains(region, plane.Local(p), tolerance) != PointContainment.Outside)
                    {
                        if (run.Count == 0 || run[run.Count - 1].DistanceTo(p) > RhinoMath.ZeroTolerance) run.Add(p);
                        continue;
                    }
                    if (run.Count > 1) curves.Add(new PolylineCurve(run));
                    run = new List<Point3d>();
                }
            }
            return curves;
        }
    }
}
