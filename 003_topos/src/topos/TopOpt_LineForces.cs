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
    /// Self defined component TopOpt_LineForces
    /// </summary>
    public class TopOpt_LineForces : GH_Component
    {
        /// <summary>
        /// Arrow lines for the viewport preview, one per sampled point. The list is replaced on the
        /// first iteration of a solve and appended to on later iterations, so it holds arrows from
        /// every data branch of the current solution.
        /// </summary>
        private List<Line> L;
        public TopOpt_LineForces()
            : base("Force Line", "ForceLine", "Applies forces along a line", "TopOpt", "Settings")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Line", "Line", "Line(s) to apply forces", GH_ParamAccess.list);
            pManager.AddVectorParameter("Direction", "Dir", "Vector(s) describing the forces", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Forces", "F", "Forces out", GH_ParamAccess.list);
        }

        /// <summary>
        /// Samples each curve at roughly unit spacing and emits one force per sample as (x, y, dx,
        /// dy). The Z components of points and vectors are dropped.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> _lines = new List<Curve>();
            List<Vector3d> _dir = new List<Vector3d>();

            // The preview list is reset here and not every call, because SolveInstance runs once
            // per branch. Resetting each time would keep only the last branch's arrows.
            if(DA.Iteration == 0)
                L = new List<Line>();

            if (!DA.GetDataList(0, _lines))
                return;

            if (!DA.GetDataList(1, _dir))
                return;

            int _n = _lines.Count;
            int _m = _dir.Count;
            
            // When fewer directions than lines are given, the last direction is repeated. For 3
            // lines and 1 vector, all three use that vector. An empty direction list never gets
            // here, since GetDataList returns false for it.
            if (_m < _n)
                for (int i = _m; i < _n;i++ )
                    _dir.Add(_dir[i - 1]);

            List<Vector4> _forces = new List<Vector4>();

            for (int i = 0; i < _n; i++)
            {
                // One segment per unit of length, rounded to the nearest integer. A 4.6 long curve
                // gives 5 segments and 6 points, ends included. A curve shorter than 0.5 still gets
                // 1 segment; a closed curve gives one point less, its end being its start.
                int _k = Math.Max(1, Convert.ToInt32(_lines[i].GetLength()));
                var _pts = _lines[i].DivideByCount(_k, true);

                for (int j = 0; j < _pts.Length; j++)
                {
                    Point3d _p = new Point3d(_lines[i].PointAt(_pts[j]));
                    _forces.Add(new Vector4(_p.X, _p.Y, _dir[i].X, _dir[i].Y));
                    Line _l = new Line(_p, _dir[i]);
                    // The arrow is shifted back by its own vector, so the tip lands on the load
                    // point.
                    _l.Transform(Rhino.Geometry.Transform.Translation(-_dir[i]));
                    L.Add(_l);
                }
            
            }
            DA.SetDataList(0, _forces);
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
                    args.Display.DrawArrow(L[i], Color.DarkRed);
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Topos5.Properties.Resources.Icon_forceL;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{1b09dff3-e380-4e41-b532-8e2c32813926}"); }
        }
        #region Instance Data
        public System.Drawing.Bitmap resources { get; set; }
        public System.Drawing.Bitmap Resource { get; set; }
        #endregion
    }
}
