/*
 * Builds an iso mesh from a model: each solution reads a model, an iso value and an optional
 * deflection factor, then outputs the mesh returned by MarchingCubes.IsoMesh. The model and iso
 * value are kept in fields. The Subdivide menu item uses them to refine that same model with the
 * last iso value. It then expires the upstream sources and this component so the graph recomputes.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;

using tOposCore;
using tOposCore.Model;
using tOposCore.Utilities;
using tOpos.Properties;

namespace tOpos.Optimus
{
    public class tOposIsoMesh : GH_Component
    {
        private ModelBase model;
        /// <summary>
        /// Last iso value read. It starts at 0.5 and is reused by MenuSubdivide, so the menu acts
        /// on whatever value the latest solution supplied.
        /// </summary>
        private double threshold;

        public tOposIsoMesh()
            : base("Iso Mesh", "Iso", "Description", "tOpos", "Model Data")
        {
            this.threshold = 0.5;
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model to generate IsoMesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("Iso Value", "V", "Iso value to set the border", GH_ParamAccess.item);
            pManager.AddNumberParameter("Deflection", "D", "To get real deflection, factor cannot exceed 1.0. For exaggerated result use values bigger then 1.0.", GH_ParamAccess.item, 0.0);
            // Only the deflection input is optional; when nothing is wired it falls back to 0.0.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Iso Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double deflectionFactor = 0;

            // Without a model nothing is output. Storing the model in the field is what enables
            // the Subdivide menu item.
            if (!DA.GetData<ModelBase>(0, ref this.model)) return;
            // The read result is ignored, so the threshold field only changes when a value is
            // actually read.
            DA.GetData<double>(1, ref this.threshold);
            DA.GetData<double>(2, ref deflectionFactor);

            DA.SetData(0, MarchingCubes.IsoMesh(this.model, this.threshold, deflectionFactor));
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // Enabled only once a solution has stored a model, since MenuSubdivide dereferences
            // it.
            Menu_AppendItem(menu, "Subdivide", MenuSubdivide, this.model != null);
        }
        private void MenuSubdivide(Object Sender, EventArgs e)
        {
            this.model.Subdivide(this.threshold);
            this.model.IsReadyForOptimisation = true;
            // Upstream sources of the model input are expired first so they recompute, and this
            // component is expired last.
            foreach (IGH_Param source in this.Params.Input[0].Sources)
            {
                source.ExpireSolution(true);
            }
            this.ExpireSolution(true);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.tOposIsoM;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{d73fc809-3b8c-4420-a70c-f17fd9edb825}"); }
        }
    }
}
