/*
 * Draws outlines of a one-material design. It lowers the first surface and breps 0 to 3 of the
 * shared Geometry_Settings by the filter value and cuts each with the flat reference surface. The
 * resulting curves are joined and output. Every moved object is raised back afterwards, because
 * the same instance stays in use by other components and later solves.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace topos
{
    public class TopOpt_Geometry : GH_Component
    {
        public TopOpt_Geometry () :
            base("Contours 1Material ", "Geometry.1Mat",
                 "Representation of a topology optimization",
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
            pManager.Register_CurveParam("Geometry", "G", "Outlines of the optimized design");
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            Geometry_Settings geometry = default(Geometry_Settings);

            if (!DA.GetData(0, ref geometry)) { return; }
            // Without Run the optimizer outputs no surfaces, and then there is nothing to outline.
            if (geometry.s.Count == 0) { return; }
            // s[0] is the surface built first by the optimizer component, holding the single
            // design.
            NurbsSurface shape = geometry.s[0];
            NurbsSurface test = geometry.r;
            List<Brep> closed = geometry.b;

            double filter = 0.7;
            // The filter has a default of 0.7, so this read normally succeeds; it sets how far the
            // geometry is lowered before cutting.
            if (!DA.GetData(1, ref filter)) { return; }

            List<Curve> clc = new List<Curve>();
            List<Curve> glc = new List<Curve>();
            Vector3d NM = new Vector3d(0, 0,-filter);
            Vector3d PM = new Vector3d(0, 0, filter);
            shape.Translate(NM);
            Curve[] ic;
            Point3d[] ip;
            // The cut traces where the surface stood at the filter height above the reference
            // rectangle's plane.
            Intersection.SurfaceSurface(shape, test, 0, out ic, out ip);
            clc.AddRange(ic);
            // Only breps 0 to 3 are cut, which are the breps appended with s[0]; each is restored
            // right after its cut.
            for (int i = 0; i < 4; i++)
            {
                closed[i].Translate(NM);
                Intersection.BrepSurface(closed[i], test, 0, out ic, out ip);
                clc.AddRange(ic);
                closed[i].Translate(PM);
            }
            glc.AddRange(Curve.JoinCurves(clc));
            // Raising the surface back after joining leaves the shared object unchanged for the
            // next solve.
            shape.Translate(PM);

            DA.SetDataList(0, glc);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Topos5.Properties.Resources.Icon_contours1; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3787bfd7-c58b-4288-9885-eec5d1c881fa}"); }
        }

        public System.Drawing.Bitmap resources { get; set; }

        public System.Drawing.Bitmap Resource { get; set; }
    }

}
