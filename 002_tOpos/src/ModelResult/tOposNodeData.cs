/*
 * Grasshopper component that takes a ModelBase and outputs three parallel lists for its nodes:
 * locations, densities and deflection vectors. Every list is read with ModelSubtype.Node. When no
 * model arrives, the solve stops and nothing is output.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;


using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using tOpos.ModelResult;

namespace tOpos.ModelResult
{
    public class tOposNodeData : GH_Component
    {
        /// <summary>
        /// Holds the model from the most recent successful read of input 0.
        /// </summary>
        tOposCore.Model.ModelBase model;

        public tOposNodeData()
            : base("Node Data", "Node", "Extract node data from model", "tOpos", "Model Data")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model to evaluate", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Location", "L", "Nodes location", GH_ParamAccess.list);
            pManager.AddNumberParameter("Density", "D", "Nodes densities", GH_ParamAccess.list);
            pManager.AddVectorParameter("Deflection", "Df", "Deflection vector for each node", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // A missing or unreadable model input leaves all three outputs empty.
            if (!DA.GetData(0, ref model)) return;

            // All three outputs use ModelSubtype.Node, so item i of each list describes the same
            // node.
            DA.SetDataList(0, model.Location(tOposCore.Model.ModelSubtype.Node));
            DA.SetDataList(1, model.Density(tOposCore.Model.ModelSubtype.Node));
            // Deflections are output as vectors, one for each node, in the same order as the
            // locations above.
            DA.SetDataList(2, model.Deflection(tOposCore.Model.ModelSubtype.Node));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposNode;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{52a8ef7b-517f-46a4-acc9-afa8842ac028}");
            }
        }
    }
}
