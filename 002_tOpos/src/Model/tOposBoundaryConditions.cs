using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using tOposCore.Model.Parameters;

namespace tOpos.Model
{
    /// <summary>
    /// Gathers the support meshes and the four kinds of load into one BoundaryConditions. Every
    /// load input is optional; a model needs supports to be solved.
    /// </summary>
    public class tOposBoundaryConditions : GH_Component
    {
        public tOposBoundaryConditions()
            : base("Boundary Conditions", "BC", "Gather supports and loads acting on the model", "tOpos", "Model Creation")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Support Mesh", "S", "Nodes inside these meshes (or on them) are supported", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Point Load", "PL", "Point Load data", GH_ParamAccess.item);
            pManager.AddGenericParameter("Linear Load", "LL", "Linear Load data", GH_ParamAccess.item);
            pManager.AddGenericParameter("Surface Load", "SL", "Surface Load data", GH_ParamAccess.item);
            pManager.AddGenericParameter("Volume Load", "VL", "Volume Load data", GH_ParamAccess.item);
            // The loop starts at 1, so only the support mesh at index 0 stays required. Inserting
            // an input ahead of it changes which one is required.
            for (int i = 1; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Conditions", "BC", "Supports and loads for Model", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Mesh> supportTree;
            PointLoad pointLoad = null;
            LinearLoad linearLoad = null;
            SurfaceLoad surfaceLoad = null;
            VolumeLoad volumeLoad = null;
            DA.GetDataTree<GH_Mesh>(0, out supportTree);
            DA.GetData(1, ref pointLoad);
            DA.GetData(2, ref linearLoad);
            DA.GetData(3, ref surfaceLoad);
            DA.GetData(4, ref volumeLoad);

            // Null items are dropped and all branches are flattened into one list, so the tree
            // structure does not reach BoundaryConditions.
            List<Mesh> supports = supportTree.FlattenData().Where(m => m != null).Select(m => m.Value).ToList();
            if (supports.Count == 0)
            {
                // Without supports the output is left empty instead of passing on an unsolvable
                // model.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide at least one support mesh");
                return;
            }
            // The constructor takes the loads in the reverse of the input order: volume, surface,
            // linear, point. Keep the arguments in this order. Loads not supplied are passed as
            // null.
            DA.SetData(0, new BoundaryConditions(supports, volumeLoad, surfaceLoad, linearLoad, pointLoad));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposBC;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{8ce6558e-67bc-43de-8ee9-3f5862e00e17}");
            }
        }
    }
}
