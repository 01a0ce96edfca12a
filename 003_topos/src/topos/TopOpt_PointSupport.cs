/*
 * Turns points into support records for the optimiser, one Vector4 per fixed direction per point:
 * x, y, direction index (0 for x, 1 for y) and allowed displacement. Settings lists shorter than
 * the point list are padded with their last value. Each point also adds a triangle to L and a
 * label to T at the same index. L and T persist across the iterations of one solution and are
 * drawn by DrawViewportMeshes.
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
    /// Self defined component TopOpt_PointSupport
    /// </summary>
    public class TopOpt_PointSupport : GH_Component
    {
        /// <summary>
        /// Triangle markers, one per input point; the entry in T at the same index is its label.
        /// </summary>
        protected List<Polyline> L;
        protected List<string> T;
        public TopOpt_PointSupport()
            : base("Support Point", "Suppport", "Applies a support in a point", "TopOpt", "Settings")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Point", "Point(s) to apply support", GH_ParamAccess.list);
            // The defaults are x free, y fixed and displacement 0.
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
            List<Point3d> _Pts = new List<Point3d>();
            List<bool> _dx = new List<bool>();
            List<bool> _dy = new List<bool>();
            List<double> _d = new List<double>(); 

            // Reset comes before the inputs are read, so an early return on iteration 0 leaves no
            // preview of the previous solution.
            if (DA.Iteration == 0)
            {
                L = new List<Polyline>();
                T = new List<string>();
            }

            if (!DA.GetDataList(0, _Pts))
                return;
            if (!DA.GetDataList(1, _dx))
                return;
            if (!DA.GetDataList(2, _dy))
                return;
            if (!DA.GetDataList(3, _d))
                return;

            int _np = _Pts.Count;
            int _nx = _dx.Count;
            int _ny = _dy.Count;
            int _nd = _d.Count;


            // Padding example: three points with d {0.5} give d {0.5,0.5,0.5}.
            if (_nx < _np)
                for (int i = _nx; i < _np; i++)
                    _dx.Add(_dx[i - 1]);

            if (_nd < _np)
                for (int i = _nd; i < _np; i++)
                    _d.Add(_d[i - 1]);

            if (_ny < _np)
                for (int i = _ny; i < _np; i++)
                    _dy.Add(_dy[i - 1]);

            // The capacity is only a starting size: a point fixed in both directions adds two
            // records, so S can hold up to twice the point count.
            List<Vector4> S = new List<Vector4>(_np);
            bool _xfree = true;
            // The triangle's lower corners lie 0.35 down and 0.35 to either side of the point.
            Vector3d _vRight = new Vector3d(0.35, -0.35, 0);
            Vector3d _vLeft = new Vector3d(-0.35, -0.35, 0);

            for (int i = 0; i < _np; i++)
            {
                // _xfree is reset for each point, since it only tracks the current one.
                _xfree = true;

                // Four vertices, with the first repeated last, close the triangle.
                List<Point3d> _MyPts = new List<Point3d>(4);
                _MyPts.Add(_Pts[i]);

                Line _l = new Line(_Pts[i], _vRight);
                Line _l2 = new Line(_Pts[i], _vLeft);

                _MyPts.Add(_l.To);
                _MyPts.Add(_l2.To);
                _MyPts.Add(_Pts[i]);
                
                L.Add(new Polyline(_MyPts));

                // Records for x and y are added in that order, with z set to 0 and 1.
                if (!_dx[i])
                {
                    S.Add(new Vector4(_Pts[i].X, _Pts[i].Y, 0, _d[i]));
                    _xfree = false;
                }
                // "x,y" means both are fixed and "y" means only y is fixed. "x" is added whenever
                // y is free, which keeps T aligned with L even for a point with no record.
                if (!_dy[i])
                {
                    S.Add(new Vector4(_Pts[i].X, _Pts[i].Y, 1, _d[i]));
                    if (!_xfree)
                        T.Add("x,y");
                    else
                        T.Add("y");
                }
                else
                    T.Add("x");

            }

            // The output is flat, and one point may give zero, one or two records.
            DA.SetDataList(0, S);
        }


  
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Topos5.Properties.Resources.Icon_supP;
            }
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
            // L and T grow together in SolveInstance, so T[i] always labels L[i].
            if (L != null)
                for (int i = 0; i < L.Count; i++)
                {
                    args.Display.DrawPolyline(L[i], Color.DarkRed, 1);
                    args.Display.Draw2dText(T[i], Color.DarkRed, L[i].CenterPoint(), true);
                }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{7be804a2-8dad-4670-97f8-024409ba8112}"); }
        }
        #region Instance Data
        public System.Drawing.Bitmap resources { get; set; }
        public System.Drawing.Bitmap Resource { get; set; }
        #endregion
    }
}
