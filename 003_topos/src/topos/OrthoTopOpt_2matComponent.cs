/*
 * Two-material counterpart of the tension-compression optimization component. It prepares the
 * domain, loads and supports exactly as the one-material component does, but hands them, plus the
 * extra settings value w, to OrthoTopOptKernel2mat. When Run is true the kernel returns three
 * density fields: first material, second material and void. Each field is turned into geometry by
 * its own Topos_Geometry instance. All three builders append to the same surface and brep lists,
 * so their call order decides which index holds which field, and the two-material contour
 * component relies on that order.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace topos
{
    public class OrthoTopOpt_2matComponent : GH_Component
    {
        public OrthoTopOpt_2matComponent () : base("TenCom.2Mat", "TenCom.2Mat",
            "Tension-Compression Topology Optimization with 2 materials",
            "TopOpt", "Optimization")
        {
        }

        /// <summary>
        /// Registration order fixes the indices SolveInstance reads: 0 domain, 1 loads, 2 supports,
        /// 3 settings, 4 ratio (default 20), 5 Run (default false).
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

        protected override void RegisterOutputParams (GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Out", "Out", "out", GH_ParamAccess.item);
            // Outputs 1 and 2 carry the first- and second-material densities; the void field feeds
            // only the geometry and is not output.
            pManager.Register_DoubleParam("Density","Density.1Mat", "Resulting density distribution-1st material", GH_ParamAccess.list);
            pManager.Register_DoubleParam("Density", "Density.2Mat", "Resulting density distribution", GH_ParamAccess.list);
            pManager.Register_GenericParam("Geometry", "Geometry", "Geometry settings", GH_ParamAccess.item);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            DesignSpace domain = default(DesignSpace);

            if (!DA.GetData(0, ref domain))
                return;

            // The first and last nodes are opposite grid corners, and element counts are their
            // spans rounded to the nearest integer, e.g. (0,0) to (30,10) gives 30 by 10.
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

                // Keeps the node strictly nearer than 1.0 and than any earlier match; if none is
                // that close, the first node is used.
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
            // Positions become offsets from the first node while z and w pass through unchanged,
            // e.g. (12,5) with the first node at (2,0) becomes (10,5).
            for (int i = 0; i < nFload; i++)
                fload[i] = new Vector4(Floads[i].X - A.X,
                    Floads[i].Y - A.Y,
                    load_s[i].z, load_s[i].w);
            // --Supports--
            List<Vector4> sup_s = new List<Vector4>();
            List<Point3d> supports = new List<Point3d>();
            DA.GetDataList(2, sup_s);
            int nsups = sup_s.Count;
            for (int i = 0; i < nsups; i++)
            {
                Point3d sup_point = new Point3d(sup_s[i].x, sup_s[i].y, 0);
                double distance_sup = 1.0;
                Point3d closest_point_sup = pts[0];

                // Same nearest-node snapping as for loads, with the same 1.0 cutoff and first-node
                // fallback.
                for (int j = 0; j < pts.Count; j++)
                {
                    if (sup_point.DistanceTo(pts[j]) < distance_sup)
                    {
                        closest_point_sup = pts[j];
                        distance_sup = sup_point.DistanceTo(pts[j]);
                    }
                }
                supports.Add(closest_point_sup);
            }
            Vector4[] sups = new Vector4[nsups];
            for (int i = 0; i < nsups; i++)
                sups[i] = new Vector4(supports[i].X - A.X,
                    supports[i].Y - A.Y,
                    sup_s[i].z,sup_s[i].w);

            // --settings--
            topos_settings settings = default(topos_settings);
            DA.GetData(3, ref settings);
            double p = settings.p;
            double v = settings.v;
            double w = settings.w;
            double r = settings.r;
            // ndopt goes both to the kernel and to all three geometry builders, so their
            // subdivision agrees.
            int ndopt = 1;
            double ratio = 0.0;
            DA.GetData(4, ref ratio);
            int[] passive = domain.passive; // different here comparing with desgin space!
            Plane plane = Plane.WorldXY;
            plane.Origin = A;
            Rectangle3d rec = new Rectangle3d(plane, A, Z);
            // Unlike the one-material kernel, Init here also takes w, placed right after v.
            OrthoTopOptKernel2mat TFM = new OrthoTopOptKernel2mat();
            TFM.Init(
              nelm_x, nelm_y,                               // discretizied design space
              v, w, r, p, ratio, ndopt,
              fload,                                        // load
              sups,                                         // supports
              passive);
            List<double> density_1mat = new List<double>();
            List<double> density_2mat = new List<double>();
            List<double> density_void = new List<double>();

            List<Point3d> fe = domain.fe;

            List<NurbsSurface> srs = new List<NurbsSurface>();
            NurbsSurface test_surface = NurbsSurface.CreateFromCorners(
              rec.Corner(3), rec.Corner(2), rec.Corner(1), rec.Corner(0));
            List<Brep> closed = new List<Brep>();
            List<string> strCS = new List<string>();

            Topos_Geometry topos = new Topos_Geometry();
            Topos_Geometry topos_1mU = new Topos_Geometry();
            Topos_Geometry topos_2mU = new Topos_Geometry();

            bool run = false;
            DA.GetData(5, ref run);
            // Without Run the lists stay empty, and the contour component reading s[1], s[2] and
            // breps 4 to 11 then gives no outlines.
            if (run)
            {
                // Optimizer must run before GetDesign, which fills all three density lists and the
                // text lines in one call.
                TFM.Optimizer();
                TFM.GetDesign(density_1mat, density_2mat, density_void, strCS);
                // The void field is built first, so its surface lands at s[0] with its breps ahead
                // of the others; the first material follows at s[1] and the second at s[2].
                topos.Init(Dx, Dy, ndopt, density_void, fe);
                topos.build_geometry();
                topos.get_geometry(srs, closed);
                topos_1mU.Init(Dx, Dy, ndopt, density_1mat, fe);
                topos_1mU.build_geometry();
                topos_1mU.get_geometry(srs, closed);
                topos_2mU.Init(Dx, Dy, ndopt, density_2mat, fe);
                topos_2mU.build_geometry();
                topos_2mU.get_geometry(srs, closed);
            }

            // The geometry of all three fields travels in this one object, together with the
            // reference rectangle and domain.c.
            Geometry_Settings geoset = new Geometry_Settings(srs, closed, test_surface, domain.c);
            DA.SetDataList(0, strCS);
            DA.SetDataList(1, density_1mat);
            DA.SetDataList(2, density_2mat);
            DA.SetData(3, geoset);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Topos5.Properties.Resources.Icon_engine3; }
        }

        public override Guid ComponentGuid
        {
            // This Guid identifies the component in saved definitions and must stay unchanged.
            get { return new Guid("{095ac336-4b35-40ec-9907-9099de1bed92}"); }
        }

        public System.Drawing.Bitmap resources { get; set; }

        public System.Drawing.Bitmap Resource { get; set; }
    }
}
