/*
 * Grasshopper component that turns meshes and force vectors into a single VolumeLoad object.
 * Flattened meshes are paired with flattened vectors by index, and the last vector covers any
 * extra meshes. Vectors are scaled by 1000. VolumeLoad.AddLoad reports whether it took each mesh,
 * and a false result raises a warning that names the mesh's flat index. Empty input on either side
 * produces no output.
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
    public class tOposVolumeLoad: GH_Component
    {
        public tOposVolumeLoad()
            : base("Volume Load", "VL", "Creating volume load data acting on model. Volumetric load data will be applied on nodes as point load. Load value is dependent on number of elements that surrounds loaded node", "tOpos", "Model Creation")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Load Mesh", "LM", "Loading Volume. Node has to be inside this volume to be loaded.", GH_ParamAccess.tree);
            pManager.AddVectorParameter("Load Vector", "LV", "Loading vector for each volume in kN/m3. If not sufficient number of vectors will be applied comparing to volume data, last vector will be repeated to cover this gap.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Volume Load", "VL", "Ready Volume Load data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Mesh> meshTree = new GH_Structure<GH_Mesh>();
            GH_Structure<GH_Vector> vectree = new GH_Structure<GH_Vector>();
            DA.GetDataTree<GH_Mesh>(0, out meshTree);
            DA.GetDataTree<GH_Vector>(1, out vectree);

            var meshes = meshTree.FlattenData();
            var vectors = vectree.FlattenData();

            // The early return keeps the fallback index vectors.Count - 1 from being -1.
            if (meshes.Count == 0 || vectors.Count == 0)
            {
                return;
            }
            else
            {
                tOposCore.Model.Parameters.VolumeLoad vol = new tOposCore.Model.Parameters.VolumeLoad();

                for (int i = 0; i < meshes.Count; i++)
                {
                    // Example: 3 meshes with 2 vectors send i = 2 here, where it uses vectors[1].
                    if (vectors.Count - 1 < i)
                    {
                        // Multiplying by 1000 turns kN/m3 into N/m3. Here the last vector is reused.
                        if (!(vol.AddLoad(meshes[i].Value, vectors[vectors.Count - 1].Value * 1000)))
                        {
                            // A false return only adds a warning. The loop goes on, so the
                            // rejected mesh is simply left out of vol. The index i in the message
                            // is the flat index after flattening, not a branch index.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh " + i + " is not added as load, because is open. Only closed meshes can be used.");
                        }
                    }
                    else
                    {
                        // This is the same accept check as above, applied when a matching vector
                        // exists at index i.
                        if (!(vol.AddLoad(meshes[i].Value, vectors[i].Value * 1000)))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh " + i + " is not added as load, because is open. Only closed meshes can be used.");
                        }
                    }
                }
                
                // vol is output even if every mesh was rejected, so downstream components may
                // receive a VolumeLoad with no entries.
                DA.SetData(0, vol);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposVL;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{5c2cba66-c81d-4baa-afe0-5fe4d0be4f93}");
            }
        }
    }
}
