/*
 * Turns curves into support records for the optimiser. Each curve is divided into points about one
 * unit apart, and at each point every fixed direction adds a Vector4 of x, y, direction index (0
 * for x, 1 for y) and allowed displacement. Settings lists shorter than the curve list are padded
 * with their last value. Each point also adds a triangle to L and a label to T at the same index
 * for DrawViewportMeshes. Both are reset only on iteration 0, so the preview gathers the points of
 * every iteration in one solution.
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
    /// Self defined component TopOpt_LineSupports
    /// </summary>
    public class TopOpt_LineSupports : GH_Component
    {
        /// <summary>
        /// One triangle marker per division point across all iterations; T holds its label at the
        /// same index.
        /// </summary>
        protected List<Polyline> L;
        protected List<string> T;
        public TopOpt_LineSupports()
            : base("Support Line", "SuppportLine", "Applies supports along a line", "TopOpt", "Settings")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Line", "Line", "Line(s) to apply supports", GH_ParamAccess.list);
            // With the defaults (x free, y fixed, displacement 0), a curve on its own gives y
            // supports only.
            pManager.AddBooleanParameter("Dof x", "Dof x", "Freedom in x dir (true=free, false=fixed)", GH_ParamAccess.list, true);
            pManager.AddBooleanParameter("Dof y", "Dof y", "Freedom in y dir (true=free, false=fixed)", GH_ParamAccess.list, false);
            pManager.AddNumberParameter("Displacement", "d", "Allowed displacement", GH_ParamAccess.list, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Supports", "S", "Supports out", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> _lines = new List<Curve>();
            List<bool> _dx = new List<bool>();
            List<bool> _dy = new List<bool>();
            List<double> _d = new List<double>();
            List<Point3d> PtRep = new List<Point3d>();

            // This reset comes before the inputs are read, so if the first iteration stops early
            // the old markers are already gone.
            if (DA.Iteration == 0)
            {
                L = new List<Polyline>();
                T = new List<string>();
            }


            if (!DA.GetDataList(0, _lines))
                return;

            if (!DA.GetDataList(1, _dx))
                return;

            if (!DA.GetDataList(2, _dy))
                return;

            if (!DA.GetDataList(3, _d))
                return;
            
            int _np = _lines.Count;
            int _nx = _dx.Count;
            int _ny = _dy.Count;
            int _nd = _d.Count;


            // Padding repeats the last value: with three curves, Dof x {false} becomes
            // {false,false,false} and {true,false} becomes {true,false,false}.
            if (_nx < _np)
                for (int i = _nx; i < _np; i++)
                    _dx.Add(_dx[i-1]);

            if (_nd < _np)
                for (int i = _nd; i < _np; i++)
                    _d.Add(_d[i - 1]);

            if (_ny < _np)
                for (int i = _ny; i < _np; i++)
                    _dy.Add(_dy[i - 1]);

            List<Vector4> _supports = new List<Vector4>();
            bool _xfree = true;
            // These are the offsets of the triangle's lower corners, 0.35 down and 0.35 to either
            // side.
            Vector3d _vRight = new Vector3d(0.35, -0.35, 0);
            Vector3d _vLeft = new Vector3d(-0.35, -0.35, 0);

            for (int i = 0; i < _np; i++)
            {
                // Rounded curve length sets the segment count, at least 1. The result is k+1
                // points, including both ends, or k on a closed curve.
                int _k = Math.Max(1, Convert.ToInt32(_lines[i].GetLength()));
                var _pts = _lines[i].DivideByCount(_k, true);
                
                for (int j = 0; j < _pts.Length; j++)
                {
                    // _xfree turns false once x has been fixed. It only picks the label.
                    _xfree = true;
                    Point3d  _p = new Point3d(_lines[i].PointAt(_pts[j]));

                    // Point, lower right, lower left, then the point again, which closes the
                    // outline.
                    List<Point3d> _pt = new List<Point3d>(4);
                    _pt.Add(_p);

                    Line _l = new Line(_p, _vRight);
                    Line _l2 = new Line(_p, _vLeft);
                    
                    _pt.Add(_l.To);
                    _pt.Add(_l2.To);
                    _pt.Add(_p);
                    L.Add(new Polyline(_pt)); 

                    // A point fixed in both directions gives two records, x first and then y.
                    if (!_dx[i])
                    {
                        _supports.Add(new Vector4(_p.X, _p.Y, 0, _d[i]));
                        _xfree = false;
                    }
                    // The label depends on _dx only when y is fixed. A point free in y is labelled
                    // "x" whatever _dx says, so T gains exactly one entry for each triangle in L.
                    if (!_dy[i])
                    {
                        _supports.Add(new Vector4(_p.X, _p.Y, 1, _d[i]));
                        if(!_xfree)
                            T.Add("x,y");
                        else
                            T.Add("y");
                    }
                    else
                        T.Add("x");

                }
            }
            // Records from all curves go out as one flat list, and the optimisation component
            // later snaps each x and y to its nearest node.
            DA.SetDataList(0, _supports);
       }

        public override BoundingBox ClippingBox
        {
            get
            {
                return base.ClippingBox;
            }
        }

        public override bool IsPreviewCapable
        {
            get
            {
                return true;
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);
            if (L != null)
                for (int i = 0; i < L.Count; i++)
                {
                    args.Display.DrawPolyline(L[i], Color.DarkRed, 1);
                    // Each label is drawn as screen text at its triangle's CenterPoint.
                    args.Display.Draw2dText(T[i], Color.DarkRed, L[i].CenterPoint(), true);
                }
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Topos5.Properties.Resources.Icon_supL;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{99a523d0-99d4-4802-aff1-6302a747d877}"); }
        }
        #region Instance Data
        public System.Drawing.Bitmap resources { get; set; }
        public System.Drawing.Bitmap Resource { get; set; }
        #endregion
    }
}
