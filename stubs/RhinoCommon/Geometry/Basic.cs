// Stand-in for the Rhino host (RhinoCommon): the plain value types of Rhino.Geometry that the plug-ins call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino
{
    public static class RhinoMath
    {
        /// <summary>
        /// Fixed far below RhinoCommon's ZeroTolerance (2^-32, about 2.3e-10), so Unitize and
        /// Polyline.IsClosed here accept shorter vectors and smaller gaps than Rhino does.
        /// </summary>
        public const double ZeroTolerance = 1e-12;
        public const double UnsetValue = -1.23432101234321e+308;
    }
}

namespace Rhino.Collections
{
    public class Point3dList : List<Rhino.Geometry.Point3d> { }
}

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d p) { X = p.X; Y = p.Y; Z = p.Z; }
        public Point3d(Vector3d v) { X = v.X; Y = v.Y; Z = v.Z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        /// <summary>
        /// Only the unset marker is rejected here, so NaN or infinite coordinates count as valid;
        /// RhinoCommon rejects those as well.
        /// </summary>
        public bool IsValid => X != RhinoMath.UnsetValue && Y != RhinoMath.UnsetValue && Z != RhinoMath.UnsetValue;
        public double DistanceTo(Point3d p) => (this - p).Length;
        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(double t, Point3d a) => new Point3d(t * a.X, t * a.Y, t * a.Z);
        public static Point3d operator *(Point3d a, double t) => new Point3d(t * a.X, t * a.Y, t * a.Z);
        public static Point3d operator /(Point3d a, double t) => new Point3d(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        /// <summary>Lexicographic order on X, then Y, then Z.</summary>
        public static bool operator >(Point3d a, Point3d b) => a.X != b.X ? a.X > b.X : a.Y != b.Y ? a.Y > b.Y : a.Z > b.Z;
        public static bool operator <(Point3d a, Point3d b) => b > a;
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Point3f
    {
        public float X, Y, Z;
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Vector3f
    {
        public float X, Y, Z;
        public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Point3d p) { X = p.X; Y = p.Y; Z = p.Z; }
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double SquareLength => X * X + Y * Y + Z * Z;
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public bool Unitize()
        {
            double l = Length;
            if (l <= RhinoMath.ZeroTolerance) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public static Vector3d Multiply(double t, Vector3d v) => v * t;
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        /// <summary>Dot product.</summary>
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);
        public override bool Equals(object obj) => obj is Vector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Interval
    {
        public double T0, T1;
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double Length => T1 - T0;
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public bool IsSingleton => T0 == T1;
        public bool IsIncreasing => T0 < T1;
        public bool IncludesParameter(double t) => t >= Min && t <= Max;
        public void MakeIncreasing() { if (T0 > T1) { double t = T0; T0 = T1; T1 = t; } }
        public double ParameterAt(double normalized) => T0 + normalized * (T1 - T0);
        public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);
        public override bool Equals(object obj) => obj is Interval i && i == this;
        public override int GetHashCode() => T0.GetHashCode() ^ (T1.GetHashCode() * 397);
        public override string ToString() => FormattableString.Invariant($"{T0} To {T1}");
    }

    public struct Line
    {
        public Point3d From, To;
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d from, Vector3d span) { From = from; To = from + span; }
        public Line(Point3d start, Vector3d direction, double length)
        {
            Vector3d d = direction; d.Unitize();
            From = start; To = start + d * length;
        }
        public Vector3d Direction => To - From;
        public double Length => From.DistanceTo(To);
        public Point3d PointAt(double t) => From + (To - From) * t;
        public bool Transform(Transform xform) { From = xform * From; To = xform * To; return true; }
        public override string ToString() => $"{From} -> {To}";
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Plane(Point3d origin, Vector3d normal)
        {
            Vector3d z = normal; z.Unitize();
            Vector3d x = Math.Abs(z.Z) > 0.9 ? Vector3d.CrossProduct(Vector3d.YAxis, z) : Vector3d.CrossProduct(z, Vector3d.ZAxis);
            if (z == Vector3d.ZAxis) x = Vector3d.XAxis;
            x.Unitize();
            Origin = origin; ZAxis = z; XAxis = x; YAxis = Vector3d.CrossProduct(z, x);
        }
        public Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Vector3d x = xAxis; x.Unitize();
            Vector3d z = Vector3d.CrossProduct(xAxis, yAxis); z.Unitize();
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }
        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        /// <summary>The world point at plane coordinates (u, v, w).</summary>
        public Point3d PointAt(double u, double v, double w = 0) => Origin + XAxis * u + YAxis * v + ZAxis * w;
        /// <summary>Plane coordinates (u, v, w) of a world point.</summary>
        public Point3d Local(Point3d p) { Vector3d d = p - Origin; return new Point3d(d * XAxis, d * YAxis, d * ZAxis); }
    }

    public struct BoundingBox
    {
        public Point3d Min, Max;
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            Min = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
            Max = new Point3d(double.MinValue, double.MinValue, double.MinValue);
            bool any = false;
            foreach (Point3d p in points) { Union(p); any = true; }
            if (!any) this = Empty;
        }
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => 0.5 * (Min + Max);
        public Vector3d Diagonal => Max - Min;
        public void Inflate(double amount)
        {
            Min = new Point3d(Min.X - amount, Min.Y - amount, Min.Z - amount);
            Max = new Point3d(Max.X + amount, Max.Y + amount, Max.Z + amount);
        }
        public void Union(Point3d p)
        {
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox b) { if (!b.IsValid) return; if (!IsValid) { this = b; return; } Union(b.Min); Union(b.Max); }
        public bool Contains(Point3d p) => p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
        public override string ToString() => $"{Min} - {Max}";
    }

    /// <summary>A box given by a plane and three intervals along its axes.</summary>
    public struct Box
    {
        public Plane Plane;
        public Interval X, Y, Z;
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { Plane = basePlane; X = xSize; Y = ySize; Z = zSize; }
        /// <summary>The tight box of a geometry in the coordinates of a plane.</summary>
        public Box(Plane basePlane, GeometryBase geometry)
        {
            Plane = basePlane;
            BoundingBox bb = BoundingBox.Empty;
            foreach (Point3d p in geometry.SamplePoints()) bb.Union(basePlane.Local(p));
            X = new Interval(bb.Min.X, bb.Max.X); Y = new Interval(bb.Min.Y, bb.Max.Y); Z = new Interval(bb.Min.Z, bb.Max.Z);
        }
        public Point3d Min => Plane.PointAt(X.Min, Y.Min, Z.Min);
        public Point3d Max => Plane.PointAt(X.Max, Y.Max, Z.Max);
        /// <summary>The 8 corners: bottom counter-clockwise from the min corner, then the top the same way.</summary>
        public Point3d[] GetCorners()
        {
            double[] xs = { X.Min, X.Max, X.Max, X.Min };
            double[] ys = { Y.Min, Y.Min, Y.Max, Y.Max };
            var c = new Point3d[8];
            for (int i = 0; i < 4; i++) { c[i] = Plane.PointAt(xs[i], ys[i], Z.Min); c[i + 4] = Plane.PointAt(xs[i], ys[i], Z.Max); }
            return c;
        }
    }

    public struct Rectangle3d
    {
        public Plane Plane;
        public Interval X, Y;
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            Plane = plane;
            Point3d a = plane.Local(cornerA), b = plane.Local(cornerB);
            X = new Interval(Math.Min(a.X, b.X), Math.Max(a.X, b.X));
            Y = new Interval(Math.Min(a.Y, b.Y), Math.Max(a.Y, b.Y));
        }
        /// <summary>Corners 0..3 counter-clockwise from the min corner.</summary>
        public Point3d Corner(int index)
        {
            switch (index)
            {
                case 0: return Plane.PointAt(X.T0, Y.T0);
                case 1: return Plane.PointAt(X.T1, Y.T0);
                case 2: return Plane.PointAt(X.T1, Y.T1);
                case 3: return Plane.PointAt(X.T0, Y.T1);
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
        /// <summary>The average of the vertices, the closing duplicate left out.</summary>
        public Point3d CenterPoint()
        {
            int n = IsClosed ? Count - 1 : Count;
            if (n == 0) return Point3d.Unset;
            Point3d s = Point3d.Origin;
            for (int i = 0; i < n; i++) s = s + this[i];
            return s / n;
        }
    }

    /// <summary>A 4x4 affine transformation.</summary>
    public struct Transform
    {
        /// <summary>
        /// Only the top three rows are held, so the bottom row is taken as 0 0 0 1 and projective
        /// transforms can't be expressed; RhinoCommon's Transform also has M30 to M33.
        /// </summary>
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23;
        public static Transform Identity => new Transform { M00 = 1, M11 = 1, M22 = 1 };
        public static Transform Translation(Vector3d motion) { Transform t = Identity; t.M03 = motion.X; t.M13 = motion.Y; t.M23 = motion.Z; return t; }
        public static Transform Translation(double dx, double dy, double dz) => Translation(new Vector3d(dx, dy, dz));
        public static Point3d operator *(Transform m, Point3d p) => new Point3d(
            m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03,
            m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13,
            m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23);
    }

    /// <summary>Base of all geometry. Transforms move the object in place.</summary>
    public abstract class GeometryBase
    {
        public bool Translate(Vector3d motion) => Transform(Geometry.Transform.Translation(motion));
        public bool Translate(double x, double y, double z) => Translate(new Vector3d(x, y, z));
        public abstract bool Transform(Transform xform);
        /// <summary>
        /// The accurate flag is ignored and the box always comes from the sample points; in
        /// RhinoCommon it chooses between a tight box and a quicker one that may be larger.
        /// </summary>
        public virtual BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(SamplePoints());
        /// <summary>Points whose hull bounds the object; used for bounding boxes.</summary>
        public abstract IEnumerable<Point3d> SamplePoints();
        public abstract GeometryBase Duplicate();
    }
}
