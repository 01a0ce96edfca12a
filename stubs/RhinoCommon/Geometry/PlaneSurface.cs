// Stand-in for the Rhino host (RhinoCommon): a flat rectangle on a plane as a surface.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>The rectangle of a plane over an x and a y interval; its parameters are the plane coordinates.</summary>
    public partial class PlaneSurface : Surface
    {
        Plane m_plane;
        readonly Interval m_x, m_y;

        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
        {
            m_plane = plane; m_x = xExtents; m_y = yExtents;
        }

        public override Interval Domain(int direction) => direction == 0 ? m_x : m_y;
        public override Point3d PointAt(double u, double v) => m_plane.PointAt(u, v);
        public override NurbsSurface ToNurbsSurface()
            => NurbsSurface.CreateFromCorners(PointAt(m_x.T0, m_y.T0), PointAt(m_x.T1, m_y.T0), PointAt(m_x.T1, m_y.T1), PointAt(m_x.T0, m_y.T1));
        public Brep ToBrep() => Brep.CreateFromSurface(this);

        public override IEnumerable<Point3d> SamplePoints()
        {
            yield return PointAt(m_x.T0, m_y.T0);
            yield return PointAt(m_x.T1, m_y.T0);
            yield return PointAt(m_x.T1, m_y.T1);
            yield return PointAt(m_x.T0, m_y.T1);
        }
        public override bool Transform(Transform xform)
        {
            Point3d origin = xform * m_plane.Origin;
            m_plane = new Plane(origin, xform * (m_plane.Origin + m_plane.XAxis) - origin, xform * (m_plane.Origin + m_plane.YAxis) - origin);
            return true;
        }
        public override GeometryBase Duplicate() => new PlaneSurface(m_plane, m_x, m_y);
    }
}
