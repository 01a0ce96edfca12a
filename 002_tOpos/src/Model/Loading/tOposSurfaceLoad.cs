/*
 * Grasshopper component that turns meshes and scalar load values into a single SurfaceLoad object.
 * Meshes and numbers are flattened, and mesh i is paired with value i. The last value is reused
 * once the values run out. Each value is scaled by 1000 before it is added. Only a magnitude is
 * passed for each mesh, so any direction is decided inside SurfaceLoad. Empty input on either side
 * leaves the output unset.
 */
using System;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace tOpos.Model.Loading
{
    public class tOposSurfaceLoad: GH_Component
    {
        public tOposSurfaceLoad()
            : base("Surface Load", "SL", "Creating surface load data acting on model. Surface load data will be applied on nodes as point load. Load direction is dependent on surface curvature (normal vectors)", "tOpos", "Model Creation")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Load Surface", "LS", "Loading Surface. Closes node to the surface will be loaded.", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Load Value", "LV", "Loading value for each surface in kN/m2. Values will be applied on normal surface vector based on closest node. If not sufficient number of values will be applied comparing to point data, last vector will be repeated to cover this gap.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Surface Load", "SL", "Ready Surface Load data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Mesh> meshTree = new GH_Structure<GH_Mesh>();
            GH_Structure<GH_Number> valuesTree = new GH_Structure<GH_Number>();
            DA.GetDataTree<GH_Mesh>(0, out meshTree);
            DA.GetDataTree<GH_Number>(1, out valuesTree);

            // The number tree is flattened in the same way as the meshes, so values are matched to
            // meshes by flat index alone.
            var meshes = meshTree.FlattenData();
            var values = valuesTree.FlattenData();

            // Both lists must hold at least one item. Otherwise the reuse of values[values.Count -
            // 1] below would have no element to read.
            if (meshes.Count == 0 || values.Count == 0)
            {
                return;
            }
            else
            {
                tOposCore.Model.Parameters.SurfaceLoad surf = new tOposCore.Model.Parameters.SurfaceLoad();

                for (int i = 0; i < meshes.Count; i++)
                {
                    // Example: 4 meshes and 1 value means meshes 1 to 3 all receive values[0] *
                    // 1000.
                    if (values.Count - 1 < i)
                    {
                        // The value is given in kN/m2, so the factor 1000 turns it into N/m2.
                        surf.AddLoad(meshes[i].Value, values[values.Count - 1].Value * 1000);
                    }
                    else
                    {
                        surf.AddLoad(meshes[i].Value, values[i].Value * 1000);
                    }
                }

                // The SurfaceLoad is output even though nothing here checks whether AddLoad
                // accepted each mesh.
                DA.SetData(0, surf);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposSL;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{623E24A8-EFDF-466A-B10D-B118C91F3C26}");
            }
        }
    }
}
