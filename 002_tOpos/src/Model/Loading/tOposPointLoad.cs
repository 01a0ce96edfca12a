/*
 * Grasshopper component that turns points and force vectors into a single PointLoad object. The
 * point and vector trees are flattened into lists and paired by index. Points past the end of the
 * vector list reuse the last vector. Every vector is scaled by 1000, which converts the kN input
 * into N. When either list is empty the component returns without setting its output.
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
    public class tOposPointLoad: GH_Component
    {
        public tOposPointLoad()
            : base("Point Load", "PL", "Creating point load data acting on model. Point load data will be applied on the closes to point node.", "tOpos", "Model Creation")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Load Point", "LP", "Loading point. Closes node to the point will be loaded.", GH_ParamAccess.tree);
            pManager.AddVectorParameter("Load Vector", "LV", "Loading vector for each point in KN. If not sufficient number of vectors will be applied comparing to point data, last vector will be repeated to cover this gap.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Point Load", "PL", "Ready Point Load data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointtree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Vector> vectortree = new GH_Structure<GH_Vector>();
            DA.GetDataTree<GH_Point>(0, out pointtree);
            DA.GetDataTree<GH_Vector>(1, out vectortree);

            // After flattening, pairing ignores branch paths, so point i meets vector i even when
            // they sat in different branches.
            var points = pointtree.FlattenData();
            var vectors = vectortree.FlattenData();

            // This guard makes vectors[vectors.Count - 1] safe to use in the fallback branch.
            if (points.Count == 0 || vectors.Count == 0)
            {
                return;
            }
            else
            {
                tOposCore.Model.Parameters.PointLoad pointLoad = new tOposCore.Model.Parameters.PointLoad();

                for (int i = 0; i < points.Count; i++)
                {
                    // True once i passes the last vector index. Example: 5 points and 2 vectors
                    // give i = 2, 3 and 4 the vector at index 1.
                    if (vectors.Count - 1 < i)
                    {
                        pointLoad.AddLoad(points[i].Value, vectors[vectors.Count - 1].Value *1000);
                    }
                    else
                    {
                        pointLoad.AddLoad(points[i].Value, vectors[i].Value *1000);
                    }
                }

                // The single PointLoad carries every pair added in the loop.
                DA.SetData(0, pointLoad);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposPL;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{40619145-1a73-4fa6-98c6-137459feab71}");
            }
        }
    }
}
