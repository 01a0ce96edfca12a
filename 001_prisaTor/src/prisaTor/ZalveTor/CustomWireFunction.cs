using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace prisaTor.ZalveTor
{
    internal static class CustomWireFunction
    {
        /// <summary>
        /// Every wire of the active document as a curve in canvas coordinates on the world XY plane,
        /// shaped as the canvas draws it, with the recipient at [0] and the source at [1].
        /// </summary>
        internal static Dictionary<Curve, IGH_Param[]> FindWireParam()
        {
            Dictionary<Curve, IGH_Param[]> wires = new Dictionary<Curve, IGH_Param[]>();
            GH_Document document = Instances.ActiveCanvas?.Document;
            if (document == null)
            {
                return wires;
            }
            IEnumerable<IGH_Param> recipients = document.Objects.SelectMany(obj => obj is IGH_Component component ? component.Params.Input : obj is IGH_Param param ? new List<IGH_Param> { param } : new List<IGH_Param>());
            foreach (IGH_Param recipient in recipients)
            {
                foreach (IGH_Param source in recipient.Sources)
                {
                    wires.Add(WireCurve(source.Attributes.OutputGrip, recipient.Attributes.InputGrip), new IGH_Param[] { recipient, source });
                }
            }
            return wires;
        }

        /// <summary>
        /// The wire from an output grip to an input grip: a cubic Bezier leaving and entering
        /// horizontally, sampled in 32 steps.
        /// </summary>
        private static Curve WireCurve(PointF a, PointF b)
        {
            float dx = System.Math.Max(20f, (b.X - a.X) / 2);
            PointF[] c = { a, new PointF(a.X + dx, a.Y), new PointF(b.X - dx, b.Y), b };
            List<Point3d> points = new List<Point3d>();
            for (int i = 0; i <= 32; i++)
            {
                double t = i / 32.0, s = 1 - t;
                double x = s * s * s * c[0].X + 3 * s * s * t * c[1].X + 3 * s * t * t * c[2].X + t * t * t * c[3].X;
                double y = s * s * s * c[0].Y + 3 * s * s * t * c[1].Y + 3 * s * t * t * c[2].Y + t * t * t * c[3].Y;
                points.Add(new Point3d(x, y, 0));
            }
            return new PolylineCurve(points);
        }
    }
}
