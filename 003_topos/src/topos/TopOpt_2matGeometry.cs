/*
 * Draws outlines of both materials from the geometry a two-material optimization produced. It
 * takes the first-material surface s[1] with breps 4 to 7, then the second-material surface s[2]
 * with breps 8 to 11. Each object is lowered by the filter value and cut against the flat
 * reference surface. The cut curves are joined into one outline list per material. Each object is
 * moved back up after its cut, because the Geometry_Settings instance is shared with other
 * components and later solves.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace topos
{
    public class TopOpt_2matGeometry : GH_Component
    {
        public TopOpt_2matGeometry () :
            base("Contours 2Materials", "Geometry.2Mat",
                 "Representation of a 2 materials topology optimization",
                 "TopOpt", "Representation")
        {
        }

        protected override void RegisterInputParams (GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Geom", "G", "Geometry to draw", GH_ParamAccess.item);
            pManager.AddNumberParameter("Filter", "F", "Density filter", GH_ParamAccess.item,0.7);
        }

        protected override void RegisterOutputParams (GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Geometry", "Mat1", "the outlines of 1st material");
            pManager.Register_CurveParam("Geometry", "Mat2", "the outlines of 2nd material");
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            Geometry_Settings geometry = default(Geometry_Settings);

            if (!DA.GetData(0, ref geometry)) { return; }
            // Without Run the optimizer outputs no surfaces, and then there is nothing to outline.
            if (geometry.s.Count == 0) { return; }
            // Indices 1 and 2 follow the order in which the two-material optimizer built its
            // fields; s[0] holds the void field and is not used here.
            NurbsSurface shape1 = geometry.s[1];
            NurbsSurface shape2 = geometry.s[2];
            NurbsSurface test = geometry.r;
            List<Brep> closed = geometry.b;

            double filter = 0.7;
            if (!DA.GetData(1, ref filter)) { return; }

            List<Curve> clc1 = new List<Curve>();
            List<Curve> clc2 = new List<Curve>();
            List<Curve> glc1 = new List<Curve>();
            List<Curve> glc2 = new List<Curve>();
            Curve[] ic;
            Point3d[] ip;

            //Closed Material 1
            Vector3d NM = new Vector3d(0, 0,-filter);
            Vector3d PM = new Vector3d(0, 0, filter);
            shape1.Translate(NM);
            // Every curve found is collected first and joined only after all cuts for this
            // material are done.
            Intersection.SurfaceSurface(shape1, test, 0, out ic, out ip);
            clc1.AddRange(ic);
            for (int i = 4; i < 8; i++)
            {
                // Each brep is lowered, cut and raised again inside the loop, so it is left where
                // it was found.
                closed[i].Translate(NM);
                Intersection.BrepSurface(closed[i], test, 0, out ic, out ip);
                clc1.AddRange(ic);
                closed[i].Translate(PM);
            }
            shape1.Translate(PM);
            // JoinCurves merges touching pieces from the surface and brep cuts into longer
            // outlines.
            glc1.AddRange(Curve.JoinCurves(clc1));

            //Closed Material 2
            shape2.Translate(NM);
            Intersection.SurfaceSurface(shape2, test, 0, out ic, out ip);
            clc2.AddRange(ic);
            for (int i = 8; i < 12; i++)
            {
                closed[i].Translate(NM);
                Intersection.BrepSurface(closed[i], test, 0, out ic, out ip);
                clc2.AddRange(ic);
                closed[i].Translate(PM);
            }
            shape2.Translate(PM);
            glc2.AddRange(Curve.JoinCurves(clc2));
            DA.SetDataList(0, glc1);
            DA.SetDataList(1, glc2);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Topos5.Properties.Resources.Icon_contours2; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{089f8a44-9572-4666-a84f-9c020c44fe0e}"); }
        }

        public System.Drawing.Bitmap resources { get; set; }

        public System.Drawing.Bitmap Resource { get; set; }

    }

}
