/*
 * Turns an outline curve plus optional void and solid curves into a discretised domain. The curves
 * go to NonRecDesignSpace through Init, designS and GetDesignSpace, called in that order, and the
 * first DesignSpace it returns is output. GetDesignSpace also fills PtRep, which DrawViewportWires
 * draws as small dark red points.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using Rhino.Geometry;
using Rhino;

namespace topos
{
    /// <summary>
    /// Self defined component TopOpt_DesignSpace
    /// </summary>
    public class TopOpt_DesignSpace : GH_Component
    {
        /// <summary>
        /// Preview points, refilled by each solve and read by DrawViewportWires between solves.
        /// </summary>
        protected List<Point3d> PtRep;
        public TopOpt_DesignSpace()
            : base("Design Space", "Discr", "Domain discretization", "TopOpt", "Settings")
        {
        }
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Geometry", "G", "The outline of the beam", GH_ParamAccess.item);
            pManager.AddCurveParameter("Geometry", "Voids", "The outline of the beam", GH_ParamAccess.list);
            pManager.AddCurveParameter("Geometry", "Solids", "The outline of the beam", GH_ParamAccess.list);
            // Voids and Solids may be left unconnected; their lists then stay empty and the solve
            // carries on.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Domain", "Domain", "Discretized design space");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve _GL = null;
            List<Curve> _oL = new List<Curve>();
            List<Curve> _sL = new List<Curve>();
            // PtRep is replaced before the outline is read, so a missing outline clears the
            // previous preview.
            PtRep = new List<Point3d>();

            if (!DA.GetData(0, ref _GL))
                return;

            DA.GetDataList(1, _oL);
            DA.GetDataList(2, _sL);

            NonRecDesignSpace ds = new NonRecDesignSpace();
            
            // Init takes the curves, designS works on them, and GetDesignSpace then fills DS and
            // PtRep, so the three calls must keep this order.
            ds.Init(_GL, _oL, _sL);
            ds.designS();
            
            List<DesignSpace> DS = new List<DesignSpace>();
            ds.GetDesignSpace(DS, PtRep);

            // Only the first design space is passed on, as a single item.
            DA.SetData(0, DS[0]);
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                return base.ClippingBox;
            }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args) 
        {
            base.DrawViewportMeshes(args);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // PtRep is null until the first solve runs, hence the check.
            if (PtRep != null)
                for (int i = 0; i < PtRep.Count; i++)
                    args.Display.DrawPoint(PtRep[i], Rhino.Display.PointStyle.Simple, 2, Color.DarkRed);

        }

        public override bool IsPreviewCapable
        {
            get
            {
                return base.IsPreviewCapable;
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
                return Topos5.Properties.Resources.Icon_DS;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{e0268ccb-0497-449b-8420-2de16b24c8ef}"); }
        }
        #region Instance Data
        public System.Drawing.Bitmap resources { get; set; }
        public System.Drawing.Bitmap Resource { get; set; }
        #endregion
    }
}
