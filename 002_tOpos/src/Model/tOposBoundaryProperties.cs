/*
 * Grasshopper component that gathers fixed meshes with densities, and void meshes, into one
 * BoundaryPropertiesBase object. All three inputs are optional. Fixed meshes are added one at a
 * time, each with a density paired by flat index, and the last density is reused for any extra
 * meshes. Void meshes are passed together in one list. The object is output only when at least one
 * group was added, so an empty component produces no data.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;


using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace tOpos.Model
{
    public class tOposBoundaryProperties: GH_Component
    {
        public tOposBoundaryProperties()
            : base("Boundary Properties", "BProp", "Gather all data about Fix/Void properties of the domain", "tOpos", "Model Creation")
        {

        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Fixed Mesh", "MF", "Fixed Boundary Meshes", GH_ParamAccess.tree);
            // This input is declared with list access but is read below with GetDataTree, like the
            // mesh inputs.
            pManager.AddNumberParameter("Density Pattern", "DP", "Densities for Fixed Boundary. One density per mesh. If parameter omitted, Density value will be taken from Boundary Component", GH_ParamAccess.list);
            pManager.AddMeshParameter("Void Mesh", "MV", "Void Boundary Meshes", GH_ParamAccess.tree);

            // Marking every input optional lets the component solve with any subset of inputs
            // connected, instead of stopping with a missing-input error.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Properties", "BP", "", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            tOposCore.Model.Parameters.BoundaryPropertiesBase BP = new tOposCore.Model.Parameters.BoundaryPropertiesBase();

            // This becomes true only when a fixed or void group is actually added. It decides
            // whether anything is output.
            Boolean somethingOut = false;

            GH_Structure<GH_Mesh> FixedMesh;
            GH_Structure<GH_Number> FixedDens;
            GH_Structure<GH_Mesh> VoidMesh;

            DA.GetDataTree<GH_Mesh>(0, out FixedMesh);
            DA.GetDataTree<GH_Number>(1, out FixedDens);
            DA.GetDataTree<GH_Mesh>(2, out VoidMesh);

            // Fixed meshes need at least one density; when only one of the two is given the whole
            // fixed group is skipped and an error is raised.
            if (FixedMesh.DataCount > 0 && FixedDens.DataCount > 0)
            {
                somethingOut = true;

                var meshes = FixedMesh.FlattenData();
                var dens = FixedDens.FlattenData();

                // Example: 4 meshes and 2 densities give meshes 0 and 1 their own densities, while
                // meshes 2 and 3 both get dens[1].
                for (int i = 0; i < meshes.Count; i++)
                {
                    if (dens.Count - 1 < i)
                    {
                        // Densities are passed unchanged, without the 1000 factor used by the load
                        // components.
                        BP.AddFixedBoundary(meshes[i].Value, dens[dens.Count - 1].Value);
                    }
                    else
                    {
                        BP.AddFixedBoundary(meshes[i].Value, dens[i].Value);
                    }
                }
            }
            else if (FixedMesh.DataCount > 0 || FixedDens.DataCount > 0)
            {
                // The error does not stop the solve, so void meshes are still processed and can
                // still produce output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No mesh for provided density or provide at least one Density parameter for mesh");
            }

            if (VoidMesh.DataCount > 0)
            {
                // Each GH_Mesh wrapper is unwrapped to its Mesh, and all void meshes go to
                // BoundaryPropertiesBase in a single call.
                BP.AddVoidBoundary(VoidMesh.FlattenData().Select(m => m.Value).ToList());
                somethingOut = true;
            }

            // When neither group was added, output 0 stays empty rather than carrying an empty
            // BoundaryPropertiesBase.
            if (somethingOut)
            {
                DA.SetData(0, BP);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposBP;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{40fbd152-55e3-493a-a968-8fb6722ec04e}");
            }
        }
    }
}
