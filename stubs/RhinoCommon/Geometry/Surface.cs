// Stand-in for the Rhino host (RhinoCommon): surfaces and breps. A NURBS surface keeps its control points and knots and is evaluated for real;
// a brep here is a single face.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum LoftType { Normal, Loose, Tight, Straight, Uniform = 5 }

    public abstract partial class Surface : GeometryBase
    {
        /// <summary>The parameter interval in a direction: 0 = u, 1 = v.</summary>
        public abstract Interval Domain(int direction);
        public abstract Point3d PointAt(double u, double v);
        /// <summary>The number of polynomial pieces in a direction.</summary>
        public virtual int SpanCount(int direction) => 1;
        public abstract NurbsSurface ToNurbsSurface();
    }

    /// <summary>A non-rational B-spline surface; control point [u, v] is the u-th along the first direction.</summary>
    public partial class NurbsSurface : Surface
    {
        readonly Point3d[,] m_cv;
        readonly int[] m_degree;
        readonly double[][] m_knots;

        /// <summary>A surface from control points [u, v], the degrees and the full knot vectors (count + degree + 1 knots).</summary>
        internal NurbsSurface(Point3d[,] controlPoints, int uDegree, int vDegree, double[] uKnots, double[] vKnots)
        {
            m_cv = (Point3d[,])controlPoints.Clone();
            m_degree = new[] { uDegree, vDegree };
            m_knots = new[] { (double[])uKnots.Clone(), (double[])vKnots.Clone() };
        }

        /// <summary>A surface with clamped uniform knots on a grid of control points given u by u, each u holding vCount points; null if the counts do not fit.</summary>
        public static NurbsSurface CreateFromPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree)
        {
            var list = points.ToList();
            if (uDegree < 1 || vDegree < 1 || uCount <= uDegree || vCount <= vDegree || list.Count != uCount * vCount) return null;
            var cv = new Point3d[uCount, vCount];
            for (int u = 0; u < uCount; u++)
                for (int v = 0; v < vCount; v++) cv[u, v] = list[u * vCount + v];
            return new NurbsSurface(cv, uDegree, vDegree, BSpline.ClampedKnots(uCount, uDegree), BSpline.ClampedKnots(vCount, vDegree));
        }

        /// <summary>The bilinear surface with corners a (0,0), b (1,0), c (1,1) and d (0,1).</summary>
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            var cv = new Point3d[,] { { corner1, corner4 }, { corner2, corner3 } };
            return new NurbsSurface(cv, 1, 1, BSpline.ClampedKnots(2, 1), BSpline.ClampedKnots(2, 1));
        }

        public int Degree(int direction) => m_degree[direction];
        int Count(int direction) => m_cv.GetLength(direction);
        public override Interval Domain(int direction) => new Interval(m_knots[direction][m_degree[direction]], m_knots[direction][Count(direction)]);
        public override int SpanCount(int direction)
        {
            int n = 0;
            for (int k = m_degree[direction]; k < Count(direction); k++) if (m_knots[direction][k + 1] > m_knots[direction][k]) n++;
            return n;
        }

        public override Point3d PointAt(double u, double v)
        {
            int su = BSpline.Basis(Count(0), m_degree[0], m_knots[0], u, out double[] nu);
            int sv = BSpline.Basis(Count(1), m_degree[1], m_knots[1], v, out double[] nv);
            double x = 0, y = 0, z = 0;
            for (int i = 0; i <= m_degree[0]; i++)
                for (int j = 0; j <= m_degree[1]; j++)
                {
                    Point3d p = m_cv[su - m_degree[0] + i, sv - m_degree[1] + j];
                    double w = nu[i] * nv[j];
                    x += w * p.X; y += w * p.Y; z += w * p.Z;
                }
            return new Point3d(x, y, z);
        }

        /// <summary>
        /// The curve at a constant parameter: direction 0 runs along u at v = constant, direction 1 along v at u = constant.
        /// Its control points are the rows of control points blended by the basis at the constant parameter.
        /// </summary>
        public NurbsCurve IsoCurve(int direction, double constantParameter)
        {
            int other = 1 - direction;
            int s = BSpline.Basis(Count(other), m_degree[other], m_knots[other], constantParameter, out double[] n);
            var cv = new List<Point3d>();
            for (int i = 0; i < Count(direction); i++)
            {
                double x = 0, y = 0, z = 0;
                for (int j = 0; j <= m_degree[other]; j++)
                {
                    int k = s - m_degree[other] + j;
                    Point3d p = direction == 0 ? m_cv[i, k] : m_cv[k, i];
                    x += n[j] * p.X; y += n[j] * p.Y; z += n[j] * p.Z;
                }
                cv.Add(new Point3d(x, y, z));
            }
            return new NurbsCurve(m_degree[direction], cv, m_knots[direction]);
        }

        public override NurbsSurface ToNurbsSurface() => this;
        public override IEnumerable<Point3d> SamplePoints() => m_cv.Cast<Point3d>();
        public override bool Transform(Transform xform)
        {
            for (int u = 0; u < Count(0); u++)
                for (int v = 0; v < Count(1); v++) m_cv[u, v] = xform * m_cv[u, v];
            return true;
        }
        public override GeometryBase Duplicate() => new NurbsSurface(m_cv, m_degree[0], m_degree[1], m_knots[0], m_knots[1]);
        public override string ToString() => $"NurbsSurface ({Count(0)} x {Count(1)} points, degree {m_degree[0]} x {m_degree[1]})";
    }

    /// <summary>A boundary representation; here always one face.</summary>
    public partial class Brep : GeometryBase
    {
        readonly Surface m_face;
        Brep(Surface face) { m_face = face; }
        internal Surface Face => m_face;

        /// <summary>A brep on a copy of the surface.</summary>
        public static Brep CreateFromSurface(Surface surface) => new Brep((Surface)surface.Duplicate());

        /// <summary>
        /// The lofts through the curves, as one brep. The curves must be of one degree and knot vector, as the iso-curves of one surface are;
        /// each loft piece is ruled between neighbouring curves, which with two curves is every loft type. Start and end points are not supported.
        /// </summary>
        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            var sections = curves.Select(c => c.ToNurbsCurve()).ToList();
            if (sections.Count < 2) return null;
            if (closed) sections.Add(sections[0]);
            NurbsCurve first = sections[0];
            if (sections.Any(c => c.Degree != first.Degree || !c.Knots.SequenceEqual(first.Knots))) return null;
            var cv = new Point3d[first.ControlPoints.Count, sections.Count];
            for (int u = 0; u < cv.GetLength(0); u++)
                for (int v = 0; v < sections.Count; v++) cv[u, v] = sections[v].ControlPoints[u];
            return new[] { new Brep(new NurbsSurface(cv, first.Degree, 1, first.Knots, BSpline.ClampedKnots(sections.Count, 1))) };
        }

        /// <summary>The four boundary curves of the face, in the order v = start, u = end, v = end, u = start, each running along its parameter.</summary>
        public Curve[] DuplicateEdgeCurves()
        {
            NurbsSurface s = m_face.ToNurbsSurface();
            Interval u = s.Domain(0), v = s.Domain(1);
            return new Curve[] { s.IsoCurve(0, v.T0), s.IsoCurve(1, u.T1), s.IsoCurve(0, v.T1), s.IsoCurve(1, u.T0) };
        }

        public override IEnumerable<Point3d> SamplePoints() => m_face.SamplePoints();
        public override bool Transform(Transform xform) => m_face.Transform(xform);
        public override GeometryBase Duplicate() => new Brep((Surface)m_face.Duplicate());
        public override string ToString() => $"Brep (1 face: {m_face})";
    }
}
