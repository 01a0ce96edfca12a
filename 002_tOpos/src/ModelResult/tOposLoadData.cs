/*
 * Grasshopper component that reads a ModelBase and reports its boundary conditions. It calls
 * model.Load() and then walks the loaded node ids, collecting each node's load vector and grid
 * location into two trees. A third tree collects the locations of supported nodes. The model is
 * kept in a field so that DrawViewportWires can draw load arrows from model.BoundaryConditions.
 * The arrows use a different colour and thickness when the component is selected.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using System.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace tOpos.ModelResult
{
    public class tOposLoadData: GH_Component
    {
        /// <summary>
        /// Set in SolveInstance and read in DrawViewportWires. It stays null until a model has been
        /// received.
        /// </summary>
        tOposCore.Model.ModelBase model;

        public tOposLoadData()
            : base("Boundary Condition Data", "BC Data", "Description", "tOpos", "Model Data")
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
            pManager.AddVectorParameter("Load", "Lv", "Load vector", GH_ParamAccess.tree);
            pManager.AddPointParameter("Loaded Point", "Lp", "Corresponding node to particular vector", GH_ParamAccess.tree);
            pManager.AddPointParameter("Supported Point", "Sp", "Supported nodes location", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a model, the solve returns before any tree is built, and the outputs stay
            // empty.
            if (!DA.GetData(0, ref model)) return;

            GH_Structure<GH_Vector> vectree = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Point> lptree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Point> sptree = new GH_Structure<GH_Point>();

            model.Load();//incase it wasn't

            //setting internal loading data
            for (int i = 0; i < model.BoundaryConditions.LoadedNodeId.Length; i++)
            {
                // The vector and the location are appended for the same id in the same pass, so
                // item i in vectree and item i in lptree describe the same node.
                vectree.Append(new GH_Vector(model.Load(model.BoundaryConditions.LoadedNodeId[i])));
                lptree.Append(new GH_Point(model.Grid.NodeGrid.GetLocation((model.BoundaryConditions.LoadedNodeId[i]))));
            }

            //now supported points
            for (int i = 0; i < model.BoundaryConditions.SupportedNodeId.Length; i++)
            {
                // Supported nodes only need a location, so this tree has no vector partner.
                sptree.Append(new GH_Point(model.Grid.NodeGrid.GetLocation(model.BoundaryConditions.SupportedNodeId[i])));
            }

            //setting output
            DA.SetDataTree(0, vectree);
            DA.SetDataTree(1, lptree);
            DA.SetDataTree(2, sptree);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            // Drawing is skipped when the preview is hidden, when the component is locked, or
            // before any model has been solved.
            if (this.Hidden || this.Locked || model == null)
            {
                return;
            }

            if (this.Attributes.Selected)
            {
                // When selected, the arrows are drawn in the viewport's selection colour with
                // thickness 1. The final 0.5 passed to DrawLineArrow is the arrow size.
                var lines = model.BoundaryConditions.DisplayLoad(false, 1.1);
                foreach (var line in lines)
                {
                    args.Display.DrawLineArrow(line, args.WireColour_Selected, 1, 0.5);
                }
            }
            else
            {
                // When not selected, the arrows are CornflowerBlue with thickness 2. The
                // DisplayLoad call differs from the selected case only in its second argument.
                var lines = model.BoundaryConditions.DisplayLoad(false, 1.0);
                foreach (var line in lines)
                {
                    args.Display.DrawLineArrow(line, Color.CornflowerBlue, 2, 0.5);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposBCData;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("e87af6f1-71c3-41f2-9f25-d01d0d47d12b");
            }
        }
    }
}
