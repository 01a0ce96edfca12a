/*
 * Runs a one-material tension-compression topology optimization in Grasshopper and passes on the
 * resulting densities and drawable geometry. SolveInstance reads the discretized domain and snaps
 * each load and support to a nearby grid node, measured from the first node. It hands these, the
 * settings and the ratio to OrthoTopOptKernel1mat. Only when Run is true are Optimizer and
 * GetDesign called, and Topos_Geometry then turns the densities into surfaces and breps. The
 * result is packed with a reference rectangle into a Geometry_Settings object that the contour
 * components read.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace topos
{
    public class OrthoTopOpt_1matComponent : GH_Component
    {
        public OrthoTopOpt_1matComponent () : base("TenCom.1Mat ", "TenCom.1Mat",
            "Tension-Compression topology optimization with 1 material",
            "TopOpt", "Optimization")
        {
        }

        /// <summary>
        /// Registration order fixes the indices SolveInstance reads: 0 domain, 1 loads, 2 supports,
        /// 3 settings, 4 ratio (default 20), 5 Run (default false), so inserting an input shifts
        /// every later GetData index.
        /// </summary>
        protected override void RegisterInputParams (GH_Component.GH_InputParamManager pManager)
        {  
            pManager.AddGenericParameter("Domain", "Domain", "Discretized design space", GH_ParamAccess.item);
            pManager.AddGenericParameter("Force", "Force", "Force input", GH_ParamAccess.list);
            pManager.AddGenericParameter("Supports", "Supports", "Supports input", GH_ParamAccess.list);
            pManager.AddGenericParameter("Settings", "Settings", "Optimization settings", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ratio", "Ratio", "Tension-Compression ratio", GH_ParamAccess.item,20.0);
            pManager.AddBooleanParameter("Boolean", "Run", "Run the optimization", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Outputs are written by index: 0 text lines, 1 densities, 2 the geometry settings object
        /// that the contour components take.
        /// </summary>
        protected override void RegisterOutputParams (GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Out", "Out", "out", GH_ParamAccess.item);
            pManager.Register_DoubleParam("Density","Density", "Resulting density distribution", GH_ParamAccess.list);
            pManager.Register_GenericParam("Geometry", "Geometry", "Geometry settings", GH_ParamAccess.item);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            DesignSpace domain = default(DesignSpace);

            // Without a domain the component stops here and sets no outputs.
            if (!DA.GetData(0, ref domain))
                return;

            // The first and last nodes are taken as opposite corners of the grid, and the element
            // counts are their spans rounded to the nearest integer, e.g. corners (0,0) and
            // (30,10) give 30 by 10 elements.
            List<Point3d> pts = domain.nodes;
            Point3d A = pts[0];
            Point3d Z = pts[pts.Count - 1];
            double Dx = Z.X - A.X;
            double Dy = Z.Y - A.Y;
            int nelm_x = Convert.ToInt32(Dx);
            int nelm_y = Convert.ToInt32(Dy);
            // --F--
            List<Vector4> load_s = new List<Vector4>();
            List<Point3d> Floads = new List<Point3d>();
            DA.GetDataList(1, load_s);
            int nFload = load_s.Count;

            for (int i = 0; i < nFload; i++)
            {
                Point3d load_point = new Point3d(load_s[i].x, load_s[i].y, 0);
                double distance_fload = 1.0;
                Point3d closest_point_fload = pts[0];

                // Linear search for the node strictly closer than the best distance so far,
                // starting from 1.0; on a tie the earlier node wins, and if no node is nearer than
                // 1.0 the first node is kept.
                for (int j = 0; j < pts.Count; j++)
                {
                    if (load_point.DistanceTo(pts[j]) < distance_fload)
                    {
                        closest_point_fload = pts[j];
                        distance_fload = load_point.DistanceTo(pts[j]);
                    }
                }
                Floads.Add(closest_point_fload);
            }
            Vector4[] fload = new Vector4[nFload];
            // The kernel gets positions relative to the first node, with the input's z and w
            // carried through unchanged; e.g. a load snapped to (12,5) with the first node at
            // (2,0) is sent as (10,5).
            for (int i = 0; i < nFload; i++)
                fload[i] = new Vector4(Floads[i].X - A.X,
                    Floads[i].Y - A.Y,
                    load_s[i].z, load_s[i].w);
            // --Supports--
            List<Vector4> sup_s = new List<Vector4>();
            List<Point3d> supports = new List<Point3d>();
            DA.GetDataList(2, sup_s);
            int nsups = sup_s.Count;
            for(int i=0; i<nsups; i++)
            {
                Point3d sup_point = new Point3d(sup_s[i].x, sup_s[i].y, 0);
                double distance_sup = 1.0;
                Point3d closest_point_sup = pts[0];

                // Same nearest-node snapping as for loads, with the same 1.0 cutoff and first-node
                // fallback.
                for(int j=0;j<pts.Count;j++)
                {
                    if(sup_point.DistanceTo(pts[j]) < distance_sup)
                    {
                        closest_point_sup = pts[j];
                        distance_sup = sup_point.DistanceTo(pts[j]);
                    }
                }
                supports.Add(closest_point_sup);
            }
            Vector4[] sups = new Vector4[nsups];
            for (int i = 0; i < nsups; i++)
                sups[i] = new Vector4(supports[i].X-A.X,
                    supports[i].Y-A.Y,
                    sup_s[i].z,sup_s[i].w);

            // --settings--
            topos_settings settings = default(topos_settings);
            DA.GetData(3, ref settings);
            double p = settings.p;
            double v = settings.v;
            double r = settings.r;
            // The subdivision of each element is fixed at 1 and passed both to the kernel and to the
            // geometry builder so that the two agree.
            int ndopt = 1;
            double ratio = 0.0;
            DA.GetData(4, ref ratio);
            int[] passive = domain.passive;
            // initial the TFM
            OrthoTopOptKernel1mat TFM = new OrthoTopOptKernel1mat();
            // Init must come before Optimizer; a new kernel is created on every solve, so nothing
            // carries over between runs.
            TFM.Init(
              nelm_x, nelm_y,                               // discretizied design space
              v, r, p, ratio, ndopt,
              fload,                                        // load
              sups,                                         // supports
              passive);
            List<double> density = new List<double>();

            List<Point3d> fe = domain.fe;

            Topos_Geometry topos = new Topos_Geometry();

            // A flat rectangle in a world-XY-oriented plane through the first node, spanning to
            // the last node, becomes the reference surface the contour components cut against.
            Plane plane = Plane.WorldXY;
            plane.Origin = A;
            Rectangle3d rec = new Rectangle3d(plane, A, Z);

            List<NurbsSurface> srs = new List<NurbsSurface>();
            NurbsSurface test_surface = NurbsSurface.CreateFromCorners(
                rec.Corner(3), rec.Corner(2), rec.Corner(1), rec.Corner(0));
            List<Brep> closed = new List<Brep>();
            List<string> strCS = new List<string>();

            bool run = false;
            DA.GetData(5, ref run);
            // Without Run the density and geometry lists stay empty, yet an empty settings object
            // is still output, and the contour components then give no outlines.
            if (run)
            {
                // Order matters: Optimizer computes the design, GetDesign copies it into density
                // and the text lines, and the geometry builder must be initialized and built
                // before get_geometry appends into srs and closed.
                TFM.Optimizer();
                TFM.GetDesign(density, strCS);
                topos.Init(Dx, Dy, ndopt, density, fe);
                topos.build_geometry();
                topos.get_geometry(srs, closed);
            }

            Geometry_Settings geoset = new Geometry_Settings(srs, closed, test_surface, domain.c);
            DA.SetDataList(0, strCS);
            DA.SetDataList(1, density);
            DA.SetData(2, geoset);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Topos5.Properties.Resources.Icon_engine2; }
        }

        public override Guid ComponentGuid
        {
            // This Guid identifies the component in saved definitions and must stay unchanged.
            get { return new Guid("{40f457c2-3331-4915-b70b-a45350992521}"); }
        }

        public System.Drawing.Bitmap resources { get; set; }

        public System.Drawing.Bitmap Resource { get; set; }
    }
}
