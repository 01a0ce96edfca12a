/*
 * Runs a 2D topology optimisation on a discretised domain. The domain, forces, supports and
 * settings are read first, and each force and support point is snapped to its nearest domain node
 * and shifted to coordinates relative to the first node. All of this, with the domain's passive
 * list, goes to TopOptKernel.Init. Only when Run is true are Optimizer and GetDesign called and
 * their densities turned into surfaces and breps through Topos_Geometry. A Geometry_Settings
 * bundle holding a base surface over the whole domain is output either way.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using Rhino.Geometry;
using Rhino.Display;
using Rhino;
using Rhino.DocObjects;

namespace topos
{
    /// <summary>
    /// Self defined component TopOpt_Component
    /// </summary>
    public class TopOpt_Component : GH_Component
    {
        public TopOpt_Component()
          : base("2D Optimization", "TopOpt", "2D Topology Optimization", "TopOpt", "Optimization")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Force and Supports are read as lists of Vector4: a point's x and y, then two values
            // that are passed on unchanged.
            pManager.AddGenericParameter("Domain", "Domain", "Discretized design space", GH_ParamAccess.item);
            pManager.AddGenericParameter("Force", "Force", "Force input", GH_ParamAccess.list);
            pManager.AddGenericParameter("Supports", "Supports", "Supports input", GH_ParamAccess.list);
            pManager.AddGenericParameter("Settings", "Settings", "Optimization settings", GH_ParamAccess.item);
            // Run defaults to false, so the optimiser stays idle until it is switched on.
            pManager.AddBooleanParameter("Boolean", "Run", "Run the optimization",GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Out", "Out", "out", GH_ParamAccess.item);
            pManager.Register_DoubleParam("Density", "D", "Resulting density distribution", GH_ParamAccess.list);
            pManager.Register_GenericParam("Geometry", "Geometry", "Geometry settings", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            DesignSpace _DS = default(DesignSpace);
            if (!DA.GetData(0, ref _DS))
                return;

            // The first and last nodes are taken as opposite corners, and their x and y spans,
            // rounded to the nearest integer, become the element counts at one element per unit.
            // Nodes from (0,0) to (60,20) give 60 by 20 elements.
            var _nodes = _DS.nodes;
            Point3d pt1 = _nodes[0];
            Point3d pt2 = _nodes[_nodes.Count -1];

            double _nelx = pt2.X - pt1.X;
            double _nely = pt2.Y - pt1.Y;

            int _nx = Convert.ToInt32(_nelx);
            int _ny = Convert.ToInt32(_nely);

            //Forces
            List<Vector4> _f = new List<Vector4>();
            List<Point3d> _T = new List<Point3d>();
            DA.GetDataList(1, _f);
            int _ff = _f.Count;

            // A node wins only if it is closer than the best so far, starting from 1. A force at
            // (3.2,4.9) on a unit grid snaps to (3,5), and a force with no node within 1 falls
            // back to the first node.
            for (int i = 0; i < _ff; i++)
            {
                Point3d _f1 = new Point3d(_f[i].x, _f[i].y, 0);
                double _d = 1;
                Point3d _candidate = _nodes[0];
                for (int j = 0; j < _nodes.Count; j++)
                    if (_f1.DistanceTo(_nodes[j]) < _d)
                    {
                        _candidate = _nodes[j];
                        _d = _f1.DistanceTo(_nodes[j]);
                    }

                _T.Add(_candidate);
            }

            // Each force becomes its node's offset from the first node plus its two passed-through
            // values: node (13,5) with first node (10,0) gives (3,5,z,w).
            Vector4[] _F = new Vector4[_ff];
            for (int i = 0; i < _ff; i++)
                _F[i] = new Vector4(_T[i].X - pt1.X, _T[i].Y - pt1.Y, _f[i].z, _f[i].w);

            //Supports
            List<Vector4> _S = new List<Vector4>();
            List<Point3d> _U = new List<Point3d>();

            DA.GetDataList(2, _S);
            int _sd = _S.Count;

            // Supports snap to nodes by the same rule as forces.
            for (int i = 0; i < _sd; i++)
            {
                Point3d _s1 = new Point3d(_S[i].x, _S[i].y, 0);
                double _d = 1;
                Point3d _candidate = _nodes[0];
                for (int j = 0; j < _nodes.Count; j++)
                    if (_s1.DistanceTo(_nodes[j]) < _d)
                    {
                        _candidate = _nodes[j];
                        _d = _s1.DistanceTo(_nodes[j]);
                    }

                _U.Add(_candidate);
            }

            // The support components set z to the direction index (0 for x, 1 for y) and w to the
            // displacement, and both are kept as they are.
            Vector4[] _Supp = new Vector4[_sd];
            for (int i = 0; i < _sd; i++)
                _Supp[i] = new Vector4(_U[i].X - pt1.X, _U[i].Y - pt1.Y, _S[i].z, _S[i].w);

            // The settings values go to Init in the order v, r, p, not the order they are read in.
            topos_settings _TS = default(topos_settings);
            DA.GetData(3, ref _TS);
            double _p = _TS.p;
            double _v = _TS.v;
            double _r = _TS.r;

            int _ndopt = 1;
            int[] _pass = _DS.passive;

            // Init runs on every solve, whether or not Run is set, and Optimizer and GetDesign are
            // only called after it.
            TopOptKernel engine = new TopOptKernel();
            engine.Init(_nx, _ny, _v, _r, _p, _ndopt, _F, _Supp, _pass);

            bool _opt = false;
            DA.GetData(4, ref _opt);

            List<Point3d> _fe = _DS.fe;

            List<double> _rho = new List<double>();

            Topos_Geometry _topos = new Topos_Geometry();

            // The rectangle lies on the world XY plane moved to the first node, and its corners
            // taken in order 3,2,1,0 make the base surface, which is built even when Run is off.
            Plane _rectPlane = Plane.WorldXY;
            _rectPlane.Origin = pt1;
            Rectangle3d _RectD = new Rectangle3d(_rectPlane, pt1, pt2);
            List<NurbsSurface> _ns = new List<NurbsSurface>();
            NurbsSurface surBase = NurbsSurface.CreateFromCorners(_RectD.Corner(3), _RectD.Corner(2), _RectD.Corner(1), _RectD.Corner(0));
            List<Brep> _breps = new List<Brep>();

            List<string> _out = new List<string>();

            // The optimisation runs inside this solve, so the component blocks until it ends; with
            // Run off, the text, density, surface and brep lists stay empty.
            if (_opt)
            {
                engine.Optimizer();
                engine.GetDesign(_rho, _out);
                // Topos_Geometry gets the unrounded spans, while the kernel got the rounded
                // counts.
                _topos.Init(_nelx, _nely, _ndopt, _rho, _fe);
                _topos.build_geometry();
                _topos.get_geometry(_ns, _breps);
            }

            Geometry_Settings geom_s = new Geometry_Settings(_ns, _breps, surBase, _DS.c);


  
            DA.SetDataList(0, _out);
            DA.SetDataList(1, _rho);
            DA.SetData(2, geom_s);
           
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Topos5.Properties.Resources.Icon_engine1;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{243f3e6a-a87a-45bd-b5d0-f7f9cb7e4ff9}"); }
        }
        #region Instance Data
        public System.Drawing.Bitmap resources { get; set; }
        public System.Drawing.Bitmap Resource { get; set; }
        #endregion
    }
}
