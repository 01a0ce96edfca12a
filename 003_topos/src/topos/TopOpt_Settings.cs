using System;
using Grasshopper.Kernel;

namespace topos
{
    /// <summary>
    /// Self defined component TopOpt_Settings
    /// </summary>
    public class TopOpt_Settings : GH_Component
    {
        public TopOpt_Settings()
            : base("Settings", "Settings", "Optimization settings", "TopOpt", "Settings")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Volume fraction", "v", "Volume fraction of the 1st material", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Volume fraction 2", "v2", "Volume fraction of the 2nd material (TenCom.2Mat only)", GH_ParamAccess.item, 0.2);
            pManager.AddNumberParameter("Penalty", "p", "Penalty of intermediate densities", GH_ParamAccess.item, 3.0);
            pManager.AddNumberParameter("Filter radius", "r", "Filter radius in elements", GH_ParamAccess.item, 1.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Settings", "Settings", "Optimization settings");
        }

        /// <summary>
        /// Bundles the inputs into the topos_settings the optimizers read from their Settings input.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double _v = 0, _v2 = 0, _p = 0, _r = 0;
            DA.GetData(0, ref _v);
            DA.GetData(1, ref _v2);
            DA.GetData(2, ref _p);
            DA.GetData(3, ref _r);

            DA.SetData(0, new topos_settings(_v, _v2, _p, _r));
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Topos5.Properties.Resources.Icon_settings;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{a11bee47-c9c8-4301-b504-b89e3386f29b}"); }
        }
    }
}
