/*
 * Grasshopper component that turns curves and force vectors into a single LinearLoad object. Both
 * input trees are flattened, and curve i is paired with vector i. When there are fewer vectors
 * than curves, the last vector is reused for the remaining curves. Each vector is multiplied by
 * 1000 before being added. The filled LinearLoad goes out as one generic item, and nothing is
 * output when either input is empty.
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
    public class tOposLinearLoad: GH_Component
    {
        public tOposLinearLoad()
            : base("Linear Load", "LL", "Creating linear load data acting on model. Linear load data will be applied on the closes to line nodes.", "tOpos", "Model Creation")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Load Line", "LL", "Loading line (curve). Closes node to the line will be loaded.", GH_ParamAccess.tree);
            pManager.AddVectorParameter("Load Vector", "LV", "Loading vector for each line (curve) in kN/m. If not sufficient number of vectors will be applied comparing to point data, last vector will be repeated to cover this gap.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Volume Load", "LL", "Ready Linear Load data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Curve> curvetree = new GH_Structure<GH_Curve>();
            GH_Structure<GH_Vector> vectree = new GH_Structure<GH_Vector>();
            DA.GetDataTree<GH_Curve>(0, out curvetree);
            DA.GetDataTree<GH_Vector>(1, out vectree);

            // Flattening drops the branch structure, so pairing depends only on the position of an
            // item across all branches, not on which branch it came from.
            var curves = curvetree.FlattenData();
            var vectors = vectree.FlattenData();

             // Returning here leaves the output unset. It also guarantees that vectors.Count - 1
             // is a valid index in the loop below.
             if (curves.Count == 0 || vectors.Count == 0)
             {
                return;
             }else
             {
                 tOposCore.Model.Parameters.LinearLoad lin = new tOposCore.Model.Parameters.LinearLoad();

                 for (int i = 0; i < curves.Count; i++)
                 {
                     // Example: with 3 curves and 1 vector, i = 1 and i = 2 both fall here and
                     // take vectors[0].
                     if (vectors.Count-1 < i)
                     {
                         // The input is described in kN/m, so multiplying by 1000 gives N/m.
                         lin.AddLoad(curves[i].Value, vectors[vectors.Count - 1].Value * 1000);
                     }else
                     {
                         lin.AddLoad(curves[i].Value, vectors[i].Value * 1000);
                     }
                 }

                 // All curve and vector pairs go out together in this one object.
                 DA.SetData(0, lin);
             }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposLL;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{ebb71fa8-6b37-4f6e-86dd-83049656fb0b}");
            }
        }
    }
}
