using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace tOpos.Model
{
    /// <summary>
    /// Gathers the meshes that make up the design domain, each with its starting density, and the
    /// material, into one BoundaryDomain.
    /// </summary>
    public class tOposBoundaryDomain : GH_Component
    {
        public tOposBoundaryDomain()
            : base("Boundary Domain", "BDom", "Define design domain and material of the model", "tOpos", "Model Creation")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Domain Mesh", "DM", "Closed meshes of the design domain", GH_ParamAccess.tree);
            // With nothing connected, the single default 0.5 applies to every mesh.
            pManager.AddNumberParameter("Density", "D", "Starting density for each mesh. If not sufficient number of densities will be applied comparing to mesh data, last density will be repeated to cover this gap.", GH_ParamAccess.list, 0.5);
            // Neither material value is range-checked here.
            pManager.AddNumberParameter("Young Modulus", "E", "Young modulus of the material in MPa (N/mm2)", GH_ParamAccess.item, 210000);
            pManager.AddNumberParameter("Poisson Ratio", "Nu", "Poisson ratio of the material", GH_ParamAccess.item, 0.3);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Domain", "BD", "Domain data for Model", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Mesh> meshTree;
            List<double> densities = new List<double>();
            double young = 0;
            double poisson = 0;
            DA.GetDataTree<GH_Mesh>(0, out meshTree);
            DA.GetDataList(1, densities);
            DA.GetData(2, ref young);
            DA.GetData(3, ref poisson);

            // Null items are dropped and branches are flattened, so densities pair with meshes in
            // flattened order.
            List<Mesh> meshes = meshTree.FlattenData().Where(m => m != null).Select(m => m.Value).ToList();
            // Also guards the index Count - 1 below, which would be -1 for an empty list.
            if (meshes.Count == 0 || densities.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide at least one domain mesh and one density");
                return;
            }

            // Surplus meshes reuse the last density.
            List<double> meshDensity = meshes.Select((m, i) => densities[Math.Min(i, densities.Count - 1)]).ToList();
            // Example: four meshes with densities 0.3 and 0.6 get 0.3, 0.6, 0.6, 0.6. Densities
            // beyond the mesh count are ignored.
            DA.SetData(0, new tOposCore.Model.Parameters.BoundaryDomain(meshes, meshDensity, young, poisson));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposBD1;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{c61cc400-6304-465b-a039-0848b0dbdb1a}");
            }
        }
    }
}
